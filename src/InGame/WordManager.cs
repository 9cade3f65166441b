/*
 * Holds a stage's word pool and checks player selections against the dictionary table. Initialize
 * counts the stage's words and needs Recode set first. CreateStageWords queues one group per
 * mountain color from the mission table, and GetViewStageWordChar draws words at random from the
 * front group, recording each draw's color and top flag. Words cleared from the view come back
 * through CreateViewStageWord as a new group at the back of the queue, and the per-color deletion
 * counts grow. CheckSelectWord binary-searches the dictionary and stores the hit row, and the size
 * methods shrink unselected words in beginner play.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// ワード管理
	/// </summary>
	public class WordManager : brivovio.TBsingleton<WordManager> {

		/// <summary>
		/// Tween groups of the word tile prefab.
		/// </summary>
		public enum AnimeGroup
		{
			Pop,
			Wait,
			Select,
			Delete,
			ScoreIn,
			ScoreOut,
			Size,
		}


		// 1ステージの辞書最大値
		private int _maxWordCount = 0;

		/// <summary>
		/// Fixed record of one queued word: its id, the mountain color it belongs to, and whether
		/// it was the first word of its set.
		/// </summary>
		private class WordObject {
			private int _wordId = 0;
			private int _mountColorId = 0;
			private bool _isTopWord = false;

			public WordObject(int wordId, int colorId, bool isTopWord) {
				_wordId = wordId;
				_mountColorId = colorId;
				_isTopWord = isTopWord;
			}

			/// <summary>
			///  プロパティ ワードID
			/// </summary>
			public int WordId {
				get { return _wordId; }
			}

			/// <summary>
			///  プロパティ 山の色ID
			/// </summary>
			public int MountColorId {
				get { return _mountColorId; }
			}

			/// <summary>
			/// プロパティ 先頭ワード
			/// </summary>
			public bool IsTopWord {
				get { return _isTopWord; }
			}
		}

		/// <summary>
		/// Number of mountain colors. Color ids 0 to 2 index the per-color lists, and 3 serves as
		/// the flower color before any draw.
		/// </summary>
		private const int MAX_COLOR_ID = 3;

		/// <summary>
		/// Queue of word groups, one per color from CreateStageWords plus one per
		/// CreateViewStageWord call. _stageWordObject is the group being drawn from, already taken
		/// out of the queue.
		/// </summary>
		private List<List<WordObject>> _stageWordObjectList = null;
		private List<WordObject> _stageWordObject = null;
		private List<Word> _viewWordList = null;
		private List<int> _dictionaryIdList = null;
		private List<int> _deleteColorCountList = null;

		// 表示用レコード
		private int _recode = 0;

		private int _flowerColorId = 0;
		private bool _isTopWord = false;

		// ワード選択中フラグ
		private bool _isSelect = false;
		// これまで当てたワード数
		private int _stageWordCount = 0;
		// 当てた辞書ID
		private int _hitDictionaryId = 0;
		// イン強化時間
		private int _inGameTimeBoost = 0;

		/// <summary>
		/// プロパティ 最大ワード数
		/// </summary>
		public int MaxWordCount {
			get { return _maxWordCount; }
		}

		/// <summary>
		/// プロパティ 表示用レコード
		/// </summary>
		public int Recode {
			set { _recode = value; }
		}

		/// <summary>
		/// プロパティ プレイヤーが持っている花の色ID
		/// </summary>
		public int FlowerColorId {
			get { return _flowerColorId; }
		}

		/// <summary>
		/// プロパティ 先頭ワードフラグ
		/// </summary>
		public bool IsTopWord {
			get { return _isTopWord; }
		}

		/// <summary>
		/// プロパティ　これまで当てたワード数
		/// </summary>
		public int StageWordCount {
			get { return _stageWordCount; }
		}

		/// <summary>
		/// プロパティ　当てたワード
		/// </summary>
		public int HitDictionaryId {
			get { return _hitDictionaryId; }
		}

		/// <summary>
		/// プロパティ イン強化時間
		/// </summary>
		public int InGameTimeBoost {
			get { return _inGameTimeBoost; }
			set { _inGameTimeBoost = value; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize() {
			
			// インゲームで消したワードのカラー数
			_deleteColorCountList = new List<int>();
			for (int i = 0; i < MAX_COLOR_ID; i++) {
				int tmpColorCount = 0;
				_deleteColorCountList.Add(tmpColorCount);
			}


			_stageWordObject = new List<WordObject>();
			_stageWordObjectList = new List<List<WordObject>>();
			_viewWordList = new List<Word>();
			_dictionaryIdList = new List<int>();
			_flowerColorId = MAX_COLOR_ID;
			_isTopWord = false;

			_stageWordCount = 0;

			// 最大ワード数を図る
			SetMaxWordCount();
		}

		/// <summary>
		/// クリア
		/// </summary>
		public void Clear() {
			_stageWordObject.Clear();
			_stageWordObjectList.Clear();
			_flowerColorId = MAX_COLOR_ID;
			_isTopWord = false;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Destory() {
			_stageWordCount = 0;
			_stageWordObject.Clear();
			_stageWordObjectList.Clear();
			_viewWordList.Clear();
			_dictionaryIdList.Clear();
			_deleteColorCountList.Clear();
		}

		/// <summary>
		/// 最大ワード数を図る
		/// </summary>
		private void SetMaxWordCount() {

			int wordCount = 0;
			for (int i = 0; i < MAX_COLOR_ID; i++) {
				// Row _recode of the mission table names one dictionary word set per color, and
				// each set holds up to 8 ids ended by a 0. Example: sets with 8, 5 and 3 words
				// give a maximum of 16.
				int wordSet = brivovio.TBsingleton<TBDBManager>.Instance._missionWordParamAccessor.get_words(_recode, i);

				for (int j = 0; j < 8; j++) {
					int id = brivovio.TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor.get_word(wordSet, j);
					if (id == 0) {
						break;
					}

					wordCount++;
				}
			}

			_maxWordCount = wordCount;
		}


		/// <summary>
		/// ゲームで必要なワードの作成
		/// </summary>
		public void CreateStageWords() {
			
			// 山の色の数だけループ
			int colorId = 0;
			for (int i = 0; i < MAX_COLOR_ID; i++) {
				int wordSet = brivovio.TBsingleton<TBDBManager>.Instance._missionWordParamAccessor.get_words(_recode, i);

				List<WordObject> tmpWordIdList = new List<WordObject>();

				for (int j = 0; j < 8; j++) {
					int id = brivovio.TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor.get_word(wordSet, j);
					if (id == 0) {
						break;
					}
					bool isTopWord = false;
					// Only the first word of each set is flagged as top word.
					if (j == 0) {
						isTopWord = true;
					}

					tmpWordIdList.Add(new WordObject(id, colorId, isTopWord));
				}

				_stageWordObjectList.Add(tmpWordIdList);
				// colorId always equals i, so the group order matches color order 0, 1, 2.
				colorId++;
			}
		}

		/// <summary>
		/// ゲームで必要なワードの作成(ビューを参照して作る)
		/// </summary>
		/// <param name="words">単語リスト</param>
		public void CreateViewStageWord(Word[] words) {
			
			List<WordObject> tmpWordIdList = new List<WordObject>();

			for (int i = 0; i < words.Length; i++) {
				tmpWordIdList.Add(new WordObject(words[i].wordId,  words[i].colorId, words[i].IsTopWord));

				// Removing the word from the view list keeps the size animations off cleared
				// words. The color id must be 0 to 2 to index its counter.
				_viewWordList.Remove(words[i]);

				_deleteColorCountList[words[i].colorId]++;
			}

			// The group joins the back of the queue, so returned words are drawn only after the
			// groups ahead of it.
			_stageWordObjectList.Add(tmpWordIdList);
		}

		/// <summary>
		/// ゲームで必要なワードを取得
		/// </summary>
		/// <returns>ワードID</returns>
		public int GetViewStageWordChar() {

			// When the current group runs out, the front group is taken from the queue, which must
			// then be non-empty; removal is by reference.
			if (_stageWordObject.Count == 0) {
				_stageWordObject = _stageWordObjectList[0];
				_stageWordObjectList.Remove(_stageWordObject);
			}

			// The int upper bound is exclusive, so any remaining word can be drawn. The drawn word
			// is removed, so each word is handed out once per group.
			int stageWordCount = Random.Range(0, _stageWordObject.Count);

			int wordId = _stageWordObject[stageWordCount].WordId;
			_flowerColorId = _stageWordObject[stageWordCount].MountColorId;
			_isTopWord = _stageWordObject[stageWordCount].IsTopWord;

			_stageWordObject.Remove(_stageWordObject[stageWordCount]);

			return wordId;
		}


		/// <summary>
		/// ゲーム終了に必要なワード数の取得
		/// </summary>
		/// <param name="colorId">色ID</param>
		/// <returns>消したワード数</returns>
		public int GetDeleteColorCount(int colorId) {
			return _deleteColorCountList[colorId];
		}

		/// <summary>
		/// ワード選択したものが辞書にあるかチェック
		/// </summary>
		/// <param name="selectWordIds">選択したワードIDリスト</param>
		/// <returns>辞書にあればtrue</returns>
		public bool CheckSelectWord(List<int> selectWordIds) {


			bool flg = false;
			int i = 0;
			int first = 0, mid = 0, end;

			// Binary search over the dictionary rows. The rows must be sorted by their
			// zero-terminated id sequences compared element by element, with a shorter sequence
			// sorting before any longer one it prefixes.
			end = (int)brivovio.TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor.GetSize() - 1;

			while (first <= end && !flg) {

				mid = ((first + end) / 2);

				sbyte[] list = brivovio.TBsingleton<TBDBManager>.Instance._dictionaryParamAccessor[mid].word;

				for (i = 0; i < list.Length; i++) {

					// The row has ended. A longer selection sorts after it, so the search moves
					// up; with equal length the earlier matches leave flg true and it is a hit.
					// Example: selection 3,7 against row 3,7,0 matches twice, then reaches the
					// terminator.
					if (list[i] == 0) {

						// 探しているワードの数の方が多い場合
						if (i < selectWordIds.Count) {
							first = mid + 1;
							flg = false;
						}

						break;
					}
					else {

						//探しているワードの方数が少ない場合
						if (i >= selectWordIds.Count) {
							// The row continues past the selection, so the selection sorts before
							// it and the search moves down.
							end = mid - 1;
							flg = false;
							break;
						}
					}
					

					// 同じ場合
					if (list[i] == selectWordIds[i]) {
						// flg stays true only while every compared id matches; a later mismatch
						// resets it.
						flg = true;

						continue;
					}

					// 探しているワードより大きい場合
					if (list[i] > selectWordIds[i]) {

						end = mid - 1;
						flg = false;
						break;
					}
					
					// 探しているワードより小さい場合
					if (list[i] < selectWordIds[i]) {

						first = mid + 1;
						flg = false;
						break;
					}
				}

				// 完全一致
				if (flg) {
					break;
				}
			}

			if (flg) {
				for (i = 0; i < MAX_COLOR_ID; i++) {
					int wordSet = brivovio.TBsingleton<TBDBManager>.Instance._missionWordParamAccessor.get_words(_recode, i);

					// A hit counts toward StageWordCount only when the matched row is one of this
					// stage's three mission word sets.
					if (wordSet == mid) {
						_stageWordCount++;
						break;
					}
				}


				// The row index becomes the hit id; a miss stores -1.
				_hitDictionaryId = mid;
			}
			else {
				_hitDictionaryId = -1;
			}

			return flg;
		}

		/// <summary>
		/// ビューに配置されたワードをクリア
		/// </summary>
		public void ClearViewWordList() {
			_viewWordList.Clear();
			_isSelect = false;
		}

		/// <summary>
		/// ビューに配置されたワードをセット
		/// </summary>
		/// <param name="targetWord">配置したワードクラス</param>
		public void SetViewWord(Word targetWord) {
			_viewWordList.Add(targetWord);

			if (_isSelect) {
				// A word placed while a selection is active is set straight to 0.8 scale, matching
				// the other words.
				TBtransform.SetLocalScaleXYZ(targetWord.gameObject.transform, 0.8f, 0.8f, 1);
			}
		}

		/// <summary>
		/// ワードをタッチした際に、ほかのワードを小さくするアニメ開始
		/// </summary>
		/// <param name="targetWord">タッチしたワード</param>
		public void SetWordSize(Word targetWord) {
			// Size effects run only in beginner play; otherwise a selection leaves word sizes as
			// they are.
			if (!GameDataManager.beginnerFlg) {
				return;
			}

			_isSelect = true;

			for (int i = 0; i < _viewWordList.Count; i++) {
				if (_viewWordList[i] == targetWord) {
					continue;
				}

				_viewWordList[i].PlaySizeAnime();
			}
		}

		/// <summary>
		/// ワードサイズをもとに戻す
		/// </summary>
		public void ResetWordSize() {
			if (!GameDataManager.beginnerFlg) {
				return;
			}

			// Each word's size animation is stopped and its scale set back to 1 explicitly.
			if (_isSelect) {
				for (int i = 0; i < _viewWordList.Count; i++) {
					_viewWordList[i].StopSizeAnime();
					TBtransform.SetLocalScaleXYZ(_viewWordList[i].gameObject.transform, 1, 1, 1);
				}
			}

			_isSelect = false;
		}

		/// <summary>
		/// 辞書のナンバーが含まれているかチェックし、されていない場合追加しtrueを返す
		/// </summary>
		/// <returns>新しく当てた場合true</returns>
		public bool CheckNewHit(){
			// Each dictionary id is recorded once per game, so only the first hit on a row returns
			// true.
			if(!_dictionaryIdList.Contains(HitDictionaryId)){
				_dictionaryIdList.Add(HitDictionaryId);
				return true;
			}

			return false;
		}
	}
}
