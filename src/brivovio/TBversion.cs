/*
 * Returns the app version string; on Android it is read from the package manager through JNI, and
 * it is cached in a static after the first call.
 */
using UnityEngine;

namespace brivovio {
	/// <summary>
	/// アプリ側が設定しているバージョンを返すクラス
	/// </summary>
	public static class TBversion {
		private static string _versionStr = null;

		/// <summary>
		/// Androidのアプリケーションのバージョンを返すメソッド
		/// </summary>
		/// <returns>string型versionName</returns>
		public static string GetAppVersionName_Android() {
			var packageInfo = GetPackageInfo();
			string versionName = packageInfo.Get<string>("versionName");
			return versionName;
		}
		
		private static AndroidJavaObject GetPackageInfo()
		{
			var classUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var curActivity = classUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var manager = curActivity.Call<AndroidJavaObject>("getPackageManager");
			// Calls getPackageInfo with the current package name and the GET_ACTIVITIES flag read
			// from PackageManager; the versionName field is then read from the result.
			var packageInfo = manager.Call<AndroidJavaObject>("getPackageInfo", curActivity.Call<string>("getPackageName"), manager.GetStatic<int>("GET_ACTIVITIES"));
			return packageInfo;
		}

		/// <summary>
		/// プラットフォーム向けのバージョンを返すメソッド
		/// </summary>
		/// <returns>string型versionStr</returns>
		public static string GetAppVersion() {
			
			// Other platforms get the fixed fallback string; if the Android lookup yields null,
			// nothing is cached and the next call asks again.
			if( _versionStr == null ) {
				string versionStr = "1.0.0";
				if( Application.platform == RuntimePlatform.Android ) {
					versionStr = GetAppVersionName_Android();
				}
				_versionStr = versionStr;
			}
			return _versionStr;
		}
	}
}
