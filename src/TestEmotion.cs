/*
 * Test scene that shows a character stand and plays its emotions from buttons. Start initializes
 * the system and warms shaders only if no system existed, loads the panel and stand prefabs, loads
 * thirteen emotion prefabs and registers each on a CharacterStand under the panel. OnGUI lays out
 * one button per emotion and plays the pressed one; until Start has built the stand, presses do
 * nothing.
 */
using UnityEngine;
using System.Collections;

public class TestEmotion : MonoBehaviour
{
	private GameObject _panel = null;
	private CharacterStand _charStand = null;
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
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			Shader.WarmupAllShaders();
		}

		// エモーションパネル
		AssetBundleFileHandle abfPnl = AssetBundleFileManager.Instance.Load("2DAssets/Debug/CharStandPnl.prefab" , true);
		while(abfPnl != null && abfPnl.isLoaded() == false){
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// 立ち絵
		AssetBundleFileHandle abfCharStand = AssetBundleFileManager.Instance.Load("2DAssets/Character/Chr_Stand/003/Chr003_Stand_Base01_Set/Chr003_Stand_Base01_Set.prefab" , true);
		while(abfCharStand != null && abfCharStand.isLoaded() == false){
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// エモーションファイル一覧
		string[] emotionFile = new string[] {
			"2DAssets/Character/emotion/emotion_01/emotion_01.prefab" ,
			"2DAssets/Character/emotion/emotion_02/emotion_02.prefab" ,
			"2DAssets/Character/emotion/emotion_03/emotion_03.prefab" ,
			"2DAssets/Character/emotion/emotion_04/emotion_04.prefab" ,
			"2DAssets/Character/emotion/emotion_05/emotion_05.prefab" ,
			"2DAssets/Character/emotion/emotion_06/emotion_06.prefab" ,
			"2DAssets/Character/emotion/emotion_07/emotion_07.prefab" ,
			"2DAssets/Character/emotion/emotion_08/emotion_08.prefab" ,
			"2DAssets/Character/emotion/emotion_09/emotion_09.prefab" ,
			"2DAssets/Character/emotion/emotion_10/emotion_10.prefab" ,
			"2DAssets/Character/emotion/emotion_11/emotion_11.prefab" ,
			"2DAssets/Character/emotion/emotion_12/emotion_12.prefab" ,
			"2DAssets/Character/emotion/emotion_13/emotion_13.prefab"
		};
		// エモーションアセット読込み
		for(int idx = 0; idx < emotionFile.Length; idx += 1){
			// All thirteen loads are issued before any wait, so they are in flight together; the
			// next loop only waits for each to finish.
			AssetBundleFileManager.Instance.Load(emotionFile[idx] , true);
		}
		for(int idx = 0; idx < emotionFile.Length; idx += 1){
			int errorno = 0;
			while(AssetBundleFileManager.Instance.IsLoaded(emotionFile[idx] , out errorno , true) == false){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}

		// エモーションパネル生成
		GameObject go = abfPnl.GetAsset<GameObject>();
		_panel = (GameObject)Instantiate(go);
		_panel.name = go.name;
		// False keeps the panel's local transform when it is parented under the UI root.
		_panel.transform.SetParent(UIRootPanelManager.Instance.GetUIRoot().transform , false);

		// 立ち絵生成
		_charStand = new CharacterStand(3 , emotionFile.Length);
		go = abfCharStand.GetAsset<GameObject>();
		_charStand.Create(go , _panel.transform , false);
		_charStand.SetPosition(new Vector3(0, -500, 0));
		_charStand.SetScale(new Vector3(1.5f , 1.5f , 1.5f));

		// エモーション登録
		for(int idx = 0; idx < emotionFile.Length; idx += 1){
			// Emotions are registered under indexes 0 to 12, in list order.
			_charStand.SetEmotion(idx , AssetBundleFileManager.Instance.Get<GameObject>(emotionFile[idx] , false , true));
		}

		_charStand.Show(false);

		// フェードイン
		FadeManager.Instance.Request(FadeManager.Type.Out);

		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	/// <summary>
	/// [GUI表示].
	/// </summary>
	private void OnGUI()
	{
		GUILayout.BeginArea(new Rect(20 , 10 , 120 , 1000));
		{
			// Stays 0 when no button was pressed this call; button n sets n.
			int emotion = 0;			// 再生番号
			if (GUILayout.Button("Emotion 01")){ emotion = 1; }
			if (GUILayout.Button("Emotion 02")){ emotion = 2; }
			if (GUILayout.Button("Emotion 03")){ emotion = 3; }
			if (GUILayout.Button("Emotion 04")){ emotion = 4; }
			if (GUILayout.Button("Emotion 05")){ emotion = 5; }
			if (GUILayout.Button("Emotion 06")){ emotion = 6; }
			if (GUILayout.Button("Emotion 07")){ emotion = 7; }
			if (GUILayout.Button("Emotion 08")){ emotion = 8; }
			if (GUILayout.Button("Emotion 09")){ emotion = 9; }
			if (GUILayout.Button("Emotion 10")){ emotion = 10; }
			if (GUILayout.Button("Emotion 11")){ emotion = 11; }
			if (GUILayout.Button("Emotion 12")){ emotion = 12; }
			if (GUILayout.Button("Emotion 13")){ emotion = 13; }

			GUILayout.EndArea();

			// エモーション再生
			if(_charStand != null && 0 < emotion){
				// The last PlayEmotion argument is true only when IsPlayEmotion returns true for
				// that number.
				if(_charStand.IsPlayEmotion(emotion)){
					_charStand.PlayEmotion(emotion , false , true);
				}
				else{
					_charStand.PlayEmotion(emotion , false , false);
				}
			}
		}
	}
}
