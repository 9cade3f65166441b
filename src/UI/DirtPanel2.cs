/*
 * Shows a character's dirt as a grid of glyph sprites plus one stain effect, both driven by the
 * character's dirt data. Create reads six thresholds and a pattern table (pattern byte to alpha,
 * angle and scale) from the database, finds the template sprites and mask objects, and allocates
 * the per-cell arrays, so it must run before any other call. When the level from
 * NursingData.getDirtLevel is below 5, setDirtPanel reparents and positions the panel, spawns one
 * clone for each nonzero cell through setDirt and setDirtChar, and shows one stain effect by level
 * band; at 5 or above it clears the grid and hides the effects. dirtPanelFade fades the live
 * glyphs and effects, dirtPanelOff hides everything, and Destroy frees the effect instances.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;
using UI;

namespace UI
{
	//-----------------------------------------------------------------------------
	/** 汚れ表示の専用クラス
	 */
	public class DirtPanel2 : PanelBase
	{
		//---------------------------------------------------
		//DirtUI表示用
		private const int IMAGE_KIND = 6;
		/// <summary>
		/// Grid width: cell index n maps to column n % 6 and row n / 6, so with 10 rows the grid
		/// has 60 cells.
		/// </summary>
		public const int DIRE_DATA_SIZE_X = 6;
		public const int DIRE_DATA_SIZE_Y = 10;

		private GameObject _go;
		//エフェクト
		private const float EFFECT_ERASE_TIME = 2.0f;
		/// <summary>
		/// Created on first need in setDirtStainEffe and then reused; 00 is shown at level 1, 01 at
		/// levels 2–3 and 02 at level 4.
		/// </summary>
		private GameObject _ef_stain00;				//シミエフェクト
		private GameObject _ef_stain01;				//シミエフェクト
		private GameObject _ef_stain02;				//シミエフェクト

		/// <summary>
		/// Parent of every spawned glyph clone.
		/// </summary>
		public GameObject	_dirtPanel;			//ヒラガナの表示するパネル
		public GameObject 	_handTowel;			//おてふきこまい
		public GameObject	_maskPanel;			//マスク
		/// <summary>
		/// One template per grid column; setDirtChar clones the template for the cell's column.
		/// </summary>
		public UISprite[]	_dirtMoji;			//ヒラガナ
		/// <summary>
		/// One pattern byte per cell: 0 means no dirt there, and any other value must be a key of
		/// _dirtTable.
		/// </summary>
		public List<byte>	_dirtData;			//汚れデータ
		/// <summary>
		/// The spawned clone for each cell, or null; indexed the same way as _dirtData.
		/// </summary>
		public GameObject[]	_dirtObj;			//汚れObjList
		/// <summary>
		/// Per-cell state: 2 once a glyph is spawned, and 0 when the cell is empty, reset or
		/// already fading; dirtPanelFade fades only cells above 0.
		/// </summary>
		public int[]		_dirtObjSta;		//汚れObj状態

		/// <summary>
		/// Display parameters for one pattern byte, already converted in Create to an alpha from 0
		/// to 1, an angle in degrees and a size multiplier.
		/// </summary>
		private class DirtTable
		{		
			public	float		alpha;
			public	float		angle;
			public	float		scale;
		}

		public GameObject 	_dirtMask;
		private Transform	_parent;
		/// <summary>
		/// Keyed by pattern byte; the Dictionary indexer in setDirtChar throws KeyNotFoundException
		/// for a nonzero byte that has no table row.
		/// </summary>
		private Dictionary<byte, DirtTable> _dirtTable = new Dictionary<byte, DirtTable>();

		/// <summary>
		/// The template container's Z value, applied to every spawned glyph.
		/// </summary>
		private	float		_dirtPosZ;

		/// <summary>
		/// Wrappers around the effect instances; they are rebuilt on each setDirtStainEffe call and
		/// used by dirtPanelFade.
		/// </summary>
		private Effect.NursingEffect _nursingStain00Effect;
		private Effect.NursingEffect _nursingStain01Effect;
		private Effect.NursingEffect _nursingStain02Effect;
		/// <summary>
		/// Filled in Create with thresholds 0 to 5 from the dirt parameter table.
		/// </summary>
		public int[] DirtLevelThreshold;

//----------------------------------------------------------------------------
		/** 生成処理
		 */
		public override void Create(GameObject go)
		{
			DirtLevelThreshold = new int[]{	TBDBManager.Instance._dirtParamAccessor.get_threshold(0),
											TBDBManager.Instance._dirtParamAccessor.get_threshold(1),
											TBDBManager.Instance._dirtParamAccessor.get_threshold(2),
											TBDBManager.Instance._dirtParamAccessor.get_threshold(3),
											TBDBManager.Instance._dirtParamAccessor.get_threshold(4),
											TBDBManager.Instance._dirtParamAccessor.get_threshold(5),};

			base.Create(go);

			_go = go;
			//Ui汚れプロファブ
			GameObject  dirtProfab = _panel.transform.SearchAssignPass("null_Dirt");

			_handTowel = _panel.transform.SearchAssignPass("GameObject/HandTowel");

			//文字(0-5)
			_dirtMoji = new UISprite[IMAGE_KIND];
			// Template names are 1-based: index 0 holds "moji1" and index 5 holds "moji6".
			for( int i = 0 ; i < IMAGE_KIND ; i++ )
			{
				_dirtMoji[i] = dirtProfab.transform.SearchAssignPass<UISprite>( "moji"+(i+1) );
			}
			_dirtPosZ = dirtProfab.transform.position.z;

			_dirtPanel = _panel.transform.SearchAssignPass("Dirt");
			_maskPanel = _panel.transform.SearchAssignPass("Mask");

			//テーブル作成
			_dirtTable = new Dictionary<byte, DirtTable>();
			// Each table row becomes one entry; a pattern byte that appears twice makes
			// Dictionary.Add throw ArgumentException.
			for( int i = 0 ; i < TBDBManager.Instance._dirtPatternsTableAccessor.GetSize() ; i++)
			{
				DirtTable dTable = new DirtTable();

				byte	ptn	= TBDBManager.Instance._dirtPatternsTableAccessor.get_pattern(i);
				// Alpha is stored from 0 to 255 and scaled to 0–1, so 128 becomes about 0.502.
				dTable.alpha	= TBDBManager.Instance._dirtPatternsTableAccessor.get_alpha(i)/255.0f;
				dTable.angle	= TBDBManager.Instance._dirtPatternsTableAccessor.get_degree(i);
				// Scale is stored as a percentage, so 150 becomes a 1.5 multiplier on sprite width
				// and height.
				dTable.scale	= TBDBManager.Instance._dirtPatternsTableAccessor.get_scale(i) /100.0f;	

				_dirtTable.Add( ptn, dTable );
			}

			GameObject obj01, obj02, obj03;
			obj01 = _maskPanel.transform.SearchAssignPass("DirtMaskT");
			obj02 = _maskPanel.transform.SearchAssignPass("DirtMaskL");
			obj03 = _maskPanel.transform.SearchAssignPass("DirtMaskR");
			
			//マテリアル切り替え.
			obj01.GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("00:Caltenex/TBMask");
			// sharedMaterial is the material asset shared by every renderer that uses it, so this
			// shader change reaches all of them, not one copy.
			obj02.GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("00:Caltenex/TBMask");
			obj03.GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("00:Caltenex/TBMask");

			// 6 × 10 = 60 slots, one for each grid cell.
			_dirtObj		= new GameObject[DIRE_DATA_SIZE_X * DIRE_DATA_SIZE_Y];
			_dirtObjSta		= new int[      DIRE_DATA_SIZE_X * DIRE_DATA_SIZE_Y];
		}

		/** リリース
		 */
		public override void Destroy()
		{
			_dirtObj	= null;
			_dirtObjSta	= null;

			// Each effect is destroyed only if it was ever instantiated.
			if( null != _ef_stain00 )
			{
				MonoBehaviour.Destroy( _ef_stain00 );
				_ef_stain00 = null;
			}
			if( null != _ef_stain01 )
			{
				MonoBehaviour.Destroy( _ef_stain01 );
				_ef_stain01 = null;
			}
			if( null != _ef_stain02 )
			{
				MonoBehaviour.Destroy( _ef_stain02 );
				_ef_stain02 = null;
			}
		}

//----------------------------------------------------------------------------
		/** 汚れパネルの設定
		 *	@param	UserInfoManger.CHAR_DATA	character情報
		 *	@return	none
		 */
		public void	setDirtPanel( UserInfoManger.CHAR_DATA charData ,Transform parent, Vector3 pos)
		{
			// With worldPositionStays false the panel keeps its local transform values, so it
			// takes the same local layout under any parent.
			_panel.transform.SetParent(parent, false);
			int	 dirtLevel = NursingData.getDirtLevel(charData.dirtValue);

			// Levels 0–4 build the display; level 5 or above goes to the else branch.
			if( 5 > dirtLevel )
			{
				// Found under the new parent; its local position and scale place the side and top
				// masks below.
				_dirtMask	= parent.transform.SearchAssignPass("CharacterMask/Mask/DirtMask");
				_dirtMask.GetComponent<MeshRenderer>().sharedMaterial.shader = Shader.Find("00:Caltenex/TBImageMask");

				//親空間で高さを合わせる
				pos.y	+= 0.6f;
				// The raised world point is converted into the parent's space so that only the
				// panel's local Y changes and X and Z stay as they were.
				Vector3		posPanel	= _panel.transform.parent.InverseTransformPoint( pos );
				_panel.transform.SetLocalPositionY( posPanel.y );
				
				//ここで分岐
				setDirt( charData );
				// Runs after setDirt and picks the stain effect for the same level.
				setDirtStainEffe( charData );

				//表示するメータがある場合
				if( 0 < charData.dirtValue )
				{
					// With a dirtValue of 0 the side and top masks keep their earlier positions.
					GameObject maskObj00 = _maskPanel.transform.SearchAssignPass("DirtMaskT");
					GameObject maskObj01 = _maskPanel.transform.SearchAssignPass("DirtMaskL");
					GameObject maskObj02 = _maskPanel.transform.SearchAssignPass("DirtMaskR");

					float _x	= _dirtMask.transform.localPosition.x;
					float _y	= _dirtMask.transform.localPosition.y;
					float scaleX = _dirtMask.transform.localScale.x;
					float scaleY = _dirtMask.transform.localScale.y;

					// The mask's local scale serves as its size: left and right masks sit half a
					// width out from its centre plus a 100 margin, e.g. x 0 and scaleX 400 give
					// -300 and 300; the top mask sits at half the height above centre less 150.
					maskObj01.transform.SetLocalPositionX(-scaleX/2 + _x -100f);
					maskObj02.transform.SetLocalPositionX( scaleX/2 + _x + 100f);
					maskObj00.transform.SetLocalPositionY( scaleY/2 + _y - 150);

				}
			}
			else
			{
				//解放
				resetDirtObj();
				// At level 5 or above this only hides effect instances that already exist.
				setDirtStainEffe( charData );
			}
		}

		/** ヒラガナパネル状態のみ
		 */
		public void	setHiraganePanel()
		{
			// Clears the spawned glyphs only; the panel state and the effects are left unchanged.
			resetDirtObj();
		}

		/** 汚れパネルのペアレント設定のみ
		 */
		public void	setDirtPanelPos(Transform parent)
		{
			_panel.transform.SetParent(parent, false);
		}

//----------------------------------------------------------------------------
		/** 汚れの表示用エフェクトを設定
		 *	@param	UserInfoManger.CHAR_DATA character情報
		 *	@return	none
		 */
		public void	setDirtStainEffe(UserInfoManger.CHAR_DATA charData)
		{
			// Computes the level again so this method can also be called on its own.
			int	 dirtLevel = NursingData.getDirtLevel( charData.dirtValue );

			if( 5 > dirtLevel )
			{
				GameObject effect = _panel.transform.SearchAssignPass("GameObject/Effect");

				// Instantiated once; later calls only wrap and reset the existing instance.
				if (null == _ef_stain00)
				{
					_ef_stain00	= GameObject.Instantiate( AssetBundleFileManager.Instance.Get<GameObject>( 62, false ) ) as GameObject;		// 汚れシミエフェクト
					_ef_stain00.transform.SetParent(effect.transform, false);
				}
				// A fresh wrapper replaces the one dirtPanelFade uses; reset and deactivate so all
				// three effects start hidden before one is chosen.
				_nursingStain00Effect = new Effect.NursingEffect( _ef_stain00 );
				_nursingStain00Effect.reset();
				_ef_stain00.SetActive(false);

				if (null == _ef_stain01)
				{
					_ef_stain01	= GameObject.Instantiate( AssetBundleFileManager.Instance.Get<GameObject>( 63, false ) ) as GameObject;		// 汚れシミエフェクト
					_ef_stain01.transform.SetParent(effect.transform, false);
				}
				_nursingStain01Effect = new Effect.NursingEffect( _ef_stain01 );
				_nursingStain01Effect.reset();
				_ef_stain01.SetActive(false);

				if (null == _ef_stain02)
				{
					_ef_stain02	= GameObject.Instantiate( AssetBundleFileManager.Instance.Get<GameObject>( 64, false ) ) as GameObject;		// 汚れシミエフェクト
					_ef_stain02.transform.SetParent(effect.transform, false);
				}
				_nursingStain02Effect = new Effect.NursingEffect( _ef_stain02 );
				_nursingStain02Effect.reset();
				_ef_stain02.SetActive(false);

				// Level 0 or below shows nothing, 1 shows stain00, 2–3 show stain01, and 4 shows
				// stain02.
				if (0 < dirtLevel)
				{
					if (1 == dirtLevel)
					{
						_ef_stain00.SetActive(true);
					}
					else if (3 >= dirtLevel)
					{
						_ef_stain01.SetActive(true);
					}
					else
					{
						_ef_stain02.SetActive(true);
					}
				}

			}
			else
			{
				// At level 5 or above the instances are hidden but kept for reuse.
				if (null != _ef_stain00)
				{
					_ef_stain00.SetActive(false);
				}
				if (null != _ef_stain01)
				{
					_ef_stain01.SetActive(false);
				}
				if (null != _ef_stain02)
				{
					_ef_stain02.SetActive(false);
				}
			}

		}

		/** 汚れ状態表示
		 *	@param	UserInfoManger.CHAR_DATA charData character情報
		 *	@return	none
		 */
		public void	setDirt(UserInfoManger.CHAR_DATA charData)
		{
			// Clears earlier glyphs first so none from a previous character remain.
			resetDirtObj();

			_dirtData	= charData.dirtData;
			// The loop follows the data count while the arrays hold 60 slots, so dirtData must
			// have at most 60 entries.
			for( int n = 0 ; n < _dirtData.Count ; n++ )
			{
				//いらないところ
				if ( _dirtData[n] == 0)
				{
					_dirtObj[n]		= null;
					_dirtObjSta[n]	= 0;
					continue;
				}

				// Example: n = 13 gives x = 1 and y = 2.
				int x = n%DIRE_DATA_SIZE_X;
				int y = n/DIRE_DATA_SIZE_X;

				//リストX軸に適した文字
				int mojiNum = n % DIRE_DATA_SIZE_X;

				//作成
				GameObject dirtObj = setDirtChar(_dirtMoji[mojiNum], _dirtData[n], x, y );
				_dirtObj[n]	= dirtObj;
				// 2 marks a live glyph that dirtPanelFade will fade.
				_dirtObjSta[n] = 2;
			}
		}

		/** 汚れの解放
		 *	@param	none
		 *	@return	none
		 */
		public void	resetDirtObj()
		{
			// Null before Create or after Destroy, and then nothing happens.
			if( _dirtObj != null )
			{
				for( int i = 0 ; i < _dirtObj.Length  ; i++ )
				{
					if( null != _dirtObj[i] )
					{
						MonoBehaviour.Destroy( _dirtObj[i] );
						_dirtObj[i] = null;
					}

					// The state is reset for every cell, including empty ones.
					_dirtObjSta[i] = 0;
				}
			}
		}

		/** 汚れを一つフェードアウトする.
		 */
		public void	dirtFadeOff( int objNum  )
		{
			// Empty cells are ignored; objNum must be between 0 and 59.
			if( null != _dirtObj[objNum] )
			{				
				GameObject		obj			= _dirtObj[objNum];

				// The clone must carry a TweenAlpha copied from its template.
				TweenAlpha timedCallble = obj.GetComponent<TweenAlpha>();
				// Starting from the sprite's current alpha, which is the pattern alpha, keeps the
				// fade from jumping.
				timedCallble.from = obj.GetComponent<UISprite>().color.a;
				timedCallble.PlayForward();

				// Setting the state to 0 stops dirtPanelFade from restarting this fade; the glyph
				// object itself stays until resetDirtObj destroys it.
				_dirtObjSta[objNum] = 0;
			}
		}
		/** 汚れの表示
		 *	@param	moji	{0-5}までの文字
		 */
		private GameObject	setDirtChar( UISprite moji, byte d, int x, int y )
		{
			//座標変更
			Vector3		pos	= new Vector3();

			// X spreads the 6 columns over 80% of the manual width, centred by the -2.5: width
			// 1000 puts column 0 at about -333 and column 5 at about 333; Y spreads the 10 rows
			// over the full height, so row 0 is at 0.45·h and row 9 at -0.45·h.
			UIRoot root	= TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot();
			//xx,x6,0.8
			pos.x	= (x - 2.5f) * (root.manualWidth * 0.8f) / (float)DIRE_DATA_SIZE_X;

			//yy,y10,uue4.5f
			pos.y	= (-y + (DIRE_DATA_SIZE_Y*0.5f) - 0.5f) * root.manualHeight /(float)DIRE_DATA_SIZE_Y;

			pos.z	= _dirtPosZ;

			UISprite	moj	= GameObject.Instantiate( moji ) as UISprite;	
			moj.transform.position	= pos;
			// The clone has no parent yet, so pos is also its local position, and SetParent with
			// false keeps it; pos therefore acts as an offset inside _dirtPanel.
			moj.transform.SetParent( _dirtPanel.transform, false);

			DirtTable	dirD	= _dirtTable[d];
			moj.transform.rotation	= Quaternion.Euler( 0.0f, 0.0f, dirD.angle );			
			// The size is scaled and truncated to int: a width of 100 with scale 1.5 gives 150,
			// and with 0.333 gives 33.
			moj.width	= (int)(moj.width * dirD.scale );
			moj.height	= (int)(moj.height * dirD.scale );			
			// A white tint carries the pattern alpha, which dirtFadeOff later uses as its starting
			// value.
			moj.color	= new Color( 1.0f,1.0f,1.0f, dirD.alpha );
			// The name records the template and the cell, e.g. "moji2_1,3".
			moj.name	= moji.name +"_"+x+","+y;

			return moj.gameObject;
		}



//----------------------------------------------------------------------------
		/** フェードインの有効化
		 */
		public void dirtPanelOn()
		{
			// Only activates the panel; glyphs and effects are not rebuilt.
			_panel.SetActive(true);
		}

		/** フェードインの無効化
		 */
		public void	dirtPanelFade()
		{
			// Only instantiated effects are faded, over EFFECT_ERASE_TIME (2 seconds);
			// setDirtStainEffe creates each wrapper together with its instance.
			if( null != _ef_stain00)
			{
				_nursingStain00Effect.fadeoutOff( EFFECT_ERASE_TIME );
			}
			if( null != _ef_stain01)
			{
				_nursingStain01Effect.fadeoutOff( EFFECT_ERASE_TIME );
			}
			if( null != _ef_stain02)
			{
				_nursingStain02Effect.fadeoutOff( EFFECT_ERASE_TIME );
			}
			// Only live glyphs are faded; because dirtFadeOff sets each state to 0, a repeated
			// call does not restart a fade.
			for( int i = 0 ; i < _dirtObjSta.Length ; i++ )
			{
				if( 0 < _dirtObjSta[i] )
				{
					dirtFadeOff( i );
				}
			}
		}

		/** 非表示
		 *	@param	none
		 *	@return	none
		 */
		public void	dirtPanelOff()
		{
			// Effects are hidden, not destroyed, and the glyph objects stay under the inactive
			// panel.
			if( null != _ef_stain00 )
			{
				_ef_stain00.SetActive(false);
			}
			if( null != _ef_stain01 )
			{
				_ef_stain01.SetActive(false);
			}
			if( null != _ef_stain02 )
			{
				_ef_stain02.SetActive(false);
			}
			_panel.SetActive(false);
		}
	}
}
