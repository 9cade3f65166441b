/*
 * Boots the system and jumps to the title flow, but only when this component creates
 * SystemManager; otherwise Start just waits one frame.
 */
using UnityEngine;
using System.Collections;

public class TestOutgameFlow : MonoBehaviour
{
	/// <summary>
	/// [guiTheme].
	/// </summary>
	[SerializeField]
	private GUISkin  _guiSkin;

	// Use this for initialization
	private void Awake()
	{
	}

	/// <summary>
	/// [Start].
	/// </summary>
	private IEnumerator Start()
	{
		// システム初期化
		if(SystemManager.InstanceExist() == false){
			SystemManager.CreateInstance();
			while(SystemManager.Instance.IsInitialize() == false){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			brivovio.TBflowManager.Instance.nextFlowID = Flow.FlowIDs.FlowID.Title;
			brivovio.TBflowManager.Instance.JumpFlow();
		}

		yield return TBUnityUtility.WaitForEndOfFrame;
	}

}
