/*
 * Drives one card detail row that has two layouts under the given transform: child "01" shows a
 * name, an icon and a number, and child "02" is a single line. Each Set method activates one
 * layout and hides the other. SetTpEnable fills the row with the TP name, an empty icon and the tp
 * value, while SetEffectEnable fills it from effect data. Null checks skip any child that was not
 * found.
 */
using UnityEngine;
using brivovio;

// 拡張したクラス(外部のモジュール群)
namespace UI.Equip
{
	/// 個人情報のカードの詳細一行の管理オブジェクト
	public class CarDateilEffectObj
	{
		// 二行のオブジェクト
		GameObject		_effect_01_go;
		/// <summary>
		/// Found once in the constructor; any of them may be null if its path is missing.
		/// </summary>
		UILabel			_name_label;
		UISprite		_drop_sp;
		UILabel			_num_label;
		// 一行のオブジェクト
		GameObject		_effect_02_go;

		// コンストラクタ
		public CarDateilEffectObj( Transform trans )
		{
			_effect_01_go	= trans.SearchAssignPass( "01" );
			_name_label		= trans.SearchAssignPass<UILabel>( "01/effectname" );
			_drop_sp		= trans.SearchAssignPass<UISprite>( "01/dropitem_icn" );
			_num_label		= trans.SearchAssignPass<UILabel>( "01/num" );
			_effect_02_go	= trans.SearchAssignPass( "02" );
			
			//***アウトゲーム画面メッセージ初期設定***
			OutGameMessage.setMsgData( trans.gameObject, "02/-", 4039 );
		}
		
		/// <summary>
		/// Switches to the single-line layout only; the labels keep their earlier text.
		/// </summary>
		public void SetNoneEnable()
		{
			if( _effect_01_go != null )
			{
				_effect_01_go.SetActive( false );
			}
			if( _effect_02_go != null )
			{
				_effect_02_go.SetActive( true );
			}
		}
		
		public void SetTpEnable( int tp )
		{
			if( _effect_01_go != null )
			{
				_effect_01_go.SetActive( true );
			}
			if( _effect_02_go != null )
			{
				_effect_02_go.SetActive( false );
			}
			if( _name_label != null )
			{
				_name_label.text = CardUtility.GetTpName( );
			}
			if( _drop_sp != null )
			{
				// An empty sprite name leaves the TP row without an icon.
				_drop_sp.spriteName = string.Empty;
			}
			if( _num_label != null )
			{
				_num_label.text = tp.ToString( );
			}
		}

		public void SetEffectEnable( CardUtility.EffectData data )
		{
			// Null data leaves the row as it was.
			if( data == null )
				{ return; }

			if( _effect_01_go != null )
			{
				_effect_01_go.SetActive( true );
			}
			if( _effect_02_go != null )
			{
				_effect_02_go.SetActive( false );
			}
			if( _name_label != null )
			{
				_name_label.text = CardUtility.GetEffectName( data.funcParam );
			}
			if( _drop_sp != null )
			{
				// The name and the icon are both chosen by funcParam.
				string		sprite_name = Common.GetCardEffectDropSpriteName( data.funcParam );
				_drop_sp.spriteName = sprite_name;
			}
			if( _num_label != null )
			{
				_num_label.text = data.value.ToString( );
			}
		}
	}
}
