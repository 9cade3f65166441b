using UnityEngine;

//	@B シングルトン基底実装クラス
public class TBsingletonMonoBehaviour<T> : brivovio.TBmonoBehaviour where T : brivovio.TBmonoBehaviour
{
	// privateインスタンス
	private static T instance;

	//	@B インスタンスの取得
	public static T Instance {
		//	@bg get
		get
		{
			if(instance == null) {
				// Found lazily on first access and then cached. It returns null if no active
				// object of T exists. A destroyed instance compares equal to null, so the lookup
				// repeats.
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}

	//	@B インスタンの破棄
	public void ClearInstance()
	{
		// Clears the shared static, even though this is called on an instance.
		instance = null;
	}

	//	@B インスタンスの存在チェック
	public static bool InstanceExist()
	{
		// Checks only the cache and never searches the scene.
		return instance != null ? true : false;
	}
}
