// The start: plays Unity's part and no more. It puts the scene's start script on a GameObject and
// runs the frame loop; standard input is the touch screen; Debug.Log goes to standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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

		LoadScene(type);
		Play(Console.In);
		// As the player quits: the game's worker threads end with it.
		Environment.Exit(0);
		return 0;
	}

	/// <summary>
	/// Runs the frames while the touch screen's lines come in, until they end or "quit".
	/// </summary>
	public static void Play(System.IO.TextReader input)
	{
		// Input lines: "tap <object path>" clicks that object (retried each frame until it exists;
		// "tap" alone taps nothing),
		// "type <object path> <text>" types into its input, "submit <object path>" is the keyboard's return
		// into it, "key <KeyCode>" holds a key for a frame, "touch <point> > <point> ..." is a finger down
		// at the first point, moving through the others and up at the last (a point is "x,y" on the
		// screen or an object path), "drag <object path> > <object path>" drags the one onto the other,
		// "gui <button text>" presses a debug GUI button,
		// "wait <seconds>" lets the game run,
		// "quit" stops. A path part "name[n]" is the n-th child of that name.
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = input.ReadLine()) != null) {
				lines.Add(line.Trim());
			}
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		string pending = null;
		float waitUntil = 0f;
		float tapDeadline = 0f;
		var frames = new Queue<Action>();
		while (true) {
			DateTime frameStart = DateTime.UtcNow;
			if (frames.Count > 0) {
				frames.Dequeue()();
			}
			StandInPlayer.Step();

			if (pending == null && frames.Count == 0 && Time.realtimeSinceStartup >= waitUntil) {
				if (lines.TryTake(out pending)) {
					tapDeadline = Time.realtimeSinceStartup + 30f;
				} else if (lines.IsCompleted) {
					return;
				}
			}
			if (pending != null) {
				if (pending == "quit") {
					return;
				} else if (pending.StartsWith("wait ")) {
					waitUntil = Time.realtimeSinceStartup + Number(pending.Substring(5));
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
				} else if (pending.StartsWith("submit ") || pending.StartsWith("touch ") || pending.StartsWith("drag ")) {
					// The points are found once every named object exists.
					string kind = pending.Substring(0, pending.IndexOf(' '));
					string[] parts = pending.Substring(kind.Length + 1).Split('>');
					var points = new List<Vector2>();
					GameObject first = null;
					foreach (string part in parts) {
						string[] xy = part.Split(',');
						GameObject go = xy.Length == 2 ? null : GameObject.Find(part.Trim());
						if (go != null) {
							first = first ?? go;
							points.Add(ScreenPoint(go));
						} else if (xy.Length == 2) {
							points.Add(new Vector2(Number(xy[0]), Number(xy[1])));
						}
					}
					if (points.Count == parts.Length) {
						if (kind == "submit") {
							first.GetComponent<UIInput>().Submit();
						} else {
							Touches(frames, points, kind == "drag" ? first : null);
						}
						pending = null;
					} else if (Time.realtimeSinceStartup > tapDeadline) {
						Console.Error.WriteLine("not found: " + pending);
						pending = null;
					}
				} else if (pending.StartsWith("key ")) {
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), pending.Substring(4));
					frames.Enqueue(() => Input.StandInKeyDown(key));
					pending = null;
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
		// As the project's script execution order: SystemManager updates the input before the scene reads it.
		StandInPlayer.runsFirst = typeof(SystemManager);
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

	/// <summary>
	/// One finger, a frame at a time: down at the first point, moving to each next point over
	/// STEPS frames, up at the last. A drag also sends NGUI's press and drag events to what it
	/// starts on, as UICamera does.
	/// </summary>
	static void Touches(Queue<Action> frames, List<Vector2> points, GameObject dragged)
	{
		const int STEPS = 10;
		Vector2 at = points[0];
		frames.Enqueue(() => {
			Touch(TouchPhase.Began, at, Vector2.zero);
			UICamera.Notify(dragged, "OnPress", true);
		});
		for (int i = 1; i < points.Count; i++) {
			for (int step = 1; step <= STEPS; step++) {
				Vector2 from = Vector2.Lerp(points[i - 1], points[i], (step - 1) / (float)STEPS);
				Vector2 to = Vector2.Lerp(points[i - 1], points[i], step / (float)STEPS);
				bool start = i == 1 && step == 1;
				frames.Enqueue(() => {
					Touch(TouchPhase.Moved, to, to - from);
					if (start) {
						UICamera.Notify(dragged, "OnDragStart", null);
					}
					UICamera.Notify(dragged, "OnDrag", to - from);
				});
			}
		}
		Vector2 end = points[points.Count - 1];
		frames.Enqueue(() => {
			Touch(TouchPhase.Ended, end, Vector2.zero);
			UICamera.Notify(dragged, "OnDragEnd", null);
			UICamera.Notify(dragged, "OnPress", false);
		});
	}

	static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
	{
		Input.StandInSetTouches(new Touch { fingerId = 0, phase = phase, position = position, rawPosition = position, deltaPosition = delta, deltaTime = StandInPlayer.frameTime, tapCount = 1 });
	}

	/// <summary>
	/// Where an object is on the screen: through the camera of its own UI root, as NGUI draws it,
	/// else the main camera.
	/// </summary>
	static Vector2 ScreenPoint(GameObject go)
	{
		Camera camera = Camera.main;
		foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>()) {
			if (c.transform.root == go.transform.root) {
				camera = c;
			}
		}
		return camera.WorldToScreenPoint(go.transform.position);
	}

	static float Number(string text)
	{
		return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
	}

	static void DefaultPath(string name, string path)
	{
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name))) {
			Environment.SetEnvironmentVariable(name, System.IO.Path.GetFullPath(path));
		}
	}
}
