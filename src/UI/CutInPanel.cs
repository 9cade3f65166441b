/*
 * Shows cut-in animations on the UI root. The constructor instantiates a prefab asset and keeps
 * its UITweeners in _twList. SetCharCutIn swaps the sprites of one of three colour slots to a
 * character's art. PlayCutIn or PlayThreeCutIn then restarts the tweeners of one tween group
 * together with those of group 0 and plays a sound effect. Sprite names are built from the
 * character's uid padded to three digits. Each character has two atlases, one for the single
 * cut-in nodes and one for the three-cut-in nodes, and Destory releases the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using brivovio;

namespace UI
{
	// カットイン.
	public class CutInPanel
	{
		private GameObject _go;
		/// <summary>
		/// Filled once in the constructor; both play methods pick from it by tweenGroup instead of
		/// searching the hierarchy on every play.
		/// </summary>
		private List<UITweener> _twList = new List<UITweener>();

		/// <summary>
		/// Slot numbers accepted by SetCharCutIn; any other characterOrder is ignored there.
		/// </summary>
		private const int CHARACTER_ORDER_RED = 0;
		private const int CHARACTER_ORDER_GREEN = 1;
		private const int CHARACTER_ORDER_BLUE = 2;

		public CutInPanel ()
		{
			_go = (GameObject)Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(156, false));
			// Parented with worldPositionStays false so the instance keeps the prefab's local
			// layout under the UI root.
			_go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
			// _twList is passed by ref here, so it must already exist; the field initializer
			// provides the empty list.
			TBmonoBehaviour.SearchTrnasform(_go.transform, ref _twList);

		}

		public void Destory()
		{
			// Calling this again after the first call does nothing, because _go is null by then.
			if(_go != null)
			{
				Object.Destroy(_go);
			}

			_go = null;
		}
		// カットイン再生
		public void PlayCutIn(int characterOrder)
		{
			// Group 0 is played with every slot; the other matching group is the chosen slot's,
			// e.g. characterOrder 2 plays groups 0 and 2.
			for(int i=0;i<_twList.Count;i++)
			{
				// Tweenグループが0 or characterOrderと一緒だったら.
				if(_twList[i].tweenGroup == 0 || _twList[i].tweenGroup == characterOrder)
				{
					// Resetting tweenFactor to 0 before PlayForward restarts a tweener that
					// already ran, so a repeated cut-in replays from the start.
					_twList[i].tweenFactor = 0.0f;
					_twList[i].PlayForward();
				}
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(70);
		}

		// 3枚カットインアニメ再生.
		public void PlayThreeCutIn()
		{
			// Same restart as PlayCutIn, but the extra group is fixed at 5.
			for(int i=0;i<_twList.Count;i++)
			{
				// Tweenグループが0 or 5だったら.
				if(_twList[i].tweenGroup == 0 || _twList[i].tweenGroup == 5)
				{
					_twList[i].tweenFactor = 0.0f;
					_twList[i].PlayForward();
				}
			}
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(72);
		}

		public void SetCharCutIn(int charId, int characterOrder)
		{
			// Id 0 means no character, so the slot keeps its current sprites.
			if(charId == 0){
				return;
			}
			switch(characterOrder){
			case CHARACTER_ORDER_RED:
				SetCutInRed(charId);
				break;
			case CHARACTER_ORDER_GREEN:
				SetCutInGreen(charId);
				break;
			case CHARACTER_ORDER_BLUE:
				SetCutInBlue(charId);
				break;
			default:
				break;
			}
		}

		// レッドのキャラ情報を差し替える.
		void SetCutInRed(int charId)
		{
			int uid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
			// The uid is padded to three digits, e.g. uid 7 gives "007" and names like
			// "cutin1_chr007" and "cutin1_serif007_r"; a uid of 1000 or more keeps all its digits.
			string id = uid.ToString("000");
			
			// First atlas: the character's cutIn01 atlas supplies every node under cutin1Red.
			int atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn01Atlas(charId);
			UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			
			// シリフ差し替え 01レッドはスプライト差し替え以外にも座標変更がある為、それ以外の部分の差し替え.
			UISprite Cutin1Serif1 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Red/pos_char/cutin1Serif1");
			Cutin1Serif1.atlas = atlas;
			Cutin1Serif1.spriteName = "cutin1_serif" + id + "_r";

			// キャラ差し替え 01R.
			UISprite Cutin1Red1 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Red/pos_char/cutin1Chr1");
			Cutin1Red1.atlas = atlas;
			Cutin1Red1.spriteName = "cutin1_chr" + id;

			UISprite Cutin1Red2 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Red/pos_char/cutin1ChrR");
			Cutin1Red2.atlas = atlas;
			Cutin1Red2.spriteName = "cutin1_chr" + id + "_r";

			// トリプル用キャラ差し替え.
			atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn03Atlas(charId);
			atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			// キャラ差し替え 01R.
			UISprite Cutin1Red4 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Red/pos_char/cutin3Chr1");
			Cutin1Red4.atlas = atlas;
			// These two names differ only by suffix, e.g. "cutin3_chr007R" here and
			// "cutin3_chr007_r" on the next node.
			Cutin1Red4.spriteName = "cutin3_chr" + id + "R";

			UISprite Cutin1Red5 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Red/pos_char/cutin3ChrR");
			Cutin1Red5.atlas = atlas;
			Cutin1Red5.spriteName = "cutin3_chr" + id + "_r";
		}
		
		// グリーンのキャラ情報を差し替える.
		void SetCutInGreen(int charId)
		{
			// Same steps as SetCutInRed, applied to the cutin1Green and cutin3Green nodes with the
			// suffixes _g and G.
			int uid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
			string id = uid.ToString("000");
			
			int atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn01Atlas(charId);
			UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			//  01G
			UISprite Cutin1Serif2 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Green/pos_char/cutin1Serif1");
			Cutin1Serif2.atlas = atlas;
			Cutin1Serif2.spriteName = "cutin1_serif" + id + "_g";
			
			//  01G
			UISprite Cutin1Green1 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Green/pos_char/cutin1Chr1");
			Cutin1Green1.atlas = atlas;
			Cutin1Green1.spriteName = "cutin1_chr" + id;
			
			UISprite Cutin1Green2 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Green/pos_char/cutin1ChrG");
			Cutin1Green2.atlas = atlas;
			Cutin1Green2.spriteName = "cutin1_chr" + id + "_g";
			
			// トリプル用キャラ差し替え.
			atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn03Atlas(charId);
			atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			// キャラ差し替え 01G.
			UISprite Cutin1Green4 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Green/pos_char/cutin3Chr1");
			Cutin1Green4.atlas = atlas;
			Cutin1Green4.spriteName = "cutin3_chr" + id + "G";

			UISprite Cutin1Green5 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Green/pos_char/cutin3ChrG");
			Cutin1Green5.atlas = atlas;
			Cutin1Green5.spriteName = "cutin3_chr" + id + "_g";
		}
		
		// ブルーのキャラ情報を差し替える.
		void SetCutInBlue(int charId)
		{
			// Same steps as SetCutInRed, applied to the cutin1Blue and cutin3Blue nodes with the
			// suffixes _b and B.
			int uid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
			string id = uid.ToString("000");
			
			int atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn01Atlas(charId);
			UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			// 01B
			UISprite Cutin1Serif3 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Blue/pos_char/cutin1Serif1");
			Cutin1Serif3.atlas = atlas;
			Cutin1Serif3.spriteName = "cutin1_serif" + id + "_b";

			//  01B
			UISprite Cutin1Blue1 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Blue/pos_char/cutin1Chr1");
			Cutin1Blue1.atlas = atlas;
			Cutin1Blue1.spriteName = "cutin1_chr" + id;

			UISprite Cutin1Blue2 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin1Blue/pos_char/cutin1ChrB");
			Cutin1Blue2.atlas = atlas;
			Cutin1Blue2.spriteName = "cutin1_chr" + id + "_b";

			// トリプル用キャラ差し替え.
			atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_cutIn03Atlas(charId);
			atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			
			// キャラ差し替え 01B.
			UISprite Cutin1Blue4 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Blue/pos_char/cutin3Chr1");
			Cutin1Blue4.atlas = atlas;
			Cutin1Blue4.spriteName = "cutin3_chr" + id + "B";

			UISprite Cutin1Blue5 = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "cutin3Blue/pos_char/cutin3ChrB");
			Cutin1Blue5.atlas = atlas;
			Cutin1Blue5.spriteName = "cutin3_chr" + id + "_b";

		}
	}
}
