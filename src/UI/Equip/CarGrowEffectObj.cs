/*
 * Drives one card detail row for enhancement, with child "01" showing an effect's value before and
 * after and child "02" a single line. The constructor finds the labels and collects every
 * UITweener under "01", splitting them into three groups with UITweeners.Get. SetEffectEnable
 * shows "01", fills the name, icon and both values, then compares the values: Common.ListAnimeSet
 * gets true for the matching group (rise, fall or no change) and false for the other two.
 * SetNoneEnable only switches to the "02" layout. Null checks skip any child that was not found.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

// 拡張したクラス(外部のモジュール群)
namespace UI.Equip
{
	/// 個人情報のカードの詳細一行の管理オブジェクト(強化)
	public class CarGrowEffectObj
	{
		// 二行のオブジェクト
		GameObject				_effect_01_go;
		UILabel					_name_label;
		UISprite				_drop_sp;
		UILabel					_num_before_label;
		UILabel					_num_after_label;
		/// <summary>
		/// All three stay null when "01" is missing; the group ids 21, 22 and 23 come from
		/// UITweeners.Get.
		/// </summary>
		List< UITweener >		_up_animes;
		List< UITweener >		_down_animes;
		List< UITweener >		_not_updown_animes;
		// 一行のオブジェクト
		GameObject		_effect_02_go;

		// コンストラクタ
		public CarGrowEffectObj( Transform trans )
		{
			_effect_01_go		= trans.SearchAssignPass( "01" );
			_name_label			= trans.SearchAssignPass<UILabel>( "01/effectname" );
			_drop_sp			= trans.SearchAssignPass<UISprite>( "01/dropitem_icn" );
			_num_before_label	= trans.SearchAssignPass<UILabel>( "01/num_before" );
			_num_after_label	= trans.SearchAssignPass<UILabel>( "01/num_after" );
			_effect_02_go		= trans.SearchAssignPass( "02" );

			//***アウトゲーム画面メッセージ初期設定***
			OutGameMessage.setMsgData( trans.gameObject, "02/-", 4039 );
			OutGameMessage.setMsgData( trans.gameObject, "01/arrow", 4046 );

			// アニメーション
			if( _effect_01_go != null )
			{
				List< UITweener >	find_list = new List< UITweener >();
				// Collects every UITweener under "01" into find_list.
				_effect_01_go.transform.SearchTrnasform< UITweener >( ref find_list );
				_up_animes			= UITweeners.Get( find_list, 21 );
				_down_animes		= UITweeners.Get( find_list, 22 );
				_not_updown_animes	= UITweeners.Get( find_list, 23 );
			}
		}
		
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

		/// 生成
		public void SetEffectEnable( CardUtility.EffectData data, long after_value )
		{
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
				string		sprite_name = Common.GetCardEffectDropSpriteName( data.funcParam );
				_drop_sp.spriteName = sprite_name;
			}
			if( _num_before_label != null )
			{
				// "before" shows the effect's current value, and "after" shows the value passed
				// in.
				_num_before_label.text = data.value.ToString( );
			}
			if( _num_after_label != null )
			{
				_num_after_label.text = after_value.ToString( );
			}

			// Example: value 10 with after 12 selects the rise group, after 8 the fall group, and
			// after 10 the no-change group.
			if( after_value > data.value )
			{
				// 上昇
				Common.ListAnimeSet( _up_animes, true );
				Common.ListAnimeSet( _down_animes, false );
				Common.ListAnimeSet( _not_updown_animes, false );
			}
			else if( after_value < data.value )
			{
				// 下降
				Common.ListAnimeSet( _up_animes, false );
				Common.ListAnimeSet( _down_animes, true );
				Common.ListAnimeSet( _not_updown_animes, false );
			}
			else
			{
				// 上下変わらず
				Common.ListAnimeSet( _up_animes, false );
				Common.ListAnimeSet( _down_animes, false );
				Common.ListAnimeSet( _not_updown_animes, true );
			}
		}
	}
}
