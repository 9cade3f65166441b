/*
 * Sets up the thread and task workers and an asset bundle file manager, then waits for the
 * built-in manifest to load before creating a downloader that uses the persistent data path. Each
 * frame, the file manager and task worker are advanced, and a GUI button sends a download request.
 */
using UnityEngine;
using System.Collections;
using brivovio;

public class TestDownload : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () 
	{
        ThreadWorker.CreateInstance();
        TaskWorker.CreateInstance();

        AssetBundleFileManager.CreateInstance(Application.streamingAssetsPath);
        TBsingleton<AssetBundleFileManager>.Instance.LoadManifestFile(AssetBundleFileConfig._buildinManifestName);
        // Polls once per frame until the manifest load status is nonzero, so the downloader is
        // never created before the manifest loads.
        while (TBsingleton<AssetBundleFileManager>.Instance.IsLoadedManifestFile() == 0)
        {
            yield return new WaitForEndOfFrame();
        }

        _downloader = Downloader.MakeInstance(Application.persistentDataPath);
	}

    private Downloader _downloader = null;

    // Update is called once per frame
    void Update () 
	{
        float dt = Time.deltaTime;

        // The file manager runs before the task worker each frame, and both get the same delta.
        TBsingleton<AssetBundleFileManager>.Instance.Excute(dt);
        TBsingleton<TaskWorker>.Instance.Excute(dt);
    }

    private Vector2 scrollPosition = Vector2.zero;

    void OnGUI()
    {
        // The field stays null until Start finishes, and until then no GUI is drawn.
        if (_downloader == null)
        {
            return;
        }
        string md5 = "http://203.0.113.232/resource/android/94a08d9b8578b5fa8ede84c144808086";
        GUILayout.BeginArea(new Rect(20, 10, 240, 600));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(240), GUILayout.Height(540));
        
        if (GUILayout.Button("Request"))
        {
            // Every click sends a new request for the same fixed string.
            _downloader.RequestDownloadProc(md5);
        }

        GUILayout.EndScrollView();
        GUILayout.EndArea();
    }
}
