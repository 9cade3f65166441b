/*
 * Keeps one play's party and skill gauge state in a singleton. Initialize builds the party from
 * the user's deck, leaving out empty slots and any character whose dirt level is 5 or above, and
 * reads the color bonus from a table. UI code registers gauge icons through AddCharIcon. Word
 * clears feed AddSkillGauge, which works out each icon's gain from combo length, color matches and
 * a card-effect rate. Every path that adds to a gauge then checks whether all three gauges are
 * full, to start the three-character combo. The voice methods pick a party member and look up a
 * voice cell through that character's voice table, so Initialize must run before any of them.
 */
using System.Collections.Generic;
using UI;
using static UI.TopPanel;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// キャラクター管理
	/// </summary>
	public class CharacterManager : brivovio.TBsingleton<CharacterManager> {

		// スキルゲージ格納リスト
		private List<SkillGaugeIcon> _skillGaugeIconList = null;

		/// <summary>
		/// Deck character ids used for voice playback. Initialize adds only nonzero ids, so the
		/// list never holds 0.
		/// </summary>
		private List<int> _partyList = null;

		// ？キャラスキルフラグ
		private bool _isSkill = false;
		// 超コンボスキルフラグ
		private bool _isThreeComboSkill = false;

		// ？キャラ識別ID
		private int _miniCharaNum = 0;

		// 文字消去のコンボによるスキルゲージ増加量
		private int[] _skillValues = { 3, 5, 7, 9, 11, 13, 15 };
		// 色スキルボーナス
		private int _colorSkillValue = 2;


		/// <summary>
		/// ？キャラスキルフラグ プロパティ
		/// </summary>
		public bool IsSkill {
			get { return _isSkill; }
			set { _isSkill = value; }
		}
		/// <summary>
		/// 超コンボスキルフラグ プロパティ
		/// </summary>
		public bool IsThreeComboSkill {
			get { return _isThreeComboSkill; }
			set { _isThreeComboSkill = value; }
		}


		/// <summary>
		/// ？キャラ識別ID プロパティ
		/// </summary>
		public int MiniCharaNum{
			get { return _miniCharaNum; }
			set { _miniCharaNum = value; }
		}

		/// <summary>
		/// 色スキルボーナス プロパティ
		/// </summary>
		public int ColorSkillValue {
			get { return _colorSkillValue; }
			set { _colorSkillValue = value; }
		}


		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize() {

			_skillGaugeIconList = null;
			_skillGaugeIconList = null;

			_isSkill = false;
			_isThreeComboSkill = false;

			_miniCharaNum = 0;

			// Replaces the field default of 2 with the table value each game, so the initializer
			// only counts before the first Initialize.
			_colorSkillValue = brivovio.TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(25);

			_partyList = new List<int>();

			// Empty deck slots hold 0 and are skipped. A character joins the party only if the
			// dirt level derived from its dirt value is below 5.
			List<int> deckList = brivovio.TBsingleton<UserInfoManger>.Instance.GetDeck();
			for (int i = 0; i < deckList.Count; i++) {
				if (deckList[i] != 0) {
					UserInfoManger.CHAR_DATA tmpdate = brivovio.TBsingleton<UserInfoManger>.Instance.GetCharData(deckList[i]);
					int dirtValue = tmpdate.dirtValue;
					int dirtLevel = NursingData.getDirtLevel(dirtValue);

					if (dirtLevel < 5) {
						_partyList.Add(deckList[i]);
					}
				}
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Destroy() {

			// Each registered icon gets its own Destroy before the list is dropped. AddCharIcon
			// builds a fresh list in the next game.
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				_skillGaugeIconList[i].Destroy();
			}

			_skillGaugeIconList = null;

			_isSkill = false;
			_isThreeComboSkill = false;

			_miniCharaNum = 0;

			_partyList.Clear();
			_partyList = null;
		}

		/// <summary>
		/// スキルゲージ追加
		/// </summary>
		/// <param name="icon">スキルゲージアイコン</param>
		public void AddCharIcon(SkillGaugeIcon icon) {

			// Initialize leaves the list null, so it is created on first registration. Icon order
			// is registration order, and DebugFullSkillGauge's 1-based index relies on it.
			if (_skillGaugeIconList == null) {
				_skillGaugeIconList = new List<SkillGaugeIcon>();
			}
			_skillGaugeIconList.Add(icon);
		}

		/// <summary>
		/// スキルゲージを追加
		/// </summary>
		/// <param name="selectWords">消したワードリスト</param>
		/// <param name="skillGaugePlusRateByCardEffect">カード効果によるスキルゲージ増加率</param>
		public void AddSkillGauge(Word[] selectWords, int skillGaugePlusRateByCardEffect) {

			// Each icon's gain is computed separately, because the color bonus depends on that
			// icon's color.
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				int skillValue = 0;

				// ワードの消去数によるボーナス
				if (selectWords.Length >= 2) {
					// The index is the word count minus 2. Two words give 3, five give 9 and eight
					// or more give 15. A single word gets no combo bonus.
					skillValue += _skillValues[Mathf.Min(selectWords.Length - 2, _skillValues.Length - 1)];
				}


				// Every cleared word whose color matches the icon adds the bonus once, so three
				// matching words with bonus 2 add 6. Any match also plays the gauge effect below.
				bool isColorBonus = false;
				// ワードの色スキルボーナス
				for (int j = 0; j < selectWords.Length; j++) {
					if (_skillGaugeIconList[i].GetColorId() == selectWords[j].colorId) {
						skillValue += _colorSkillValue;
						isColorBonus = true;
					}
				}
				


				// The card rate is scaled so that 100000 adds the whole base value again. Example:
				// base 9 and rate 15000 give 135000 / 100000 = 1, and in tenths 1350000 / 100000 =
				// 13. Since 10 < 13 the gain rounds up to 2, for a total of 11. A remainder under
				// one tenth is dropped, so base 10 with rate 10050 stays at +1.
				int skillPlusRateScore = skillValue * skillGaugePlusRateByCardEffect / 100000;

				// 計算で出た+rate数と計算結果での小数点以下は10倍して計算
				int skillPlusRateDecimal = skillValue * skillGaugePlusRateByCardEffect * 10 / 100000; 

				// 小数点以下の場合は切り上げ
				if (skillPlusRateScore * 10 < skillPlusRateDecimal) {
					skillPlusRateScore += 1;
				}

				skillValue = skillValue + skillPlusRateScore;

				// スキルゲージに値を追加する
				_skillGaugeIconList[i].AddSkillGauge(skillValue);
				if (isColorBonus) {
					_skillGaugeIconList[i].PlaySkillGaugeEffect();
				}
			}

			// Runs after every gauge change, so the combo starts as soon as the last of the three
			// gauges fills.
			CheckThreeComboSkill();
		}

		/// <summary>
		/// ミニキャラ ソロスキルでスキルゲージを追加する
		/// </summary>
		/// <param name="characterId">キャラクターID</param>
		/// <param name="gaugeValue">追加するゲージ量</param>
		public void AddSkillGaugeMini(int characterId, int gaugeValue){

			for (int i = 0; i < _skillGaugeIconList.Count; i++) {

				// Only the first icon with this character id is credited.
				if (_skillGaugeIconList[i].GetCharId() == characterId) {
					_skillGaugeIconList[i].AddSkillGauge(gaugeValue);
					break;
				}
			}

			CheckThreeComboSkill();
		}

		/// <summary>
		/// スキルゲージが溜まっているかチェック
		/// </summary>
		/// <param name="characterId">キャラクターID</param>
		/// <returns>溜まっていればtrue</returns>
		public bool CheckSkillGauge(int characterId) {

			// Returns the full state of the first icon with this id, or false when no icon has it.
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				if (_skillGaugeIconList[i].GetCharId() == characterId) {
					return _skillGaugeIconList[i].CheckSkillGaugeMax();
				}
			}

			return false;
		}

		/// <summary>
		/// 超スキルの発動できる数かチェック
		/// </summary>
		private void CheckThreeComboSkill() {
			
			// The combo needs exactly three registered icons; with two or four it never fires.
			if (_skillGaugeIconList.Count != 3) {
				return;
			}

			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				if (!_skillGaugeIconList[i].CheckSkillGaugeMax()) {
					return;
				}
			}

			// The flag is only set here. It is cleared through the IsThreeComboSkill setter,
			// Initialize or Destroy. While all three gauges stay full, each later gauge change
			// replays these effects.
			_isThreeComboSkill = true;
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				// 超コンボスキルアニメーション中に通常スキルエフェクトが再生されていた場合は通常スキルエフェクトをそのまま削除する
				_skillGaugeIconList[i].ForcedStopSkillEffct();

				_skillGaugeIconList[i].PlayThreeComboSkillEffect();
			}
		}

		/// <summary>
		/// 超スキルエフェクト停止
		/// </summary>
		public void StopThreeComboSkillEffect() {
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				_skillGaugeIconList[i].StopThreeComboSkillEffect();
			}
		}

		/// <summary>
		/// スキルゲージボタンのOn/Off
		/// </summary>
		/// <param name="isEnable">trueでOn</param>
		public void SetSkillBtnEnable(bool isEnable) {
			
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				_skillGaugeIconList[i].SetBtnEnable(isEnable);
			}
			
		}

		/// <summary>
		/// 加算されるスキルゲージを取得する
		/// ひらがなワードの場合はNULL
		/// </summary>
		/// <param name="colorId">色ID</param>
		/// <returns>スキルゲージ</returns>
		public GameObject GetSkillGaugeIcon(int colorId) {
			
			// Icons flagged hiragana never match. When several icons share the color, the last one
			// in registration order wins, and null comes back when none qualifies.
			GameObject resultObj = null;
			for (int i = 0; i < _skillGaugeIconList.Count; i++) {
				
				// ひらがなワードは処理を行わない
				if (_skillGaugeIconList[i].IsHiragana()) {
					continue;
				}

				if (_skillGaugeIconList[i].GetColorId() != colorId) {
					continue;
				}

				resultObj = _skillGaugeIconList[i].gameObject;
			}

			return resultObj;
		}

		/// <summary>
		/// デバック用 スキルゲージMAX
		/// </summary>
		/// <param name="characterOrder">キャラクター番号</param>
		[System.Diagnostics.Conditional("TB_DEBUG")]
		[System.Diagnostics.Conditional("TB_RELEASE")]
		public void DebugFullSkillGauge(int characterOrder) {
			// characterOrder is 1-based, so 1 picks the first registered icon; out-of-range values
			// skip the add but still run the combo check. The Conditional attributes drop calls to
			// this method unless TB_DEBUG or TB_RELEASE is defined.
			if (0 < characterOrder && characterOrder <= _skillGaugeIconList.Count) {
				_skillGaugeIconList[characterOrder - 1].AddSkillGauge(100);
			}

			CheckThreeComboSkill();
		}
		
		#region 以下キャラクタボイス用
		/// <summary>
		/// キャラクタボイス ゲーム開始
		/// </summary>
		public void PlayGameStartVoice() {

			// An empty party plays nothing. Because Initialize never adds 0, the first random pick
			// always ends the loop. The int upper bound of Random.Range is exclusive, so every
			// member can be picked.
			if (_partyList.Count <= 0) {
				return;
			}
			int charId = 0;
			while (charId == 0) {
				charId = _partyList[Random.Range(0, _partyList.Count)];
			}

			// The character's voice table row decides which game-start voice cell is played.
			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(charId);
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_gameStart(voiceTable);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}
		
		/// <summary>
		/// キャラクタスキルカットインボイス
		/// </summary>
		/// <param name="skillCharId">キャラクターのID</param>
		public void PlaySkillCutInVoice(int skillCharId) {


			// Characters outside the party, such as those left out for their dirt level, stay
			// silent.
			if (!_partyList.Contains(skillCharId)) {
				return;
			}

			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(skillCharId);

			// ランダム
			int cellNum = Random.Range(0, 3);

			// cellNum is 0, 1 or 2 because the int upper bound is exclusive, so it picks one of
			// three cut-in cells.
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_skillCutIns(voiceTable, cellNum);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}

		/// <summary>
		/// キャラクタ 3キャラコンボスキルカットインボイス
		/// </summary>
		public void PlaySkill3CharaComboVoice(int skillCharId) {
			
			// Only an empty party is checked here; unlike the solo cut-in, skillCharId need not be
			// a party member.
			if (_partyList.Count <= 0) {
				return;
			}

			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(skillCharId);
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_skill3CharaCombo(voiceTable);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}

		/// <summary>
		/// キャラクタボイス クリアワード
		/// </summary>
		public void PlayClearWordsVoice() {
			
			// Uses the same random member pick as the game-start voice, plus one of three
			// clear-word cells.
			if (_partyList.Count <= 0) {
				return;
			}
			int charId = 0;
			while (charId == 0) {
				charId = _partyList[Random.Range(0, _partyList.Count)];
			}

			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(charId);
			int cellNum = Random.Range(0, 3);
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_clearWords(voiceTable, cellNum);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}

		/// <summary>
		/// キャラクタボイス リザルト勝率表示
		/// </summary>
		public void PlayGameResultVoice() {
			
			if (_partyList.Count <= 0) {
				return;
			}

			int charId = 0;
			while (charId == 0) {
				charId = _partyList[Random.Range(0, _partyList.Count)];
			}

			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(charId);
			int cellNum = Random.Range(0, 3);
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_gameResults(voiceTable, cellNum);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}

		/// <summary>
		/// キャラクタボイス リザルトタンポポスキル表示
		/// </summary>
		public void PlaySkillResultVoice(int skillCharId) {
			
			// Uses the same party membership guard as the cut-in voice.
			if (!_partyList.Contains(skillCharId)) {
				return;
			}

			int voiceTable = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_voiceTable(skillCharId);
			int voiceSheetCell = brivovio.TBsingleton<TBDBManager>.Instance._characterVoiceAccessor.get_skillResult(voiceTable);

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(voiceSheetCell);
		}
		#endregion
	}
}
