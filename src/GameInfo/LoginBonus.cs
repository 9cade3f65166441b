// Stands in for the missing login bonus helpers that UserInfoManger and LoginBonusWindow name.
namespace GameInfo
{
	/// <summary>
	/// One received login bonus: its event and the consecutive login days.
	/// </summary>
	public class LoginBonusData
	{
		public int event_lid;
		public int login_days;

		public LoginBonusData(int event_lid, int login_days)
		{
			this.event_lid = event_lid;
			this.login_days = login_days;
		}
	}

	public static class LoginBonusUtility
	{
		/// <summary>
		/// The display name of a reward (category, id, number).
		/// </summary>
		public static string GetRewardName(int reward_cate, int reward_id, int reward_num)
		{
			return string.Empty;
		}
	}
}
