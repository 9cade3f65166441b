/*
 * Chooses a face, message id and voice label for one character's skinship reaction from the
 * character skinship parameter table, depending on the trigger that fired. Create must run before
 * any request. It keeps the indices of this character's rows whose voice is unlocked and records
 * the main menu and nursing default faces. Request sends the trigger to one Pickup routine, which
 * fills _requestIndexs with candidate rows that pass schedule, once-a-day or once-a-year,
 * birthday, Bonds level and dirt level checks, then picks one at random. Per-character once and
 * birthday state is kept in save data under the SkinShip list and saved as soon as a row fires.
 */
using UnityEngine;
using System.Collections.Generic;
using Caltenex.WebNetwork;

public class CharacterSkinship
{
	/// <summary>
	/// Result of a request, filled from the chosen table row. It is left unchanged when no row
	/// qualifies.
	/// </summary>
	public struct SkinshipInfo
	{
		public int _faceId;
		public ushort _messageId;
		public int _voiceLabel;
	}

	/// <summary>
	/// Kind given to every DateTime built here, so schedule and birthday times stay in local time.
	/// </summary>
	private const System.DateTimeKind DATE_TIME_KIND	= System.DateTimeKind.Local;

	private int _characterId;
	private DBaccessor.CharacterSkinshipParam_accessor _accessor;
	/// <summary>
	/// Default faces are written by CheckMainmenuDefault and CheckNursingDefault during Create.
	/// Each passing row of the matching trigger overwrites them, so the last passing row in table
	/// order wins.
	/// </summary>
	private int _mainmenuFaceId = 0;
	private bool _mainmenuEyeCatch = false;
	private int _nursingFaceId = 0;
	private bool _nursingEyeCatch = false;

	private SaveDataValues.SkinShipInfo _skinShipInfo;

	/// <summary>
	/// Table rows for this character that passed the voice unlock check. Every Pickup routine scans
	/// only these rows.
	/// </summary>
	private List<int> _tableIndexs = new List<int>();
	/// <summary>
	/// Voice ids from the voice list for this character. _voiceListLid holds the voice-list row of
	/// each one at the same position.
	/// </summary>
	private List<int> _voiceList = new List<int>();
	private List<int> _voiceListLid = new List<int>();
	/// <summary>
	/// Candidate rows for the current request, cleared at the start of Request and RequestThanks.
	/// </summary>
	private List<int> _requestIndexs = new List<int>();

	public int MainmenuDefaultFaceId { get{ return _mainmenuFaceId; } }
	public bool MainmenuEyeCatch { get{ return _mainmenuEyeCatch; } }

	public int NursingDefaultFaceId { get{ return _nursingFaceId; } }
	public bool NursingEyeCatch { get{ return _nursingEyeCatch; } }

	//-------------------------------------------------------------------------

	private SaveDataValues.SkinShipInfo GetSkinShipInfo( int characterId )
	{
		// Default entry for a character with no saved data. It is not stored until SetSkinShipInfo
		// runs.
		SaveDataValues.SkinShipInfo info = new SaveDataValues.SkinShipInfo(characterId);
		List<SaveDataValues.SkinShipInfo> list = SaveData.GetList<SaveDataValues.SkinShipInfo>( "SkinShip", new List<SaveDataValues.SkinShipInfo>() );
		for( int i=0; i<list.Count; ++i )
		{
			if( characterId == list[i]._characterId )
			{
				info = list[i];
				break;
			}
		}
		return info;
	}

	private void SetSkinShipInfo( SaveDataValues.SkinShipInfo skinShipInfo )
	{
		bool hit = false;
		List<SaveDataValues.SkinShipInfo> list = SaveData.GetList<SaveDataValues.SkinShipInfo>( "SkinShip", new List<SaveDataValues.SkinShipInfo>() );
		for( int i=0; i<list.Count; ++i )
		{
			if( skinShipInfo._characterId == list[i]._characterId )
			{
				list[i] = skinShipInfo;
				hit = true;
				break;
			}
		}
		// An existing entry with the same character id is replaced and a new one is appended,
		// which keeps one entry per character.
		if( !(hit) ) list.Add(skinShipInfo);

		SaveData.SetList( "SkinShip", list );
		// Saved at once, so a once or birthday line stays used even if the game closes right
		// after.
		SaveData.Save();
	}

	//-------------------------------------------------------------------------

	public bool Create( int characterId )
	{
		_characterId = characterId;

		// メインメニュー初期値
		_mainmenuFaceId = 1;
		// Main menu defaults start at face 1 with no eye catch, in case no trigger 0 row passes.
		_mainmenuEyeCatch = false;

		// アーカイブボイスで取得可能かチェック
		_voiceList.Clear();
		_voiceListLid.Clear();
		DBaccessor.VoiceList_accessor voiceListAccessor = TBDBManager.Instance._voiceListAccessor;
		// Collects the character's voices and their voice-list rows so CheckUnlockVoice can find
		// each voice's unlock id.
		for( int i=0; i<voiceListAccessor.GetSize(); ++i )
		{
			if( characterId == voiceListAccessor.get_character(i) )
			{
				_voiceList.Add( voiceListAccessor.get_voice(i) );
				_voiceListLid.Add( i );
			}
		}

		// スキンシップパラメータ
		_tableIndexs.Clear();
		_accessor = TBDBManager.Instance._characterSkinshipParamAccessor;
		for( int i=0; i<_accessor.GetSize(); ++i )
		{
			int table_character = _accessor.get_character(i);
			if( characterId == table_character )
			{
				// Rows whose voice is still locked are dropped for every trigger, including the
				// default faces.
				if( !(CheckUnlockVoice(i)) ) continue;

				_tableIndexs.Add( i );

				// Both checks run on every kept row, and each acts only on its own trigger value,
				// 0 or 4.
				CheckMainmenuDefault( i );
				CheckNursingDefault( i );
			}
		}

		// Loaded after the table scan. The once and birthday checks read and update this copy.
		_skinShipInfo = GetSkinShipInfo( characterId );

		return(true);
	}

	private bool CheckMainmenuDefault( int index )
	{
		// 種類
		const int trigger_mainmenu_default = 0;
		if( _accessor.get_trigger(index) != trigger_mainmenu_default ) return(false);

		// スケジュールチェック
		if( !(CheckSchedule(index)) ) return(false);

		// Bondsレベル
		byte expMin = _accessor.get_expRange(index, 0 );
		byte expMax = _accessor.get_expRange(index, 1 );
		// The Bonds range applies only when both bounds are nonzero, and it is inclusive. With 3
		// and 5, levels 3 to 5 pass and level 6 fails.
		if( expMax != 0 && expMin != 0 )
		{
			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);
			int level = data.bondsLevel;
			if( expMin > level || level > expMax ) return(false);
		}

		// 表情
		_mainmenuFaceId = _accessor.get_faceID( index );
		_mainmenuEyeCatch = ( _accessor.get_isEyeCatch(index) == 0 ) ? false : true;
		return(true);
	}

	/// <summary>
	/// Same rules as CheckMainmenuDefault, for trigger 4 rows, setting the nursing face and eye
	/// catch instead.
	/// </summary>
	private bool CheckNursingDefault( int index )
	{
		// 種類
		const int trigger_nursing_default = 4;
		if( _accessor.get_trigger(index) != trigger_nursing_default ) return(false);

		// スケジュールチェック
		if( !(CheckSchedule(index)) ) return(false);

		// Bondsレベル
		byte expMin = _accessor.get_expRange(index, 0 );
		byte expMax = _accessor.get_expRange(index, 1 );
		if( expMax != 0 && expMin != 0 )
		{
			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);
			int level = data.bondsLevel;
			if( expMin > level || level > expMax ) return(false);
		}
		
		// 表情
		_nursingFaceId = _accessor.get_faceID( index );
		_nursingEyeCatch = ( _accessor.get_isEyeCatch(index) == 0 ) ? false : true;
		return(true);
	}

	/// <summary>
	/// Returns true and fills info when at least one row qualifies for the trigger. Some pickups
	/// also write save data as a side effect.
	/// </summary>
	public bool Request( ref SkinshipInfo info, int trigger )
	{
		_requestIndexs.Clear();
		// Triggers 0, 4 and any value not listed fill nothing, so the call returns false.
		switch( trigger )
		{
		case 1: PickupMainMenuTrans(); break;						// メインメニュー：キャラ画面遷移
		case 2: PickupMainMenuTap(); break;							// メインメニュー：タップ
		case 3: PickupMainMenuMonolog(); break;						// メインメニュー：ミニ独り言
		// default：常駐でメインメニューデフォルト表示
		case 5: PickupNursingTrans(); break;						// じょしんぐ：画面遷移
		case 6: PickupNursingTap(); break;							// じょしんぐ：タップ
		case 7: PickupNursingMonolog(); break;						// じょしんぐ：独り言
		case 8: PickupNursingSuccess(); break;						// じょしんぐ：成功時
		case 9: PickupNursingGreat(); break;						// じょしんぐ：大成功時
		case 10: PickupNursingAbort(); break;						// じょしんぐ：失敗時
		case 11: PickupNursingToMan(); break;						// じょしんぐ：お風呂上がり時
		}
		
		// ランダムで選出する
		if( 0 < _requestIndexs.Count )
		{
			// Unity's int Random.Range excludes the upper bound, so with 3 candidates idx is 0, 1
			// or 2.
			int idx = Random.Range( 0, _requestIndexs.Count );
			info._faceId = _accessor.get_faceID( _requestIndexs[idx] );
			info._messageId = _accessor.get_message( _requestIndexs[idx] );
			info._voiceLabel = _accessor.get_soundLabel( _requestIndexs[idx] );
			return(true);
		}

		return(false);
	}

	// ありがとう統一
	public bool RequestThanks( ref SkinshipInfo info, int skinshipId )
	{
		// Exactly one candidate is added, the given id used as a row index as it stands, so this
		// always returns true and reads that row.
		_requestIndexs.Clear();
		PickupNursingThanks( skinshipId );
		// ランダムで選出する
		if( 0 < _requestIndexs.Count )
		{
			int idx = Random.Range( 0, _requestIndexs.Count );
			info._faceId = _accessor.get_faceID( _requestIndexs[idx] );
			info._messageId = _accessor.get_message( _requestIndexs[idx] );
			info._voiceLabel = _accessor.get_soundLabel( _requestIndexs[idx] );
			return(true);
		}

		return(false);
	}

	// ボイス解禁チェック
	private bool CheckUnlockVoice( int index )
	{
		int soundLabel = _accessor.get_soundLabel( index );
		// IndexOf gives the first match. A sound label missing from the voice list counts as
		// unlocked.
		int lidIndex = _voiceList.IndexOf( soundLabel );
		if( lidIndex != -1 )
		{
			int lid = _voiceListLid[lidIndex];
			if( !(UserInfoManger.Instance.CheckUnlockFavoriteCharVoice(lid)) ) return(false);
		}

		return(true);
	}

	// スケジュールチェック
	private bool CheckSchedule( int index )
	{
		// Event types 1 and 2 keep the month, day and time of the start and end but replace the
		// year with the current one, so those rows repeat every year.
		byte eventType = _accessor.get_eventType(index);				// イベント種別

		// 開始時間判定
		long startTime = 0;
		string startDate = _accessor.get_startDate( index );			// 開始日
		string endDate = _accessor.get_endDate( index );			// 終了日
		string startHour = _accessor.get_startTime( index );			// 開始時間
		string endHour = _accessor.get_endTime( index );				// 終了時間
		if( startDate != null && 0 < startDate.Length )
		{
			string strStartDate = startDate;
			if( startHour != null && 0 < startHour.Length ) strStartDate += " " + startHour;
			System.DateTime tsStart;
			if( !(System.DateTime.TryParse(strStartDate, out tsStart)) ) {}
			if( eventType == 1 || eventType == 2 ) tsStart = new System.DateTime( LocalTimeUtility.TodayTimeStamp(DATE_TIME_KIND).Year, tsStart.Month, tsStart.Day, tsStart.Hour, tsStart.Minute, tsStart.Second, tsStart.Millisecond, DATE_TIME_KIND );
			startTime = LocalTimeUtility.ToUnixTime(tsStart);
		}
		else if( startHour != null && 0 < startHour.Length )
		{
			// With only a time, DateTime.TryParse takes today's date, which makes the window
			// daily.
			string strStartDate = startHour;
			System.DateTime tsStart;
			if( !(System.DateTime.TryParse(strStartDate, out tsStart)) ) {}
			startTime = LocalTimeUtility.ToUnixTime(tsStart);
		}

		// 終了時間判定
		long endTime = 0;
		if( endDate != null && 0 < endDate.Length )
		{
			string strEndDate = endDate;
			if( endHour != null && 0 < endHour.Length )
			{
				// 時間指定があればその時間とする
				strEndDate += " " + endHour;
				System.DateTime tsEnd;
				if( !(System.DateTime.TryParse(strEndDate, out tsEnd)) ) {}
				if( eventType == 1 || eventType == 2 ) tsEnd = new System.DateTime( LocalTimeUtility.TodayTimeStamp(DATE_TIME_KIND).Year, tsEnd.Month, tsEnd.Day, tsEnd.Hour, tsEnd.Minute, tsEnd.Second, tsEnd.Millisecond, DATE_TIME_KIND );
				endTime = LocalTimeUtility.ToUnixTime(tsEnd);
			}
			else
			{
				// 日付だけであれば23:59:59までとする
				System.DateTime tsEnd;
				if( !(System.DateTime.TryParse(strEndDate, out tsEnd)) ) {}
				endTime = LocalTimeUtility.ToUnixTime(tsEnd);
				// A date with no time ends at the last second of that day: midnight plus 86399
				// seconds is 23:59:59.
				endTime += (24*60*60)-1;		// 23:59:59秒まで
				tsEnd = LocalTimeUtility.FromUnixTime(endTime).ToLocalTime();		// 表示確認用
			}
		}
		else if( endHour != null && 0 < endHour.Length )
		{
			string strEndDate = endHour;
			System.DateTime tsEnd;
			if( !(System.DateTime.TryParse(strEndDate, out tsEnd)) ) {}
			endTime = LocalTimeUtility.ToUnixTime(tsEnd);
		}

		// The window is enforced only when both ends came out positive. A row with only a start,
		// only an end, or neither passes this check.
		if( 0 < startTime && 0 < endTime )
		{
			// 時間内かどうか
			long now = LocalTimeUtility.GetNowUnixTimeStamp();
			if( startTime > now || now > endTime ) return(false);
		}

		return(true);
	}

	// 一日に一回かどうか
	private int CheckOnceADay( int index )
	{
		// Returns 0 for rows that are not once-a-day (type 1) and -1 if this sound label already
		// fired since the last reset. Otherwise it returns 1, recording the label and saving.
		if( _accessor.get_eventType(index) != 1 ) return(0);

		long unittime = LocalTimeUtility.TodayUnitTime();

		// Once today's time reaches the stored reset time, the used list is cleared and a new
		// reset time is set.
		if( unittime >= _skinShipInfo._nextOnceADayTime )
		{
			// リセットする
			_skinShipInfo._nextOnceADayTime = LocalTimeUtility.FromTodayUnitTime( 1.0d );
			_skinShipInfo._onceADays.Clear();
		}

		// Keyed by sound label, so rows sharing a label share one daily slot.
		int request = _accessor.get_soundLabel(index);
		if( _skinShipInfo._onceADays.IndexOf(request) != -1 ) return(-1);	// 1.既にリクエストがあれば非表示に終了

		_skinShipInfo._onceADays.Add(request);
		SetSkinShipInfo(_skinShipInfo);
		return(1);
	}

	// 一年に一回かどうか
	private int CheckOnceAYear( int index )
	{
		// Same scheme as CheckOnceADay, for type 2 rows, with a yearly reset.
		if( _accessor.get_eventType(index) != 2 ) return(0);

		long unittime = LocalTimeUtility.TodayUnitTime();

		if( unittime >= _skinShipInfo._nextOnceAYearTime )
		{
			// リセットする
			_skinShipInfo._nextOnceAYearTime = LocalTimeUtility.FromTodayYearUnitTime( 1 );
			_skinShipInfo._onceAYears.Clear();
		}

		int request = _accessor.get_soundLabel(index);
		if( _skinShipInfo._onceAYears.IndexOf(request) != -1 ) return(-1);	// 1.既にリクエストがあれば非表示に終了

		_skinShipInfo._onceAYears.Add(request);
		SetSkinShipInfo(_skinShipInfo);
		return(1);
	}

	private int CheckOnce( int index )
	{
		// A row has one event type, so at most one of the two checks returns nonzero. 1 makes this
		// row the only candidate, -1 skips it, and 0 leaves it to the normal checks.
		int res;

		// 一日に一回かどうか
		res = CheckOnceADay(index);
		if( res == 1 )
		{
			_requestIndexs.Clear();
			_requestIndexs.Add( index );
			return(1);
		}
		else if( res == -1 )
		{
			return(-1);
		}

		// 一年に一回かどうか
		res = CheckOnceAYear(index);
		if( res == 1 )
		{
			_requestIndexs.Clear();
			_requestIndexs.Add( index );
			return(1);
		}
		else if( res == -1 )
		{
			return(-1);
		}

		return(0);
	}

	// プレイヤー本人誕生日チェック
	private int CheckPlayerBirthday( int index )
	{
		// Type 4 rows return 1 only on the player's birthday, and then only once per stored yearly
		// cycle. Otherwise they return -1, so the row is skipped.
		if( _accessor.get_eventType(index) != 4 ) return(0);		// プレイヤー本人の誕生日

		long unittime = LocalTimeUtility.TodayUnitTime();

		// 誕生日当日であれば日付に関わらず返す
		if( unittime >= _skinShipInfo._nextPlayerBirthdayTime )
		{
			System.DateTime today = LocalTimeUtility.TodayTimeStamp(DATE_TIME_KIND);
			System.DateTime tomorrow = today;
			tomorrow = tomorrow.AddDays(1);
			tomorrow = tomorrow.AddSeconds(-1);		// 今日の23:59:59秒まで
			NwoBirthdayData birth = UserInfoManger.Instance.GetBirthday();
			// A day past the month's length, such as the 29th of February in a non-leap year,
			// gives -1 instead of an invalid DateTime.
			if( birth.day > System.DateTime.DaysInMonth( today.Year, birth.month ) ) return(-1);
			System.DateTime birthday = new System.DateTime( today.Year, birth.month, birth.day, 0, 0, 0, DATE_TIME_KIND );
			// Passes when the birthday's midnight lies between today and the end of day computed
			// above.
			if( today <= birthday && birthday <= tomorrow )
			{
				// Pushes the next allowed time a year ahead, so the line fires once per birthday.
				_skinShipInfo._nextPlayerBirthdayTime = LocalTimeUtility.FromTodayYearUnitTime( 1 );
				SetSkinShipInfo(_skinShipInfo);
				// 誕生日
				return(1);
			}
		}

		return(-1);
	}

	// キャラクター誕生日チェック
	private int CheckCharacterBirthday( int index )
	{
		if( _accessor.get_eventType(index) != 5 ) return(0);		// キャラクター誕生日

		long unittime = LocalTimeUtility.TodayUnitTime();

		// 誕生日当日であれば日付に関わらず返す
		if( unittime >= _skinShipInfo._nextCharacterBirthdayTime )
		{
			System.DateTime today = LocalTimeUtility.TodayTimeStamp(DATE_TIME_KIND);
			System.DateTime tomorrow = today;
			tomorrow = tomorrow.AddDays(1);
			tomorrow = tomorrow.AddSeconds(-1);		// 今日の23:59:59秒まで
			string strBirthday = CharacterUtility.GetBirthdayWithId( _characterId );		// 12月25日
			System.DateTime ts;
			// A birthday string that does not parse gives -1.
			if( System.DateTime.TryParse(strBirthday, out ts) )
			{
				System.DateTime birthday = new System.DateTime( today.Year, ts.Month, ts.Day, 0, 0, 0, DATE_TIME_KIND );
				if( today <= birthday && birthday <= tomorrow )
				{
					_skinShipInfo._nextCharacterBirthdayTime = LocalTimeUtility.FromTodayYearUnitTime( 1 );
					SetSkinShipInfo(_skinShipInfo);
					// 誕生日
					return(1);
				}
			}
		}

		return(-1);
	}

	// 誕生日かどうかチェック
	private int CheckBirthDay( int index )
	{
		// Same three results as CheckOnce, for birthday rows. 1 takes the row alone, -1 skips it,
		// and 0 means it is not a birthday row.
		int res;

		// プレイヤー本人誕生日チェック
		res = CheckPlayerBirthday( index );
		if( res == 1 )
		{
			_requestIndexs.Clear();
			_requestIndexs.Add( index );
			return(1);
		}
		else if( res == -1 )
		{
			return(-1);
		}

		// キャラクター誕生日チェック
		res = CheckCharacterBirthday( index );
		if( res == 1 )
		{
			_requestIndexs.Clear();
			_requestIndexs.Add( index );
			return(1);
		}
		else if( res == -1 )
		{
			return(-1);
		}
		
		return(0);
	}

	// -----------------------------------------------
	private void PickupMainMenuTrans()
	{
		// 種類
		const int trigger_mainmenu_trans = 1;
		// Rows are scanned in table order. The first once row that fires replaces everything
		// gathered so far and ends the scan.
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger_mainmenu_trans ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			// 一日に一回かどうかチェック
			int res_once = CheckOnce(index);
			// A firing once row is taken before the Bonds level check, and CheckOnce has already
			// saved it as used.
			if( res_once == 1 )
			{
				_requestIndexs.Clear();
				_requestIndexs.Add( index );
				break;
			}
			else if( res_once == -1 )
			{
				continue;
			}

			// Bondsレベル
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			_requestIndexs.Add(index);
		}
	}

	private void PickupMainMenuTap()
	{
		// 0192_character_skinship_param.csv の仕様
		// 1．character_skinship_param.trigger に「タップ」が設定されている台詞を有効に
		// 2．誕生日以外の台詞を積む
		// 誕生日の判定
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != 2 ) continue;

			int res_bd = CheckBirthDay(index);
			if( res_bd == 1 )
			{
				_requestIndexs.Clear();
				_requestIndexs.Add( index );
				break;
			}
			else if( res_bd == -1 )
			{
				continue;
			}
		}

		// 誕生日の指定がなかったら
		if( 0 == _requestIndexs.Count )
		{
			// 誕生日以外の台詞を積む
			for( int i=0; i<_tableIndexs.Count; ++i )
			{
				int index = _tableIndexs[i];
				if( _accessor.get_trigger(index) != 2 ) continue;
				// 誕生日の指定はスキップ
				if( _accessor.get_eventType(index) == 4 ) continue;
				if( _accessor.get_eventType(index) == 5 ) continue;


				// スケジュールチェック
				if( !(CheckSchedule(index)) ) continue;

				// 一日に一回かどうかチェック
				int res_once = CheckOnce(index);
				if( res_once == 1 )
				{
					_requestIndexs.Clear();
					_requestIndexs.Add( index );
					break;
				}
				else if( res_once == -1 )
				{
					continue;
				}

				// Bondsレベル
				byte expMin = _accessor.get_expRange(index, 0 );
				byte expMax = _accessor.get_expRange(index, 1 );
				if( expMax != 0 && expMin != 0 )
				{
					UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);
					int level = data.bondsLevel;
					if( expMin > level || level > expMax ) continue;
				}

				_requestIndexs.Add(index);
			}
		}
	}

	private void PickupMainMenuMonolog()
	{
		// 種類
		const int trigger = 3;
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			// 一日に一回かどうかチェック
			int res_once = CheckOnce(index);
			if( res_once == 1 )
			{
				_requestIndexs.Clear();
				_requestIndexs.Add( index );
				break;
			}
			else if( res_once == -1 )
			{
				continue;
			}

			// Bondsレベル
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			_requestIndexs.Add(index);
		}
	}

	/// <summary>
	/// Nursing triggers 5 to 10 use no once or birthday checks. They filter by schedule, Bonds
	/// range and an exact dirt level match.
	/// </summary>
	private void PickupNursingTrans()
	{
		const int trigger = 5;		// じょしんぐ：画面遷移
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			// The character's dirt level, derived from dirtValue by NursingData.getDirtLevel, must
			// equal the row's value exactly.
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Same filters as PickupNursingTrans, for trigger 6.
	/// </summary>
	private void PickupNursingTap()
	{
		const int trigger = 6;		// じょしんぐ：タップ
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Same filters as PickupNursingTrans, for trigger 7.
	/// </summary>
	private void PickupNursingMonolog()
	{
		const int trigger = 7;		// じょしんぐ：独り言
		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Same filters as PickupNursingTrans, for trigger 8.
	/// </summary>
	private void PickupNursingSuccess()
	{
		const int trigger = 8;		// じょしんぐ：成功(1ボタン擦り)

		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Same filters as PickupNursingTrans, for trigger 9.
	/// </summary>
	private void PickupNursingGreat()
	{
		const int trigger = 9;		// じょしんぐ：大成功(1ボタン擦り)

		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Same filters as PickupNursingTrans, for trigger 10.
	/// </summary>
	private void PickupNursingAbort()
	{
		const int trigger = 10;		// じょしんぐ：失敗(1ボタン擦り)

		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			UserInfoManger.CHAR_DATA data = UserInfoManger.Instance.GetCharData(_characterId);

			// 親密度違い
			byte expMin = _accessor.get_expRange(index, 0 );
			byte expMax = _accessor.get_expRange(index, 1 );
			if( expMax != 0 && expMin != 0 )
			{
				// Bondsレベル
				int level = data.bondsLevel;
				if( expMin > level || level > expMax ) continue;
			}

			// 汚れレベル違い
			int dirtLevel = NursingData.getDirtLevel(data.dirtValue);
			if( dirtLevel != _accessor.get_dirtLevel(index) ) continue;

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Trigger 11 rows are filtered by schedule only.
	/// </summary>
	private void PickupNursingToMan()
	{
		const int trigger = 11;		// じょしんぐ：お風呂上がり(1ボタン擦り)

		for( int i=0; i<_tableIndexs.Count; ++i )
		{
			int index = _tableIndexs[i];
			if( _accessor.get_trigger(index) != trigger ) continue;

			// スケジュールチェック
			if( !(CheckSchedule(index)) ) continue;

			// 汚れレベル関係なく表示するため親密度と汚れレベルチェックはなし

			_requestIndexs.Add( index );
		}
	}

	/// <summary>
	/// Adds the given id as a table row index with no trigger, character or schedule check.
	/// </summary>
	private void PickupNursingThanks( int skinshipId )
	{
		// 一律なので条件をかけない

		// お風呂入る前は渡されたものを
		_requestIndexs.Add( skinshipId );
	}
}
