/*
 * Collects a birth date through three numeric inputs and keeps one button disabled until that date
 * passes a validity check. Create sets the localized texts and adds a UIInput to each year, month
 * and day label. It seeds the year, month and day properties and wires each input's change event
 * to its handler. Each handler parses its field, clamps the value and writes the clamped text
 * back. The year and month handlers then re-run the day handler, so the day is re-clamped to the
 * new month length. The button is re-enabled only when CheckDate accepts the combined date. Show
 * plays the half-black backdrop in or out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace UI
{
	/// <summary>
	/// 購入時年齢認証画面
	/// </summary>
	public class ShopAgeDialogPanel : PanelBase
	{
		private const string TXT_TITLE = "animation/Txt_index";
		private const string TXT_CONTENTS = "animation/Txt_contents";
		private const string TXT_CAUTION = "animation/Txt_caution";
		private const string TXT_INPUT_YEAR = "animation/input_year/Txt_year";
		private const string TXT_INPUT_MONTH = "animation/input_month/Txt_month";
		private const string TXT_INPUT_DAY = "animation/input_day/Txt_day";
		private const string TXT_BUTTON_L = "animation/com_btn_L/Txt_btn_L";
		private const string INPUT_YEAR = "animation/input_year/Txt_input_year";
		private const string INPUT_MONTH = "animation/input_month/Txt_input_month";
		private const string INPUT_DAY = "animation/input_day/Txt_input_day";
		private const string BUTTON_L = "animation/com_btn_L";

		private const int MIN_YEAR = 1;
		private const int MIN_MONTH = 1;
		private const int MAX_MONTH = 12;
		private const int MIN_DAY = 1;
		/// <summary>
		/// Lower bound offset used by CheckDate: if the current year is Y, the entered year must be
		/// at least Y - 146.
		/// </summary>
		private const int YEAR_MODIFIER = 146;

		private UIButton _btnL;

		private GameObject _goYear;
		private GameObject _goMonth;
		private GameObject _goDay;

		private UILabel _textYear;
		private UILabel _textMonth;
		private UILabel _textDay;

		private UIInput _inputYear;
		private UIInput _inputMonth;
		private UIInput _inputDay;

		/// <summary>
		/// 年を取得
		/// </summary>
		public int year { get; private set; }
		/// <summary>
		/// 月を取得
		/// </summary>
		public int month { get; private set; }
		/// <summary>
		/// 日を取得
		/// </summary>
		public int day { get; private set; }

		/// <summary>
		/// 作成
		/// </summary>
		/// <param name="go">ゲームオブジェクト</param>
		public override void Create(GameObject go)
		{
			base.Create(go);

			//タイトル文字
			OutGameMessage.setLabelMessage(_panel, TXT_TITLE, (ushort)3757);
			//コンテンツ
			OutGameMessage.setLabelMessage(_panel, TXT_CONTENTS, (ushort)3758);
			//注意文章
			OutGameMessage.setLabelMessage(_panel, TXT_CAUTION, (ushort)3759);
			//年文章
			OutGameMessage.setLabelMessage(_panel, TXT_INPUT_YEAR, (ushort)3764);
			//月文章
			OutGameMessage.setLabelMessage(_panel, TXT_INPUT_MONTH, (ushort)3765);
			//日文章
			OutGameMessage.setLabelMessage(_panel, TXT_INPUT_DAY, (ushort)3766);
			//閉じる
			OutGameMessage.setMsgData(_panel, TXT_BUTTON_L, 298);

			// Each input is found by path under the panel; the UILabel already on that object
			// becomes the display label of the UIInput added below.
			_goYear = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, INPUT_YEAR);
			_goMonth = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, INPUT_MONTH);
			_goDay = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, INPUT_DAY);

			_textYear = _goYear.GetComponent<UILabel>();
			_textYear.maxLineCount = 1;
			_textMonth = _goMonth.GetComponent<UILabel>();
			_textMonth.maxLineCount = 1;
			_textDay = _goDay.GetComponent<UILabel>();
			_textDay.maxLineCount = 1;

			// The inputs themselves start empty. touchDay only clamps a day when year and month
			// are both nonzero, so these seeded values let a day typed first be clamped before the
			// year or month has been entered.
			year = 2017;
			month = 1;
			day = 1;

			_inputYear = _goYear.AddComponent<UIInput>();
			_inputYear.label = _textYear;
			_inputYear.inputType = UIInput.InputType.Standard;
			_inputYear.keyboardType = UIInput.KeyboardType.NumberPad;
			_inputYear.onReturnKey = UIInput.OnReturnKey.Submit;
			_inputYear.Set(string.Empty, true);
			_inputYear.caretColor = FontColor.black;
			_inputYear.defaultColor = FontColor.black;
			_inputYear.activeTextColor = FontColor.black;
			// Four digits allow any year up to 9999 to be typed, but touchYear clamps the value to
			// the current year.
			_inputYear.characterLimit = 4;
			List<EventDelegate> eventYear = new List<EventDelegate>();
			eventYear.Add(new EventDelegate(touchYear));
			// onChange is replaced with a list holding only touchYear, so any earlier handlers on
			// this input are dropped.
			_inputYear.onChange = eventYear;

			_inputMonth = _goMonth.AddComponent<UIInput>();
			_inputMonth.label = _textMonth;
			_inputMonth.inputType = UIInput.InputType.Standard;
			_inputMonth.keyboardType = UIInput.KeyboardType.NumberPad;
			_inputMonth.onReturnKey = UIInput.OnReturnKey.Submit;
			_inputMonth.Set(string.Empty, true);
			_inputMonth.caretColor = FontColor.black;
			_inputMonth.defaultColor = FontColor.black;
			_inputMonth.activeTextColor = FontColor.black;
			_inputMonth.characterLimit = 2;
			List<EventDelegate> eventMonth = new List<EventDelegate>();
			eventMonth.Add(new EventDelegate(touchMonth));
			_inputMonth.onChange = eventMonth;

			_inputDay = _goDay.AddComponent<UIInput>();
			_inputDay.label = _textDay;
			_inputDay.inputType = UIInput.InputType.Standard;
			_inputDay.keyboardType = UIInput.KeyboardType.NumberPad;
			_inputDay.onReturnKey = UIInput.OnReturnKey.Submit;
			_inputDay.Set(string.Empty, true);
			_inputDay.caretColor = FontColor.black;
			_inputDay.defaultColor = FontColor.black;
			_inputDay.activeTextColor = FontColor.black;
			_inputDay.characterLimit = 2;
			List<EventDelegate> eventDay = new List<EventDelegate>();
			eventDay.Add(new EventDelegate(touchDay));
			_inputDay.onChange = eventDay;

			_btnL = brivovio.TBmonoBehaviour.SearchAssignPass<UIButton>(_panel.transform, BUTTON_L);
			// The button starts disabled; only a handler whose CheckDate call succeeds turns it
			// on.
			_btnL.isEnabled = false;
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="hide">非表示のときはtrueを指定</param>
		/// <param name="option">オプション</param>
		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);

			// When shown, the backdrop plays in one depth below this panel so it sits behind the
			// dialog; hiding plays it out.
			if (false == hide)
			{
				//深度は自分より-1
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(depth - 1);
			}
			else
			{
				TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			}
		}

		/// <summary>
		/// セット
		/// </summary>
		/// <param name="callback">コールバック</param>
		public void SetButtonCallbackL(EventDelegate.Callback callback)
		{
			// EventDelegate.Set replaces any existing click handlers with this one callback.
			EventDelegate.Set(_btnL.onClick, callback);
		}

		//===============================================================
		//非公開メソッド
		//===============================================================
		/// <summary>
		/// 年をタッチ
		/// </summary>
		private void touchYear()
		{
			// A non-numeric or empty field resets year to 0 and clears the text, so CheckDate
			// fails. A number is clamped to 1..current year, e.g. typing 9999 when the current
			// year is Y gives Y.
			int result = 1;
			_btnL.isEnabled = false;

			if (int.TryParse(_inputYear.value, out result))
			{
				year = result;
				DateTime dateTime = LocalTimeUtility.GetNowTimeStamp();
				year = Mathf.Clamp(year, MIN_YEAR, dateTime.Year);
				_inputYear.value = year.ToString();
				// Re-clamps the day against the new year, e.g. 29 in February becomes 28 when a
				// non-leap year is entered.
				touchDay();

				if (true == CheckDate())
				{
					_btnL.isEnabled = true;
				}
			}
			else
			{
				year = 0;
				_inputYear.value = string.Empty;
			}
		}
		/// <summary>
		/// 月をタッチ
		/// </summary>
		private void touchMonth()
		{
			// A parsed month is clamped to 1..12, so "13" becomes 12 and "0" becomes 1;
			// unparseable input sets month to 0 and clears the field.
			int result = 1;
			_btnL.isEnabled = false;

			if (int.TryParse(_inputMonth.value, out result))
			{
				month = result;
				month = Mathf.Clamp(month, MIN_MONTH, MAX_MONTH);
				_inputMonth.value = month.ToString();
				_btnL.isEnabled = true;
				touchDay();

				if (true == CheckDate())
				{
					_btnL.isEnabled = true;
				}
			}
			else
			{
				month = 0;
				_inputMonth.value = string.Empty;
			}
		}
		/// <summary>
		/// 日をタッチ
		/// </summary>
		private void touchDay()
		{
			// The day is clamped to 1..days in the month from DateTime.DaysInMonth, e.g. 31 with
			// month 4 becomes 30. While year or month is 0, a parsed day is left unchanged and the
			// button stays disabled.
			int result = 1;
			_btnL.isEnabled = false;

			if (int.TryParse(_inputDay.value, out result))
			{
				if (year != 0 && month != 0)
				{
					day = result;
					DateTime dateTime = new DateTime(year, month, DateTime.DaysInMonth(year, month));
					day = Mathf.Clamp(day, MIN_DAY, dateTime.Day);
					_inputDay.value = day.ToString();

					if (true == CheckDate())
					{
						_btnL.isEnabled = true;
					}
				}
			}

			else
			{
				day = 0;
				_inputDay.value = string.Empty;
			}
		}
		/// <summary>
		/// 有効日チェック
		/// </summary>
		/// <returns>trueは有効日</returns>
		private bool CheckDate()
		{
			// Accepts only when the year lies in [current year - 146, current year], month and day
			// are positive, and the date, built with the current hour, minute and second, has a
			// Unix time below now. A future date therefore fails. The positive checks keep zeroed
			// fields from reaching the DateTime constructor.
			DateTime nowDateTime = LocalTimeUtility.GetNowTimeStamp();

			if (nowDateTime.Year - YEAR_MODIFIER <= year &&
				year <= nowDateTime.Year &&
				0 < month &&
				0 < day)
			{
				DateTime dateTime = new DateTime(year, month, day, nowDateTime.Hour, nowDateTime.Minute, nowDateTime.Second);
				long unixTime = LocalTimeUtility.ToUnixTime(dateTime);
				long nowUnixTime = LocalTimeUtility.ToUnixTime(nowDateTime);

				if (unixTime < nowUnixTime)
				{
					return true;
				}
			}

			return false;
		}
	}
}
