/*
 * Keeps one play's score counters and photo data in a persistent singleton component, and runs the
 * word-clear animation. StartDeleteAnime queues a DeleteAnime coroutine on TaskWorker and counts
 * it in CoroutineCount. The coroutine plays score animations, waits frames while honoring
 * PauseFlg, then plays each word's effect and sound in turn, and decrements the count when it
 * finishes. StopDeleteAnime makes running coroutines exit at their next check and zeroes the
 * count. Initialize must run before GameData is used, and CreateGameDataJson snapshots it into
 * GameDataJson.
 */
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// インゲーム管理
	/// </summary>
	public class InGameManager : TBsingletonMonoBehaviour<InGameManager> {

		private bool _isStart = false;
		private bool _isEnd = false;
		/// <summary>
		/// Number of delete animations still running. It goes up with each StartDeleteAnime and
		/// down only when a coroutine runs to its end.
		/// </summary>
		private int _coroutineCount = 0;

		// インゲームデータ
		private bool _coroutineFlg = true;
		private bool _pauseFlg = false;

		private int _score = 0;
		private int _achieveChance = 0;
		private int _achieveWord = 0;

		private InGameData _gameData;
		private string _gameDataJson = string.Empty;

		/// <summary>
		/// コンストラ
		/// </summary>
		public InGameManager() {
		}

		/// <summary>
		/// インスタンスない場合のみ作成
		/// </summary>
		/// <returns>インスタンス</returns>
		public static InGameManager CreateInstance(){
			// Returns the existing instance if there is one. Otherwise it makes a new GameObject
			// carrying this component and keeps it across scene loads.
			if(InstanceExist()) {
				return Instance;
			}

			GameObject gameObj = new GameObject("InGameManager");
			gameObj.AddComponent<InGameManager>();
			DontDestroyOnLoad(gameObj);

			return Instance;
		}

		/// <summary>
		/// ゲームが開始したかフラグ
		/// </summary>
		public bool IsStart {
			get { return _isStart; }
			set { _isStart = value; }
		}

		/// <summary>
		/// ゲームが終了したかフラグ
		/// </summary>
		public bool IsEnd {
			get { return _isEnd; }
			set { _isEnd = value; }
		}

		/// <summary>
		/// 演出中のカウント
		/// </summary>
		public int CoroutineCount {
			get { return _coroutineCount; }
			set { _coroutineCount = value; }
		}

		/// <summary>
		/// ゲーム一時停止
		/// </summary>
		public bool PauseFlg {
			set { _pauseFlg = value; }
		}

		/// <summary>
		/// 獲得したスコア
		/// </summary>
		public int Score {
			get { return _score; }
			set { _score = value; }
		}

		/// <summary>
		/// 獲得したチャンス合計数
		/// </summary>
		public int AchieveChance {
			get { return _achieveChance; }
			set { _achieveChance = value; }
		}

		/// <summary>
		/// 獲得したワード合計数
		/// </summary>
		public int AchieveWord {
			get { return _achieveWord; }
			set { _achieveWord = value; }
		}

		/// <summary>
		/// フォト用データ
		/// </summary>
		public InGameData GameData {
			get { return _gameData; }
		}

		/// <summary>
		/// フォト用データ
		/// </summary>
		public string GameDataJson{
			get { return _gameDataJson; }
		}

		/// <summary>
		/// 破棄
		/// </summary>
		private void Awake(){

			// A second copy removes only its own component, not its GameObject, and leaves the
			// first instance in charge.
			if (this != Instance) {
				Destroy(this);
				return;
			}

			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(){

			// IsStart and IsEnd are not reset here. A new InGameData replaces the previous play's
			// records.
			_coroutineCount = 0;
			_coroutineFlg = true;
			_pauseFlg = false;
			_score = 0;
			_achieveChance = 0;
			_achieveWord = 0;

			_gameData = new InGameData();
			_gameDataJson = string.Empty;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Destroy(){
			
			_score = 0;
			_achieveChance = 0;
			_achieveWord = 0;

			// Unity destroys the object at the end of the frame, so the field resets after this
			// call still take effect.
			Destroy(gameObject);
			_gameData = null;
			_gameDataJson = string.Empty;
		}

		/// <summary>
		/// ワード消し演出の開始
		/// </summary>
		/// <param name="words">消去するワード情報</param>
		/// <param name="scoreWaitFrame">スコア表示終了までの待機フレーム</param>
		/// <param name="deleteWaitFrame">ワード削除開始のタイミングまでの待機フレーム</param>
		/// <param name="isSkill">スキルフラグ</param>
		/// <param name="firstBouns">先頭にくるスコアのボーナス</param>
		/// <param name="comboNum">コンボ数（エフェクト用で使用）</param>
		public void StartDeleteAnime(Word[] words, int scoreWaitFrame, int deleteWaitFrame, bool isSkill, int firstBouns = 0, int comboNum = 0) {

			for (int i = 0; i < words.Length; i++) {
				words[i].SetAnime();
			}

			// Starting a new animation turns the running flag back on after StopDeleteAnime
			// cleared it.
			_coroutineFlg = true;
			_coroutineCount++;
			brivovio.TBsingleton<TaskWorker>.Instance.AddTask(DeleteAnime(words, scoreWaitFrame, deleteWaitFrame, isSkill, firstBouns, comboNum), false);
		}

		/// <summary>
		/// ワード消し演出の停止
		/// </summary>
		public void StopDeleteAnime() {
			_coroutineFlg = false;
			_coroutineCount = 0;
		}

		/// <summary>
		/// ワード消し演出
		/// </summary>
		/// <param name="words">消去するワード情報</param>
		/// <param name="scoreWaitFrame">スコア表示終了までの待機フレーム</param>
		/// <param name="deleteWaitFrame">ワード削除開始のタイミングまでの待機フレーム</param>
		/// <param name="isSkill">スキルフラグ</param>
		/// <param name="firstBouns">先頭にくるスコアのボーナス</param>
		/// <param name="comboNum">コンボ数（エフェクト用で使用）</param>
		/// <returns>コルーチン</returns>
		private IEnumerator DeleteAnime(Word[] words, int scoreWaitFrame, int deleteWaitFrame, bool isSkill, int firstBouns, int comboNum) {

			for(int i = 0; i < words.Length; i++) {
				if (i == 0) {
					words[i].SetFirstBounsScore(firstBouns);
				}

				words[i].PlayScoreInAnime();
			}

			// Paused frames do not count, because the inner loop spins while paused; a wait of 30
			// frames takes 30 unpaused frames.
			for (int i = 0; i < scoreWaitFrame; i++) {

				while (_pauseFlg) {
					yield return TBUnityUtility.WaitForEndOfFrame;
				}

				yield return TBUnityUtility.WaitForEndOfFrame;
			}

			// コルーチン中にインゲームが終了していた場合
			if (!_coroutineFlg) {
				// Leaving here skips the decrement at the end, since StopDeleteAnime has already
				// zeroed the count.
				yield break;
			}

			for (int i = 0; i < words.Length; i++) {

				// Each word waits its own deleteWaitFrame, so effects are staggered. With
				// scoreWaitFrame 30 and deleteWaitFrame 5, the first word's effect plays 35
				// unpaused frames after the start and the third plays at 45.
				for (int j = 0; j < deleteWaitFrame; j++) {
					while (_pauseFlg) {
						yield return TBUnityUtility.WaitForEndOfFrame;
					}

					yield return TBUnityUtility.WaitForEndOfFrame;
				}

				// コルーチン中にインゲームが終了していた場合
				if (!_coroutineFlg) {
					yield break;
				}

				words[i].PlayEffect(comboNum, isSkill);
				words[i].StopRippleEffect();
				words[i].PlayScoreOutAnime();

				// The sound is chosen by the word's 1-based position in this clear.
				PlayDeleteSE(i + 1);

				if (isSkill) {
					TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(57);
				}
			}

			_coroutineCount--;
		}

		/// <summary>
		/// 消去した数に応じてSE変更
		/// </summary>
		/// <param name="num">まとめて消した数</param>
		private void PlayDeleteSE(int num) {
			// The id runs from 60 for the first word to 69 for the tenth and any later one, so the
			// third word plays 62.
			int maxNum = Mathf.Clamp(num, 1, 10);
			int se = 60 + maxNum - 1;
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(se);
		}

		/// <summary>
		/// フォトデータのJson作成
		/// </summary>
		public void CreateGameDataJson() {
			// Only the public fields of InGameData end up in the JSON.
			_gameDataJson = JsonUtility.ToJson(_gameData);
		}
	}
}
