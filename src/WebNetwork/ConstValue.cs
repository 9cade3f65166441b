// The server constants that the event reward and formation panels use.
namespace WebNetwork
{
	public static class ConstValue
	{
		/// <summary>
		/// A reward's category_lid, as the present list reads it (12 scenario, 14 card, the others items).
		/// </summary>
		public enum RewardCategory
		{
			BOMB = 2,
			PETAL = 3,
			GOD_PETAL = 4,
			MOON = 5,
			SUN = 6,
			SCENARIO = 12,
			VITAMIN_F = 13,
			CARD = 14,
			VITAMIN_D = 16,
		}

		/// <summary>
		/// The character id of an empty party slot.
		/// </summary>
		public enum BlankCharID
		{
			ID_0 = 0,
		}
	}
}
