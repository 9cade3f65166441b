/*
 * Filters a tweener list into a new list by tweenGroup, or by tweenGroup and style together; the
 * input is not changed, and no match gives an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UI
{
	public static class UITweeners
	{
		public static List<UITweener>	Get( List<UITweener> uts, int target_group_id )
		{
			List<UITweener>	hits = new List<UITweener>();
			for(int i=0;i<uts.Count;i++)
			{
				UITweener	ut	= uts[i];
				if( ut.tweenGroup == target_group_id )
				{
					hits.Add( ut );
				}
			}
			
			return	hits;
		}
		
		public static List<UITweener>	Get( List<UITweener> uts, int target_group_id, UITweener.Style style )
		{
			List<UITweener>	hits = new List<UITweener>();
			for(int i=0;i<uts.Count;i++)
			{
				UITweener	ut	= uts[i];
				if( ut.tweenGroup == target_group_id && ut.style == style )
				{
					hits.Add( ut );
				}
			}
			
			return	hits;
		}
	}
}
