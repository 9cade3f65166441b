/*
 * Shows a result screen with a five-slot score readout and a character standing image, plays a
 * tween over it, and hides itself when the tween ends. The constructor instantiates the prefab
 * under the UI root, collects the digit sprites and sets up the tween, leaving the object hidden.
 * Callers set the score and character, call PlayAnime and then poll EndAnime. CloseShow runs from
 * the tween's finish event: it sets the flag, hides the screen and destroys the standing image.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;
using ABResourceLoader = AssetBundleFileManager;
namespace UI
{
	public class SkillResult
	{
		private const int MAX_DIGIT = 5;

		private GameObject _go;
		private UIPlayTween _resultAnime;

		private List<UISprite> _scoreSpriteList;
		private GameObject _commaObject;
		private GameObject _charStand;

		private bool _endAnime;

		public SkillResult()
		{
			// リソース生成
			_go = Object.Instantiate(
				ABResourceLoader.Instance.Get<GameObject>((int)ABResourceLoader.PATTERN.ABTag.SKILL_RESULT_PREFAB)) as GameObject;
			// 登録
			_go.transform.SetParent(
				TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
			GameObject objScoreBoxObj = TBmonoBehaviour.SearchAssignPass(_go.transform, "Score");
			_commaObject  = TBmonoBehaviour.SearchAssignPass(objScoreBoxObj.transform, "Comma");
			_scoreSpriteList = new List<UISprite>();
			// Slots are looked up from score_number_5 down to score_number_1, so index 0 holds
			// score_number_5 and the last index holds score_number_1. SetScore right-aligns the
			// digits into this order.
			for(int i=MAX_DIGIT; i>0; --i)
			{
				UISprite scoreSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(
					objScoreBoxObj.transform, string.Format("score_number_{0}", i));
				_scoreSpriteList.Add(scoreSprite);
			}

			_endAnime = false;

			// アニメの初期化
			InitAnime();

			// 隠す
			SetActive(false);
		}

		public GameObject gameObject
		{
			get{ return _go; }
		}

		public bool EndAnime
		{
			get{ return _endAnime; }
		}

		private void InitAnime()
		{
			_resultAnime = _go.AddComponent<UIPlayTween>();
			_resultAnime.tweenTarget = _go;
			_resultAnime.includeChildren = true;
			_resultAnime.resetOnPlay = true;
			_resultAnime.tweenGroup = 1;

			// Hooking CloseShow to the finish event is what makes EndAnime become true.
			EventDelegate.Add(_resultAnime.onFinished, CloseShow);
		}

		private void SetActive(bool active)
		{
			_go.SetActive(active);
		}

		public void Destroy()
		{
			if(_charStand != null)
			{
				Object.Destroy(_charStand);
			}
			_resultAnime = null;
			Object.Destroy(_go);
			_go = null;
		}

		public void SetScore(int score)
		{
			string scoreStr = score.ToString();

			// Gives the number of unused leading slots. For example, score 123 gives 5 - 3 = 2, so
			// slots 0 and 1 are hidden and the digits fill slots 2 to 4. The value is negative
			// only for scores longer than MAX_DIGIT, which return just below.
			int offSetNum = _scoreSpriteList.Count - scoreStr.Length;

			if(scoreStr.Length > MAX_DIGIT)
			{
				// Scores of six or more characters leave the previous display untouched.
				return;
			}
			// The comma shows for four- or five-character scores, such as 1234 or 12345.
			if(scoreStr.Length >= (MAX_DIGIT - 1))
			{
				_commaObject.SetActive(true);
			}
			else
			{
				_commaObject.SetActive(false);
			}

			// Leading slots beyond the score's length are hidden; the loop below turns the used
			// slots back on.
			for(int i = 0; i < offSetNum; ++i)
			{
				_scoreSpriteList[i].gameObject.SetActive(false);
			}

			for(int i = 0; i < scoreStr.Length; ++i)
			{
				_scoreSpriteList[i + offSetNum].gameObject.SetActive(true);
				_scoreSpriteList[i + offSetNum].spriteName = "SResult_" + scoreStr.Substring(i, 1);
			}
		}

		public void SetCharcter(int charId)
		{
			GameObject initObject = TBmonoBehaviour.SearchAssignPass(
				_go.transform, "pos_char/StandPanel");

			int charaAssetBundleLabel = CharaCostumeData.GetCostumedAbLabel(charId);
			// Each call instantiates a new stand image, and _charStand keeps only the latest one.
			_charStand = Object.Instantiate(
				ABResourceLoader.Instance.Get<GameObject>(charaAssetBundleLabel)) as GameObject;
			_charStand.transform.SetParent(
				initObject.transform, false);
			// かしこまり顔相当を隠す
			var childs = _charStand.transform.GetChildren();
			for(int i=0; i<childs.Length; ++i)
			{
				childs[i].SetActive(false);
			}
			// 少し左にずらす
			var initObjectPos = initObject.transform.localPosition;
			var charPos = _charStand.transform.localPosition;
			var scale = initObject.transform.localScale;
			var backSprite = _charStand.GetComponent<UISprite>();
			var backSpriteWH = new Vector2(backSprite.width, backSprite.height);
			// Moves the image down by half its sprite height times the anchor's y scale, then adds
			// the anchor's and the image's own local positions. For example, height 400, scale 1
			// and both y values 0 give y = -200.
			Vector3 disp = new Vector3(
				initObjectPos.x + charPos.x,
				initObjectPos.y - (backSpriteWH.y / 2 * scale.y) + charPos.y,
				initObjectPos.z + charPos.z);
			_charStand.transform.localPosition = disp;
		}

		public void PlayAnime()
		{
			// Clears the flag first, so EndAnime reads false until this play finishes.
			_endAnime = false;
			SetActive(true);
			_resultAnime.Play(true);
		}

		/// <summary>
		/// アニメーション終了時にコールされる
		/// </summary>
		private void CloseShow()
		{
			// 画面終了の合図
			_endAnime = true;
			SetActive(false);
			if(_charStand != null)
			{
				Object.Destroy(_charStand);
			}
		}
	}
}
