/*
 * Base for tutorial guides, carrying the flow they cast and a no-op SetCallback hook.
 */
using brivovio;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// チュートリアルガイド基本クラス
	/// </summary>
	public class TutorialGuidBase : PanelBase
	{

		public TBflow flow	{	get; set;	}

		public virtual void SetCallback(EventDelegate.Callback callback)
		{
		}
	}

}
