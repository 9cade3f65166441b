using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// One run of the game in this process: fresh folders, a server stand-in when asked, the
	/// game's static state cleared, and the start script on a GameObject, as the host does.
	/// </summary>
	public sealed class GameRun : IDisposable
	{
		public readonly string Folder;
		public readonly GameServer.Server Server;

		public GameRun(bool withServer = false, string startScript = "TestOutgameFlow")
		{
			// One folder for the whole test process, emptied for each run: some game classes keep the
			// paths they read first.
			Folder = Path.Combine(Path.GetTempPath(), "gamerun-" + Environment.ProcessId);
			if (Directory.Exists(Folder)) {
				Directory.Delete(Folder, true);
			}
			Directory.CreateDirectory(Folder);
			Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", DataDir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Folder, "persistent"));
			Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Folder, "cache"));
			Start();
			if (withServer) {
				Server = new GameServer.Server(FreePort(), DataDir);
				Server.Start();
				GameDataManager.destHost = Server.BaseUrl;
				WWWClientConfig.HOST_NAME = Server.BaseUrl;
			}
			Program.LoadScene(typeof(SystemManager).Assembly.GetType(startScript));
		}

		static void Start()
		{
			ResetStatics();
			foreach (FieldInfo field in typeof(Caltenex.WebNetwork.GlobalData).GetFields(BindingFlags.Static | BindingFlags.Public)) {
				field.SetValue(null, null);
			}
			StandInPlayer.Reset();
		}

		/// <summary>
		/// The app closed and started again on the same device (keepData) or on a new one, from the
		/// game's start or from another start script.
		/// </summary>
		public void Restart(bool keepData = true, Type startScript = null)
		{
			Start();
			if (!keepData) {
				Directory.Delete(Folder, true);
				Directory.CreateDirectory(Folder);
			}
			Program.LoadScene(startScript ?? typeof(TestOutgameFlow));
		}

		public static string DataDir
		{
			get { return Path.GetFullPath(Path.Combine(SourceDir(), "../../data")); }
		}

		static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		/// <summary>
		/// Runs frames until the condition holds; false after the real-time limit.
		/// </summary>
		public bool RunUntil(Func<bool> condition, float seconds = 20f)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < end) {
				StandInPlayer.Step();
				if (condition()) {
					return true;
				}
				Thread.Sleep(1);
			}
			return false;
		}

		public const string UI_ROOT = "UIRootPanelManager/uiroot/";

		/// <summary>The server's record of the user logged in.</summary>
		public GameServer.UserState User
		{
			get { return Server.GetUser(UserInfoManger.Instance.GetUUID()); }
		}

		/// <summary>The flow on top is this one, and it is created.</summary>
		public static bool At(Flow.FlowIDs.FlowID id)
		{
			var top = brivovio.TBflowManager.Instance.GetTopFlowInfo();
			return top != null && top.GetFlowID() == id && top.flow != null;
		}

		public static T Panel<T>(OutGameManager.PanelID id) where T : UI.PanelBase
		{
			return OutGameManager.Instance.GetPanelInstance<T>(id);
		}

		/// <summary>A panel's object.</summary>
		public static GameObject Root(UI.PanelBase panel)
		{
			return (GameObject)typeof(UI.PanelBase).GetField("_panel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
		}

		/// <summary>Clicks a child of a panel's object, as a tap on it.</summary>
		public static void Tap(UI.PanelBase panel, string path)
		{
			UICamera.StandInClick(Root(panel).transform.Find(path).gameObject);
		}

		/// <summary>The active descendant of a root with the given name, found without creating objects.</summary>
		public static GameObject Active(Transform root, string name)
		{
			for (int i = 0; i < root.childCount; i++) {
				Transform child = root.GetChild(i);
				if (!child.gameObject.activeInHierarchy) {
					continue;
				}
				if (child.name == name) {
					return child.gameObject;
				}
				GameObject found = Active(child, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>Taps the OK button of the open message dialog and waits until it is closed.</summary>
		public static void CloseDialog(GameRun run, string button = "com_btn_C")
		{
			GameObject ok = null;
			Assert.True(run.RunUntil(() => (ok = Active(UI.UIDialogManager.GameObj.transform, button)) != null));
			UICamera.StandInClick(ok);
			Assert.True(run.RunUntil(() => Active(UI.UIDialogManager.GameObj.transform, button) == null));
		}

		/// <summary>These lines typed into the host, run until they are done.</summary>
		public static void Play(params string[] lines)
		{
			Program.Play(new StringReader(string.Join("\n", lines)));
		}

		/// <summary>
		/// One finger through the host, left to right and back along each of the first rows of
		/// the touch grid (20 down the screen): the screen's width reaches the middle touch
		/// columns, where the dirt table puts the dirt.
		/// </summary>
		public static void Wipe(int rows)
		{
			Play("touch " + string.Join(" > ", Enumerable.Range(0, rows).SelectMany(r => {
				string y = (Screen.height - Screen.height / 20 * (r + 0.5f)).ToString(System.Globalization.CultureInfo.InvariantCulture);
				return r % 2 == 0 ? new[] { "0," + y, Screen.width + "," + y } : new[] { Screen.width + "," + y, "0," + y };
			})));
		}

		/// <summary>Mission select is on top and its panel shown: its mission info has come.</summary>
		public static bool MissionSelectShown()
		{
			return At(Flow.FlowIDs.FlowID.MissionSelect) && !OutGameManager.Instance.IsHide(OutGameManager.PanelID.MissionSelect);
		}

		/// <summary>The home screen is on top and idle: its loads and replies are done.</summary>
		public static bool HomeIdle()
		{
			var home = brivovio.TBflowManager.Instance.GetTopFlow() as OutGame.MainMenu.MainMenuFlow;
			return home != null && typeof(OutGame.MainMenu.MainMenuFlow).GetField("_state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(home).ToString() == "Idle";
		}

		public static Flow.FlowIDs.FlowID TopFlow
		{
			get {
				var top = brivovio.TBflowManager.Instance.GetTopFlowInfo();
				return top == null ? Flow.FlowIDs.FlowID.Invalid : top.GetFlowID();
			}
		}

		/// <summary>
		/// A tap on the object at this path under the UI root, once it is there, as the host's
		/// "tap" does.
		/// </summary>
		public void Tap(string path)
		{
			UICamera.StandInClick(WaitFor(path));
		}

		public void Type(string path, string text)
		{
			WaitFor(path).GetComponent<UIInput>().value = text;
		}

		GameObject WaitFor(string path)
		{
			GameObject go = null;
			Assert.True(RunUntil(() => (go = GameObject.Find(UI_ROOT + path)) != null, 5f), "no object " + path);
			return go;
		}

		/// <summary>
		/// From the start to the main menu: the title is tapped, and on a first launch the name and
		/// birth date are entered.
		/// </summary>
		public void ToMainMenu(string name = "Tester")
		{
			Assert.True(RunUntil(() => {
				UICamera.StandInClick(null);
				GameObject dialog = GameObject.Find(UI_ROOT + "name_dialog");
				return (dialog != null && dialog.activeInHierarchy) || Flow.FlowIDs.FlowID.InitializeGame <= TopFlow;
			}, 60f), "title");
			if (TopFlow == Flow.FlowIDs.FlowID.Title) {
				Type("name_dialog/animation/input_name/Txt_input_name", name);
				Tap("name_dialog/animation/com_btn_L");
				Assert.True(RunUntil(() => GameObject.Find(UI_ROOT + "shop_age_dialog") != null), "birthday");
				Type("shop_age_dialog/animation/input_year/Txt_input_year", "1990");
				Type("shop_age_dialog/animation/input_month/Txt_input_month", "4");
				Type("shop_age_dialog/animation/input_day/Txt_input_day", "5");
				Tap("shop_age_dialog/animation/com_btn_L");
			}
			Assert.True(RunUntil(() => TopFlow == Flow.FlowIDs.FlowID.MainMenu, 60f), "main menu");
		}

		/// <summary>
		/// Drops the game's plain singletons, so the next run creates its managers again as a new
		/// process would; MonoBehaviour singletons go with StandInPlayer.Reset.
		/// </summary>
		static void ResetStatics()
		{
			foreach (Type type in typeof(SystemManager).Assembly.GetTypes()) {
				if (type.IsGenericTypeDefinition) {
					continue;
				}
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
					if (!t.IsGenericType || t.Assembly != typeof(SystemManager).Assembly) {
						continue;
					}
					FieldInfo instance = t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
					if (instance != null) {
						instance.SetValue(null, null);
					}
				}
			}
		}

		static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			int port = ((System.Net.IPEndPoint)listener.Server.LocalEndPoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			StandInPlayer.Reset();
			if (Server != null) {
				Server.Stop();
			}
			try { Directory.Delete(Folder, true); } catch (IOException) { }
		}
	}
}
