/*
 * Wraps a panel with one selectable button and an HP indicator built from a sprite, a scale tween
 * and a text label. Create must run first, because it finds these objects by name under the panel
 * and caches them. SetButton, setHPAnim and setEnabled then act only on the cached components.
 * setEnabled tints the button and both HP parts together, so they look like one control.
 */
namespace UI
{

	using OutGame;
	using UnityEngine;

	/// <summary>
	/// パネル：お世話状態
	/// </summary>
	public class NursingSumiPanel : PanelBase
	{
		private UIButton _btnSelect  = null;
		private EventDelegate _evBtn = null;
		private TweenScale _hpAnim   = null;

		//	H.P表示
		private UISprite _spHP;
		private UILabel _textHP;

		//------------------------------------------------------

		/// <summary>
		/// 生成
		/// </summary>
		public override void Create( GameObject go )
		{
			base.Create( go );
			var obj = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform ,"sumi_btn" );
			_btnSelect = obj.GetComponent<UIButton>();
			obj.AddComponent<brivovio.TBUIButtonAssistant>();

			//	H.P表示
			obj = brivovio.TBmonoBehaviour.SearchAssignPass( _panel.transform, "HP" );
			_spHP = obj.GetComponent<UISprite>();
			_hpAnim = obj.GetComponent<TweenScale>();
			_textHP = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>( obj.transform, "text" );
		}

		/// <summary>
		/// ボタンコールバック設定
		/// </summary>
		/// <param name="click">ボタン選択時のコールバック</param>
		public void SetButton( EventDelegate.Callback click )
		{
			_evBtn = EventDelegate.Set( _btnSelect.onClick, click );
		}

		//	H.P表示
		public void setHPAnim( bool sw )
		{
			// The tween advances only while enabled, so false freezes it at its current scale
			// instead of rewinding it; the label below is refreshed in both cases.
			_hpAnim.enabled = sw;
			if( sw != false )
			{
				_hpAnim.PlayForward();
			}

			// The HP text is rebuilt on every call from entry 2 of the common key-value table, so
			// it shows whatever that entry holds now.
			int spHP = brivovio.TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value( 2 );
			OutGameMessage.setMsgData( _panel, "HP/text", 4559, spHP);
		}

		public void setEnabled( bool sw )
		{
			_btnSelect.isEnabled = sw;
			var color = new UnityEngine.Color( 1.0f, 1.0f, 1.0f );
			if( sw == false )
			{
				// Disabled uses the same half-grey (0.5, 0.5, 0.5) on all three parts.
				color = new UnityEngine.Color( 0.5f, 0.5f, 0.5f);
			}
			_btnSelect.defaultColor = color;
			_spHP.color             = color;
			_textHP.color           = color;
		}
	}
}
