/*
 * Brings the local asset bundles in line with the server's. DownloadProc loads the saved
 * AssetBundleManifest and fetches the server's. It lists bundles whose hash differs or whose file
 * is missing, downloads them with at most four TaskWorker tasks at once, then writes the server
 * manifest and records the app and resource versions in SaveData. Callers poll state, progress and
 * errorCode. Top-level directories created under the download path are tracked in a JSON list file
 * so the cleanup coroutines can delete them. A missing or unloadable local manifest triggers that
 * cleanup first, so everything is fetched again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using brivovio;
using Caltenex.WebNetwork;

//-------------------------------
/**
	リソースダウンロードクラス
*/
//-------------------------------
public class Downloader
{
	private Downloader(){}
	
	public enum State
	{
		None,		// 処理が進んでいない
		Error,		// エラー
		Request,	// 要求受付完了
		Finished	// 完了
	}

#region 定数
	/// <summary>
	/// JSON file under _downloadPath listing the directories this class created.
	/// </summary>
	const string _dlFileName = "dllist.json";	// 保存ファイル名
	// 同時並列ダウンロード数
	const int NUM_OF_PARALLEL	= 4;
	// ダウンロードリトライ回数
	const int NUM_OF_TRY		= 10;
	// タイムアウト時間
	const int TIME_OUT			= 20;
#endregion

#region メンバー
	// for saveDataJson
	[SerializeField]
	string _downloadPath;
	/// <summary>
	/// Bundle names to fetch, rebuilt by CompAsset on each run.
	/// </summary>
	[SerializeField]
	List<string> _downloadFiles	= new List<string>();

	AssetBundleManifest _abmLocalDownload;
	AssetBundleManifest _abmServerDownload;
	/// <summary>
	/// Raw server manifest bytes, written to disk only after every bundle succeeded, so an
	/// interrupted run keeps the old manifest for the next comparison.
	/// </summary>
	byte[] _serverManifest;

	float _progress;

    /// <summary>
    /// Null between runs; WriteAssetFile locks on it, so it must be loaded before downloads start.
    /// </summary>
    List<string> _dlDirList;        // 保存されているファイルのディレクトリ名
	string _dllistFile;				// 保存先パス
#endregion

	/// <summary>
	/// ダウンロードのステート
	/// </summary>
	State state{get;set;}

	/// <summary>
	/// ダウンロード完了したかどうか？
	/// </summary>
	/// <value><c>true</c> if this instance is finished; otherwise, <c>false</c>.</value>
	public bool IsFinished
	{
		get
		{
			return (State.Finished == state);
		}
	}
	/// <summary>
	/// ダウンロードの進捗
	/// </summary>
	/// <value>The progress.</value>
	public float progress{get {return _progress;}}

    public enum ErrorCode
    {
        NONE,
        NetworkError,
        WriteFileError,
    }
    public ErrorCode errorCode
    {
        get;
        private set;
    }

	public static Downloader MakeInstance(string downloadPath)
	{
		Downloader instance = new Downloader();
		instance.Initialize(downloadPath);
		return instance;
	}

	private void Initialize(string downloadPath)
	{
		_downloadPath = downloadPath;
	}
	
	public void Destroy()
	{
	}

	/// <summary>
	/// Starts DownloadProc as a TaskWorker task; the task key is not kept here.
	/// </summary>
	public void RequestDownloadProc(string resUrl)
	{
		TaskWorker.Instance.AddTask(DownloadProc(resUrl), false);
	}

    [System.Serializable]
    private class DownloadDatas
    {
        public string[] _dirList;       // 保存しているディレクトリのリスト
    };

    /// <summary>
    /// ダウンロード処理
    /// </summary>
    /// <returns></returns>
    IEnumerator DownloadProc(string resUrl)
    {
        // 初期化
        state = State.Request;
        // Per-run values are reset so one instance can run again.
        errorCode = ErrorCode.NONE;
        _progress = 0f;

        // 保存先の保管
        _dllistFile = _downloadPath + "/" + _dlFileName;
        // 保存している destフォルダ　のdllistを読み込む
        _dlDirList = loadDLInfo();

		// ローカル上のマニフェストファイル取得
		yield return this.LoadLoacalManifest();
		
		// サーバ上のマニフェストファイル取得
		yield return this.LoadServerManifest(resUrl);
		// A manifest failure stops before any download; the directory list is dropped without
		// saving.
		if(state == State.Error)
		{
			_dlDirList.Clear();
			_dlDirList = null;
			yield break;
		}

		// 並列ダウンロード処理
		yield return this.DownloadAllAssetFile(resUrl);
		if(state == State.Error)
		{
			_dlDirList.Clear();
			_dlDirList = null;
			yield break;
		}

        // 保存したファイルのリストを保存する
        saveDLInfo(_dlDirList);
        _dlDirList.Clear();
        _dlDirList = null;

		this.state = Downloader.State.Finished;
		yield break;
	}

	/// <summary>
	/// Reads the local manifest file, loads it as an AssetBundle and takes its first asset as the
	/// AssetBundleManifest, unloading the bundle while keeping the loaded objects. If the file is
	/// missing or not loadable, _abmLocalDownload stays null and the cleanup below runs.
	/// </summary>
	IEnumerator LoadLoacalManifest()
	{
		_abmLocalDownload = null;
        
        string manifest = AssetBundleFileManager.Instance.GetAssetFilePath(AssetBundleFileConfig._downloadManifestName);

        if (File.Exists(manifest))
        {
            byte[] buffer;
            using (var fs = File.OpenRead(manifest))
            {
                buffer = new byte[fs.Length];
                fs.Read(buffer, 0, buffer.Length);
                fs.Close();
                fs.Dispose();
            }

            if (buffer != null)
            {
                var abReq = AssetBundle.LoadFromMemoryAsync(buffer);
                while (!abReq.isDone)
                {
                    yield return TBUnityUtility.WaitForEndOfFrame;
                }

                if (abReq.assetBundle != null)
                {
                var assetBundleRequeset = abReq.assetBundle.LoadAllAssetsAsync();
                while (!assetBundleRequeset.isDone)
                {
                    yield return TBUnityUtility.WaitForEndOfFrame;
                }

                Object[] assets = assetBundleRequeset.allAssets;
                _abmLocalDownload = assets[0] as AssetBundleManifest;
                assetBundleRequeset = null;
                abReq.assetBundle.Unload(false);
                }
            }
        }

        if (_abmLocalDownload == null)
        {
            // The cleanup runs as a separate task polled through IsAlive, then _dlDirList is
            // reloaded because the cleanup leaves it null.
            var td = TaskWorker.Instance.AddTask(ClearTrashDataProc(), true);
            yield return TBUnityUtility.WaitForEndOfFrame;
            while (TaskWorker.Instance.IsAlive(td))
            {
                yield return TBUnityUtility.WaitForEndOfFrame;
            }
            _dlDirList = loadDLInfo();
        }
    }

    /// <summary>
    /// 保存しているダウンロードデータを削除
    /// </summary>
    IEnumerator ClearTrashDataProc()
    {
        // 保存先を保存
        _dllistFile = _downloadPath + "/" + _dlFileName;
        // 保存している destフォルダ　のdllistを読み込む
        _dlDirList = loadDLInfo();

        // ゴミデータ削除
        for (int i = 0; i < _dlDirList.Count; i++)
        {
            // Deletes each recorded top-level directory recursively, then the voice list, the list
            // file and the manifest, so the next comparison treats every server bundle as new.
            string directry = _downloadPath + "/" + _dlDirList[i];
            if (Directory.Exists(directry))
            {
                Directory.Delete(directry, true);
            }
        }
        // Leaves _dlDirList null; callers reload it before using it.
        _dlDirList.Clear();
        _dlDirList = null;

        // ボイスリストを削除する
        if (File.Exists(TitleCallVoice._voiceListFile))
        {
            File.Delete(TitleCallVoice._voiceListFile);
        }

        // ダウンロード情報リスト削除
        if (File.Exists(_dllistFile))
        {
            File.Delete(_dllistFile);

        }

        // マニフェストファイルを削除
        string manifest = _downloadPath + "/" + AssetBundleFileConfig._downloadManifestName;
        if (File.Exists(manifest))
        {
            File.Delete(manifest);
        }
        yield break;
    }

	/// <summary>
	/// サーバ上のマニフェスト情報を取得
	/// </summary>
	/// <returns>The server manifest.</returns>
	IEnumerator LoadServerManifest(string resUrl)
	{
		// Fetches the server manifest bundle up to NUM_OF_TRY (10) times, each with a TIME_OUT (20
		// s) deadline slid forward whenever progress changes. timeOutError starts true in each
		// attempt and clears only when the request finished without error and yielded a bundle, so
		// both failures and stalls retry.
		_abmServerDownload = null;
		string resManifeset = resUrl + "/" + AssetBundleFileConfig._downloadManifestName;
		bool timeOutError = false;
		for(int i = 0; i < NUM_OF_TRY; ++i)
		{
			//------------------------------
			// タイムアウト監視を設定
			var endTime = Time.realtimeSinceStartup + TIME_OUT;
			var www= new WWW(resManifeset);
			float progWWW = 0.0f;
			while(false == www.isDone && Time.realtimeSinceStartup < endTime)
			{
				// 実際に通信してたらタイムアウトを延長する
				if(progWWW != www.progress)
				{
					endTime = Time.realtimeSinceStartup + TIME_OUT;
				}
				
				progWWW = www.progress;
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			
			
			timeOutError = true;
			if(www.isDone)
			{
				// エラー情報あれば次のリトライへ
				if(string.IsNullOrEmpty(www.error) && null != www.assetBundle)
				{
					timeOutError = false;
					var assetBundleRequeset = www.assetBundle.LoadAllAssetsAsync();
					while(!assetBundleRequeset.isDone)
					{
						yield return TBUnityUtility.WaitForEndOfFrame;
					}

					Object[] assets = assetBundleRequeset.allAssets;
					_abmServerDownload = assets[0] as AssetBundleManifest;
					// The bytes are kept besides the parsed manifest because they are what gets
					// written locally at the end.
					_serverManifest = www.bytes;
					assetBundleRequeset = null;
					www.assetBundle.Unload(false);
				}
			}
			www.Dispose();
			www = null;
			
			if(timeOutError == false)
			{
				break;
			}
		}
		
		// Ten failed attempts, or a bundle whose first asset is not a manifest, end as
		// NetworkError.
		if(timeOutError)
		{
			this.errorCode = ErrorCode.NetworkError;
			this.state = State.Error;
			yield break;
		}

		if(null == _abmServerDownload)
		{
			// ダウンロードファイルが無かった
			errorCode = ErrorCode.NetworkError;
			state = State.Error;
			yield break;
		}

		yield return this.CompAsset(resUrl);
	}

	/// <summary>
	/// Queues every server bundle that is not built in and is absent locally, has a different hash,
	/// or has no file on disk: with server {a,b,c}, local {a,b}, b's hash changed and a's file
	/// present, b and c are queued. Matched names leave localAssets to shorten later scans, and a
	/// frame is yielded whenever 10 ms passed since the last yield.
	/// </summary>
	IEnumerator CompAsset(string resUrl)
	{
		this._downloadFiles.Clear();
		
		var old = Time.realtimeSinceStartup;
		//---------------
		// 一つ一つ差分
		var serverAssets = new List<string>(this._abmServerDownload.GetAllAssetBundles());
		var localAssets	= new List<string>();
		if(null != _abmLocalDownload)
			localAssets = new List<string>(this._abmLocalDownload.GetAllAssetBundles());
        for (int j = 0; j < serverAssets.Count; j++)
		{
            bool dlAssetFile = true;
            string serverAsset = serverAssets[j];
            // 組み込みファイルはダウンロード対象外
            if (AssetBundleFileConfig.IsBuildinFile(serverAsset))
            {
                continue;
            }
            string localAsset = string.Empty;
            for (int i = 0; i < localAssets.Count; i++)
            {
                if (serverAsset == localAssets[i])
                {
                    localAsset = localAssets[i];
                    dlAssetFile = false;
                    Hash128 svHash128 = _abmServerDownload.GetAssetBundleHash(serverAsset);
                    Hash128 clHash128 = _abmLocalDownload.GetAssetBundleHash(localAsset);
                    if (svHash128 != clHash128)
                    {
                        dlAssetFile = true;
                    }

                    // 端末上に存在しない場合はダウンロード
                    string path = AssetBundleFileManager.Instance.GetAssetFilePath(localAsset);
                    if (!File.Exists(path))
                    {
                        dlAssetFile = true;
                    }
                    break;
                }
            }
            // 比較済みのローカルファイルはリストから外す
            localAssets.Remove(localAsset);
            // ダウンロードファイルを差分データに格納
            if (dlAssetFile)
            {
                this._downloadFiles.Add(serverAsset);
            }
            // ファイル比較時間を計算
            var result = Time.realtimeSinceStartup - old;
            if (0.010f <= result)
            {
                yield return TBUnityUtility.WaitForEndOfFrame;
                old = Time.realtimeSinceStartup;
            }
        }
        // Both manifests are dropped after comparison; only the server bytes stay for the final
        // write.
        _abmServerDownload = null;
        _abmLocalDownload = null;
    }

	IEnumerator DownloadAllAssetFile(string resUrl)
	{
        // The saved resource version is emptied before any download, so it stays empty unless this
        // run completes.
        if (0 < this._downloadFiles.Count)
        {
            // リソースファイルを取得する時 res version情報をクリアする
            SaveData.SetString(ApiCore.resVersionKey, string.Empty);
            SaveData.Save();
        }

        // Keys of running DownloadAssetFile tasks; once NUM_OF_PARALLEL (4) are running, the loop
        // polls IsAlive each frame until one ends.
        var downloadTasks = new List<uint>();
		for(int i = 0; i < this._downloadFiles.Count; ++i)
		{
            // 実行中の数が、同時実行数を超えた場合ここで待機
			while(NUM_OF_PARALLEL <= downloadTasks.Count)
			{
                //終了したタスクを削除
                for (int j = 0; j < downloadTasks.Count; j++)
                {
                    var key = downloadTasks[j];
                    if(TaskWorker.Instance.IsAlive(key) == false)
                    {
                        downloadTasks.Remove(key);
                    }
                }
				yield return TBUnityUtility.WaitForEndOfFrame;
			}


			// エラーが発生していたら処理中断
			if(state == State.Error)
			{
				yield break;
			}
			
			var key1 = TaskWorker.Instance.AddTask(this.DownloadAssetFile(resUrl, _downloadFiles[i]), false);
			downloadTasks.Add(key1);
			
            if(NUM_OF_PARALLEL <= downloadTasks.Count)
			{
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			
			// Counts tasks started, not finished: with 8 files it reads 7/8 = 0.875 after the last
			// start and 1.0 only at the end.
			_progress = (float)i / (float)this._downloadFiles.Count;
		}
		
		yield return TBUnityUtility.WaitForEndOfFrame;
		// Waits for every started task to end before checking for errors.
		while(0 < downloadTasks.Count)
		{
			//終了したタスクを削除
			for(int i = 0 ; i < downloadTasks.Count ; ++i)
			{
				var key = downloadTasks[i];
				if(TaskWorker.Instance.IsAlive(key) == false)
				{
					downloadTasks.Remove(key);
				}
			}
			yield return TBUnityUtility.WaitForEndOfFrame;
		}


        if (state == State.Error)
        {
            yield break;
        }
        // 最後にマニフェストファイルを書き込む
        yield return sky.TaskObject.JumpToBackGround;
        if (File.Exists(TitleCallVoice._voiceListFile))
        {
            File.Delete(TitleCallVoice._voiceListFile);
        }
        // Written only when no bundle failed; the write sits between JumpToBackGround and
        // JumpToUnity, and SaveData is touched only after JumpToUnity.
        string localFile = WriteAssetFile(AssetBundleFileConfig._downloadManifestName, ref _serverManifest);
        if (localFile == null)
        {
            // 書き込みに失敗
            errorCode = ErrorCode.WriteFileError;
            state = State.Error;
        }
        yield return sky.TaskObject.JumpToUnity;

		// 成功したのでリソースバージョンを更新
        if (State.Error != state)
        {
            // Reached only without an error, so the resource version emptied at the start is set
            // again from GlobalData.res_version.
            SaveData.SetString(ApiCore.appVersionKey, TBversion.GetAppVersion());
            SaveData.SetString(ApiCore.resVersionKey, Caltenex.WebNetwork.GlobalData.res_version);
            SaveData.Save();
        }

        _progress = 1.0f;
	}

	/// <summary>
	/// Uses the same retry and sliding-timeout scheme as LoadServerManifest for one bundle. A
	/// finished request without error ends the retries even if the write then fails; that case sets
	/// WriteFileError instead. errorCode and state are shared by all parallel tasks.
	/// </summary>
	IEnumerator DownloadAssetFile(string resUrl, string assetFile)
	{
		string downloadAsset = resUrl + "/" + assetFile;
		// リトライ回数分ダウンロード試行
		bool timeOutError = false;
		for(int i = 0; i < NUM_OF_TRY; ++i)
		{
			//------------------------------
			// タイムアウト監視を設定
			var endTime = Time.realtimeSinceStartup + TIME_OUT;
			var www= new WWW(downloadAsset);
			float progWWW = 0.0f;
			while(false == www.isDone && Time.realtimeSinceStartup < endTime)
			{
				// 実際に通信してたらタイムアウトを延長する
				if(progWWW != www.progress)
				{
					endTime = Time.realtimeSinceStartup + TIME_OUT;
				}
				
				progWWW = www.progress;
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			
			
			timeOutError = true;
			if(www.isDone)
			{
				// エラー情報あれば次のリトライへ
				if( string.IsNullOrEmpty(www.error) )
				{
					timeOutError = false;
					var dataBytes = www.bytes;

                    yield return sky.TaskObject.JumpToBackGround;
                    // アセットファイルの書き込み
					string localFile = WriteAssetFile(assetFile, ref dataBytes);
                    if (localFile == null)
                    {
                        // 書き込みに失敗
                        errorCode = ErrorCode.WriteFileError;
                        state = State.Error;
                    }
                    yield return sky.TaskObject.JumpToUnity;
				}
			}
			www.Dispose();
			www = null;
			
			if(timeOutError == false)
			{
				break;
			}
		}
		
		if(timeOutError)
		{
            // ネットワークエラー
            errorCode = ErrorCode.NetworkError;
            state = State.Error;
            yield break;
		}
		// 成功
		yield break;
	}

	/// <summary>
	/// Writes the bytes to the path AssetBundleFileManager gives for assetFile and returns that
	/// path. It returns null for a rejected name, a failed directory creation or a failed write.
	/// </summary>
	string WriteAssetFile(string assetFile, ref byte[] bytes)
	{
		// ダウンロードフォルダ外を指すファイル名は書き込まない
		if(!IsRelativeAssetPath(assetFile))
		{
			return null;
		}
		string outpath = AssetBundleFileManager.Instance.GetAssetFilePath(assetFile);
		// 最終スラッシュのところまで文字列切り抜き..
		int indexLast = outpath.LastIndexOf("/");
		string outputfile = outpath.Substring(0, indexLast);

		if(false == Directory.Exists(outputfile))
		{
			// ディレクトリ生成、このインスタンスが最初に生成したディレクトリを保存（消せるように）
			try
			{
				Directory.CreateDirectory(outputfile);
                // 保存したディレクトリ
                int indexLastDl = assetFile.IndexOf("/");
                string dirPath = assetFile.Substring(0, indexLastDl);
                // Locked because parallel DownloadAssetFile tasks add to the same list; the list
                // file is rewritten at once so a later cleanup finds the directory even if the run
                // stops.
                lock (_dlDirList)
                {
                int indexDL = _dlDirList.IndexOf(dirPath);
                if (0 > indexDL)
                {
                    _dlDirList.Add(dirPath);
                    saveDLInfo(_dlDirList);
                }
                }

            }
            catch (System.Exception)
			{
				// ディレクトリ生成に失敗は、即中断
				return null;
			}
		}
		
		// ファイル書き込み
		try
		{
            File.WriteAllBytes(outpath, bytes);
        }
		catch(System.Exception)
		{
			// 書き込みに失敗は、即中断
			return null;
		}
		
		return outpath;
	}

    /// <summary>
    /// Accepts only non-empty, non-rooted names with valid path characters and no ".." segment,
    /// split on either slash: "a/b" passes while "/a" and "a/../b" fail, keeping WriteAssetFile
    /// inside the download folder.
    /// </summary>
    private static bool IsRelativeAssetPath(string assetFile)
    {
        if (string.IsNullOrEmpty(assetFile) ||
            assetFile.IndexOfAny(Path.GetInvalidPathChars()) >= 0 ||
            Path.IsPathRooted(assetFile))
        {
            return false;
        }
        foreach (var part in assetFile.Split('/', '\\'))
        {
            if (part == "..")
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 保存しているダウンロードリストを保存する
    /// </summary>
    /// <returns></returns>
    void saveDLInfo(List<string> dirList)
    {
        DownloadDatas datas = new DownloadDatas();
        datas._dirList = dirList.ToArray();
        string json = JsonUtility.ToJson(datas);
        // Overwrites the list file with the whole current list as {"_dirList":[...]}.
        File.WriteAllText(_dllistFile, json);
    }
    
    /// <summary>
    /// 保存しているダウンロードリストを読み込む
    /// </summary>
    /// <returns></returns>
    List<string> loadDLInfo()
    {
        DownloadDatas datas = new DownloadDatas();
        List<string> load = new List<string>();

        if (!File.Exists(_dllistFile))
        {
            return load;
        }

        // Parses only the span from the first '{"' to the last '}', so bytes around the JSON are
        // ignored; a missing file or no such span yields an empty list.
        string text = Encoding.UTF8.GetString(File.ReadAllBytes(_dllistFile));
        int start = text.IndexOf("{\"");
        int end = text.LastIndexOf('}');
        if (0 <= start && start < end)
        {
            datas = JsonUtility.FromJson<DownloadDatas>(text.Substring(start, end - start + 1));
            load.AddRange(datas._dirList);
        }
        return load;
    }


    /// <summary>
    /// キャッシュを削除する
    /// 取得したリソースファイルも削除するので注意すること
    /// </summary>
    public void RequestClearCacheData()
    {
        // Completion shows through IsFinished.
        TaskWorker.Instance.AddTask(ClearCacheDataProc(), true);
    }

    /// <summary>
    /// Performs the same deletions as ClearTrashDataProc, then also empties the saved app and
    /// resource versions; state stays Request until the end.
    /// </summary>
    IEnumerator ClearCacheDataProc()
    {
        state = State.Request;

        // 保存先を保存
        _dllistFile = _downloadPath + "/" + _dlFileName;
        // 保存している destフォルダ　のdllistを読み込む
        _dlDirList = loadDLInfo();

        // ゴミデータ削除
        for (int i = 0; i < _dlDirList.Count; i++)
        {
            string directry = _downloadPath + "/" + _dlDirList[i];
            if (Directory.Exists(directry))
            {
                Directory.Delete(directry, true);
            }
        }
        _dlDirList.Clear();
        _dlDirList = null;

        // ボイスリストを削除する
        if (File.Exists(TitleCallVoice._voiceListFile))
        {
            File.Delete(TitleCallVoice._voiceListFile);
        }

        // ダウンロード情報リスト削除
        if (File.Exists(_dllistFile))
        {
            File.Delete(_dllistFile);

        }

        // マニフェストファイルを削除
        string manifest = _downloadPath + "/" + AssetBundleFileConfig._downloadManifestName;
        if (File.Exists(manifest))
        {
            File.Delete(manifest);
        }

        yield return sky.TaskObject.JumpToUnity;        // メインスレッドに復帰

        // ダウンロード用の情報もリセットしておく
        SaveData.SetString(ApiCore.appVersionKey, string.Empty);
        SaveData.SetString(ApiCore.resVersionKey, string.Empty);
        SaveData.Save();

        // 終了
        this.state = State.Finished;
        yield break;
    }

}
