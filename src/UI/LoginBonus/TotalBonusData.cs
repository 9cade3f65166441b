/*
 * Builds the display data for a cumulative login bonus from one participation record, in the same
 * way as the daily bonus: collect the distribution rows whose reason equals event_lid, then sort
 * them by day number. When the event repeats, login_days is split into a day within the cycle and
 * a count of completed cycles. The loop then finds the reward for today, or the next one still
 * ahead, plus the reward after it. For both, it records how many days remain and the absolute
 * login count at which each falls.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI.LoginBonus
{
	//中身のデータは、tbloginbonustable と tbloginbonusdistribution
	public class TotalBonusData
	{
		//報酬
		public ItemData			dist;
		public bool				is_receive	= false;
		//あとＸ日で報酬
		public int				total_day			= -1;
		//報酬までの残日数
		public int				dist_last_days		= -1;
		//報酬までのトータル日数
		public int				dist_total_days		= -1;
		//明日の報酬
		public ItemData			next_dist;
		public int				next_dist_last_days	= -1;
		public int				next_dist_total_days= -1;

		public TotalBonusData( UserInfoManger.PARTICIPATE_STATUS_DATA.Data total_event_data )
		{
			//ログイン日数
			total_day = total_event_data.login_days;

			var tmp_list = new List<SortData>();
			for( int i = 0; i < brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.GetSize(); i++ )
			{
				//IDが異なれば、飛ばす	
				int reason =  brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_reason(i);
				if( total_event_data.event_lid != reason )
					continue;
				
				//テンポラりに保存
				var sortdata = new SortData();
				sortdata.normal_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n(i);
				sortdata.lid = i;
				tmp_list.Add(sortdata);
			}

			//日付で昇順でソートをしておく
			tmp_list.Sort(
			(SortData a, SortData b) =>
				{
					return a.normal_days - b.normal_days;
				}
			);

			//ログイン日数により報酬はとは異なる
			var login_day = total_event_data.login_days;

			var num_days = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_num_days( total_event_data.event_lid );
			var repeat = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_repeat( total_event_data.event_lid );
			int num = 0;
			if( repeat == 1 )
			{
				login_day %= num_days;
				// num counts completed cycles, e.g. login_days 17 with num_days 7 gives login_day
				// 3 and num 2. When repeat is not 1, num stays 0.
				num = total_event_data.login_days/num_days;
			}

			//配布IDを取得
			var get_lid = -1;	//今回報酬
			int lid = -1;	//次の報酬
			// With reward days 5,10,15: login_day 10 sets is_receive, get_lid to day 10 and lid to
			// day 15. Login_day 7 picks day 10 and breaks at once, so lid stays -1. Login_day 20
			// matches nothing, leaving both at -1.
			for( int i = 0; i < tmp_list.Count; i++ )
			{
				//まだ指定できます
				if( get_lid == -1 )
				{
					//報酬を受け取れている
					if( login_day == tmp_list[i].normal_days )
					{
						is_receive = true;
						get_lid = tmp_list[i].lid;	//一旦保存
					}
					else if( login_day < tmp_list[i].normal_days )	//報酬はまだだ
					{
						get_lid = tmp_list[i].lid;	//一旦保存
						break;
					}
				}
				else	//報酬指定済
				{	//指定できなければ、次のするのが来ていることになるので、登録
					lid = tmp_list[i].lid;
					break;
				}
			}

			//今回の報酬
			if( get_lid != -1 )
			{
				var item_category = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_category( get_lid );
				var item_id = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_id( get_lid );
				var item_num = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_num( get_lid );
				dist = new ItemData( item_category, item_id, item_num );
				// Days still to log in, e.g. 10 - 7 = 3. It is 0 when is_receive is true.
				dist_last_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n( get_lid ) - login_day;

				// Absolute login count of this reward, e.g. day 10 + 2 × 7 = 24.
				dist_total_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n( get_lid ) + num * num_days;
			}

			//次回の報酬
			if( lid != -1 )
			{
				var item_category = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_category( lid );
				var item_id = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_id( lid );
				var item_num = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_num( lid );
				next_dist = new ItemData( item_category, item_id, item_num );
				// Measured from the same login_day, so with login_day 10 and the next reward on
				// day 15 this is 5.
				next_dist_last_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n( lid ) - login_day;
				next_dist_total_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n( lid ) + num * num_days;
			}
		}
	}
}
