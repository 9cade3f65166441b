/*
 * Wraps Unity's Debug API in static helpers for assertions, console logging, debug lines and rays,
 * an appended text log file and editor pauses. Every method has Conditional attributes, so the
 * compiler removes each call, with its arguments, unless the calling code defines TB_DEBUG or
 * TB_RELEASE; the two Log overloads need TB_DEBUG alone. The print, page, Update and OnGUI entry
 * points have empty bodies, so their calls do nothing even when compiled in. A failed assertion
 * requests an editor pause and then throws, so the caller never runs past a false condition.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

using System;
using System.Security;
using System.IO;

/**
 * @file  TBdebug.cs
 * @brief デバッグ管理.
 */
namespace brivovio
{
	/**
	 * @brief デバッグ管理クラス.
	 */
	public static class TBdebug
	{
		/**
		 * @brief ページ.
		 */
		public enum PAGE
		{
			SYSTEM = 0,		// システム系
			INPUT,				// 入力系
			RESOURCE,			// リソース系
			MODEL,				// モデル系
			SCENE_WORK,		// 各シーンの作業表示
			SOUND,				// サウンド系
			DOWNLOAD,			// ダウンロード系
			NAV_MESH,			// ナビメッシュ系
			COLLISION,			// 当たり判定用
			EFFECT,				// エフェクト系
			NETWORK,			// ネットワーク用
			INVISIBLE,			// 透明表示
			/// <summary>
			/// MAX equals 12, the count of the pages above it; CURRENT follows at 13, outside that
			/// range.
			/// </summary>
			MAX,					// 最大
			CURRENT,			// 現在
		}

		/**
		 * @brief デバッグ表示.
		 * @param page ページ.
		 * @param x 表示座標X.
		 * @param y 表示座標Y.
		 * @param color 色.
		 * @param text テキスト.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DebugPrint(PAGE page, float x, float y, Color color, string text)
		{}
		/**
		 * @brief Assert.
		 * @param compare 条件.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void Assert(bool i_Comparison)
		{
			// StackFrame(1, true) skips Assert's own frame and reads the caller's file and line.
			// Without debug symbols the name is null and the line is 0, so the message shrinks to
			// "(0):".
			if (!i_Comparison) {
				System.Diagnostics.StackFrame callStack = new System.Diagnostics.StackFrame(1, true);
				string failFileName = callStack.GetFileName();
				int failFileLine = callStack.GetFileLineNumber();
				string failString = failFileName + "(" + failFileLine + "):";

				Debug.Break();
				throw new UnityException(failString);
			}
		}
		/**
		 * @brief Assert.
		 * @param compare 条件.
		 * @param message メッセージ.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void Assert(bool i_Comparison, string i_Message)
		{
			if (!i_Comparison) {
				// コールスタックから呼び出し元(Assert文を書いた箇所)のファイル名と行数を取得する
				System.Diagnostics.StackFrame callStack = new System.Diagnostics.StackFrame(1, true);
				string failFileName = callStack.GetFileName();
				int failFileLine = callStack.GetFileLineNumber();
				string failString = failFileName + "(" + failFileLine + "):" + i_Message;

				Debug.Break();
				throw new UnityException(failString);
			}
		}
		/**
		 * @brief Assert.
		 * @param compare 条件.
		 * @param format	メッセージ.
		 * @param args	可変長引数.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void Assert(bool i_Comparison, string format, params object[] args)
		{
			if (!i_Comparison) {
				// コールスタックから呼び出し元(Assert文を書いた箇所)のファイル名と行数を取得する
				StackFrame callStack = new StackFrame(1, true);
				string failFileName = callStack.GetFileName();
				int failFileLine = callStack.GetFileLineNumber();
				// String.Format runs only on the failure path, so a passing assertion does no
				// formatting; placeholders beyond args throw FormatException here in place of the
				// UnityException.
				string failString = failFileName + "(" + failFileLine + "):" + String.Format(format, args);

				Debug.Break();
				throw new UnityException(failString);
			}
		}

		/**
		 * @brief デバッグの初期化.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void	Initialize()
		{
			// This turns on the whole default Unity logger, so every Log, LogWarning and LogError
			// helper below prints its output after Initialize runs.
			Debug.logger.logEnabled = true;
		}
		/**
		 * @brief 更新.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void Update(float delta_time)
		{
		}
		/**
		 * @brief 描画.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void OnGUI()
		{
		}
		/**
		 * @brief デバッグ表示有効.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DisplayDebugPrintEnable()
		{
		}
		/**
		 * @brief デバッグ表示無効.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DisplayDebugPrintDisable()
		{
		}
		/**
		 * @brief デバッグ表示ページ指定.
		 * @param i_Page ページ.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DisplayDebugPrintPage(PAGE i_Page)
		{
		}
		/**
		 * @brief ファイルログ表示.
		 * @param i_Text ファイルログに表示するテキスト.
		 */
		private const string _logFileName = "/errorlog.txt";
		/// <summary>
		/// Appends one line per call to errorlog.txt under Application.temporaryCachePath, creating
		/// the directory first; FileMode.Append itself creates a missing file and positions at its
		/// end.
		/// </summary>
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void WriteLog(string i_Text)
		{
			string lPath = Application.temporaryCachePath;

			if (!Directory.Exists(lPath))
			{
				Directory.CreateDirectory(lPath);
			}

			FileStream lSt = File.Open(lPath + _logFileName, FileMode.Append);

			lSt.Seek(0, SeekOrigin.End);

			StreamWriter lSr = new StreamWriter(lSt);

			lSr.WriteLine(i_Text);
			// Closing the writer flushes its buffered text to the file before the stream is
			// released.
			lSr.Close();
			lSt.Close();
		}
		/**
		 * @brief ファイルログ表示.
		 * @param i_Text ファイルログに表示するテキスト.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void FileLog(string i_Text)
		{
			// Despite the name, this only reaches the Unity console through Debug.Log; nothing
			// goes to the file WriteLog appends to.
			Debug.Log(i_Text);
		}
		/**
		 * @brief ファイルログ表示 警告メッセージ.
		 * @param i_Text ファイルログに表示するテキスト.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void FileLogWarning(string i_Text)
		{
			// Console only, as a warning entry.
			Debug.LogWarning(i_Text);
		}
		/**
		 * @brief ファイルログ表示 エラーメッセージ.
		 * @param i_Text ファイルログに表示するテキスト.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void FileLogError(string i_Text)
		{
			// Console only, as an error entry.
			Debug.LogError(i_Text);
		}
		/**
		 * @brief Unityのエディター上でエディターを一時停止される.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void Break()
		{
			// Debug.Break asks the editor to pause at the end of the current frame.
			Debug.Break();
		}



		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void ClearDeveloperConsole()
		{
			Debug.ClearDeveloperConsole();
		}


		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DebugBreak()
		{
			// Breaks into an attached native debugger, unlike Break, which pauses the editor.
			Debug.DebugBreak();
		}

		/**
		 * @brief ゲームビューにライン表示.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawLine(Vector3 start, Vector3 end, Color color,float duration,bool depthTest)
		{
			// With depthTest false, the line stays visible through geometry in front of it.
			Debug.DrawLine(start, end, color, duration, depthTest);
		}

		/**
		 * @brief ゲームビューにライン表示.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
			Debug.DrawLine(start, end, color, duration);
		}

		/**
		 * @brief ゲームビューにライン表示.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawLine(Vector3 start, Vector3 end)
		{
			// Unity's defaults apply: white, one frame, depth tested.
			Debug.DrawLine(start, end);
		}

		/**
		 * @brief ゲームビューにライン表示.
		 */
		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
			Debug.DrawLine(start, end, color);
		}


		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawRay(Vector3 start, Vector3 dir, Color color)
		{
			// The ray ends at start + dir, so dir's length sets its length: start (0,0,0) with dir
			// (0,2,0) draws to (0,2,0).
			Debug.DrawRay(start, dir, color);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
			Debug.DrawRay(start, dir, color, duration);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawRay(Vector3 start, Vector3 dir)
		{
			Debug.DrawRay(start, dir);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest)
		{
			Debug.DrawRay(start, dir, color, duration, depthTest);
		}


		/// <summary>
		/// This needs TB_DEBUG alone, so a build with only TB_RELEASE drops these messages while
		/// LogWarning, LogError and LogException still reach the console.
		/// </summary>
		[Conditional("TB_DEBUG")]
		public static void Log(object message, UnityEngine.Object context)
		{
			Debug.Log(message, context);
		}

		[Conditional("TB_DEBUG")]
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogError(object message, UnityEngine.Object context)
		{
			Debug.LogError(message, context);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogError(object message)
		{
			Debug.LogError(message);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogException(Exception exception, UnityEngine.Object context)
		{
			Debug.LogException(exception, context);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogException(Exception exception)
		{
			Debug.LogException(exception);
		}


		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogWarning(object message, UnityEngine.Object context)
		{
			Debug.LogWarning(message, context);
		}

		[Conditional("TB_DEBUG")]
		[Conditional("TB_RELEASE")]
		public static void LogWarning(object message)
		{
			Debug.LogWarning(message);
		}
	}
}
