using System;
using System.IO;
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
		public readonly string Root;
		public readonly GameServer.Server Server;

		public GameRun(bool withServer = false, string startScript = "TestOutgameFlow")
		{
			Root = Path.Combine(Path.GetTempPath(), "gamerun-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", DataDir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Root, "persistent"));
			Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Root, "cache"));
			ResetStatics();
			StandInPlayer.Reset();
			if (withServer) {
				Server = new GameServer.Server(FreePort(), DataDir);
				Server.Start();
				GameDataManager.destHost = Server.BaseUrl;
			}
			Program.LoadScene(typeof(SystemManager).Assembly.GetType(startScript));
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
			try { Directory.Delete(Root, true); } catch (IOException) { }
		}
	}
}
