using System;
using System.Collections.Generic;

/// <summary>
/// Value types kept in SaveData.
/// </summary>
public class SaveDataValues
{
	/// <summary>
	/// Message speed, saved as "MsgSpeed"; the default is Normal (1).
	/// </summary>
	public enum TextSpeed
	{
		Slow = 0,
		Normal,
		Fast,
		Bulk,
		Max,
	}

	/// <summary>
	/// A character's once-only skinship reactions and when each allowance resets, saved in the
	/// "SkinShip" list.
	/// </summary>
	[Serializable]
	public class SkinShipInfo
	{
		public int _characterId;
		public long _nextOnceADayTime;
		public long _nextOnceAYearTime;
		public long _nextPlayerBirthdayTime;
		public long _nextCharacterBirthdayTime;
		public List<int> _onceADays = new List<int>();
		public List<int> _onceAYears = new List<int>();

		public SkinShipInfo()
		{
		}

		public SkinShipInfo(int charId)
		{
			_characterId = charId;
		}
	}
}
