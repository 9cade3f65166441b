// The login bonus helpers that UserInfoManger and LoginBonusWindow use.
using brivovio;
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
		/// The display name of a reward (category, id, number), named as the present box names its
		/// rows: a character by its name, a card by its title, a scenario by its character, any
		/// other category as an item; message 3069 adds the number.
		/// </summary>
		public static string GetRewardName(int reward_cate, int reward_id, int reward_num)
		{
			TBDBManager db = TBDBManager.Instance;
			switch (reward_cate)
			{
			case 1:
				return OutGameMessage.getMsgData(db._characterParamAccessor.get_name(reward_id));
			case 14:
				{
					int titleId = db._cardParamAccessor.get_name(reward_id);
					string title = (titleId != 0) ? MessageManager.Instance.GetMessage((ushort)titleId) : "empty";
					return OutGameMessage.getMsgData(3069, title, reward_num);
				}
			case 12:
				{
					int person = db._scnarioAccessor.get_personal(reward_id);
					return OutGameMessage.getMsgData(3069, OutGameMessage.getMsgData(db._characterParamAccessor.get_name(person)), reward_num);
				}
			default:
				return OutGameMessage.getMsgData(3069, OutGameMessage.getMsgData(db._itemParamAccessor.get_name(reward_id)), reward_num);
			}
		}
	}
}
