// The start: plays Unity's part and no more. It puts the scene's start script on a GameObject and
// runs the frame loop; standard input is the touch screen; Debug.Log goes to standard output.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string startScript = args.Length > 0 ? args[0] : "TestOutgameFlow";
		Type type = typeof(SystemManager).Assembly.GetType(startScript);
		if (type == null) {
			Console.Error.WriteLine("no start script named " + startScript);
			return 2;
		}
		GameDataManager.destHost = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? string.Empty;
		DefaultPath("UNITY_STREAMING_ASSETS_PATH", "data");
		DefaultPath("UNITY_PERSISTENT_DATA_PATH", ".run/persistent");
		DefaultPath("UNITY_TEMPORARY_CACHE_PATH", ".run/cache");

		// Input lines: "tap <object path>" clicks that object (retried each frame until it exists;
		// "tap" alone taps nothing),
		// "type <object path> <text>" types into its input, "gui <button text>" presses a debug GUI button,
		// "wait <seconds>" lets the game run,
		// "quit" stops.
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) {
				lines.Add(line.Trim());
			}
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		LoadScene(type);

		string pending = null;
		float waitUntil = 0f;
		float tapDeadline = 0f;
		while (true) {
			DateTime frameStart = DateTime.UtcNow;
			StandInPlayer.Step();

			if (pending == null && Time.realtimeSinceStartup >= waitUntil) {
				if (lines.TryTake(out pending)) {
					tapDeadline = Time.realtimeSinceStartup + 30f;
				} else if (lines.IsCompleted) {
					Environment.Exit(0);
				}
			}
			if (pending != null) {
				if (pending == "quit") {
					// As the player quits: the game's worker threads end with it.
					Environment.Exit(0);
				} else if (pending.StartsWith("wait ")) {
					waitUntil = Time.realtimeSinceStartup + float.Parse(pending.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
					pending = null;
				} else if (pending.StartsWith("type ")) {
					// "type <object path> <text>": the keyboard, into that object's UIInput.
					string[] parts = pending.Substring(5).Split(new[] { ' ' }, 2);
					GameObject go = GameObject.Find(parts[0]);
					if (go != null) {
						go.GetComponent<UIInput>().value = parts.Length > 1 ? parts[1] : string.Empty;
						pending = null;
					} else if (Time.realtimeSinceStartup > tapDeadline) {
						Console.Error.WriteLine("not found: " + parts[0]);
						pending = null;
					}
				} else if (pending.StartsWith("gui ")) {
					// "gui <button text>": presses that button of a debug scene's OnGUI when it is next drawn.
					GUI.StandInPress(pending.Substring(4));
					pending = null;
				} else if (pending == "tap") {
					// A tap on nothing reaches the fall-through object.
					UICamera.StandInClick(null);
					pending = null;
				} else if (pending.StartsWith("tap ")) {
					GameObject go = GameObject.Find(pending.Substring(4));
					if (go != null || Time.realtimeSinceStartup > tapDeadline) {
						Debug.Log("tap " + pending.Substring(4) + (go != null ? "" : " (not found: fall-through)"));
						UICamera.StandInClick(go);
						pending = null;
					}
				} else {
					if (pending.Length > 0) {
						Console.Error.WriteLine("unknown input: " + pending);
					}
					pending = null;
				}
			}

			int sleep = (int)(StandInPlayer.frameTime * 1000 - (DateTime.UtcNow - frameStart).TotalMilliseconds);
			if (sleep > 0) {
				Thread.Sleep(sleep);
			}
		}
	}

	/// <summary>
	/// The scene: its main camera, the mask camera that UIRootPanelManager finds by name, the objects
	/// a debug scene's start script finds by name (data/scene/&lt;start script&gt;, in the bundle format),
	/// and the start script.
	/// </summary>
	public static void LoadScene(Type startScript)
	{
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		new GameObject("MaskCamera").AddComponent<Camera>();
		AssetBundle scene = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, "scene", startScript.Name));
		if (scene != null) {
			foreach (UnityEngine.Object root in scene.LoadAllAssets()) {
				UnityEngine.Object.Instantiate(root).name = root.name;
			}
		}
		new GameObject(startScript.Name).AddComponent(startScript);
	}

	static void DefaultPath(string name, string path)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) {
			Environment.SetEnvironmentVariable(name, System.IO.Path.GetFullPath(path));
		}
	}
}
