/*
 * When the scene is started on its own, creates the system manager, waits until it reports
 * initialized, loads the shader bundle and warms all shaders; then, in every case, it requests a
 * fade-out and waits for it to end.
 */
using UnityEngine;
using System.Collections;
using brivovio;

public class CheckScnario : MonoBehaviour
{

	[SerializeField]
	private GUISkin _guiSkin ;

	private IEnumerator Start()
	{
		if( !TBsingletonMonoBehaviour<SystemManager>.InstanceExist() )
		{
			SystemManager.CreateInstance() ;
			while( !TBsingletonMonoBehaviour<SystemManager>.Instance.IsInitialize() )
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			AssetBundleFileHandle	handle = TBsingleton<AssetBundleFileManager>.Instance.Load( AssetBundleFileConfig._shaderAsset, false ) ;
			while( !handle.isLoaded() )
			{
				// A failed load ends the wait so startup cannot stall on the shader bundle;
				// shaders are warmed either way.
				if( handle.isLoadFailed() )	break ;
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			Shader.WarmupAllShaders() ;
		}

		TBsingleton<FadeManager>.Instance.Request( FadeManager.Type.Out  ) ;
		while( !TBsingleton<FadeManager>.Instance.fadeEnd )
		{
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		yield return TBUnityUtility.WaitForEndOfFrame;
	}
}
