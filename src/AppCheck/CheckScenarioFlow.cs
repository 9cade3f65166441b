/*
 * Runs a scenario-check flow as a state machine: it loads the download manifest, initializes the
 * database manager, then waits on two debug button lists for a scenario to be picked. The pick is
 * stored in the flow's shared fields, which later states read to load four panel prefabs, a
 * game-data asset, the start background and message groups, and to build and play the scenario.
 * When the scenario's update returns false, everything loaded by handle or by id is released. Once
 * the story panel goes inactive, the flow jumps to the title flow.
 */
using UnityEngine;

using brivovio;
using UI;

namespace AppCheck {
	public class CheckScenarioFlow : TBflow {
		/// <summary>
		/// Owns the current state; it is created in the constructor with this flow as the entity
		/// that every state receives.
		/// </summary>
		TBstateMachine<CheckScenarioFlow> _machine = null;
		/// <summary>
		/// Enum values double as indexes into _states, so both must list the states in the same
		/// order; a new state has to be added at the matching position in both.
		/// </summary>
		enum State {
			LoadDownloadManifest,
			WaitLoadDownloadManifest,
			CreateTBDBInstance,
			WaitTBDBInstance,

			SelectScenario,

			LoadScenario,
			WaitLoadScenario,

			PlayScenario,

			UnloadScenario,
			WaitUnloadScenario,

			/// <summary>
			/// Num only marks the count and has no entry in _states; passing it to ChangeState
			/// would index past the end of the array.
			/// </summary>
			Num,
		};
		/// <summary>
		/// Static, so one instance of each state is shared by every CheckScenarioFlow; fields kept
		/// inside a state object, such as scroll positions or the playing scenario, persist across
		/// entries and across flow instances.
		/// </summary>
		static TBstate<CheckScenarioFlow>[] _states = {
			new CSStateLoadDownloadManifest(),
			new CSStateWaitLoadDownloadManifest(),
			new CSStateCreateTBDBInstance(),
			new CSStateWaitTBDBInstance(),

			new CSStateSelectScenario(),

			new CSStateLoadScenario(),
			new CSStateWaitLoadScenario(),

			new CSStatePlayScenario(),

			new CSStateUnloadScenario(),
			new CSStateWaitUnloadScenario(),
		};

		/// <summary>
		/// Order is relied on elsewhere: handles 0 to 3 create the fade, story, start and end
		/// panels by position, and index 4 is read back as the game-data asset, so reordering this
		/// list breaks those lookups.
		/// </summary>
		static string[] _resourceNames = {
			"2DAssets/Common/sys_fadePnl/sys_fadePnl.prefab",
			"2DAssets/OutGame/Story/scenario/story_scenarioPnl/story_scenarioPnl.prefab",
			"2DAssets/OutGame/Story/scenario/scenario_startPnl/scenario_startPnl.prefab",
			"2DAssets/OutGame/Story/scenario/scenario_endPnl/scenario_endPnl.prefab",

			"GameData/OutGameDataScriptableObject.asset",
		};

		/// <summary>
		/// Holds one handle per resource name, five in all; the load state fills them and the
		/// wait-unload state nulls them again.
		/// </summary>
		AssetBundleFileHandle[] _abfHandles = new AssetBundleFileHandle[_resourceNames.Length];

		/// <summary>
		/// Created in the play state and destroyed in the wait-unload state; the unload wait polls
		/// its active flag to decide when to leave.
		/// </summary>
		internal story_scenarioPnl _panel;

		/// <summary>
		/// Index of the picked button across both lists; the second list's indexes are offset by
		/// the first list's length, so they continue after it.
		/// </summary>
		internal int _scnarioId;
		internal int _scenarioData;
		internal int _scenarioMessageGroup;
		/// <summary>
		/// Asset id of the start background, which is loaded, fetched and unloaded by id rather
		/// than through a handle.
		/// </summary>
		internal int _startBg;

		public CheckScenarioFlow() : base() {
			_machine = new TBstateMachine<CheckScenarioFlow>(this);
		}

		public override void ExecFinalize() {
		}

		/// <summary>
		/// Returns true unconditionally; the real work happens on later Update calls, starting with
		/// the manifest load.
		/// </summary>
		public override bool Init() {
			this.ChangeState(State.LoadDownloadManifest);
			return true;
		}

		public override void Free() {
		}

		/// <summary>
		/// Each frame is forwarded to the state machine, which runs the current state's Execute.
		/// </summary>
		public override void Update(float deltaTime) {
			_machine.Update(deltaTime);
		}

		/// <summary>
		/// Maps the enum to its shared state object by index; see the ordering rule on State.
		/// </summary>
		void ChangeState(State state) {
			_machine.ChangeState(_states[(int)state]);
		}


		/// <summary>ダウンロードマニフェストロード開始</summary>
		public class CSStateLoadDownloadManifest : TBstate<CheckScenarioFlow> {
			public CSStateLoadDownloadManifest() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				// The load is only requested here and the state moves on at once; completion is
				// polled in the next state.
				TBsingleton<AssetBundleFileManager>.Instance.LoadManifestFile(AssetBundleFileConfig._downloadManifestName);
				entity.ChangeState(State.WaitLoadDownloadManifest);
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.LoadDownloadManifest;
			}
		}

		/// <summary>ダウンロードマニフェストのロード終了待ち</summary>
		public class CSStateWaitLoadDownloadManifest : TBstate<CheckScenarioFlow> {
			public CSStateWaitLoadDownloadManifest() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				int loadManifestFile = TBsingleton<AssetBundleFileManager>.Instance.IsLoadedManifestFile();
				// Advances only on a positive result; zero or a negative value keeps the flow
				// polling every frame, with no other path out.
				if(loadManifestFile != 0 && 0 < loadManifestFile) {
					entity.ChangeState(State.CreateTBDBInstance);
				}
				else {
				}
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.WaitLoadDownloadManifest;
			}
		}



		//=========================================================
		// TBDBManagerインスタンス生成開始
		//=========================================================
		/// <summary>TBDBManagerインスタンス生成開始</summary>
		public class CSStateCreateTBDBInstance : TBstate<CheckScenarioFlow> {
			public CSStateCreateTBDBInstance() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				// Starts initialization and moves on immediately; readiness is polled by the next
				// state.
				TBsingleton<TBDBManager>.Instance.Initialize();
				entity.ChangeState(State.WaitTBDBInstance);
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.CreateTBDBInstance;
			}
		}

		/// <summary>TBDBManagerインスタンス生成終了待ち</summary>
		public class CSStateWaitTBDBInstance : TBstate<CheckScenarioFlow> {
			public CSStateWaitTBDBInstance() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				if(TBsingleton<TBDBManager>.Instance.Initialized() == true) {
					// Once the database manager is ready, its asset bundle accessor is handed to
					// the file manager; every later load in this flow comes after this hand-off.
					TBsingleton<AssetBundleFileManager>.Instance.assetBundleFileAccessor = TBsingleton<TBDBManager>.Instance._assetBundleFileAccessor;
					entity.ChangeState(State.SelectScenario);
				}
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.WaitTBDBInstance;
			}
		}

		/// <summary>シナリオ選択</summary>
		public class CSStateSelectScenario : TBstate<CheckScenarioFlow> {
			/// <summary>
			/// One button entry, holding the label, the scenario data value and the message group
			/// passed to the scenario config.
			/// </summary>
			private class ScnarioInfo {
				public string _snarioName;
				public int _scnarioData;
				public int _snarioMessage;

				public ScnarioInfo(
						string snarioName,
						int scnarioData,
						int snarioMessage
					) {
					_snarioName = snarioName;
					_scnarioData = scnarioData;
					_snarioMessage = snarioMessage;
				}
			}

			/// <summary>
			/// Scroll offsets of the two lists, kept on the state object between GUI calls so each
			/// list keeps its position.
			/// </summary>
			Vector2 scrollPosition;
			Vector2 scrollPosition2;

			/// <summary>
			/// The first list; an entry's position is its scenario id, so inserting or reordering
			/// entries shifts the ids and start backgrounds of every later entry, including all ids
			/// in the second list.
			/// </summary>
			ScnarioInfo[] _scenarioInfo = {
				new ScnarioInfo("Test",				310,	13),
				new ScnarioInfo("Main01",			311,	14),
				new ScnarioInfo("Main02",			312,	15),
				new ScnarioInfo("Main03",			313,	16),
				new ScnarioInfo("Main04",			314,	17),
				new ScnarioInfo("Main05",			315,	18),
				new ScnarioInfo("Main06",			316,	19),
				new ScnarioInfo("Main07",			317,	20),
				new ScnarioInfo("Main08",			318,	21),
				new ScnarioInfo("Main09",			319,	22),
				new ScnarioInfo("Main10",			320,	23),
				new ScnarioInfo("Main11",			321,	24),
				new ScnarioInfo("Main12",			322,	25),
				new ScnarioInfo("Main13",			323,	26),
				new ScnarioInfo("Main14",			324,	27),
				new ScnarioInfo("Main15",			325,	28),
				new ScnarioInfo("Main16",			326,	29),
				new ScnarioInfo("Main17",			327,	30),
				new ScnarioInfo("Main18",			328,	31),
				new ScnarioInfo("Main19",			329,	32),
				new ScnarioInfo("Main20",			330,	33),
				new ScnarioInfo("Main21",			331,	34),
				new ScnarioInfo("Main22",			332,	35),
				new ScnarioInfo("Main23",			333,	36),
				new ScnarioInfo("Main24",			334,	37),
				new ScnarioInfo("Main25",			335,	38),
			};

			/// <summary>
			/// The second list; its ids start after the first list, so its first entry gets id 26
			/// because the first list has 26 entries. The id comes from position alone, not from
			/// the data or message values, which are not in order here.
			/// </summary>
			ScnarioInfo[] _scenarioInfoBoy = {
				new ScnarioInfo("Boy_Chr001_01",	336,	39),
				new ScnarioInfo("Boy_Chr001_02",	337,	40),
				new ScnarioInfo("Boy_Chr001_03",	338,	41),
				new ScnarioInfo("Boy_Chr001_04",	339,	42),
				new ScnarioInfo("Boy_Chr003_01",	340,	43),
				new ScnarioInfo("Boy_Chr003_02",	341,	44),
				new ScnarioInfo("Boy_Chr003_03",	342,	45),
				new ScnarioInfo("Boy_Chr003_04",	343,	46),
				new ScnarioInfo("Boy_Chr010_01",	344,	47),
				new ScnarioInfo("Boy_Chr010_02",	345,	48),
				new ScnarioInfo("Boy_Chr010_03",	346,	49),
				new ScnarioInfo("Boy_Chr010_04",	347,	50),
				new ScnarioInfo("Boy_Chr017_01",	348,	51),
				new ScnarioInfo("Boy_Chr017_02",	349,	52),
				new ScnarioInfo("Boy_Chr017_03",	350,	53),
				new ScnarioInfo("Boy_Chr017_04",	351,	54),
				new ScnarioInfo("Boy_Chr023_01",	352,	55),
				new ScnarioInfo("Boy_Chr023_02",	353,	56),
				new ScnarioInfo("Boy_Chr023_03",	354,	57),
				new ScnarioInfo("Boy_Chr023_04",	355,	58),
				new ScnarioInfo("Boy_Chr024_01",	356,	59),
				new ScnarioInfo("Boy_Chr024_02",	357,	60),
				new ScnarioInfo("Boy_Chr024_03",	358,	61),
				new ScnarioInfo("Boy_Chr024_04",	359,	62),
				new ScnarioInfo("Boy_Chr025_01",	360,	63),
				new ScnarioInfo("Boy_Chr025_02",	361,	64),
				new ScnarioInfo("Boy_Chr025_03",	362,	65),
				new ScnarioInfo("Boy_Chr025_04",	363,	66),
				new ScnarioInfo("Boy_Chr027_01",	364,	67),
				new ScnarioInfo("Boy_Chr027_02",	365,	68),
				new ScnarioInfo("Boy_Chr027_03",	366,	69),
				new ScnarioInfo("Boy_Chr027_04",	367,	70),
				new ScnarioInfo("Boy_Chr067_01",	368,	71),
				new ScnarioInfo("Boy_Chr067_02",	369,	72),
				new ScnarioInfo("Boy_Chr067_03",	370,	73),
				new ScnarioInfo("Boy_Chr067_04",	371,	74),
				new ScnarioInfo("Boy_Chr101_01",	372,	75),
				new ScnarioInfo("Boy_Chr101_02",	373,	76),
				new ScnarioInfo("Boy_Chr101_03",	374,	77),
				new ScnarioInfo("Boy_Chr101_04",	375,	78),
                new ScnarioInfo("Boy_Voice001_111", 406,	109),
                new ScnarioInfo("Boy_Voice001_112", 407,	110),
                new ScnarioInfo("Boy_Voice001_113", 408,	111),
                new ScnarioInfo("Boy_Voice001_114", 409,	112),
                new ScnarioInfo("Boy_Voice001_115", 410,	113),
                new ScnarioInfo("Boy_Voice003_105", 411,	114),
                new ScnarioInfo("Boy_Voice003_106", 412,	115),
                new ScnarioInfo("Boy_Voice003_107", 413,	116),
                new ScnarioInfo("Boy_Voice003_108", 414,	117),
                new ScnarioInfo("Boy_Voice003_109", 415,	118),
                new ScnarioInfo("Boy_Voice010_105", 416,	119),
                new ScnarioInfo("Boy_Voice010_106", 417,	120),
                new ScnarioInfo("Boy_Voice010_107", 418,	121),
                new ScnarioInfo("Boy_Voice010_108", 419,	122),
                new ScnarioInfo("Boy_Voice010_109", 420,	123),
                new ScnarioInfo("Boy_Voice017_105", 421,	124),
                new ScnarioInfo("Boy_Voice017_106", 422,	125),
                new ScnarioInfo("Boy_Voice017_107", 423,	126),
                new ScnarioInfo("Boy_Voice017_108", 424,	127),
                new ScnarioInfo("Boy_Voice017_109", 425,	128),
                new ScnarioInfo("Boy_Voice023_105", 426,	129),
                new ScnarioInfo("Boy_Voice023_106", 427,	130),
                new ScnarioInfo("Boy_Voice023_107", 428,	131),
                new ScnarioInfo("Boy_Voice023_108", 429,	132),
                new ScnarioInfo("Boy_Voice023_109", 430,	133),
                new ScnarioInfo("Boy_Voice024_105", 431,	134),
                new ScnarioInfo("Boy_Voice024_106", 432,	135),
                new ScnarioInfo("Boy_Voice024_107", 433,	136),
                new ScnarioInfo("Boy_Voice024_108", 434,	137),
                new ScnarioInfo("Boy_Voice024_109", 435,	138),
                new ScnarioInfo("Boy_Voice025_105", 436,	139),
                new ScnarioInfo("Boy_Voice025_106", 437,	140),
                new ScnarioInfo("Boy_Voice025_107", 438,	141),
                new ScnarioInfo("Boy_Voice025_108", 439,	142),
                new ScnarioInfo("Boy_Voice025_109", 440,	143),
                new ScnarioInfo("Boy_Voice027_105", 441,	144),
                new ScnarioInfo("Boy_Voice027_106", 442,	145),
                new ScnarioInfo("Boy_Voice027_107", 443,	146),
                new ScnarioInfo("Boy_Voice027_108", 444,	147),
                new ScnarioInfo("Boy_Voice027_109", 445,	148),
                new ScnarioInfo("Boy_Voice067_105", 446,	149),
                new ScnarioInfo("Boy_Voice067_106", 447,	150),
                new ScnarioInfo("Boy_Voice067_107", 448,	151),
                new ScnarioInfo("Boy_Voice067_108", 449,	152),
                new ScnarioInfo("Boy_Voice067_109", 450,	153),
                new ScnarioInfo("Boy_Voice101_105", 451,	154),
                new ScnarioInfo("Boy_Voice101_106", 452,	155),
                new ScnarioInfo("Boy_Voice101_107", 453,	156),
                new ScnarioInfo("Boy_Voice101_108", 454,	157),
                new ScnarioInfo("Boy_Voice101_109", 455,	158),
				new ScnarioInfo("Boy_Mini001_01",	376,	79),
				new ScnarioInfo("Boy_Mini001_02",	377,	80),
				new ScnarioInfo("Boy_Mini001_03",	378,	81),
				new ScnarioInfo("Boy_Mini003_01",	379,	82),
				new ScnarioInfo("Boy_Mini003_02",	380,	83),
				new ScnarioInfo("Boy_Mini003_03",	381,	84),
				new ScnarioInfo("Boy_Mini010_01",	382,	85),
				new ScnarioInfo("Boy_Mini010_02",	383,	86),
				new ScnarioInfo("Boy_Mini010_03",	384,	87),
				new ScnarioInfo("Boy_Mini017_01",	385,	88),
				new ScnarioInfo("Boy_Mini017_02",	386,	89),
				new ScnarioInfo("Boy_Mini017_03",	387,	90),
				new ScnarioInfo("Boy_Mini023_01",	388,	91),
				new ScnarioInfo("Boy_Mini023_02",	389,	92),
				new ScnarioInfo("Boy_Mini023_03",	390,	93),
				new ScnarioInfo("Boy_Mini024_01",	391,	94),
				new ScnarioInfo("Boy_Mini024_02",	392,	95),
				new ScnarioInfo("Boy_Mini024_03",	393,	96),
				new ScnarioInfo("Boy_Mini025_01",	394,	97),
				new ScnarioInfo("Boy_Mini025_02",	395,	98),
				new ScnarioInfo("Boy_Mini025_03",	396,	99),
				new ScnarioInfo("Boy_Mini027_01",	397,	100),
				new ScnarioInfo("Boy_Mini027_02",	398,	101),
				new ScnarioInfo("Boy_Mini027_03",	399,	102),
				new ScnarioInfo("Boy_Mini067_01",	400,	103),
				new ScnarioInfo("Boy_Mini067_02",	401,	104),
				new ScnarioInfo("Boy_Mini067_03",	402,	105),
				new ScnarioInfo("Boy_Mini101_01",	403,	106),
				new ScnarioInfo("Boy_Mini101_02",	404,	107),
				new ScnarioInfo("Boy_Mini101_03",	405,	108),
                new ScnarioInfo("Event001_01",      456,	159),
                new ScnarioInfo("Event001_02",      457,	160),
                new ScnarioInfo("Event001_03",      458,	161),
                new ScnarioInfo("Event001_04",      459,	162),
                new ScnarioInfo("Event001_05",      460,	163),
                new ScnarioInfo("Event001_06",      461,	164),
                new ScnarioInfo("Event001_07",      462,	165),
                new ScnarioInfo("Event001_08",      463,	166),
                new ScnarioInfo("Event002_01",      464,	167),
                new ScnarioInfo("Event002_02",      465,	168),
                new ScnarioInfo("Event002_03",      466,	169),
                new ScnarioInfo("Event002_04",      467,	170),
                new ScnarioInfo("Event002_05",      468,	171),
			};

			public CSStateSelectScenario() : base() { }

			public override void Enter(CheckScenarioFlow entity) {
			}

			/// <summary>
			/// Does nothing each frame; this state is left only through OnGUI when a button is
			/// pressed.
			/// </summary>
			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.SelectScenario;
			}

			/// <summary>
			/// Calls to this method are compiled in only when TB_DEBUG or TB_RELEASE is defined;
			/// without either symbol no list is drawn, and nothing else in this state changes
			/// state.
			/// </summary>
			[System.Diagnostics.Conditional("TB_DEBUG")]
			[System.Diagnostics.Conditional("TB_RELEASE")]
			public void OnGUI(CheckScenarioFlow entity) {

				// Collected across both lists so the state changes once, after both GUI areas are
				// closed.
				bool is_play = false;
				GUILayout.BeginArea(new Rect(20, 10, 180, 600));
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(160), GUILayout.Height(540));
				for (int i = 0; i < _scenarioInfo.Length; i++) {
					if(GUILayout.Button(_scenarioInfo[i]._snarioName)) {
						entity._scnarioId = i;
						entity._scenarioData = _scenarioInfo[i]._scnarioData;
						entity._scenarioMessageGroup = _scenarioInfo[i]._snarioMessage;
						// The first entry uses a fixed start background id instead of asking the
						// scenario accessor; every other entry looks its id up, e.g. Main01 at
						// index 1 uses get_startBG(1).
						if(i == 0) {
							entity._startBg = 189;
						}
						else {
							entity._startBg = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_startBG(i);
						}
						is_play = true;
					}
				}

				GUILayout.EndScrollView();
				GUILayout.EndArea();

				GUILayout.BeginArea(new Rect(200, 10, 180, 600));
				scrollPosition2 = GUILayout.BeginScrollView(scrollPosition2, GUILayout.Width(160), GUILayout.Height(540));
				for(int i = 0; i < _scenarioInfoBoy.Length; i++) {
					if(GUILayout.Button(_scenarioInfoBoy[i]._snarioName)) {
						// Offsets by the first list's length so ids continue across lists; e.g.
						// Boy_Chr001_02 at index 1 gets id 27 and its start background from
						// get_startBG(27).
						entity._scnarioId = i + _scenarioInfo.Length;
						entity._scenarioData = _scenarioInfoBoy[i]._scnarioData;
						entity._scenarioMessageGroup = _scenarioInfoBoy[i]._snarioMessage;
						entity._startBg = TBsingleton<TBDBManager>.Instance._scnarioAccessor.get_startBG(i + _scenarioInfo.Length);
						is_play = true;
					}
				}
				GUILayout.EndScrollView();
				GUILayout.EndArea();


				// Only after both lists are drawn does the flow move to loading with the recorded
				// choice.
				if(is_play) {
					entity.ChangeState(State.LoadScenario);
				}
			}

		}

		public class CSStateLoadScenario : TBstate<CheckScenarioFlow> {
			public CSStateLoadScenario() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				// Requests every resource by name and keeps each handle at the same index as its
				// name, which later states rely on.
				for(int i = 0; i < entity._abfHandles.Length; i++) {
					entity._abfHandles[i] = TBsingleton<AssetBundleFileManager>.Instance.Load(CheckScenarioFlow._resourceNames[i], true);
				}
				// The start background is loaded by id, not through a handle, so it is released
				// by its id as well.
				TBsingleton<AssetBundleFileManager>.Instance.Load(entity._startBg);

				// The background panel's bundle is requested here too, and its readiness is part
				// of the wait state's check.
				TBsingleton<BGPanel>.Instance.LoadAssetBundle();

				entity.ChangeState(State.WaitLoadScenario);
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.LoadScenario;
			}
		}


		public class CSStateWaitLoadScenario : TBstate<CheckScenarioFlow> {
			public CSStateWaitLoadScenario() : base() {
			}

			/// <summary>
			/// Message groups requested on entering the wait state; each must report ready before
			/// play starts.
			/// </summary>
			internal int[] _messageGropus = { 1, 5, };

			public override void Enter(CheckScenarioFlow entity) {
				// Loading is requested once on entry; Execute only polls readiness.
				for (int i = 0; i < _messageGropus.Length; i++) {
					TBsingleton<MessageManager>.Instance.LoadGroup(_messageGropus[i]);
				}
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				// Starts true and is cleared by any resource not yet ready, so every check runs
				// each frame and play starts only when none fails.
				bool is_loaded = true;
				int ref_count;
				if (TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(entity._startBg, out ref_count) == false) {
					is_loaded = false;
				}
				for(int i = 0; i < _messageGropus.Length; i++) {
					if(TBsingleton<MessageManager>.Instance.IsReadyGroup(_messageGropus[i]) == false) {
						is_loaded = false;
					}
				}
				for(int i = 0; i < entity._abfHandles.Length; i++) {
					if(entity._abfHandles[i].isLoaded() == false) {
						is_loaded = false;
					}
				}
				if(is_loaded == true && TBsingleton<BGPanel>.Instance.IsLoaded() == true) {
					// Index 4 of the resource list is the game-data asset; it is published to the
					// global game data only after all handles report loaded.
					GameDataManager.outGameDataScriptableObject = TBsingleton<AssetBundleFileManager>.Instance.Get<OutGameDataScriptableObject>(CheckScenarioFlow._resourceNames[4], false, true);
					entity.ChangeState(State.PlayScenario);
				}
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.WaitLoadScenario;
			}
		}


		public class CSStatePlayScenario : TBstate<CheckScenarioFlow> {
			/// <summary>
			/// These live on the shared static state object and are replaced on each Enter.
			/// </summary>
			private sys_fadePnl _fadePnl;
			private scenario_startPnl _startPnl;
			private scenario_endPnl _endPnl;

			private Scenario _scenario;

			public CSStatePlayScenario() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
				TBsingleton<BGPanel>.Instance.Create();
				TBsingleton<BGPanel>.Instance.Show(true);

				_fadePnl = new sys_fadePnl();
				// Each panel is built from the handle at its fixed position in the resource list.
				_fadePnl.Create(entity._abfHandles[0].GetAsset<GameObject>());

				entity._panel = new story_scenarioPnl();
				entity._panel.Create(entity._abfHandles[1].GetAsset<GameObject>());

				_startPnl = new scenario_startPnl();
				_startPnl.Create(entity._abfHandles[2].GetAsset<GameObject>());

				_endPnl = new scenario_endPnl();
				_endPnl.Create(entity._abfHandles[3].GetAsset<GameObject>());

				// The start background was loaded by id, so it is fetched by id; its UIAtlas
				// component becomes the story panel's first background.
				var goStartBG = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(entity._startBg, false);
				entity._panel.ChangeBG(goStartBG.GetComponent<UIAtlas>());


				_scenario = new Scenario();

				// The builder takes the picked id and is given the data, message group and all
				// four panels, so the scenario drives those panels itself.
				Scenario.Config sceneairoConfig = new Scenario.Config.Builder(entity._scnarioId)
					.scenarioData(entity._scenarioData)
					.scenarioMessage(entity._scenarioMessageGroup)
					.sysFadePnl(_fadePnl)
					.storyScenarioPnl(entity._panel)
					.scenarioStartPnl(_startPnl)
					.scenarioEndPnl(_endPnl)
					.build();
				_scenario.Initialize(sceneairoConfig);
				// The panel is shown with the false flag here and with the true flag when waiting
				// for unload; Execute holds back until the panel reports ready.
				entity._panel.Show(false, 0);
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {

				// Until the story panel is ready and the background panel is shown, the frame's
				// delta is not passed to the scenario.
				if(entity._panel.ready == false || TBsingleton<BGPanel>.Instance.IsShow() == false) {
					return;
				}
				// A false return ends playback; Exit then finalizes the scenario before unloading
				// starts.
				if(_scenario.Update(delta_frame) == false) {
					entity.ChangeState(State.UnloadScenario);
				}

			}

			/// <summary>
			/// Finalizing in Exit releases the scenario on any path out of this state, and nulling
			/// it lets the next Enter create a fresh one.
			/// </summary>
			public override void Exit(CheckScenarioFlow entity) {
				_scenario.Final();
				_scenario = null;
			}

			public override int GetStateType() {
				return (int)State.WaitLoadScenario;
			}
		}


		//=========================================================
		// アンロード
		//=========================================================
		public class CSStateUnloadScenario : TBstate<CheckScenarioFlow> {
			public CSStateUnloadScenario() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
				// The start background is released by id and the resources by handle, matching how
				// each was loaded.
				TBsingleton<AssetBundleFileManager>.Instance.Unload(entity._startBg);

				for (int i = 0; i < entity._abfHandles.Length; i++) {
					TBsingleton<AssetBundleFileManager>.Instance.Unload(entity._abfHandles[i]);
				}
			}

			/// <summary>
			/// All releases happen in Enter, so Execute moves on at the first frame.
			/// </summary>
			public override void Execute(CheckScenarioFlow entity, float delta_frame) {
				entity.ChangeState(State.WaitUnloadScenario);
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.UnloadScenario;
			}
		}

		public class CSStateWaitUnloadScenario : TBstate<CheckScenarioFlow> {
			public CSStateWaitUnloadScenario() : base() {
			}

			public override void Enter(CheckScenarioFlow entity) {
				// Shown with the true flag; this state then waits for the panel's active flag to
				// drop.
				entity._panel.Show(true, 0);
			}

			public override void Execute(CheckScenarioFlow entity, float delta_frame) {

				bool is_null = true;
				// Drops the flow's handle references; the manager already received the unload
				// calls for them.
				for (int i = 0; i < entity._abfHandles.Length; i++) {
					if (entity._abfHandles[i] != null) {
						entity._abfHandles[i] = null;
					}
				}

				// When the panel turns inactive, a fade-out is requested, the panel is destroyed
				// and the flow manager is sent to the title flow.
				if (is_null && entity._panel.active == false) {
					TBsingleton<FadeManager>.Instance.Request(FadeManager.Type.Out);
					entity._panel.Destroy();
					entity._panel = null;
					// The next flow id must be set before JumpFlow, which moves to that flow.
					TBsingleton<TBflowManager>.Instance.nextFlowID = Flow.FlowIDs.FlowID.Title;
					TBsingleton<TBflowManager>.Instance.JumpFlow();
				}
			}

			public override void Exit(CheckScenarioFlow entity) {
			}

			public override int GetStateType() {
				return (int)State.WaitUnloadScenario;
			}
		}

	}
}
