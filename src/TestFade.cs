/*
 * Test scene that initializes the system and warms shaders only if none existed, requests a fade
 * and stops ConnectingAnime. Two buttons then start and stop that animation.
 */
using UnityEngine;
using System.Collections;

public class TestFade : MonoBehaviour
{
	[SerializeField]
	private GUISkin  _guiSkin;

	private IEnumerator Start()
	{
		// システム初期化
		if(SystemManager.InstanceExist() == false){
			SystemManager.CreateInstance();
			while(SystemManager.Instance.IsInitialize() == false){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// WARNING ワーニング回避
			AssetBundleFileHandle handle = AssetBundleFileManager.Instance.Load(AssetBundleFileConfig._shaderAsset , false);
			// Stops waiting on load failure, so shader warmup still runs.
			while(handle.isLoaded() == false){
				if(handle.isLoadFailed() == true){ break; }
				yield return new WaitForEndOfFrame();
			}
			Shader.WarmupAllShaders();
		}

		// フェードイン
		FadeManager.Instance.Request(FadeManager.Type.Out);

		// 終了表示オブジェクト初期設定
		ConnectingAnime.Instance.Stop();

		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	/// <summary>
	/// [GUI表示].
	/// </summary>
	private void OnGUI()
	{
		if (GUI.Button(new Rect(20 , 20 , 70 , 70), "Fade In"))
		{
			ConnectingAnime.Instance.Play(true);
		}
		if (GUI.Button(new Rect(100 , 20 , 70 , 70), "Fade Out"))
		{
			ConnectingAnime.Instance.Stop();
		}
	}
}
