/*
 * Builds the display data for a repeating daily login bonus from one participation record
 * (event_lid and login_days), reading the login bonus table and distribution accessors. It
 * collects every distribution row whose reason equals event_lid and sorts them by day number. It
 * then reduces login_days into the cycle when the event repeats, and picks the row for that day
 * plus the sorted row right after it. It also turns every collected row into a stamp, so
 * stamp_list ends up in ascending day order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI.LoginBonus
{
	//中身のデータは、tbloginbonustable と tbloginbonusdistribution
	public class NormalBounusData
	{
		//スタンプの情報
		public List<StampData>	stamp_list;

		//日数
		public string			start		= string.Empty;
		public string			end			= string.Empty;
		public int				normal_days	= -1;

		//明日の報酬
		public ItemData			dist;
		public ItemData			next_dist;

		//UI_ID
		public int				ui_id	= -1;

		public NormalBounusData( UserInfoManger.PARTICIPATE_STATUS_DATA.Data normal_event_data )
		{
			//日数
			start = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_start_datetime( normal_event_data.event_lid, 0 );
			end = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_end_datetime( normal_event_data.event_lid, 0 );

			ui_id = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_ui_id( normal_event_data.event_lid );

			var tmp_list = new List<SortData>();
			for( int i = 0; i < brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.GetSize(); i++ )
			{
				//IDが異なれば、飛ばす
				int reason =  brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_reason(i);
				if( normal_event_data.event_lid != reason )
					continue;

				//テンポラりに保存
				var sortdata = new SortData();
				sortdata.normal_days = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_date_n(i);
				// lid holds the row index i, which is later passed back to the same accessor's
				// get_item_* calls.
				sortdata.lid = i;
				tmp_list.Add(sortdata);
			}

			//日付で昇順でソートをしておく
			tmp_list.Sort(
			(SortData a, SortData b) =>
				{
					// The subtraction comparer gives ascending day order, e.g. days 3,1,2 become
					// 1,2,3.
					return a.normal_days - b.normal_days;
				}
			);

			//ログイン日数により報酬が変わる
			normal_days = normal_event_data.login_days;
			var num_days = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_num_days( normal_event_data.event_lid );
			var repeat = brivovio.TBDBManager.Instance._loginBonusTableAccessor.get_repeat( normal_event_data.event_lid );
			if( repeat == 1 )
			{
				// With num_days 7, login_days 9 becomes 2 and login_days 7 becomes 0. A num_days
				// of 0 here throws DivideByZeroException.
				normal_days = normal_days % num_days;
			}

			//配布IDを取得
			var tmp_lid = -1;
			int next_lid = -1;
			// Takes the first row whose day equals normal_days, then the very next sorted row.
			// With days 1,2,3 and normal_days 2, tmp_lid is the day-2 row and next_lid the day-3
			// row. On the last day, next_lid stays -1. With no match, both stay -1. Either way,
			// the matching reward fields stay null.
			for( int i = 0; i < tmp_list.Count; i++ )
			{
				//まだ指定できます
				if( tmp_lid == -1 )
				{
					//ログイン日付と等しいか
					if( normal_days == tmp_list[i].normal_days )
					{
						tmp_lid = tmp_list[i].lid;	//一旦保存
					}
				}
				else
				{	//指定できなければ、次のするのが来ていることになるので、登録
					next_lid = tmp_list[i].lid;
					break;
				}
			}

			//明日の報酬
			if( tmp_lid != -1 )
			{
				var item_category = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_category( tmp_lid );
				var item_id = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_id( tmp_lid );
				var item_num = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_num( tmp_lid );
				dist = new ItemData( item_category, item_id, item_num );
			}

			//明日後の報酬
			if( next_lid != -1 )
			{
				var item_category = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_category( next_lid );
				var item_id = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_id( next_lid );
				var item_num = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_num( next_lid );
				next_dist = new ItemData( item_category, item_id, item_num );
			}

			//スタンプを作成
			stamp_list = new List<StampData>();
			// One stamp per collected row, kept in the sorted day order.
			for( int i = 0; i < tmp_list.Count; i++ )
			{
				if( tmp_list[i] == null )
					continue;

				var lid = tmp_list[i].lid;
				if( lid != -1 )
				{
					var item_category = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_category( lid );
					var item_id = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_id( lid );
					var item_num = brivovio.TBDBManager.Instance._loginBonusDistributionAccessor.get_item_num( lid );
					var stamp_data = new StampData();
					stamp_data.dist = new ItemData( item_category, item_id, item_num );
					stamp_data.normal_days = tmp_list[i].normal_days;
					stamp_list.Add( stamp_data );
				}
			}
		}
	}
}
