/*
 * Runs one persistent audio service that plays sound effects, background music and voice through
 * sub-managers added as components on its own GameObject. CreateInstance builds the object and
 * calls Initialize, which adds the listener and the three managers and queues a setup task. That
 * task loads the audio mixer bundle, routes each manager to its mixer group and loads the built-in
 * sound-effect file, and initialized turns true only after it ends. Public calls check a sound
 * label against fixed ranges, map it to an asset bundle file ID through the SoundLabel table and
 * forward it to the matching manager. Playback, fades and bundle unloads run as TaskWorker
 * coroutines, and the channel managers track each running task in per-channel keys that are reset
 * to zero when the task ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using brivovio;

//! サウンド管理
public class SoundManager : TBsingletonMonoBehaviour<SoundManager>
{
	// Sound labels (SoundLabel table) under the names the panels give them.
	public enum SE_TYPE { DECISION = 1 }
	/// <summary>
	/// Each value is passed as an int sound label, and all of them fall inside the 1..83 range that
	/// PlaySE, IsPlaySE and StopSE accept.
	/// </summary>
	public enum SEEnum { DECIDE = 1, CANCEL = 2, MIYABI = 10, NURSING_CHANGE = 11 }
	public enum SE_Game { System01 = 1, SEcommonCancel = 2 }
	public enum SeCueName { SE_TAP = 1, SE_APPLICATION_APPEAR = 3 }
	/// <summary>
	/// 20 and 21 are also inside the 1..83 sound-effect range.
	/// </summary>
	public enum SE { SKILL_GAUGE_MAX = 20, SKILL_HAPPY = 21 }
	/// <summary>
	/// Only the first member has an explicit value, so the rest follow as 13, 14, 15 and 16.
	/// </summary>
	public enum SE_ID { OUTGAME_NURSING_TOUCH = 12, OUTGAME_NURSING_MOP, OUTGAME_NURSING_WIPE, OUTGAME_NURSING_SUCCESS1, OUTGAME_NURSING_SUCCESS2 }
	/// <summary>
	/// 200 lies inside the 113..2117 range that PlayVoice(int) accepts.
	/// </summary>
	public enum VoiceCueName { VOICE_FD_01 = 200 }
	public static class SoundEffects { public const int Decide = 1; public const int Cancel = 2; }
	/// <summary>
	/// Both values are inside the 86..110 range that the int overloads of PlayBGM accept.
	/// </summary>
	public static class BGM_ID { public const int NURSING_WASHING = 90; public const int NURSING_MAIN_BGM = 91; }

	// オーディオ・ミキサーへの参照
	[SerializeField] private AudioMixer _audioMixer = null;
	
	// SE, BGMマネージャへの参照
	private SEManager		_seManager      = null;
	/// <summary>
	/// Set only by Initialize, and the play, stop and query methods below dereference them without
	/// a null check, so CreateInstance must run first.
	/// </summary>
	private BGMManager		_bgmManager     = null;
	private VoiceManager	_voiceManager	= null;
	/// <summary>
	/// Set to true only at the end of InitialSetupCoroutine, after the mixer groups are assigned
	/// and the built-in sound-effect file reports loaded.
	/// </summary>
	private bool			_initialized    = false;
	
	/// <summary>
	/// Passed to BGMManager.Initialize as the number of channel slots; the crossfade, over and
	/// return logic in AudioManager switches between channels 0 and 1.
	/// </summary>
	[SerializeField] private int _numOfBGM = 2;				// BGMの最大数
	/// <summary>
	/// Passed to VoiceManager.Initialize; VoiceManager itself uses only slot 0 and task key 0.
	/// </summary>
	[SerializeField] private int _numOfVoice = 1;           // ボイスの最大数

	// Audio mixer.
	//--------------------------------------------------
	// オーディオ・ミキサー
	public AudioMixer audioMixer {
		// Only a setter is exposed. InitialSetupCoroutine later replaces the value with the mixer
		// loaded from the bundle, and the volume methods read whichever mixer is stored here.
		set { _audioMixer = value; }
	}
	
	
	// Audio mixer utility method.
	//--------------------------------------------------
	//! デシベルからボリュームに変換
	private float dB2Volume(float dB) {
		// Inverse of the 20*log10 decibel formula: -6 dB gives about 0.501 and -80 dB gives
		// 0.0001, while positive dB values would exceed 1 and are clamped back to 1.
		float volume = Mathf.Pow(10.0f, dB / 20.0f);
        return Mathf.Clamp(volume, 0f, 1f);
    }

	//! ボリュームからデシベルに変換
	private float Volume2dB(float volume) {
		float dB = 20.0f * Mathf.Log10(volume);
        // A volume of 0.5 gives about -6.02 dB. A volume of 0 makes Log10 return negative
        // infinity, which the clamp turns into -80 dB, and volumes above 1 clamp to 0 dB.
        return Mathf.Clamp(dB, -80.0f, 0f);
    }
	
	
	//! Set audio mixer volume.
	//--------------------------------------------------
	//! BGM音量を取得
	public float GetBGMVolume() {
		float volume;
		// Reads the exposed mixer parameter in decibels and converts it with the same formula as
		// dB2Volume.
		bool retValGet = _audioMixer.GetFloat("BGMVolume", out volume);
        float t_volume = Mathf.Pow(10.0f, volume / 20.0f);
        return Mathf.Clamp(t_volume, 0f, 1f);
    }

	//! BGM音量を設定
	public void SetBGMVolume(float volume) {
		// Same conversion as Volume2dB, written inline: 1.0 stores 0 dB, 0.1 stores -20 dB and 0
		// stores the -80 dB floor.
		float dB = 20.0f * Mathf.Log10(volume);
		bool retvalSet = _audioMixer.SetFloat("BGMVolume", Mathf.Clamp(dB, -80.0f, 0f));
	}

	//! SE音量を取得
	public float GetSEVolume() {
		float volume;
		bool retvalGet = _audioMixer.GetFloat("SEVolume", out volume);
		return dB2Volume(volume);
	}
	
	//! SE音量を設定
	public void SetSEVolume(float volume) {
		// One volume value drives two mixer parameters, so this call sets the SE and ME buses to
		// the same decibel level.
		bool retvalSet = _audioMixer.SetFloat("SEVolume", Volume2dB(volume));
		retvalSet = _audioMixer.SetFloat("MEVolume", Volume2dB(volume));
	}

	//! ボイス音量を取得
	public float GetVoiceVolume() {
		float volume;
		bool retvalGet = _audioMixer.GetFloat("VoiceVolume", out volume);
		return dB2Volume(volume);
	}

	//! ボイス音量を設定
	public void SetVoiceVolume(float volume) {
		bool retvalSet = _audioMixer.SetFloat("VoiceVolume", Volume2dB(volume));
	}


	// Awake.
	//--------------------------------------------------
	private		void			Awake() {
		// Only the instance that the singleton base reports survives. Any other copy removes just
		// this component, not its GameObject, and returns before DontDestroyOnLoad.
		if(TBsingletonMonoBehaviour<SoundManager>.Instance != this) {
			Destroy(this);
			return;
		}

		// Keeps the manager, its added sub-managers and its child sound objects alive across scene
		// loads.
		DontDestroyOnLoad(this.gameObject);
	}


	// Initialize.
	//--------------------------------------------------
	// 初期化
	private		bool		Initialize() {
		// テストリスナーをカメラから切り離し
		gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
		
		// サウンドリスナー追加
		gameObject.AddComponent<AudioListener>();
		
		// SEマネージャ追加
		_seManager = gameObject.AddComponent<SEManager>();

		// BGMマネージャ追加
		_bgmManager = gameObject.AddComponent<BGMManager>();

		// BGM
		bool retval = _bgmManager.Initialize(_numOfBGM);

		// Voice
		_voiceManager = gameObject.AddComponent<VoiceManager>();
		// retval is overwritten here, so the method returns the voice manager's result; the shown
		// AudioManager.Initialize always returns true.
		retval = _voiceManager.Initialize(_numOfVoice);

		// Mixer routing and the built-in sound-effect file finish loading after Initialize
		// returns. Callers should wait for initialized before playing sound effects, because
		// SEManager looks its files up by key.
		TBsingleton<TaskWorker>.Instance.AddTask(InitialSetupCoroutine(), false);

		return retval;
	}
	

	/// <summary>
	/// Runs once as a TaskWorker task. It waits for the mixer bundle, wires each manager to its
	/// group, then loads the built-in sound-effect file and waits until all of its AudioSources are
	/// registered before setting _initialized.
	/// </summary>
	private		IEnumerator		InitialSetupCoroutine() {
		AssetBundleFileHandle abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(AssetBundleFileConfig._audioMixier, true);

		// isLoaded is polled once per frame until the bundle manager reports that the load is
		// complete.
		while(!abfHandle.isLoaded()) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		// オーディオ・ミキサー取得
		_audioMixer = abfHandle.GetAsset< AudioMixer > ();
		// When the bundle yields no mixer, the groups stay unassigned, but sound-effect loading
		// still goes ahead.
		if(null != _audioMixer) {
			// FindMatchingGroups matches by path, and the first match for each name becomes that
			// manager's output group.
			AudioMixerGroup	SEGroup = (_audioMixer.FindMatchingGroups("SE"))[0];
			_seManager.audioMixerGroup = SEGroup;
			AudioMixerGroup	BGMGroup = (_audioMixer.FindMatchingGroups("BGM"))[0];
			_bgmManager.audioMixerGroup = BGMGroup;
			AudioMixerGroup	voiceGroup = (_audioMixer.FindMatchingGroups("Voice"))[0];
			_voiceManager.audioMixerGroup = voiceGroup;
		}

		// SE情報読み込み
		_seManager.LoadSEBuildInFile();
		// IsLoadSEBuildInFile turns true only after SEManager's setup coroutine has instantiated
		// the file and registered one entry per AudioSource.
		while(!_seManager.IsLoadSEBuildInFile()) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		abfHandle = null;

		_initialized = true;
	}

	/// <summary>
	/// Lets callers poll for readiness, since CreateInstance returns before setup ends.
	/// </summary>
	public bool	initialized {
		get{ return _initialized; }
	}

	// CreateInstance.
	//--------------------------------------------------
	public	static SoundManager CreateInstance() {
        // Only the first call builds the object; later calls return the existing instance without
        // initializing again.
        if (!InstanceExist())
        {
			var singletonObject = new GameObject( typeof(SoundManager).Name );
			var singleton = singletonObject.AddComponent< SoundManager >();
			// Initialize adds components and queues the asynchronous setup, so the returned
			// instance is not ready until initialized is true.
			singleton.Initialize();
			return singleton;
        }

		return Instance;
	}

	//! SEアセットバンドル読み込み
	public bool LoadSEAssetBundle(int assetBundleLabel) {
		// Returns false when the bundle manager gives no handle. Loading a label that is already
		// registered makes Dictionary.Add in SEManager throw.
		return _seManager.LoadSEFile(assetBundleLabel);
	}

	//! SEアセットバンドルアンロード
	public void UnloadSEAssetBundle(int assetBundleLabel) {
		_seManager.UnloadSEFile(assetBundleLabel);
	}

	//! SE読み込みチェック
	public bool IsLoadSEAssetBundle(int assetBundleLabel) {
		// True only once the bundle's object exists and every AudioSource on it has been mapped to
		// a sound label.
		return _seManager.IsLoadSEFile(assetBundleLabel);
	}

	//! SE再生
	public bool PlaySE(int soundLabel) {
		// Accepts labels 1 through 83 only, and anything else returns false without touching
		// SEManager. The label must belong to a loaded file, because SEManager.Play looks it up
		// with the dictionary indexer.
		if (0 >= soundLabel || 84 <= soundLabel) {
			return false;
		}

		_seManager.Play(soundLabel);

		return true;
	}
	
	//! SE再生チェック
	public bool	IsPlaySE(int soundLabel) {
		// Same 1..83 range as PlaySE; out-of-range labels report not playing.
		if (0 >= soundLabel || 84 <= soundLabel) {
			return false;
		}

		return _seManager.IsPlay(soundLabel);
	}
	
	//! SE停止
	public void StopSE(int soundLabel)
	{
		// Out-of-range labels are ignored without any result.
		if (0 >= soundLabel || 84 <= soundLabel) {
			return;
		}

		_seManager.Stop(soundLabel);
	}

	//! SE再生(アセットバンドルから一時再生)
	public bool PlayInstantSE(string filePath) {
		// Returns true as soon as the task is queued. Loading and playback happen later and are
		// not tracked by label, so StopSE cannot stop them.
		_seManager.PlayInstantSE(filePath);

		return true;
	}


	//! BGM再生(直接ファイルパス指定)
	public bool PlayBGM(string filePath, int ch) {
		// Fails when the channel index is at or past the slot count, or when the channel still
		// holds a bundle handle from earlier playback.
		return _bgmManager.Play(filePath, ch);
	}

	//! BGM再生(チャンネル指定)
	bool PlayBGM(int soundLabel, int ch) {
		// Accepts labels 86 through 110; 85 itself and 111 upwards are rejected.
		if( 85 >= soundLabel || 111 <= soundLabel ){
			return false;
		}

		DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
		
		// The label is mapped to an asset bundle file ID, which AudioManager.Play turns into a
		// file path before loading.
		return _bgmManager.Play(soundLabelAccessor.get_assetBundleFileID(soundLabel), ch);
	}

	//! BGM再生
	public bool PlayBGM(int soundLabel, bool cross = true, float fadeTime = 1f) {
		if( 85 >= soundLabel || 111 <= soundLabel ){
			return false;
		}

		DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
		
		return _bgmManager.Play(soundLabelAccessor.get_assetBundleFileID(soundLabel), cross, fadeTime);
	}

	//! BGM停止
	public void StopBGM(int ch, float fadeTime) {
		// A stop task is added only for a channel whose AudioSource is currently playing; a
		// channel that is loading or has finished is left as it is.
		if (true == _bgmManager.IsPlaying(ch)) {
			_bgmManager.Stop(ch, fadeTime);
		}
	}

	//! BGM停止
	public void StopBGM(float fadeTime = 1f) {
		// Stops whichever channel the last play used and leaves no channel marked as current.
		_bgmManager.Stop(fadeTime);
	}

	//! BGM上書き
	public bool OverBGM(int soundLabel, float fadeTime = 1f) {
		// Unlike PlayBGM, this does no label range check before mapping the label to a bundle ID.
		DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
		
		// The current track keeps playing silently after its fade-out, so that RetrunBGM can bring
		// it back.
		return _bgmManager.OverBGM(soundLabelAccessor.get_assetBundleFileID(soundLabel), fadeTime);
	}

	//! BGM戻す
	public bool RetrunBGM(float fadeTime = 1f) {
		// Reverses OverBGM: the overlay channel is stopped and the previous one fades back up to
		// its original volume.
		return _bgmManager.RetrunBGM(fadeTime);
	}

	//! BGM再生チェック
	public bool IsPlayBGM(int ch) {
		return _bgmManager.IsPlaying(ch);
	}

	//! Voice再生
	public bool PlayVoice(string filePath) {
		return _voiceManager.Play(filePath);
	}

	//! Voice再生
	public bool PlayVoice(int soundLabel) {
		// Accepts labels 113 through 2117; the path-based overload above takes any path.
		if (112 >= soundLabel || 2118 <= soundLabel) {
			return false;
		}

		DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;

		return _voiceManager.Play(soundLabelAccessor.get_assetBundleFileID(soundLabel));
	}
	
	//! Voice停止
	public void StopVoice(float fadeTime = 1f) {
		// IsPlaying also counts a voice that is loading or queued, so a stop is requested in those
		// states too.
		if (true == _voiceManager.IsPlaying()) {
			_voiceManager.Stop(fadeTime);
		}
	}

	//! Voice再生チェック
	public bool IsPlayVoice() {
		return _voiceManager.IsPlaying();
	}




	#region profile
	/// <summary>
	/// Holds the channel logic shared by BGM and voice. Each channel is one AudioFileHandle slot
	/// plus one task key, and all loading, fading and unloading run as TaskWorker coroutines that
	/// write back into those slots.
	/// </summary>
	private class AudioManager : TBmonoBehaviour
	{
		/// <summary>
		/// Per-channel state: the loaded bundle handle, the instantiated sound object, its
		/// AudioSource and the volume the prefab came with, which fade-ins use as their target.
		/// </summary>
		[System.Serializable]
		internal class AudioFileHandle
		{
			public AssetBundleFileHandle	_abfHandle      ;
			public GameObject				_soundObj       ;
			public AudioSource				_audioSource    ;
			public float					_originalVolume ;

			public AudioFileHandle()
			{
				_abfHandle		= null;
				_soundObj		= null;
				_audioSource	= null;
				_originalVolume	= 0.0f;
			}
		}

		[SerializeField] internal AudioFileHandle[]		_audioFileHandles	;
		[SerializeField] internal AudioMixerGroup		_audioMixerGroup	;
		/// <summary>
		/// One TaskWorker key per channel. It is nonzero while a play, stop or fade task for that
		/// channel runs and is reset to 0 by the coroutine when it finishes, and OverBGM and
		/// RetrunBGM use these keys to wait until the channels are idle.
		/// </summary>
		internal uint[]									_taskKeys			;

		/// <summary>
		/// Lock object used around the busy checks and flag updates that several coroutines read
		/// and write.
		/// </summary>
		protected readonly object						_runningObj			= new object();

		/// <summary>
		/// -1 means there is no current channel. Crossfade play advances it -1, 0, 1, 0, and over
		/// and return toggle it between 0 and 1.
		/// </summary>
		private int										_playCH				= -1;		// 再生中CH

		
		// Accessor
		//--------------------
		internal AudioMixerGroup audioMixerGroup {
			set { _audioMixerGroup = value; }
		}

		// Virtual method.
		//--------------------------------------------------
		internal virtual bool Initialize(int numOfAudio) {
			// AudioFileHandle配列確保
			_audioFileHandles = new AudioFileHandle[numOfAudio];
			// Task keys start at 0, meaning no task is running on any channel.
			_taskKeys = new uint[numOfAudio];
			for (int iCount = 0; iCount < _taskKeys.Length; ++iCount) {
				_taskKeys[iCount] = 0;
			}

			// AudioFileHandle初期化
			for (int iCount = 0; iCount < _audioFileHandles.Length; ++iCount) {
				_audioFileHandles[iCount] = new AudioFileHandle();
			}

			return true;
		}
		
		// Play.
		//--------------------------------------------------
		internal bool Play(int assetBundleLabel, int ch) {
			// 範囲内かどうかチェック
			if (_audioFileHandles.Length <= ch) {
				// Rejects channel indices at or past the slot count.
				return false;
			}
			// 空いてるかチェック
			if (null != _audioFileHandles[ch]._abfHandle) {
				// A channel counts as taken while it holds a bundle handle, and StopCoroutine
				// clears that handle only after the bundle has fully unloaded.
				return false;
			}
			// Recording the channel makes a later crossfade PlayBGM or StopBGM(fadeTime) act
			// relative to it.
			_playCH = ch;

			// ファイルパスを取得
			string filePath = TBsingleton<AssetBundleFileManager>.Instance.GetFilePath(assetBundleLabel);

			// The task key is not stored, so this load does not hold back OverBGM or RetrunBGM.
			TBsingleton<TaskWorker>.Instance.AddTask(LoadSetupCoroutine(ch, filePath), false);

			return true;
		}

		internal bool Play(string filePath, int ch) {
			// 範囲内かどうかチェック
			if (_audioFileHandles.Length <= ch) {
				return false;
			}
			// 空いてるかチェック
			if (null != _audioFileHandles[ch]._abfHandle) {
				return false;
			}
			_playCH = ch;

			TBsingleton<TaskWorker>.Instance.AddTask(LoadSetupCoroutine(ch, filePath), false);

			return true;
		}

		/// <summary>
		/// Loads the bundle by path, instantiates its GameObject under this manager and starts its
		/// AudioSource at the prefab volume, with no fade.
		/// </summary>
		private	IEnumerator		LoadSetupCoroutine(int ch, string filePath) {
			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];

			audioFileHandle._abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(filePath, true);
			AssetBundleFileHandle	handle = audioFileHandle._abfHandle;

			while(!handle.isLoaded()) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			var obj = handle.GetAsset< GameObject > ();
			audioFileHandle._soundObj = Instantiate(obj) as GameObject;
			audioFileHandle._soundObj.name = gameObject.name + " " + obj.name;
			audioFileHandle._soundObj.transform.parent = gameObject.transform;
			audioFileHandle._soundObj.transform.localPosition = Vector3.zero;

			// 音声再生
			audioFileHandle._audioSource = audioFileHandle._soundObj.GetComponent<AudioSource>();
			audioFileHandle._originalVolume = audioFileHandle._audioSource.volume;
			// A source that is already playing when instantiated is left as it is, including its
			// own mixer group.
			if (false == audioFileHandle._audioSource.isPlaying) {
				audioFileHandle._audioSource.outputAudioMixerGroup = _audioMixerGroup;
				audioFileHandle._audioSource.PlayDelayed(0f);
			}
		}

		// Stop.
		//--------------------------------------------------
		internal void Stop(int ch, float fadeTime)
		{
			// Negative channels, such as a _playCH of -1 after a stop, are ignored. The stop
			// task's key replaces the channel's key.
			if( 0 <= ch ){
				_taskKeys[ch] = TBsingleton<TaskWorker>.Instance.AddTask(StopCoroutine(ch, fadeTime), false);
			}
		}

		// IsPlay.
		//--------------------------------------------------
		internal bool IsPlaying(int ch) {
			// 範囲内かどうかチェック
			if (_audioFileHandles.Length <= ch) {
				return false;
			}

			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];
			// 再生状態かどうかチェック
			if (null == audioFileHandle._audioSource) {
				return false;
			}

			return audioFileHandle._audioSource.isPlaying;
		}


		// BGM Play.
		//--------------------------------------------------
		internal bool Play(int assetBundleLabel, bool cross, float fadeTime)
		{
			int backCH = _playCH;
			// From -1 the new track goes to 0, from 0 to 1 and from 1 back to 0, so consecutive
			// plays alternate between two slots.
			_playCH = _playCH == 1 ? 0 : _playCH + 1;

			if (0 <= backCH) {
				// 再生しているBGMをクロスフェードする場合
				float fadeTimeTmp = cross == true ? fadeTime : 0; 
				// When cross is false the fade time becomes 0, which StopCoroutine turns into
				// 0.0001 s, so the old track is cut on the next frame.
				_taskKeys[backCH] = TBsingleton<TaskWorker>.Instance.AddTask(StopCoroutine(backCH, fadeTimeTmp), false);
			}
			// PlayCoroutine waits until the target slot is free, so if that slot is still fading
			// out from an earlier switch, the new load starts only after that stop finishes.
			_taskKeys[_playCH] = TBsingleton<TaskWorker>.Instance.AddTask(PlayCoroutine(_playCH, assetBundleLabel, fadeTime), false);

			return true;
		}

		// BGM Stop.
		//--------------------------------------------------
		internal bool Stop(float fadeTime)
		{
			// Stop(int, float) skips negative channels, so calling this with no current track only
			// resets _playCH.
			int ch = _playCH;

			Stop(ch, fadeTime);

			_playCH = -1;

			return true;
		}

		// BGM Over.
		//--------------------------------------------------
		internal bool OverBGM(int assetBundleLabel, float fadeTime) {
			// available turns true if any channel has no running task. OverCoroutine itself then
			// waits until all channels are idle.
			bool available = false;
			for(int iCount = 0; iCount < _taskKeys.Length; ++iCount) {
				if(0 == _taskKeys[iCount]) {
					available = true;
				}				
			}
			if(false == available) {
				return false;
			}
			
			// The over task's own key is not stored, so a second OverBGM can be queued while the
			// first is still waiting.
			TBsingleton<TaskWorker>.Instance.AddTask(OverCoroutine(assetBundleLabel, fadeTime), false);
			
			return true;
		}


		// BGM Return.
		//--------------------------------------------------
		internal bool RetrunBGM(float fadeTime = 1f) {
			bool available = false;
			for(int iCount = 0; iCount < _taskKeys.Length; ++iCount) {
				if(0 == _taskKeys[iCount]) {
					available = true;
				}				
			}
			if(false == available) {
				return false;
			}
			
			TBsingleton<TaskWorker>.Instance.AddTask(RetrunCoroutine(fadeTime), false);
			
			return true;
		}

		
		// BGM Over Coroutine.
		//--------------------------------------------------
		private		IEnumerator		OverCoroutine(int assetBundleLabel, float fadeTime) {
			// Waits until every channel's task key is 0, so the switch never overlaps a play, stop
			// or fade that is still in progress.
			for(int iCount = 0; iCount < _taskKeys.Length; ++iCount) {
				while(0 != _taskKeys[iCount]) {
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}

			int			backCH = _playCH;
			// XOR with 1 toggles between the two slots: from current 0 the overlay goes on 1, and
			// from current 1 it goes on 0.
			_playCH = _playCH ^ 1;
			// BackCoroutine only lowers the old channel to silence; its AudioSource keeps playing
			// and its bundle stays loaded for RetrunCoroutine.
			_taskKeys[backCH] = TBsingleton<TaskWorker>.Instance.AddTask(BackCoroutine(backCH, fadeTime), false);

			_taskKeys[_playCH] = TBsingleton<TaskWorker>.Instance.AddTask(PlayCoroutine(_playCH, assetBundleLabel, fadeTime), false);
		}

		
		// BGM Return Coroutine.
		//--------------------------------------------------
		private		IEnumerator		RetrunCoroutine(float fadeTime) {
			for(int iCount = 0; iCount < _taskKeys.Length; ++iCount) {
				while(0 != _taskKeys[iCount]) {
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}
			
			int			stopCH = _playCH;
			// The overlay is on the current channel, and after the toggle _playCH points back at
			// the silenced original track.
			_playCH = _playCH ^ 1;
			_taskKeys[stopCH] = TBsingleton<TaskWorker>.Instance.AddTask(StopCoroutine(stopCH, fadeTime), false);
			
			// ForwardCoroutine fades the original track back up, and it relies on that channel
			// still holding the AudioSource it had before OverBGM.
			_taskKeys[_playCH] = TBsingleton<TaskWorker>.Instance.AddTask(ForwardCoroutine(_playCH, fadeTime), false);
		}


		// BGM Coroutine.
		//--------------------------------------------------
		private IEnumerator PlayCoroutine(int ch, int abLabel, float fadeTime) {
			// Loads a BGM bundle by file ID into a channel, starts it at volume 0 and fades it up
			// to the prefab's own volume.
			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];

			// 再生中でなければ読み込み開始
			bool isProcessing = false;
			lock (_runningObj){
				// A channel is busy while its AudioSource or bundle handle is set. StopCoroutine
				// clears both, so a new load waits for the previous stop to release the slot.
				isProcessing = (null == audioFileHandle._audioSource && null == audioFileHandle._abfHandle) ? false : true;
			}
			// Rechecked under the lock once per frame until the slot is free.
			while (isProcessing) {
				yield return TBUnityUtility.WaitForEndOfFrame;
				lock (_runningObj){
					isProcessing = (null == audioFileHandle._audioSource && null == audioFileHandle._abfHandle) ? false : true;
				}
			}
			audioFileHandle._abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(abLabel);
			AssetBundleFileHandle	handle = audioFileHandle._abfHandle;

			while(!handle.isLoaded()) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			var obj = handle.GetAsset<GameObject>();
			audioFileHandle._soundObj = Instantiate(obj) as GameObject;
			audioFileHandle._soundObj.name = gameObject.name + " " + obj.name;
			audioFileHandle._soundObj.transform.parent = gameObject.transform;
			audioFileHandle._soundObj.transform.localPosition = Vector3.zero;

			// 音声再生
			audioFileHandle._audioSource = audioFileHandle._soundObj.GetComponent<AudioSource>();
			audioFileHandle._originalVolume = audioFileHandle._audioSource.volume;
			// The prefab's volume is kept as the target, and the source starts muted so that the
			// fade-in begins from silence.
			float		toVolume = audioFileHandle._originalVolume;
			audioFileHandle._audioSource.volume = 0f;
			audioFileHandle._audioSource.outputAudioMixerGroup = _audioMixerGroup;
			audioFileHandle._audioSource.PlayDelayed(0f);

			// フェードイン
			float		volume = 0.0f;
			// Fade times are converted to milliseconds. Zero or negative values become 0.1 ms, so
			// the first frame already reaches the target.
			float		fadeTimeMs = (0f >= fadeTime ? 0.0001f : fadeTime) * 1000;
			float		elapsedTime = 0f;
			// volume rises as elapsed/fadeTime on a 0..1 scale and is capped at the target. With
			// fadeTime 1 s and a prefab volume of 0.8, it reaches 0.8 after 800 ms and the loop
			// ends, and a target of 0 skips the loop.
			while(volume < toVolume) {
				elapsedTime += Time.deltaTime * 1000.0f;
				elapsedTime = fadeTimeMs < elapsedTime ? fadeTimeMs : elapsedTime;
				volume = elapsedTime / fadeTimeMs;
				volume = volume <= toVolume ? volume : toVolume;
				audioFileHandle._audioSource.volume = volume;

				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			// Clearing the key marks the channel idle for OverBGM, RetrunBGM and their waits.
			_taskKeys[ch] = 0;
		}

		/// <summary>
		/// Fades a channel out, stops it, destroys its sound object and unloads its bundle, then
		/// frees the slot. On an empty slot it only clears the state.
		/// </summary>
		private		IEnumerator		StopCoroutine(int ch, float fadeTime) {
			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];

			// フェードアウト
			if (null != audioFileHandle._audioSource) {
				if (audioFileHandle._audioSource.isPlaying) {
					// Fade-out starts from the current volume, not the prefab volume, so a channel
					// already silenced by BackCoroutine ends on the first frame.
					float		fromVolume = audioFileHandle._audioSource.volume;
					float		volume = fromVolume;
					float		fadeTimeMs = (0f >= fadeTime ? 0.0001f : fadeTime) * 1000;
					if (0 == fadeTimeMs) {
						volume = 0;
					}
					float		elapsedTime = 0f;
					// The volume ramps down linearly: from 0.8 with fadeTime 0.5 s, it is 0.4
					// after 250 ms and reaches 0 at 500 ms, which ends the loop.
					while (0.0f < volume) {
						elapsedTime += Time.deltaTime * 1000.0f;
						elapsedTime = fadeTimeMs < elapsedTime ? fadeTimeMs : elapsedTime;
						volume = fromVolume * (fadeTimeMs - elapsedTime) / fadeTimeMs;
						volume = 0f > volume ? 0f : volume;
						audioFileHandle._audioSource.volume = volume;

						yield return TBUnityUtility.WaitForEndOfFrame;
					}
				}

				audioFileHandle._audioSource.Stop();
			}
			// Clearing the source under the lock is one half of the free-slot condition that
			// PlayCoroutine polls; the other half is the bundle handle cleared below.
			lock (_runningObj){
				audioFileHandle._audioSource = null;
			}
			if (null != audioFileHandle._soundObj) {
				Destroy(audioFileHandle._soundObj);
			}
			audioFileHandle._soundObj = null;

			// バンドル解放待ち
			if (null != audioFileHandle._abfHandle) {
				TBsingleton<AssetBundleFileManager>.Instance.Unload(audioFileHandle._abfHandle);

				// 1フレーム待たないと解放されない為、待ち
				yield return TBUnityUtility.WaitForEndOfFrame;
				// Waits until the bundle manager reports the handle fully unloaded before the slot
				// is released.
				while (AssetBundleFileHandle.State.UNLOADED != audioFileHandle._abfHandle.state) {
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
			}
			audioFileHandle._abfHandle = null;
			// Only now does the channel count as idle for the over and return waits.
			_taskKeys[ch] = 0;
		}

		/// <summary>
		/// Fades a channel to 0 without stopping its source or unloading its bundle, which leaves
		/// it ready for ForwardCoroutine. The channel must hold an AudioSource.
		/// </summary>
		private		IEnumerator		BackCoroutine(int ch, float fadeTime) {
			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];

			// フェードアウト
			float		fromVolume = audioFileHandle._audioSource.volume;
			float		volume = fromVolume;
			float		fadeTimeMs = (0f >= fadeTime ? 0.0001f : fadeTime) * 1000;
			float		elapsedTime = 0f;
			while (0.0f < volume) {
				elapsedTime += Time.deltaTime * 1000.0f;
				elapsedTime = fadeTimeMs < elapsedTime ? fadeTimeMs : elapsedTime;
				volume = fromVolume * (fadeTimeMs - elapsedTime) / fadeTimeMs;
				volume = 0f > volume ? 0f : volume;
				audioFileHandle._audioSource.volume = volume;

				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			_taskKeys[ch] = 0;
		}
		
		/// <summary>
		/// Fades a silenced channel back up to its recorded original volume. volume is recomputed
		/// as elapsed/fadeTime without regard to the start value, which matches the 0 that
		/// BackCoroutine leaves.
		/// </summary>
		private		IEnumerator		ForwardCoroutine(int ch, float fadeTime) {
			AudioFileHandle	audioFileHandle = _audioFileHandles[ch];

			// フェードイン
			float		toVolume = audioFileHandle._originalVolume;
			float		volume = audioFileHandle._audioSource.volume;
			float		fadeTimeMs = (0f >= fadeTime ? 0.0001f : fadeTime) * 1000;
			float		elapsedTime = 0f;
			while(volume < toVolume) {
				elapsedTime += Time.deltaTime * 1000.0f;
				elapsedTime = fadeTimeMs < elapsedTime ? fadeTimeMs : elapsedTime;
				volume = elapsedTime / fadeTimeMs;
				volume = volume <= toVolume ? volume : toVolume;
				audioFileHandle._audioSource.volume = volume;

				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			_taskKeys[ch] = 0;
		}
	}
	/// <summary>
	/// Adds nothing to AudioManager, so BGM uses the channel, crossfade and over/return logic
	/// unchanged.
	/// </summary>
	private class BGMManager : AudioManager
	{
	}

	/// <summary>
	/// Keeps one entry per loaded sound-effect bundle, keyed by bundle label, in which each
	/// AudioSource of the bundle's object is bound to a sound label. Play, stop and query calls
	/// resolve a label to a bundle through the SoundLabel table and then look it up in these maps.
	/// </summary>
	private		class	SEManager : TBmonoBehaviour
	{
		/// <summary>
		/// Per-bundle state: the bundle handle, its instantiated object and the map from sound
		/// label to that object's AudioSources.
		/// </summary>
		[System.Serializable]
		private class SEFileHandle
		{
			public AssetBundleFileHandle				_abfHandle;
			public GameObject							_seFileObj = null;						// SEファイル
			public Dictionary< int, AudioSource >		_seSource = new Dictionary< int , AudioSource > ();		// AudioSource参照リスト
		}

		[SerializeField] private AudioMixerGroup							_audioMixerGroup = null;						// オーディオ・ミキサー参照
		/// <summary>
		/// Key under which the built-in file is stored in _seFiles, and the file that labels with
		/// no assigned bundle fall back to.
		/// </summary>
		[SerializeField] private const int									SEBUILDINFILE = 1;								// SE固定IDファイル
		private const int													ASSETBUNDLE_UNKNOWN = 216;						// 未アサインのバンドルID
		/// <summary>
		/// An entry exists as soon as a load starts, before its sources are registered.
		/// </summary>
		[SerializeField] private Dictionary< int, SEFileHandle >			_seFiles = new Dictionary< int , SEFileHandle > ();		// SEファイルハンドル

		
		
		// Accessor
		//--------------------
		internal AudioMixerGroup audioMixerGroup {
			set { _audioMixerGroup = value; }
		}
		
		
		// Public method.
		//--------------------------------------------------
		// ファイル読み込み
		internal bool LoadSEFile(int assetBundleLabel) {
			SEFileHandle seFileHandle = new SEFileHandle();
			
			seFileHandle._abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(assetBundleLabel);
			// A null handle means nothing is registered for this label.
			if (null == seFileHandle._abfHandle) {
				return false;
			}
			// Dictionary.Add throws on a label that is already present, so a label must be
			// unloaded before it is loaded again.
			_seFiles.Add(assetBundleLabel, seFileHandle);


			// SE情報読み込み
			TBsingleton<TaskWorker>.Instance.AddTask(LoadSetupCoroutine(assetBundleLabel), false);

			return true;
		}

		// 組み込みファイル読み込み
		internal bool LoadSEBuildInFile() {
			return LoadSEFile(AssetBundleFileConfig._seBuildIn);
		}

		// ファイル読み込み
		private bool LoadSEFile(string fileName) {
			SEFileHandle seFileHandle = new SEFileHandle();
			
			seFileHandle._abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(fileName, true);
			if (null == seFileHandle._abfHandle) {
				return false;
			}
			// Whatever the path, the file is registered under SEBUILDINFILE, so this overload
			// holds only one file at a time.
			_seFiles.Add(SEBUILDINFILE, seFileHandle);


			// SE情報読み込み
			TBsingleton<TaskWorker>.Instance.AddTask(LoadSetupCoroutine(SEBUILDINFILE), false);

			return true;
		}

		// ファイル解放
		internal void UnloadSEFile(int assetBundleLabel) {
			SEFileHandle seFileHandle;
			bool getRetVal = _seFiles.TryGetValue(assetBundleLabel, out seFileHandle);
			// Unknown labels are ignored.
			if (false == getRetVal) {
				return;
			}
			
			if (null != seFileHandle._seFileObj) {
				GameObject.Destroy(seFileHandle._seFileObj);
			}
			seFileHandle._seFileObj = null;
			// Releases the bundle through the stored handle, unlike the built-in unload, which
			// goes by the configured name.
			TBsingleton<AssetBundleFileManager>.Instance.Unload(seFileHandle._abfHandle);
			seFileHandle._abfHandle = null;

			_seFiles[assetBundleLabel] = seFileHandle;
			// Removing the entry makes IsLoadSEFile false and lets the label be loaded again.
			_seFiles.Remove(assetBundleLabel);
		}

		// 組み込みファイル解放
		internal void UnloadSEBuildInFile() {
			SEFileHandle seFileHandle;
			bool getRetVal = _seFiles.TryGetValue(SEBUILDINFILE, out seFileHandle);
			if (false == getRetVal || null == seFileHandle) {
				return;
			}
			
			if (null != seFileHandle._seFileObj) {
				GameObject.Destroy(seFileHandle._seFileObj);
			}
			seFileHandle._seFileObj = null;
			// Unloads by the configured built-in name rather than by the stored handle.
			TBsingleton<AssetBundleFileManager>.Instance.Unload(AssetBundleFileConfig._seBuildIn, true);
			seFileHandle._abfHandle = null;

			// The entry is kept with its object cleared, so IsLoadSEBuildInFile reports false
			// afterwards while the key stays registered.
			_seFiles[SEBUILDINFILE] = seFileHandle;
		}

		// SEファイルが読み込み済みかチェック
		internal bool IsLoadSEFile(int assetBundleLabel) {
			SEFileHandle seFileHandle;
			if (false == _seFiles.TryGetValue(assetBundleLabel, out seFileHandle)) {
				return false;
			}
			
			if (null == seFileHandle) {
				return false;
			}

			if (null == seFileHandle._seFileObj) {
				return false;
			}

			AudioSource[] seAudioSources = seFileHandle._seFileObj.GetComponents< AudioSource > ();
			// Setup registers one label per AudioSource, so equal counts mean the registration
			// loop has finished.
			return seFileHandle._seSource.Count == seAudioSources.Length;
		}

		// 組み込みSEファイルが読み込み済みかチェック
		internal bool IsLoadSEBuildInFile() {
			return IsLoadSEFile(SEBUILDINFILE);
		}

		
		// SE再生
		internal void Play(int soundLabel) {
			// サウンドラベルからバンドルID取得
			DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
			// When the table accessor is missing, or the label's bundle is the unassigned ID, the
			// built-in file is used instead.
			int							assetBundleLabel = soundLabelAccessor == null ? ASSETBUNDLE_UNKNOWN : soundLabelAccessor.get_assetBundleFileID(soundLabel);
			if (ASSETBUNDLE_UNKNOWN == assetBundleLabel) {
				// 対象バンドルがアサインされてない場合は、組み込みIDの再生を試みる
				assetBundleLabel = SEBUILDINFILE;
			}

			// サウンドラベルからAudioSource取得し再生
			_seFiles[assetBundleLabel]._seSource[soundLabel].Play();
		}

		// SE再生チェック
		internal bool IsPlay(int soundLabel) {
			// サウンドラベルからバンドルID取得
			DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
			// Same bundle lookup as Play. Only a missing file returns false, while a label the
			// file did not register is looked up with the indexer.
			int							assetBundleLabel = soundLabelAccessor == null ? ASSETBUNDLE_UNKNOWN : soundLabelAccessor.get_assetBundleFileID(soundLabel);
			if (ASSETBUNDLE_UNKNOWN == assetBundleLabel) {
				// 対象バンドルがアサインされてない場合は、組み込みIDの再生を試みる
				assetBundleLabel = SEBUILDINFILE;
			}

			SEFileHandle seFileHandle;
			if (false == _seFiles.TryGetValue(assetBundleLabel, out seFileHandle)) {
				return false;
			}
			
			return seFileHandle._seSource[soundLabel].isPlaying;
		}

		// SE停止
		internal void Stop(int soundLabel)
		{
			// サウンドラベルからバンドルID取得
			DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
			// Same bundle lookup as Play, and both lookups use the indexer, so the file and the
			// label must both be registered.
			int							assetBundleLabel = soundLabelAccessor == null ? ASSETBUNDLE_UNKNOWN : soundLabelAccessor.get_assetBundleFileID(soundLabel);
			if (ASSETBUNDLE_UNKNOWN == assetBundleLabel) {
				// 対象バンドルがアサインされてない場合は、組み込みIDの停止を試みる
				assetBundleLabel = SEBUILDINFILE;
			}

			// サウンドラベルからAudioSource取得し停止
			_seFiles[assetBundleLabel]._seSource[soundLabel].Stop();
		}
		
		/// <summary>
		/// Waits for the bundle and finds the first table row whose bundle ID matches this file. It
		/// then instantiates the file's object and binds its AudioSources to consecutive labels,
		/// starting at that row index.
		/// </summary>
		private		IEnumerator		LoadSetupCoroutine(int assetBundleLabel) {
			SEFileHandle	seFileHandle = _seFiles[assetBundleLabel];
			AssetBundleFileHandle	handle = seFileHandle._abfHandle;
			
			while(!handle.isLoaded()) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// Default first label when the accessor is missing or no row matches.
			int startSoundLabel = 1;

			DBaccessor.SoundLabel_accessor	soundLabelAccessor = TBsingleton<TBDBManager>.Instance._soundLabelAccessor;
			if (null != soundLabelAccessor) {
				// Row indices are used directly as sound labels, and the first matching row wins.
				for (ulong iCount = 0; iCount < soundLabelAccessor.GetSize(); ++iCount) {
					if (assetBundleLabel == soundLabelAccessor.get_assetBundleFileID((int)iCount)) {
						startSoundLabel = (int)iCount;
						break;
					}
				}
			}

			GameObject	seObj = handle.GetAsset< GameObject > ();
			seFileHandle._seFileObj = Instantiate(seObj) as GameObject;
			seFileHandle._seFileObj.name = "SE " + seObj.name;
			seFileHandle._seFileObj.transform.parent = gameObject.transform;
			seFileHandle._seFileObj.transform.localPosition = Vector3.zero;

			// Sources are taken in component order: if the first matching row is 12 and the object
			// has 5 AudioSources, they become labels 12 through 16.
			AudioSource[] audioSources = seFileHandle._seFileObj.GetComponents< AudioSource > ();
			for (int iCount = 0; iCount < audioSources.Length; ++iCount) {
				// A source that already routes to a mixer group keeps it; only unrouted sources go
				// to the SE group.
				if (null == audioSources[iCount].outputAudioMixerGroup) {
					audioSources[iCount].outputAudioMixerGroup = _audioMixerGroup;
				}
				seFileHandle._seSource.Add(startSoundLabel + iCount, audioSources[iCount]);
			}
		}








		/// <summary>
		/// Fire-and-forget playback, where the task owns the bundle and the object and cleans up
		/// both when the sound ends.
		/// </summary>
		internal void PlayInstantSE(string filePath) {
			TBsingleton<TaskWorker>.Instance.AddTask(PlayInstantCoroutine(filePath), false);
		}

		private		IEnumerator		PlayInstantCoroutine(string filePath) {
			AssetBundleFileHandle	abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(filePath, true);

			while(!abfHandle.isLoaded()) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			var obj = abfHandle.GetAsset< GameObject > ();
			GameObject seObj = Instantiate(obj) as GameObject;
			seObj.name = "SE " + obj.name;
			seObj.transform.parent = gameObject.transform;
			seObj.transform.localPosition = Vector3.zero;

			// 音声再生
			AudioSource audioSource = seObj.GetComponent<AudioSource>();
			audioSource.outputAudioMixerGroup = _audioMixerGroup;
			// The object is destroyed and the bundle unloaded only after isPlaying turns false, so
			// a looping source keeps both alive.
			audioSource.PlayDelayed(0f);

			// 再生終了待ち
			while (true == audioSource.isPlaying) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// 再生終了後はGameObject削除
			Destroy(seObj);
			seObj = null;

			// バンドル解放待ち
			TBsingleton<AssetBundleFileManager>.Instance.Unload(abfHandle as AssetBundleFileHandle);

			// The task ends once the bundle manager reports the handle unloaded.
			while (AssetBundleFileHandle.State.UNLOADED != abfHandle.state) {
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
		}
	}

	/// <summary>
	/// Plays voices one at a time on channel 0. Play enqueues a path and starts a single
	/// PlayCoroutine task if none is alive, and that task plays the queued paths in order and
	/// cleans up after each one. Stop only sets a request flag that the task acts on.
	/// </summary>
	private class VoiceManager : AudioManager
	{
		/// <summary>
		/// True from Play until the task finishes cleaning up a voice, so IsPlaying also covers
		/// loading.
		/// </summary>
		private bool							_preparing		= false;		// サウンド準備中
		/// <summary>
		/// Mirrors the queue length after each enqueue and dequeue.
		/// </summary>
		[SerializeField] private int			_voiceQueueCount = 0;			// ボイス待機キュー
		/// <summary>
		/// Read by PlayCoroutine on every frame while a voice plays, and cleared after the fade-out
		/// and stop.
		/// </summary>
		private bool							_stopRequest	= false;		// 停止リクエスト
		/// <summary>
		/// Fade time for the next requested stop, written by Stop.
		/// </summary>
		private float							_fadeTime		= 0;			// フェード時間

		private Queue< string > _voiceQueue = new Queue< string > ();	// ボイスキュー


		// public methods

		// Low Level.
		internal bool Play(int assetBundleLabel) 
		{
			// A stale stop request is cleared first. A fresh one with zero fade is set only when a
			// voice is playing or preparing, so the current voice is cut before the new one plays.
			lock (_runningObj) {
				_stopRequest = false;
				if (true == IsPlaying()){
					// _voiceManager is typed VoiceManager, so Stop here resolves to
					// VoiceManager.Stop(float), which only sets the request flag, rather than the
					// base-class BGM stop.
					Stop(0f);
				}
			}

			lock (_runningObj) {
				_preparing = true;
				string filePath = TBsingleton<AssetBundleFileManager>.Instance.GetFilePath(assetBundleLabel);
				_voiceQueue.Enqueue(filePath);
				_voiceQueueCount = _voiceQueue.Count;
				// Only one playback task runs at a time; if task 0 is still alive, it picks up the
				// new path from the queue.
				if (false == TBsingleton<TaskWorker>.Instance.IsAlive(_taskKeys[0])) {
					_taskKeys[0] = TBsingleton<TaskWorker>.Instance.AddTask(PlayCoroutine(), false);
				}
			}

			return true;
		}

		/// <summary>
		/// Same flow as Play(int), with the path given directly.
		/// </summary>
		internal bool Play(string filePath) 
		{ 
			lock (_runningObj) {
				_stopRequest = false;
				if (true == IsPlaying()){
					Stop(0f);
				}
			}

			lock (_runningObj) {
				_preparing = true;
				_voiceQueue.Enqueue(filePath);
				_voiceQueueCount = _voiceQueue.Count;
				if (false == TBsingleton<TaskWorker>.Instance.IsAlive(_taskKeys[0])) {
					_taskKeys[0] = TBsingleton<TaskWorker>.Instance.AddTask(PlayCoroutine(), false);
				}
			}

			return true;
		}

		private IEnumerator PlayCoroutine() {
			// The loop continues while paths remain queued, and the check is repeated under the
			// lock after each voice.
			bool	bIsLoop = 0 == _voiceQueue.Count ? false : true;
			while (true == bIsLoop) {
				lock (_runningObj) {
					_preparing = true;
				}

				// パス取得
				string		filePath = _voiceQueue.Dequeue();
				_voiceQueueCount = _voiceQueue.Count;

				AudioFileHandle	audioFileHandle = _audioFileHandles[0];

				// 再生中でなければ読み込み開始
				audioFileHandle._abfHandle = TBsingleton<AssetBundleFileManager>.Instance.Load(filePath, true);
				AssetBundleFileHandle	handle = audioFileHandle._abfHandle;
				// On load failure the task ends at once after clearing preparing. Paths still
				// queued are picked up by the task that the next Play starts.
				if (true == handle.isLoadFailed()) {
					lock (_runningObj) {
						_preparing = false;
					}

					yield break;
				}

				while(!handle.isLoaded()) {
					if (true == handle.isLoadFailed()) {
						lock (_runningObj) {
							_preparing = false;
						}

						yield break;
					}

					yield return TBUnityUtility.WaitForEndOfFrame;
				}

				var obj = handle.GetAsset< GameObject > ();
				audioFileHandle._soundObj = Instantiate(obj) as GameObject;
				audioFileHandle._soundObj.name = gameObject.name + " " + obj.name;
				audioFileHandle._soundObj.transform.parent = gameObject.transform;
				audioFileHandle._soundObj.transform.localPosition = Vector3.zero;

				// 音声再生
				audioFileHandle._audioSource = audioFileHandle._soundObj.GetComponent<AudioSource>();
				audioFileHandle._originalVolume = audioFileHandle._audioSource.volume;
				// A source that is already playing from its prefab keeps its own routing.
				if (false == audioFileHandle._audioSource.isPlaying) {
					audioFileHandle._audioSource.outputAudioMixerGroup = _audioMixerGroup;
					audioFileHandle._audioSource.PlayDelayed(0f);
				}

				// Checks once per frame whether the voice has ended or a stop has been requested.
				while (null != audioFileHandle._audioSource) {
					// 停止要求があった場合
					bool	bStopReq = false;
					lock (_runningObj) {
						bStopReq = _stopRequest;
					}
					if (true == bStopReq) {
						if (true == audioFileHandle._audioSource.isPlaying) {
							// フェードアウト
							float		fromVolume = audioFileHandle._audioSource.volume;
							float		volume = fromVolume;
							// Same millisecond fade as the BGM stop. A zero or negative fade
							// becomes 0.1 ms, so Play's Stop(0f) silences the voice on the next
							// frame.
							float		fadeTimeMs = (0f >= _fadeTime ? 0.0001f : _fadeTime) * 1000;
							if (0 == fadeTimeMs) {
								volume = 0;
							}
							float		elapsedTime = 0f;
							while (0.0f < volume) {
								// Ends the fade early if the voice finishes on its own.
								if (false == audioFileHandle._audioSource.isPlaying) {
									break;
								}
								elapsedTime += Time.deltaTime * 1000.0f;
								elapsedTime = fadeTimeMs < elapsedTime ? fadeTimeMs : elapsedTime;
								volume = fromVolume * (fadeTimeMs - elapsedTime) / fadeTimeMs;
								volume = 0f > volume ? 0f : volume;
								audioFileHandle._audioSource.volume = volume;

								yield return TBUnityUtility.WaitForEndOfFrame;
							}

							audioFileHandle._audioSource.Stop();
						}

						lock (_runningObj) {
							_stopRequest = false;
						}
					}

					// A voice that ended naturally or was stopped breaks out to cleanup.
					if (false == audioFileHandle._audioSource.isPlaying) {
						break;
					}
					yield return TBUnityUtility.WaitForEndOfFrame;
				}
				// Cleanup follows StopCoroutine: stop the source, drop it, destroy the object,
				// unload the bundle and wait for UNLOADED.
				if (null != audioFileHandle._audioSource) {
					audioFileHandle._audioSource.Stop();
				}
				audioFileHandle._audioSource = null;
				if (null != audioFileHandle._soundObj) {
					Destroy(audioFileHandle._soundObj);
				}
				audioFileHandle._soundObj = null;

				// バンドル解放待ち
				if (null != audioFileHandle._abfHandle) {
					TBsingleton<AssetBundleFileManager>.Instance.Unload(audioFileHandle._abfHandle);

					// 1フレーム待たないと解放されない為、待ち
					yield return TBUnityUtility.WaitForEndOfFrame;
					while (AssetBundleFileHandle.State.UNLOADED != audioFileHandle._abfHandle.state) {
						yield return TBUnityUtility.WaitForEndOfFrame;
					}
				}
				audioFileHandle._abfHandle = null;

				// preparing and the decision to continue are set together under the lock; key 0 is
				// reset only when the queue is empty and the task is about to end.
				lock (_runningObj) {
					_preparing = false;
					bIsLoop = 0 == _voiceQueue.Count ? false : true;
					if (false == bIsLoop) {
						_taskKeys[0] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Stops nothing directly; PlayCoroutine applies the request and fade time on its next
		/// frame. A request made while a voice is loading stops that voice as soon as it starts.
		/// </summary>
		internal void Stop(float fadeTime) 
		{
			lock (_runningObj) {
				_stopRequest = true;
				_fadeTime = fadeTime;
			}
		}

		internal bool IsPlaying() 
		{
			// Counts as playing when channel 0's source is playing or when a voice is loading or
			// queued.
			return IsPlaying(0) || _preparing;
		}
	}
	#endregion
}
