/*
 * Builds, loads and plays a list of asset file paths for title-call voices. MakeList mode queues a
 * task that builds the list from the character-voice and sound-label tables and saves it as JSON,
 * unless the file already exists. PlayVoice mode queues a task that loads that JSON into
 * _voiceList. Either way, initialized turns true only after the queued task runs. Play depends on
 * the list that PlayVoice mode loads, and it picks a random entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class TitleCallVoice {

	/// <summary>
	/// The file's presence alone marks the list as built, so MakeList never rewrites an existing
	/// file.
	/// </summary>
	public static readonly string _voiceListFile = Application.persistentDataPath + "/titlevoicelist.json";

	/// <summary>
	/// JsonUtility cannot serialize a bare top-level array, so the array is wrapped in this class.
	/// </summary>
	[System.Serializable]
	private class VoiceDatas
	{
		public string[] _voices;
	}

	public enum Mode
	{
		MakeList,
		PlayVoice,
	}

	[SerializeField]
	private List<string> _voiceList;

	private TitleCallVoice() {
	}

	public static TitleCallVoice CreateInstance(Mode mode)
	{
		TitleCallVoice instance = new TitleCallVoice();
		instance.Initialize(mode);
		return instance;
	}

	public bool initialized { get; private set; }
	private void Initialize(Mode mode)
	{
		_voiceList = null;

		// Stays false until the queued coroutine finishes, and callers poll it.
		initialized = false;
		switch (mode)
		{
		case Mode.MakeList:
			brivovio.TBsingleton<TaskWorker>.Instance.AddTask( MakeListCortuine(), false );
			break;
		case Mode.PlayVoice:
			brivovio.TBsingleton<TaskWorker>.Instance.AddTask( PrepareVoiceCorutine(), false );
			break;
		}

	}

	public void Destroy() {

	}

	IEnumerator MakeListCortuine()
	{
		if( File.Exists(_voiceListFile) )
		{
			initialized = true;
			yield break;
		}

		List<string> boiceList = new List<string>();
		DBaccessor.CharacterVoice_accessor characterVoiceAccessor =
			brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor;
		DBaccessor.SoundLabel_accessor soundLabelAccessor =
			brivovio.TBsingleton<TBDBManager>.Instance._soundLabelAccessor;

		// Each row's title voice ID maps to an asset bundle file ID and then to a path, so the
		// list has one entry per row.
		for (int i = 0; i < characterVoiceAccessor.GetSize(); i++)
		{
			int characterVoiceID = characterVoiceAccessor.get_title(i);
			int assetBundleFileID = soundLabelAccessor.get_assetBundleFileID(characterVoiceID);
			boiceList.Add( brivovio.TBsingleton<AssetBundleFileManager>.Instance.GetFilePath(assetBundleFileID) );
		}

		SaveVoiceList(_voiceListFile, boiceList);

		initialized = true;
	}

	IEnumerator PrepareVoiceCorutine() {
		_voiceList = LoadVoiceInfo (_voiceListFile);
		initialized = true;
		yield break;
	}

	IEnumerator PlayVoiceCorutine () {
		if ( 0 < _voiceList.Count ) {
			// The int overload of Random.Range excludes the max, so a Count of 3 yields an index
			// of 0, 1 or 2.
			int randIdx = Random.Range(0,_voiceList.Count);
			SoundManager.Instance.PlayVoice(_voiceList[randIdx]);
			isPlay = true;
		}

		// This wait also runs when the list is empty, and isPlay then stays false.
		while( SoundManager.Instance.IsPlayVoice() ) {
			yield return TBUnityUtility.WaitForEndOfFrame;
		}

		isPlay = false;
	}

	public void Play () {
		// isPlay is cleared before queuing, so it reads false until the coroutine actually starts
		// a voice.
		isPlay = false;
		brivovio.TBsingleton<TaskWorker>.Instance.AddTask( PlayVoiceCorutine(), false );
	}


	public bool isPlay { get; private set; }

	private void SaveVoiceList(string filePath, List<string> voiceList) {
		VoiceDatas voiceDatas = new VoiceDatas();
		voiceDatas._voices = voiceList.ToArray();

		string jsondata = JsonUtility.ToJson(voiceDatas);
		File.WriteAllText(filePath, jsondata);
	}

	private List<string> LoadVoiceInfo(string filePath) {
		VoiceDatas voiceDatas = new VoiceDatas();
		List<string> voiceList = new List<string>();

		if (File.Exists(filePath)) {
			string jsondata = File.ReadAllText(filePath);
			// A missing or empty file yields an empty list, so Play then plays nothing.
			if (0 < jsondata.Length)
			{
				voiceDatas = JsonUtility.FromJson<VoiceDatas>(jsondata);
				voiceList.AddRange(voiceDatas._voices);
			}
		}

		return voiceList;
	}
}
