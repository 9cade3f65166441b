/*
 * Plays sounds from a debug screen. Start creates the worker and asset bundle singletons, waits
 * for the built-in manifest, then creates SoundManager and waits for it to initialize. Update
 * advances TaskWorker and AssetBundleFileManager every frame. OnGUI offers a stop button, two
 * sound-effect buttons and a scrolling list of BGM names that play on two alternating channels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using brivovio;

public class TestSound : MonoBehaviour
{
	Vector2 scrollPosition;

	int _playCH = 0;

	string[] _bgmTitle =
	{
		"bgm_dive_dive_dive",
		"bgm_dive_dive_dive_inst",
		"bgm_go_up",
		"bgm_go_up_inst",
		"bgm_kokishin_monster",
		"bgm_kokishin_monster_inst",
		"bgm_ray_of_rain",
		"bgm_ray_of_rain_inst",
		"bgm_treasure_hunt",
		"bgm_treasure_hunt_inst",
		"bgm_ing",
		"bgm_ka_battle",
		"bgm_ka_comical",
		"bgm_ka_honobono",
		"bgm_ka_normal",
		"bgm_ka_serious",
		"bgm_result",
		"bgm_main",
		"bgm_main_hira",
		"bgm_nursing",
		"bgm_nursing_play",
		"bgm_skill",
		"bgm_title",
		"intro_loop",
		"loop",
	};

	IEnumerator Start()
	{
		ThreadWorker.CreateInstance();
		TaskWorker.CreateInstance();
		AssetBundleFileManager.CreateInstance(Application.streamingAssetsPath);
		
		AssetBundleFileManager.Instance.LoadManifestFile(AssetBundleFileConfig._buildinManifestName);
		// Loops while IsLoadedManifestFile returns 0; any other value ends the wait.
		while (0 == AssetBundleFileManager.Instance.IsLoadedManifestFile())
		{
			yield return new WaitForEndOfFrame();
		}

		SoundManager.CreateInstance();
		while (!SoundManager.Instance.initialized)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		// Unity runs Start's code up to its first yield before the first Update, so both
		// singletons already exist here.
		TaskWorker.Instance.Excute(deltaTime);
		AssetBundleFileManager.Instance.Excute(deltaTime);
	}

	void OnGUI()
	{
		if (GUI.Button(new Rect(280f, 20f, 40f, 40f), "Stop"))
		{
			
			if (SoundManager.Instance.IsPlayBGM(_playCH))
			{
				SoundManager.Instance.StopBGM(_playCH, 1f);
			}
		}
		if (GUI.Button(new Rect(280f, 180f, 200f, 20f), "SE_COMMON_KZN_UP"))
		{
			SoundManager.Instance.PlaySE(14);
		}
		if (GUI.Button(new Rect(280f, 200f, 200f, 20f), "SE_COMMON_SK_UP"))
		{
			SoundManager.Instance.PlaySE(15);
		}

		GUILayout.BeginArea(new Rect(20f, 10f, 240f, 600f));
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(240f), GUILayout.Height(540));
		for (int n = 0; n < _bgmTitle.Length; ++n)
		{
			if (GUILayout.Button(_bgmTitle[n]))
			{
				int ch = _playCH;
				// If a BGM is playing on the current channel, it is stopped and the new one goes
				// to the next channel, with ch above 1 wrapping to 0. For example, playing on 0
				// moves to 1, and playing on 1 gives 2, which wraps to 0. With nothing playing,
				// the channel stays the same.
				if (SoundManager.Instance.IsPlayBGM(_playCH))
				{
					SoundManager.Instance.StopBGM(_playCH, 1f);
					ch += 1;
				}
				_playCH = ch > 1 ? 0 : ch;

				string path = "Sound/BGM/" + _bgmTitle[n] + ".prefab";
				SoundManager.Instance.PlayBGM(path, _playCH);
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
}
