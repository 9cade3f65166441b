/*
 * Shows one character's name sprite, nickname and bond level with a progress gauge, and opens the
 * status window for that character on a tap. SetCharName picks the character and forces a redraw.
 * Each Update reads the character's bondsExp and redraws the level digits, the gauge and the
 * numerator and denominator only when that value changes. Hiding the panel blocks the tap until
 * the panel is shown again.
 */
using UnityEngine;
using brivovio;

namespace UI
{
	public class ogComChrInfo : PanelBase
	{
		private UISprite _charName = null;
		private UISprite _kizunaGauge = null;
		private UILabel _charNickName = null;
		private UISprite _kizunaNum1 = null;
		private UISprite _kizunaNum2 = null;
		private UILabel _numerator = null;
		private UILabel _denominator = null;
		/// <summary>
		/// Read by UpdateKizuna and by the status window; it is set only through SetCharName.
		/// </summary>
		private int _characterId = 0;
		/// <summary>
		/// True while the panel is hidden, or when a caller sets it; it stops OnClick from opening
		/// the status window.
		/// </summary>
		private bool _statusDisable = false;
		/// <summary>
		/// Last bondsExp that was drawn; UpdateKizuna redraws only when the current value differs
		/// from it.
		/// </summary>
		private int _beforeKizuna = 0;

		public override void Create(GameObject go)
		{
			base.Create(go);

			GameObject charGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "CharInfoBG");
			// The trigger goes on the whole background, so a tap anywhere on it reaches OnClick.
			UIEventTrigger trigger = charGrid.AddComponent<UIEventTrigger>();
			EventDelegate.Set(trigger.onClick, this.OnClick);

			GameObject item = TBmonoBehaviour.SearchAssignPass(charGrid.transform, "CharCategory");
			_charName = TBmonoBehaviour.SearchAssignPass<UISprite>(item.transform, "CharName");

			item = TBmonoBehaviour.SearchAssignPass(charGrid.transform, "Gauge");
			item = TBmonoBehaviour.SearchAssignPass(item.transform, "GaugeColor");

			_kizunaGauge = item.GetComponent<UISprite>();
			_kizunaGauge.fillAmount = 0;

			_charNickName = TBmonoBehaviour.SearchAssignPass<UILabel>(charGrid.transform, "CharNickName");

			item = TBmonoBehaviour.SearchAssignPass(charGrid.transform, "KizunaNumGrid");
			_kizunaNum1 = TBmonoBehaviour.SearchAssignPass<UISprite>(item.transform, "KizunaNum1");
			_kizunaNum2 = TBmonoBehaviour.SearchAssignPass<UISprite>(item.transform, "KizunaNum2");

			_numerator = TBmonoBehaviour.SearchAssignPass<UILabel>(charGrid.transform, "Numerator");
			_denominator = TBmonoBehaviour.SearchAssignPass<UILabel>(charGrid.transform, "Denominator");
			_numerator.text = string.Empty;
			_denominator.text = string.Empty;

			_statusDisable = false;

			return;
		}

		public override void Destroy()
		{
			_numerator = null;
			_denominator = null;
			_kizunaNum2 = null;
			_kizunaNum1 = null;
			_charNickName = null;
			_kizunaGauge = null;
			_charName = null;

			base.Destroy();
			return;
		}

		public override void Update()
		{
			base.Update();
			UpdateKizuna();
			return;
		}

		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);
			if (hide == false)
			{
				_statusDisable = false;
			}
			else
			{
				_statusDisable = true;
			}
			return;
		}

		private void UpdateKizuna()
		{
			UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(_characterId);
			int lv = charData.bondsExp;
			if (_beforeKizuna != lv)
			{
				// Example: level 7 formats as "07", and its tens sprite uses "0" but is hidden
				// because the level is below 10; level 12 shows both "1" and "2".
				int level = CharacterUtility.KizunaToLv(lv);
				string num = level.ToString("D2");
				_kizunaNum1.spriteName = "kizuna_no_" + num.Substring(0, 1);
				_kizunaNum2.spriteName = "kizuna_no_" + num.Substring(1, 1);
				bool isActive = true;
				if (level < 10)
				{
					isActive = false;
				}
				_kizunaNum1.gameObject.SetActive(isActive);

				int before = CharacterUtility.LvToKizuna(level);
				// chrMax is the level stored in the last row of the character exp table, and it
				// caps the next level used for the gauge.
				int maxChrLv = (int)TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.GetSize() - 1;
				int chrMax = TBsingleton<TBDBManager>.Instance._characterExpTableAccessor.get_level(maxChrLv);
				int after = CharacterUtility.LvToKizuna(Mathf.Clamp(level + 1, 1, chrMax));

				float value = 0f;
				_kizunaGauge.fillAmount = 0f;
				// diff is the bondsExp span of the current level. Example: before 100, after 150
				// and bondsExp 120 give value 20, a fill of 0.4, numerator "20" and denominator
				// "/50".
				int diff = after - before;
				if (0 < diff)
				{
					value = (lv - before) % diff;
					_kizunaGauge.fillAmount = value / diff;
				}
				int integer = (int)value;
				// When the level already equals chrMax, the next level clamps back to it, so diff
				// is 0; the numerator is then left empty and the denominator shows message 7662.
				if (integer == 0 && diff == 0)
				{
					_numerator.text = string.Empty;
					OutGameMessage.setLabelMessage(_panel, "CharInfoBG/Denominator", (ushort)7662);
				}
				else
				{
					_numerator.text = integer.ToString();
					OutGameMessage.setLabelMessage(_panel, "CharInfoBG/Denominator", "/" + diff.ToString());
				}

				_beforeKizuna = lv;
			}

			return;
		}

		public void SetCharName(int charcterId)
		{
			int wordId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_word_id(charcterId);
			string str = TBsingleton<TBDBManager>.Instance._wordParamAccessor.get_sprite_name(wordId);
			_charName.spriteName = str;

			_characterId = charcterId;
			// Resetting the cache makes the next Update redraw the bond display for this
			// character.
			_beforeKizuna = -1;
			return;
		}

		public void SetCharNickName(string nickName)
		{
			// An empty nickname falls back to the character's name message, which is looked up by
			// _characterId, so SetCharName must run first.
			if (nickName == string.Empty)
			{
				int msgId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_name(_characterId);
				nickName = OutGameMessage.getMsgData(msgId);
			}
			_charNickName.text = nickName;
			return;
		}

		public void setStatusDisable(bool disable)
		{
			_statusDisable = disable;
			return;
		}

		private void OnClick()
		{
			if (TutorialManager.IsTutorialFinished() == false)
			{
				return;
			}
			// When not blocked and the status window is not showing, the decision sound plays and
			// the window opens.
			if (_statusDisable == false && TBsingleton<OutGameManager>.Instance.IsShow(OutGameManager.PanelID.StatusWindow) == false)
			{	// 完全に閉じきってた場合
				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SE_TYPE.DECISION);
				OpenStatusWindows();
			}
			return;
		}

		public void OpenStatusWindows()
		{
			StatusWindow dlog = TBsingleton<OutGameManager>.Instance.GetPanelInstance<StatusWindow>(OutGameManager.PanelID.StatusWindow);
			// The target id is set before Show so the window opens on this character; this public
			// path skips the tutorial and disable checks.
			dlog.TargetCharId = _characterId;
			TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.StatusWindow, false, 0);
		}
	}
}
