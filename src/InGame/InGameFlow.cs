// The mission round flow (FlowID.InGame): loads the in-game panels, runs the word round, ends it with ApiMissionEnd* and shows the results.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using Flow;
using UI;
using UI.OutGame;
using UnityEngine;

namespace InGame
{
	/// <summary>
	/// One round of a mission, then its results.
	/// </summary>
	public class InGameFlow : TBflow
	{
		/// <summary>
		/// Update switches on this: LOAD, START, PLAY, END and RESULT do per-frame work, WAIT runs
		/// UpdateWait, and SEND and EXIT have no case, so nothing happens while the end request is
		/// in flight or after the round has finished.
		/// </summary>
		private enum State
		{
			LOAD,		// bundles loading
			START,		// the start tween playing
			PLAY,		// the round
			END,		// the end tween playing
			SEND,		// ApiMissionEnd* running
			RESULT,		// ResultPanel counting
			WAIT,		// a rank-up panel or dialog open over the results
			EXIT,
		}

		/// <summary>
		/// The results step that ResultPanel drives.
		/// </summary>
		public class StateResult
		{
			private InGameFlow _flow;

			public StateResult(InGameFlow flow)
			{
				_flow = flow;
			}

			/// <summary>
			/// Only OnEndEvent sets _eventRewardCount, from the reply's event_reward_list, so after
			/// an ApiMissionEndNormal reply this does nothing; otherwise WaitDialog moves the flow
			/// to WAIT until the dialog's OK is pressed.
			/// </summary>
			public void ChangeCreateEventRewardDialog()
			{
				// Event rewards come with the end reply; a main mission has none.
				if (_flow._eventRewardCount > 0) {
					_flow.WaitDialog(OutGameMessage.getMsgData(MSG_EVENT_REWARD, _flow._eventRewardCount));
				}
			}

			/// <summary>
			/// _charLevelUps is filled in ShowResult with deck members whose tie level rose; with
			/// none the results go on at once, otherwise the kizuna rank-up panel gets the list and
			/// the flow waits until a touch closes it.
			/// </summary>
			public void ChangeCheckCharLevelUp()
			{
				if (_flow._charLevelUps.Count == 0) {
					return;
				}
				Rankup_kizunaPnl panel = TBsingleton<CommonPanel>.Instance.GetPanelInstance<Rankup_kizunaPnl>(CommonPanel.PanelID.SystemRankupKizuna);
				panel.SetCharaList(_flow._charLevelUps, Rankup_kizunaPnl.FlowState.InGame);
				_flow.WaitPanel(CommonPanel.PanelID.SystemRankupKizuna);
			}

			/// <summary>
			/// Only the count of charIds matters: any entry shows one dialog with the fixed
			/// MSG_DIRT_MAX text, and the ids themselves are not passed on.
			/// </summary>
			public void ChangeCreateDirtMaxDialog(List<int> charIds)
			{
				if (charIds.Count > 0) {
					_flow.WaitDialog(OutGameMessage.getMsgData(MSG_DIRT_MAX));
				}
			}

			/// <summary>
			/// CheckUserLevelUp marks the user level as checked, so once its panels close
			/// UpdateWait shows the exit button instead of returning to RESULT.
			/// </summary>
			public void ChangeCheckUserLevelUp()
			{
				_flow.CheckUserLevelUp();
			}
		}

		/// <summary>
		/// Handed to FramePanel as the pause button's callback through _pauseButtonCallback; Excute
		/// only forwards to Pause, which ignores the call outside PLAY.
		/// </summary>
		private class PauseCallback : ISimpleCallback
		{
			private InGameFlow _flow;

			public PauseCallback(InGameFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.Pause();
			}
		}

		/// <summary>
		/// Built per tile in CreateWord and given to Word.SetCallback, so a tile reports itself
		/// when Excute runs; SelectWord drops repeats and calls outside PLAY.
		/// </summary>
		private class WordCallback : ISimpleCallback
		{
			private InGameFlow _flow;
			private Word _word;

			public WordCallback(InGameFlow flow, Word word)
			{
				_flow = flow;
				_word = word;
			}

			public void Excute()
			{
				_flow.SelectWord(_word);
			}
		}

		/// <summary>
		/// CreateRound builds one per non-empty deck slot with the slot's position as colorId, so
		/// the member in slot 2 starts its skill with colour 2.
		/// </summary>
		private class SkillCallback : ISimpleCallback
		{
			private InGameFlow _flow;
			private int _charId;
			private int _colorId;

			public SkillCallback(InGameFlow flow, int charId, int colorId)
			{
				_flow = flow;
				_charId = charId;
				_colorId = colorId;
			}

			public void Excute()
			{
				_flow.StartSkill(_charId, _colorId);
			}
		}

		// Bundles of the in-game prefabs and effects.
		private static readonly int[] BUNDLES = {
			(int)AssetBundleFileConfig.Kind.Effect_Mini_Char_In, (int)AssetBundleFileConfig.Kind.Effect_Mini_Char_Tap, (int)AssetBundleFileConfig.Kind.Effect_Ripple,
			(int)AssetBundleFileManager.PATTERN.ABTag.IN_GAME_TOP_PANEL_PREFAB, (int)AssetBundleFileManager.PATTERN.ABTag.IN_GAME_TIMER_PREFAB, (int)AssetBundleFileManager.PATTERN.ABTag.SKILL_RESULT_PREFAB,
			156, 157, 158, 159, 160, 161, 162, 164, 165, 166, 167, 168, 169, 170, 171, 172, 173, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184,
		};

		/// <summary>Tile slots of the word field, in its local units.</summary>
		private static readonly Vector2[] SLOTS = {
			new Vector2(-200, 160), new Vector2(0, 160), new Vector2(200, 160),
			new Vector2(-200, 0), new Vector2(0, 0), new Vector2(200, 0),
			new Vector2(-200, -160), new Vector2(0, -160), new Vector2(200, -160),
		};
		/// <summary>A finger this close to a tile's centre (field units) touches it.</summary>
		private const float TILE_RADIUS = 70f;

		/// <summary>Score of each tile of an n-tile word: n × this, plus the combo bonus.</summary>
		private const int SCORE_PER_TILE = 100;
		/// <summary>
		/// Multiplied by the combo count after this word's AddComboNum, and added once per tile
		/// before the rate is applied.
		/// </summary>
		private const int SCORE_PER_COMBO = 10;
		/// <summary>First-tile bonus of a word found for the first time this round: n × this.</summary>
		private const int NEW_WORD_BONUS = 100;
		/// <summary>Score multipliers while a skill or the triple combo runs.</summary>
		private const int SKILL_RATE = 2;
		/// <summary>
		/// Answer takes THREE_COMBO_RATE while the triple combo runs and SKILL_RATE only otherwise,
		/// so the two are never multiplied together.
		/// </summary>
		private const int THREE_COMBO_RATE = 3;
		/// <summary>Skill lengths in seconds (the debug parameters' defaults).</summary>
		private const float SKILL_TIME = 3f;
		/// <summary>
		/// StartThreeCombo sets _skillTime to this, replacing whatever a single skill had left.
		/// </summary>
		private const float THREE_COMBO_TIME = 9f;
		/// <summary>Frames of the score display and between tile deletions.</summary>
		private const int SCORE_WAIT_FRAME = 20;
		/// <summary>
		/// Both frame counts go to InGameManager.StartDeleteAnime with each correct word.
		/// </summary>
		private const int DELETE_WAIT_FRAME = 2;
		/// <summary>
		/// Mini characters (chosen, the code names no rule): one at a time, this many seconds of
		/// play after the last is gone, at a random tile slot, as a random deck member; a tap adds
		/// MINI_GAUGE to that member's gauge.
		/// </summary>
		private const float MINI_INTERVAL = 5f;
		/// <summary>
		/// Added to the tapped member's gauge through CharacterManager.AddSkillGaugeMini.
		/// </summary>
		private const int MINI_GAUGE = 10;

		/// <summary>
		/// Message ids looked up through OutGameMessage.getMsgData for the pause dialog, the dirt
		/// dialog and the event reward dialog; the event reward text takes the reward count as its
		/// argument.
		/// </summary>
		private const int MSG_PAUSE = 3170;
		private const int MSG_DIRT_MAX = 3171;
		private const int MSG_EVENT_REWARD = 3172;

		/// <summary>
		/// Run when the pause button is hit or the app loses focus.
		/// </summary>
		public UI.ISimpleCallback _pauseButtonCallback;

		/// <summary>
		/// Null until CreateRound runs and again after Free; Free takes a non-null BotPanel to mean
		/// the round's objects were made.
		/// </summary>
		public UI.BotPanel BotPanel { get; private set; }
		public UI.FramePanel FramePanel { get; private set; }
		/// <summary>
		/// Mirrors InGameManager.Score, copied after each addition in Answer and TapMiniChara;
		/// AchieveWord mirrors the word count the same way, from Answer only.
		/// </summary>
		public int ScoreValue { get; private set; }
		public int AchieveWord { get; private set; }

		private State _state;
		/// <summary>
		/// BUNDLES plus five ids per non-empty deck member; Init loads each entry, LOAD waits for
		/// all, Free unloads each, one call per entry even when an id appears twice.
		/// </summary>
		private List<int> _bundles;
		/// <summary>
		/// Holds the ids of the user's deck; 0 marks an empty slot and is skipped wherever members
		/// are used, and a slot's position doubles as that member's colour id.
		/// </summary>
		private List<int> _deck;
		private TopPanel _topPanel;
		private UI.Timer _timer;
		private ComboCounter _comboCounter;
		private CutInPanel _cutInPanel;
		private SkillResult _skillResult;
		/// <summary>
		/// One tile per field slot, with length the smaller of SLOTS.Length and the pile; an entry
		/// turns null when a refill finds the pile empty.
		/// </summary>
		private Word[] _slots;
		/// <summary>
		/// Tiles in the order the finger reached them; that order is the id list checked against
		/// the dictionary.
		/// </summary>
		private List<Word> _selected;
		/// <summary>
		/// Tiles left to draw: CreateWord takes one per tile, and Answer gives back the length of
		/// each correct word.
		/// </summary>
		private int _poolCount;
		private bool _paused;
		/// <summary>
		/// One countdown shared by a character skill and the triple combo; UpdateSkill ends both
		/// when it reaches zero.
		/// </summary>
		private float _skillTime;
		/// <summary>
		/// Play time since the field last had a mini character; held at 0 while one is out.
		/// </summary>
		private float _miniTime;
		private bool _threeCombo;
		/// <summary>
		/// The UI root's camera, found in CreateRound and used to turn touch positions into world
		/// points.
		/// </summary>
		private Camera _camera;

		private ResultPanel _resultPanel;
		private StateResult _stateResult;
		/// <summary>
		/// Deck members whose tie level rose, collected in ShowResult and shown by
		/// StateResult.ChangeCheckCharLevelUp.
		/// </summary>
		private List<Rankup_kizunaPnl.CharaData> _charLevelUps;
		private int _eventRewardCount;
		/// <summary>
		/// User level before ShowResult stores the server's user data; CheckUserLevelUp compares
		/// the new level with it.
		/// </summary>
		private int _oldLevel;
		/// <summary>
		/// Set by CheckUserLevelUp; after that, UpdateWait ends in the exit button rather than
		/// going back to RESULT.
		/// </summary>
		private bool _userLevelChecked;
		/// <summary>
		/// The panel that WaitPanel showed and UpdateWait hides on the next touch.
		/// </summary>
		private CommonPanel.PanelID _waitPanel;
		private bool _waitingPanel;
		private bool _waitingDialog;
		/// <summary>
		/// Created only when the new level crosses the common key 26 value; UpdateWait waits until
		/// it reports hidden.
		/// </summary>
		private DifficultyOpenDialog _difficultyOpenDialog;

		public InGameFlow()
		{
		}

		/// <summary>
		/// Init only starts loading and returns true at once; Update's LOAD state polls the
		/// bundles. Each non-empty deck member adds five bundle ids, so a deck of three members
		/// adds 15 entries after BUNDLES.
		/// </summary>
		public override bool Init()
		{
			_state = State.LOAD;
			_pauseButtonCallback = new PauseCallback(this);
			BotPanel = null;
			FramePanel = null;
			ScoreValue = 0;
			AchieveWord = 0;
			_topPanel = null;
			_timer = null;
			_comboCounter = null;
			_cutInPanel = null;
			_skillResult = null;
			_slots = new Word[0];
			_selected = new List<Word>();
			_paused = false;
			_skillTime = 0f;
			_miniTime = 0f;
			_threeCombo = false;
			_resultPanel = null;
			_stateResult = new StateResult(this);
			_charLevelUps = new List<Rankup_kizunaPnl.CharaData>();
			_eventRewardCount = 0;
			_userLevelChecked = false;
			_waitingPanel = false;
			_waitingDialog = false;
			_difficultyOpenDialog = null;

			// The list constructor copies the deck's ids, so the round keeps the deck it started
			// with.
			_deck = new List<int>(TBsingleton<UserInfoManger>.Instance.GetDeck());
			_bundles = new List<int>(BUNDLES);
			DBaccessor.CharacterParam_accessor chara = TBsingleton<TBDBManager>.Instance._characterParamAccessor;
			for (int i = 0; i < _deck.Count; i++) {
				if (_deck[i] == 0) {
					continue;
				}
				_bundles.Add(chara.get_miniAtlas(_deck[i]));
				_bundles.Add(chara.get_cutIn01Atlas(_deck[i]));
				_bundles.Add(chara.get_cutIn03Atlas(_deck[i]));
				_bundles.Add(CharaCostumeData.GetCostumedAbLabel(_deck[i]));
				_bundles.Add(chara.get_StandBase02Set(_deck[i]));
			}
			for (int i = 0; i < _bundles.Count; i++) {
				TBsingleton<AssetBundleFileManager>.Instance.Load(_bundles[i]);
			}
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state) {
			case State.LOAD:
				// Returns on the first bundle not yet loaded, so CreateRound runs only in the
				// frame all are ready, and only once because the state then moves on.
				for (int i = 0; i < _bundles.Count; i++) {
					int errorno = 0;
					if (!TBsingleton<AssetBundleFileManager>.Instance.IsLoaded2(_bundles[i], out errorno)) {
						return;
					}
				}
				CreateRound();
				_state = State.START;
				break;

			case State.START:
				UpdatePanels(deltaTime);
				// The pause button is enabled only here, when BotPanel reports the start tween
				// done, and the game start voice plays at the same moment.
				if (BotPanel.IsPlayFlg) {
					FramePanel.SetPauseButtonEnabled(true);
					TBsingleton<CharacterManager>.Instance.PlayGameStartVoice();
					InGameManager.Instance.IsStart = true;
					_state = State.PLAY;
				}
				break;

			case State.PLAY:
				// While paused nothing advances, the timer included, so the round's time cannot
				// run out behind the pause dialog.
				if (_paused) {
					return;
				}
				UpdatePanels(deltaTime);
				_timer.Update(deltaTime);
				UpdateSkill(deltaTime);
				UpdateMiniChara(deltaTime);
				// Skills and mini characters are updated before touch, so a word answered this
				// frame sees the skill state after this frame's countdown.
				UpdateTouch();
				if (_timer.IsCountDown()) {
					BotPanel.PlayCountDownAnime();
				}
				// EndRound moves the state to END, so time-up is handled once.
				if (_timer.IsTimeUp()) {
					EndRound();
				}
				break;

			case State.END:
				UpdatePanels(deltaTime);
				// SendEnd sets SEND at once, so this check does not send twice while the end flag
				// stays set.
				if (BotPanel.IsEndFlg) {
					SendEnd();
				}
				break;

			case State.RESULT:
				// ResultPanel calls the StateResult methods as it counts; any that opens a panel
				// or dialog moves the flow to WAIT, which stops these calls until UpdateWait
				// returns to RESULT.
				_resultPanel.Update(_stateResult, deltaTime);
				break;

			case State.WAIT:
				UpdateWait();
				break;
			}
		}

		public override void Free()
		{
			// The result panel and level dialog are freed whenever they exist, the round's objects
			// only if CreateRound ran, so a flow freed during LOAD still unloads its bundles.
			if (_resultPanel != null) {
				_resultPanel.Destroy();
				_resultPanel = null;
			}
			if (_difficultyOpenDialog != null) {
				_difficultyOpenDialog.Destory();
				_difficultyOpenDialog = null;
			}
			if (BotPanel != null) {
				for (int i = 0; i < _slots.Length; i++) {
					if (_slots[i] != null) {
						UnityEngine.Object.Destroy(_slots[i].gameObject);
					}
				}
				TBsingleton<WordManager>.Instance.ClearViewWordList();
				TBsingleton<WordManager>.Instance.Destory();
				TBsingleton<CharacterManager>.Instance.Destroy();
				_topPanel.Destroy();
				_timer.Destroy();
				_comboCounter.Destroy();
				_cutInPanel.Destory();
				_skillResult.Destroy();
				FramePanel.Destroy();
				BotPanel.Destroy();
				InGameManager.Instance.Destroy();
			}
			BotPanel = null;
			FramePanel = null;
			// Restores the speed Pause sets to 0, in case the flow is left while paused.
			GameDataManager.playSpeed = 1f;
			for (int i = 0; i < _bundles.Count; i++) {
				TBsingleton<AssetBundleFileManager>.Instance.Unload(_bundles[i]);
			}
			_bundles.Clear();
		}

		public override void ExecFinalize()
		{
		}

		#region round
		/// <summary>
		/// Builds the managers and panels in the order their constructors read each other.
		/// </summary>
		private void CreateRound()
		{
			// InGameManager comes first, and WordManager builds the stage words before the pile
			// size is read from MaxWordCount.
			InGameManager.CreateInstance().Initialize();
			WordManager words = TBsingleton<WordManager>.Instance;
			words.Initialize();
			words.CreateStageWords();
			_poolCount = words.MaxWordCount;

			CharacterManager characters = TBsingleton<CharacterManager>.Instance;
			characters.Initialize();
			_topPanel = new TopPanel();
			BotPanel = new BotPanel();
			FramePanel = new FramePanel(this);
			_timer = new UI.Timer(this);
			_comboCounter = new ComboCounter(this);
			_cutInPanel = new CutInPanel();
			_skillResult = new SkillResult();
			_skillResult.gameObject.SetActive(false);

			// Each non-empty deck slot gets a skill button callback and a cut-in, both keyed by
			// its position i.
			for (int i = 0; i < _deck.Count; i++) {
				if (_deck[i] != 0) {
					_topPanel.SetCallback(new SkillCallback(this, _deck[i], i), _deck[i]);
					_cutInPanel.SetCharCutIn(_deck[i], i);
				}
			}
			FramePanel.SetPauseButtonCallback(_pauseButtonCallback);

			Transform root = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform;
			_camera = TBmonoBehaviour.SearchAssignPass<Camera>(root, "Camera");

			// A pile smaller than the nine slots fills only that many: with MaxWordCount 6 the
			// field has six tiles for the whole round.
			_slots = new Word[Mathf.Min(SLOTS.Length, _poolCount)];
			for (int i = 0; i < _slots.Length; i++) {
				_slots[i] = CreateWord(i, false);
			}
			// Called after every tile exists; START then waits for BotPanel.IsPlayFlg.
			BotPanel.StartSyugyou();
		}

		/// <summary>
		/// Draws the next tile of the pile into a slot; null once the pile is empty.
		/// </summary>
		private Word CreateWord(int slot, bool update)
		{
			// A refill that finds the pile empty leaves its slot null; UpdateTouch and Free skip
			// null slots.
			if (_poolCount == 0) {
				return null;
			}
			_poolCount--;
			// The draw sets the colour and top flag that the tile reads.
			int wordId = TBsingleton<WordManager>.Instance.GetViewStageWordChar();
			// SLOTS[slot] is a local position under BotPanel's transform, the space UpdateTouch
			// measures in; update is false for the first fill and true for refills.
			Word word = new Word(BotPanel.gameObject.transform, SLOTS[slot], wordId, update);
			word.SetCallback(new WordCallback(this, word));
			// Registered with WordManager, whose view list Free clears with ClearViewWordList.
			TBsingleton<WordManager>.Instance.SetViewWord(word);
			word.PlayPopAnime();
			return word;
		}

		private void UpdatePanels(float deltaTime)
		{
			_topPanel.Update(deltaTime);
			BotPanel.Update(deltaTime);
			FramePanel.Update(this);
			_comboCounter.Update(deltaTime);
		}

		/// <summary>
		/// The finger: a touch over a tile enters its collider; lifting it answers.
		/// </summary>
		private void UpdateTouch()
		{
			// With no touches, a leftover trace is answered, which covers a finger whose Ended
			// phase was never seen.
			if (Input.touchCount == 0) {
				if (_selected.Count > 0) {
					Answer();
				}
				return;
			}
			// Only the first touch drives the trace.
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				Answer();
				return;
			}
			Transform field = _slots.Length > 0 && _slots[0] != null ? _slots[0].gameObject.transform.parent : null;
			Vector3 world = _camera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0f));
			for (int i = 0; i < _slots.Length; i++) {
				Word word = _slots[i];
				// Tiles still animating can't be picked.
				if (word == null || word.collision.GetIsAnime()) {
					continue;
				}
				Transform parent = word.gameObject.transform.parent;
				// The world point is taken into the tile parent's space so the distance is in the
				// units of SLOTS and TILE_RADIUS: a tile at (200, 0) and a finger at (250, 40)
				// differ by (50, 40), length about 64, within 70, so the tile is touched.
				Vector3 local = parent != null ? parent.InverseTransformPoint(world) : world;
				Vector3 diff = local - word.gameObject.transform.localPosition;
				if (new Vector2(diff.x, diff.y).magnitude <= TILE_RADIUS) {
					// Fakes a contact so the tile's own OnCollisionEnter2D runs as for a real
					// collision; it is sent every frame the finger stays over the tile, and
					// SelectWord adds a tile already traced only once.
					word.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(), SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		private void SelectWord(Word word)
		{
			// Ignored outside PLAY, so tiles touched during the end tween never join a trace; a
			// tile already traced is not added twice.
			if (_state != State.PLAY || _selected.Contains(word)) {
				return;
			}
			_selected.Add(word);
			word.PlaySelectAnime();
			word.PlayRippleEffect();
			BotPanel.CreateAnserWord(word.gameObject.transform.position, word.wordId);
			TBsingleton<WordManager>.Instance.SetWordSize(word);
		}

		/// <summary>
		/// Checks the traced tiles against the dictionary: a word scores, fills the gauges and
		/// sends its tiles back to the pile; anything else only clears the trace.
		/// </summary>
		private void Answer()
		{
			if (_selected.Count == 0) {
				return;
			}
			// The trace is copied and cleared before the check, so a touch in the next frame
			// starts a new trace whatever the outcome.
			Word[] words = _selected.ToArray();
			_selected.Clear();
			WordManager manager = TBsingleton<WordManager>.Instance;
			manager.ResetWordSize();

			List<int> ids = new List<int>();
			for (int i = 0; i < words.Length; i++) {
				ids.Add(words[i].wordId);
			}
			// A wrong trace unselects its tiles and plays their wait animation; score, combo and
			// pile are untouched.
			if (!manager.CheckSelectWord(ids)) {
				BotPanel.IncorrectAnswer();
				for (int i = 0; i < words.Length; i++) {
					words[i].collision.ResetSelect();
					words[i].PlayWaitAnime();
				}
				return;
			}

			// HitDictionaryId and CheckNewHit are read only after a successful CheckSelectWord.
			int row = manager.HitDictionaryId;
			bool isNew = manager.CheckNewHit();
			CharacterManager characters = TBsingleton<CharacterManager>.Instance;
			// isSkill picks the skill-out effect and goes to the delete animation; the score rate
			// is chosen separately below.
			bool isSkill = characters.IsSkill || _threeCombo;

			InGameManager game = InGameManager.Instance;
			// A word outside a running combo first stops the old one; AddComboNum and StartCombo
			// then run for every correct word.
			if (!_comboCounter.IsCombo) {
				_comboCounter.StopCombo();
				// A new chain of words opens a new record of the play log.
				if (game.GameData.jsonComboList.Count > 0) {
					game.GameData.AddRecodeId();
				}
			}
			_comboCounter.AddComboNum();
			_comboCounter.StartCombo();
			// The count after this word's AddComboNum, used in the combo part of the score below.
			int combo = _comboCounter.ComboNum;

			int rate = _threeCombo ? THREE_COMBO_RATE : characters.IsSkill ? SKILL_RATE : 1;
			// Worked case: 3 tiles at combo 2 with no skill give (100 × 3 + 10 × 2) × 1 = 320 per
			// tile; during the triple combo the same word gives 960 per tile.
			int tileScore = (SCORE_PER_TILE * words.Length + SCORE_PER_COMBO * combo) * rate;
			// The new-word bonus takes the same rate: 100 × 3 × 1 = 300 for a first-time 3-tile
			// word.
			int bonus = isNew ? NEW_WORD_BONUS * words.Length * rate : 0;
			for (int i = 0; i < words.Length; i++) {
				words[i].SetScore(tileScore);
				if (isSkill) {
					words[i].SetWordOutSkillEffect(words[i].colorId);
				}
			}
			// The per-tile score counts once per tile, plus the bonus: 320 × 3 + 300 = 1260 for
			// the case above.
			game.Score += tileScore * words.Length + bonus;
			game.AchieveWord++;
			ScoreValue = game.Score;
			AchieveWord = game.AchieveWord;
			// The dictionary row and tiles go into the play log that SendEnd later turns into
			// GameDataJson.
			game.GameData.SetDictionaryData(row, words);

			characters.AddSkillGauge(words, 0);
			// The triple combo starts when CharacterManager reports it and it is not already
			// running; TapMiniChara makes the same check.
			if (characters.IsThreeComboSkill && !_threeCombo) {
				StartThreeCombo();
			}
			BotPanel.CorrectAnswer(row);
			BotPanel.CreateMount(words);
			characters.PlayClearWordsVoice();
			game.StartDeleteAnime(words, SCORE_WAIT_FRAME, DELETE_WAIT_FRAME, isSkill, bonus, combo);

			// The tiles go back to the pile and new ones take their slots.
			manager.CreateViewStageWord(words);
			// Answered tiles return to the count, so a correct word never shrinks the pile: with 0
			// left, a 3-tile word brings it to 3 and the refill below takes it back to 0.
			_poolCount += words.Length;
			for (int i = 0; i < _slots.Length; i++) {
				// Only slots that held an answered tile are refilled, each at its own slot
				// position.
				if (System.Array.IndexOf(words, _slots[i]) >= 0) {
					_slots[i] = CreateWord(i, true);
				}
			}
		}

		private void UpdateMiniChara(float deltaTime)
		{
			CharacterManager characters = TBsingleton<CharacterManager>.Instance;
			// The interval counts only while no mini is out: with one on screen the timer stays at
			// 0, and five seconds after the last is gone the next appears.
			_miniTime = characters.MiniCharaNum > 0 ? 0f : _miniTime + deltaTime;
			if (_miniTime < MINI_INTERVAL) {
				return;
			}
			_miniTime = 0f;
			List<int> members = _deck.FindAll(id => id != 0);
			// Integer Random.Range excludes its upper bound, so the slot is 0 to 8 and the member
			// any index of members.
			new MiniChara(BotPanel.gameObject.transform, SLOTS[Random.Range(0, SLOTS.Length)], members[Random.Range(0, members.Count)]).SetCallback(TapMiniChara);
			// Counted here; the MiniCharaNum check above holds the timer at 0 until the count
			// drops again.
			characters.MiniCharaNum++;
		}

		/// <summary>
		/// A tapped mini character (MiniChara logs it) scores common key 3, the bonus its label shows.
		/// </summary>
		private void TapMiniChara(int charId)
		{
			InGameManager game = InGameManager.Instance;
			// The common value is added as is, with no skill or combo rate, and the combo counter
			// is not touched.
			game.Score += TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(3);
			ScoreValue = game.Score;
			CharacterManager characters = TBsingleton<CharacterManager>.Instance;
			characters.AddSkillGaugeMini(charId, MINI_GAUGE);
			if (characters.IsThreeComboSkill && !_threeCombo) {
				StartThreeCombo();
			}
		}

		private void StartSkill(int charId, int colorId)
		{
			// Nothing here sets CharacterManager.IsSkill; UpdateSkill counts _skillTime down only
			// while IsSkill or the triple combo holds.
			_skillTime = SKILL_TIME;
			InGameManager.Instance.GameData.AddSkillCount();
			BotPanel.PlaySkillInEffect(colorId, false);
			_cutInPanel.PlayCutIn(colorId);
			TBsingleton<CharacterManager>.Instance.PlaySkillCutInVoice(charId);
		}

		private void StartThreeCombo()
		{
			_threeCombo = true;
			// Overwrites any time left on a running skill, so the shared countdown now ends both
			// after nine seconds.
			_skillTime = THREE_COMBO_TIME;
			InGameManager.Instance.GameData.AddThreeSkillCount();
			BotPanel.PlaySkillInEffect(0, true);
			_cutInPanel.PlayThreeCutIn();
			// The combo voice always uses the member in deck slot 0.
			TBsingleton<CharacterManager>.Instance.PlaySkill3CharaComboVoice(_deck[0]);
		}

		private void UpdateSkill(float deltaTime)
		{
			CharacterManager characters = TBsingleton<CharacterManager>.Instance;
			if (!characters.IsSkill && !_threeCombo) {
				return;
			}
			_skillTime -= deltaTime;
			if (_skillTime > 0f) {
				return;
			}
			// At zero both effects end together: the triple combo is cleared if it ran, and
			// IsSkill is cleared either way. With a 3-second skill and 0.5-second frames, the
			// sixth frame reaches 0 and ends it.
			if (_threeCombo) {
				characters.StopThreeComboSkillEffect();
				characters.IsThreeComboSkill = false;
				_threeCombo = false;
			}
			characters.IsSkill = false;
			BotPanel.SkillInEffectFadeOut();
		}

		private void Pause()
		{
			// Only in PLAY and only once; a second call while the dialog is open does nothing.
			if (_state != State.PLAY || _paused) {
				return;
			}
			_paused = true;
			// GameDataManager.playSpeed is set to 0 here and back to 1 by Resume and by Free.
			GameDataManager.playSpeed = 0f;
			InGameManager.Instance.PauseFlg = true;
			// The OK button's label is message 318, and pressing it runs Resume.
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty, OutGameMessage.getMsgData(MSG_PAUSE), OutGameMessage.getMsgData(318), Resume);
		}

		private void Resume()
		{
			_paused = false;
			GameDataManager.playSpeed = 1f;
			InGameManager.Instance.PauseFlg = false;
		}

		/// <summary>True while the round is paused.</summary>
		public bool IsPaused
		{
			get { return _paused; }
		}
		#endregion

		#region end
		private void EndRound()
		{
			// END is set first, so SelectWord ignores tiles from here on.
			_state = State.END;
			InGameManager.Instance.IsEnd = true;
			// A trace still in progress at time-up is dropped unanswered, so it never scores.
			for (int i = 0; i < _selected.Count; i++) {
				_selected[i].collision.ResetSelect();
			}
			_selected.Clear();
			BotPanel.StopCountDownAnime();
			FramePanel.SetPauseButtonEnabled(false);
			TBsingleton<CharacterManager>.Instance.SetSkillBtnEnable(false);
			InGameManager.Instance.StopDeleteAnime();
			// EndSyugyou starts the end tween; END waits for BotPanel.IsEndFlg before sending.
			BotPanel.EndSyugyou();
		}

		private void SendEnd()
		{
			// SEND is set first, so the END case does not call this again on the next frame.
			_state = State.SEND;
			InGameManager game = InGameManager.Instance;
			// The play log is serialised into GameDataJson before either request is built.
			game.CreateGameDataJson();
			ulong resultId = TBsingleton<UserInfoManger>.Instance.GetResultId();
			TBsingleton<ConnectingAnime>.Instance.Play(true);
			// Mission category 2 ends through ApiMissionEndEvent with OnEndEvent as its reply
			// handler; any other category uses ApiMissionEndNormal and OnEndNormal.
			if (TBsingleton<UserInfoManger>.Instance.GetMissionCategory() == 2) {
				ApiMissionEndEvent api = new ApiMissionEndEvent(resultId, game.Score, game.GameDataJson);
				TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiMissionEndEvent>(OnEndEvent), false);
			}
			else {
				ApiMissionEndNormal api = new ApiMissionEndNormal(resultId, game.Score, game.GameDataJson);
				TBsingleton<TaskWorker>.Instance.AddTask(api.Connecting<ApiMissionEndNormal>(OnEndNormal), false);
			}
		}

		private void OnEndNormal(ApiMissionEndNormal res)
		{
			// The connecting animation stops on success and failure alike.
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiMissionEndNormal.RESULT_CODE.SUCCESS) {
				EndError(res._response.message_id, res._response.result_code);
				return;
			}
			ApiMissionEndNormal.Respace r = res._response.respace;
			ApiMissionEndNormal.Update u = res._response.update;
			// The normal reply's reward_item_list is passed as the rewards; no event reward count
			// is set, so it stays 0.
			ShowResult(r.user_info, r.unit_list, r.item_list, u.soul, u.reward_item_list, u.reward_episode_list);
		}

		private void OnEndEvent(ApiMissionEndEvent res)
		{
			TBsingleton<ConnectingAnime>.Instance.Stop();
			if (res.Result != ApiMissionEndEvent.RESULT_CODE.SUCCESS) {
				EndError(res._response.message_id, res._response.result_code);
				return;
			}
			ApiMissionEndEvent.Respace r = res._response.respace;
			ApiMissionEndEvent.Update u = res._response.update;
			// A missing event_reward_list counts as 0 rewards.
			_eventRewardCount = u.event_reward_list == null ? 0 : u.event_reward_list.Count;
			// The event reply names its rewards reward_list; the other fields feed ShowResult as
			// in the normal reply.
			ShowResult(r.user_info, r.unit_list, r.item_list, u.soul, u.reward_list, u.reward_episode_list);
		}

		private void EndError(int messageId, string resultCode)
		{
			// EXIT leaves Update idle; the error dialog's button, labelled with message 318, goes
			// to mission select.
			_state = State.EXIT;
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateNetworkDialog(
				new UIDialogManager.NetworkDialogConfig.Builder(UIDialogManager.DialogType.Button_Ok)
					.messageId((ushort)messageId).resultCode(resultCode).btnMessageId(318).callback(ToMissionSelect).build());
		}

		/// <summary>
		/// The result panel is built from the characters as they were, then given their new data.
		/// </summary>
		private void ShowResult(NwoUserData userInfo, List<NwoUnitData> units, List<NwoItemData> items, int soul, List<NwoRewardItemData> rewards, List<int> episodes)
		{
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			_resultPanel = new ResultPanel();

			// Level-ups are found before SetCharData overwrites the stored bonds level: a deck
			// member stored at 4 with tie_level 6 yields old 4, new 6. Units with no stored data
			// are skipped and not stored.
			for (int i = 0; i < units.Count; i++) {
				UserInfoManger.CHAR_DATA data = user.GetCharData(units[i].unit_id);
				if (data == null) {
					continue;
				}
				if (_deck.Contains(units[i].unit_id) && data.bondsLevel < units[i].tie_level) {
					Rankup_kizunaPnl.CharaData up = new Rankup_kizunaPnl.CharaData();
					up.charId = units[i].unit_id;
					up.oldLevel = data.bondsLevel;
					up.newLevel = units[i].tie_level;
					_charLevelUps.Add(up);
				}
				user.SetCharData(units[i]);
			}
			// SetNewCharData runs after every unit is stored, so it reads the new data.
			for (int i = 0; i < _deck.Count; i++) {
				if (_deck[i] != 0) {
					_resultPanel.SetNewCharData(_deck[i]);
				}
			}

			// The old level is taken before SetUserData; read afterwards it would equal the new
			// one and CheckUserLevelUp would never see a rise.
			_oldLevel = user.GetLevel();
			user.SetUserData(userInfo);
			user.SetItemList(items);
			OutGameManager.Instance.InitRecovery();

			_resultPanel.SetScore(InGameManager.Instance.Score);
			_resultPanel.SetSoul(soul);
			// Cards and items go to the result panel; scenario rewards are left out here, and new
			// episodes only raise the unread story count below.
			if (rewards != null) {
				for (int i = 0; i < rewards.Count; i++) {
					if (rewards[i].category_id == (int)WebNetwork.ConstValue.RewardCategory.CARD) {
						_resultPanel.SetCard(rewards[i].item_id);
					}
					else if (rewards[i].category_id != (int)WebNetwork.ConstValue.RewardCategory.SCENARIO) {
						_resultPanel.SetItem(rewards[i].item_id, rewards[i].item_num);
					}
				}
			}
			if (episodes != null && episodes.Count > 0) {
				// Each new episode adds one to the unread story count.
				user.SetUnreadStoryNum(user.GetUnreadStoryNum() + (uint)episodes.Count);
			}
			if (!TutorialManager.IsTutorialFinished()) {
				TutorialManager.Instance.ClearTutorial(TutorialManager.No.InGame);
			}
			TBsingleton<CharacterManager>.Instance.PlayGameResultVoice();
			_resultPanel.PlayInAnime();
			// RESULT is set last, after the panel has everything it shows.
			_state = State.RESULT;
		}

		private void WaitPanel(CommonPanel.PanelID id)
		{
			// UpdateWait hides this panel on the next touch that begins.
			TBsingleton<CommonPanel>.Instance.Show(id, true);
			_waitPanel = id;
			_waitingPanel = true;
			_state = State.WAIT;
		}

		private void WaitDialog(string message)
		{
			_waitingDialog = true;
			_state = State.WAIT;
			// The OK button clears _waitingDialog, which lets UpdateWait move on.
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.CreateDialogOk(string.Empty, message, OutGameMessage.getMsgData(318), () => _waitingDialog = false);
		}

		/// <summary>
		/// A rank-up panel closes on a touch; the results go on once nothing is open.
		/// </summary>
		private void UpdateWait()
		{
			// Closing order: the rank-up panel on a touch, then the OK dialog, then the
			// hard-unlocked dialog; only with all closed does the flow go back to RESULT, or show
			// the exit button once the user level was checked.
			if (_waitingPanel) {
				if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) {
					TBsingleton<CommonPanel>.Instance.Show(_waitPanel, false);
					_waitingPanel = false;
				}
				return;
			}
			if (_waitingDialog) {
				return;
			}
			if (_difficultyOpenDialog != null && !_difficultyOpenDialog.IsHide()) {
				return;
			}
			if (_userLevelChecked) {
				ShowExitButton();
				return;
			}
			_state = State.RESULT;
		}

		/// <summary>
		/// The user rank-up panel, then the hard-unlocked dialog when the new level reaches it.
		/// </summary>
		private void CheckUserLevelUp()
		{
			// The checked flag and WAIT are set before the level compare, so without a level-up
			// the next UpdateWait goes straight to the exit button.
			_userLevelChecked = true;
			UserInfoManger user = TBsingleton<UserInfoManger>.Instance;
			int newLevel = user.GetLevel();
			_state = State.WAIT;
			if (newLevel <= _oldLevel) {
				return;
			}
			Rankup_shokaPnl panel = TBsingleton<CommonPanel>.Instance.GetPanelInstance<Rankup_shokaPnl>(CommonPanel.PanelID.SystemRankupShoka);
			panel.SetLevel(_oldLevel, newLevel);
			// The panel gets the max AP for both levels as its bonus figures.
			panel.SetScoreBonus(user.GetMaxAp(_oldLevel), user.GetMaxAp(newLevel));
			WaitPanel(CommonPanel.PanelID.SystemRankupShoka);

			int hardLevel = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(26);
			// Fires only when this round's level-up crosses the key 26 value: if it held 10, going
			// from 9 to 11 shows the dialog and going from 10 to 11 does not.
			if (_oldLevel < hardLevel && hardLevel <= newLevel) {
				_difficultyOpenDialog = new DifficultyOpenDialog();
				_difficultyOpenDialog.SetButtonCallback(() => { });
				_difficultyOpenDialog.PlayInAnime();
			}
		}

		private void ShowExitButton()
		{
			// EXIT keeps UpdateWait from running again; leaving now waits on the result panel's
			// button.
			_state = State.EXIT;
			_resultPanel.SetButtonCallback(ToMissionSelect);
		}

		private void ToMissionSelect()
		{
			// nextFlowID is set before JumpFlow, which moves to the flow it names.
			TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.MissionSelect;
			TBflowManager.Instance.JumpFlow();
		}
		#endregion
	}
}
