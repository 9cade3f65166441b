/*
 * Builds the in-game top panel. For up to three deck slots it shows a character bust image and a
 * skill gauge icon, and it hides slots that are missing or empty. A character whose dirt value
 * reaches a table threshold gets an alternate background and a hiragana state, in which its gauge
 * neither fills nor triggers. Each SkillGaugeIcon fills its gauge, plays the max-gauge effects and
 * a MaxSkillAnimation tween, and on click runs the callback set through SetCallback. Icons are
 * registered with the character manager as they are created, and Update forwards frame time to
 * each one.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;
using wvcore;
using ABResourceLoader = AssetBundleFileManager;
namespace UI
{
	public class TopPanel
	{
		private const int MAX_DECK_NUM = 3;
		private const int RENDER_QUEUE = 3004;
		private const int RENDER_QUEUE_SIKLL_GAUGE = 3005;
		/// <summary>
		/// The max-gauge effect's queue is this base plus the count of non-empty deck entries. With
		/// three characters, for example, it becomes 3004.
		/// </summary>
		private const int RENDER_QUEUE_SIKLL_GAUGE_MAX = 3001;

		/// <summary>
		/// Holds one character's gauge, its button and its effects. _skillValue runs from 0 to
		/// MAX_SKILL_VALUE, and the gauge fill is that value divided by 100.
		/// </summary>
		public class SkillGaugeIcon
		{
			private const int MAX_SKILL_VALUE = 100;
			private const int CHARACTER_COLOR_RED = 0;
			private const int CHARACTER_COLOR_GREEN = 1;
			private const int CHARACTER_COLOR_BLUE = 2;

			private GameObject _go;
			private UISprite _skillGauge;
			private UIButton _skillButton;
			private bool _effectFlg;
			private bool _isHiragana;
			private ISimpleCallback _callback;

			private int _charId;

			private int _wordId;

			private int _skillValue;

			private int _colorId;

			private Effect.SkillEffect _skillEffect;
			private Effect.ThreeComboSkillEffect _threeComboSkillEffect;
			private Effect.SkillGaugeEffect _skillGaugeEffect;
			private Effect.SkillGaugeMaxEffect _skillGaugeMaxEffect;

			private MaxSkillAnimation _maxSkillAnimation;

			public SkillGaugeIcon(GameObject bust_teras_go, int charId,  int colorId, bool isHiragana, int createNum)
			{
				_isHiragana = isHiragana;

				GameObject skillIcon = TBmonoBehaviour.SearchTrnasform(bust_teras_go.transform, "SkillGaugeIcon").gameObject;
				Transform skillEffectPos = TBmonoBehaviour.SearchTrnasform(bust_teras_go.transform, "Effect");
				_go = skillIcon;

				// スキルゲージ
				GameObject skillGaugeBase = TBmonoBehaviour.SearchAssignPass(bust_teras_go.transform, "SkillGauge");

				// GaugeオブジェクトのFill量を変化させてゲージとする
				GameObject gaugeObject = TBmonoBehaviour.SearchAssignPass(skillGaugeBase.transform, "Gauge");
				UISprite skillGaugeBaseSprite = TBmonoBehaviour.SearchAssignPass<UISprite>(skillGaugeBase.transform, "Base");
				UISprite outBaseSprite        = TBmonoBehaviour.SearchAssignPass<UISprite>(skillGaugeBase.transform, "Out");

				// キャラクターと色に応じたゲージ画像を設定
				int uid = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_uid(charId);
				// Sprite names combine the character uid, padded to three digits, with a colour
				// suffix. For example, uid 7 with colour 1 gives sklGageBase_007_G. Any colour
				// other than 0 to 2 leaves the sprites as they are.
				switch(colorId)
				{
					case CHARACTER_COLOR_RED:
						skillGaugeBaseSprite.spriteName = "sklGageBase_" + uid.ToString("000") + "_R";
						outBaseSprite.spriteName = "sklGageOut_" + uid.ToString("000") + "_R";
						break;
					case CHARACTER_COLOR_GREEN:
						skillGaugeBaseSprite.spriteName = "sklGageBase_" + uid.ToString("000") + "_G";
						outBaseSprite.spriteName = "sklGageOut_" + uid.ToString("000") + "_G";
						break;
					case CHARACTER_COLOR_BLUE:
						skillGaugeBaseSprite.spriteName = "sklGageBase_" + uid.ToString("000") + "_B";
						outBaseSprite.spriteName = "sklGageOut_" + uid.ToString("000") + "_B";
						break;
					default:
						break;
				}

				// A hiragana icon shows only the Out sprite and hides both the base and the fill
				// gauge, matching AddSkillGauge and PlaySkillGaugeEffect, which do nothing in that
				// state.
				if(isHiragana)
				{
					outBaseSprite.gameObject.SetActive(true);
					skillGaugeBaseSprite.gameObject.SetActive(false);
					gaugeObject.SetActive(false);
				}
				else
				{
					outBaseSprite.gameObject.SetActive(false);
					skillGaugeBaseSprite.gameObject.SetActive(true);
					gaugeObject.SetActive(true);
				}

				_skillValue = 0;
				_skillGauge = gaugeObject.GetComponent<UISprite>();
				_skillGauge.fillAmount = _skillValue;

				_skillButton = _go.GetComponent<UIButton>();
				EventDelegate.Add(_skillButton.onClick, OnClick);

				_skillEffect = new Effect.SkillEffect(skillEffectPos);
				// NGUInsettingのSkillBaseを適応し合成を正しく行わせる
				_skillEffect.SetRenderQueue(RENDER_QUEUE);
				_threeComboSkillEffect = new Effect.ThreeComboSkillEffect(skillEffectPos);
				// NGUInsettingのSkillBaseを適応し合成を正しく行わせる
				_threeComboSkillEffect.SetRenderQueue(RENDER_QUEUE);

				_colorId = colorId;

				GameObject childGo = TBmonoBehaviour.SearchTrnasform(_go.transform, "GaugeEffect").gameObject;
				// Both gauge effects sit under the icon's GaugeEffect child, the same point that
				// SmallMount flies its flower toward.
				_skillGaugeEffect = new Effect.SkillGaugeEffect(childGo.transform, _colorId);
				_skillGaugeEffect.SetRenderQueue(RENDER_QUEUE_SIKLL_GAUGE);

				_skillGaugeMaxEffect = new Effect.SkillGaugeMaxEffect(childGo.transform, _colorId);
				_skillGaugeMaxEffect.SetRenderQueue(RENDER_QUEUE_SIKLL_GAUGE_MAX + createNum);

				_charId = charId;

			}

			public GameObject gameObject
			{
				get{ return _go; }
			}

			public void SetMaxSkillAnimation(MaxSkillAnimation target)
			{
				_maxSkillAnimation = target;
			}

			public void Update(float deltaTime)
			{
				_skillEffect.Update(deltaTime);
				_threeComboSkillEffect.Update(deltaTime);
			}

			public void Destroy()
			{
				_callback = null;
				_skillEffect.Destroy();
				_threeComboSkillEffect.Destroy();
				_skillGaugeEffect.Destroy();
				_skillGaugeMaxEffect.Destroy();
				Object.Destroy(_go);
			}

			public void PlaySkillEffect()
			{
				_skillEffect.PlayEffect();

				// Marks the max effects as playing, so AddSkillGauge does not restart them while
				// the gauge stays full.
				_effectFlg = true;

				// Needs SetMaxSkillAnimation to have been called first; the TopPanel constructor
				// does this right after creating the icon.
				_maxSkillAnimation.PlayStartMaxSkill();
				_skillGaugeMaxEffect.PlayEffect();

				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SE.SKILL_GAUGE_MAX);

			}

			/// <summary>
			/// Runs from OnClick when a full gauge is spent: it fades the skill effect, plays the
			/// end tween and hides the max effect.
			/// </summary>
			private void StopSkillEffect()
			{
				_skillEffect.StartFadeOut();

				_maxSkillAnimation.PlayEndMaxSkill();
				_skillGaugeMaxEffect.SetActiveFalse();
			}
			public void ForcedStopSkillEffct()
			{
				_skillEffect.SetActiveFalse();//全体画面のスキルエフェクトを強制終了させる場合
			}

			public void PlayThreeComboSkillEffect()
			{
				_threeComboSkillEffect.PlayEffect();

				TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SE.SKILL_HAPPY);
			}

			/// <summary>
			/// Unlike StopSkillEffect, this also empties the gauge and clears the effect flag.
			/// </summary>
			public void StopThreeComboSkillEffect()
			{
				_threeComboSkillEffect.StartFadeOut();
				_effectFlg = false;

				_skillValue = 0;
				_skillGauge.fillAmount = 0;

				_maxSkillAnimation.PlayEndMaxSkill();
				_skillGaugeMaxEffect.SetActiveFalse();
			}

			public void PlaySkillGaugeEffect()
			{
				if(!_isHiragana)
				{
					_skillGaugeEffect.PlayEffect();
				}
			}

			public void SetBtnEnable(bool isEnable)
			{
				_skillButton.isEnabled = isEnable;
			}

			public void AddSkillGauge(int value)
			{
				if(!_isHiragana)
				{
					// For example, a value of 90 plus 25 clamps to 100, which sets the fill to 1.0
					// and starts PlaySkillEffect once.
					_skillValue = Mathf.Min(_skillValue + value, MAX_SKILL_VALUE);
					// ゲージの増加
					_skillGauge.fillAmount = _skillValue / (float)MAX_SKILL_VALUE;
					if(_skillValue == MAX_SKILL_VALUE && (!_effectFlg)){
						PlaySkillEffect();
					}
				}
			}

			public bool CheckSkillGaugeMax()
			{
				if(_skillValue == MAX_SKILL_VALUE)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			public int GetCharId()
			{
				return _charId;
			}

			public int GetWordId()
			{
				return _wordId;
			}

			public int GetColorId()
			{
				return _colorId;
			}

			public bool IsHiragana()
			{
				return _isHiragana;
			}

			public void SetCallback(ISimpleCallback callback)
			{
				_callback = callback;
			}

			private void OnClick()
			{
				// A click acts only on a full gauge while no skill is active. It empties the
				// gauge, runs the callback, which must have been set through SetCallback, and
				// raises IsSkill, so clicks on other icons are ignored until IsSkill is cleared.
				if ((_skillValue == MAX_SKILL_VALUE) && (!TBsingleton<InGame.CharacterManager>.Instance.IsSkill))
				{
					_skillValue = 0;
					_skillGauge.fillAmount = 0;
					_callback.Excute();
					TBsingleton<InGame.CharacterManager>.Instance.IsSkill = true;

					StopSkillEffect();

					_effectFlg = false;
				}
			}
		}

		/// <summary>
		/// Adds two tween players to the bust's pos_char child. Group 1 drives the max-gauge start
		/// tween and group 2 drives the end tween, and both include the children.
		/// </summary>
		public class MaxSkillAnimation
		{
			private GameObject _go;
			private UIPlayTween _startMaxSkillAnime;
			private UIPlayTween _endMaxSkillAnime;

			public MaxSkillAnimation(GameObject bust_teras_go)
			{
				_go = bust_teras_go;
				_go = TBmonoBehaviour.SearchAssignPass(_go.transform, "pos_char");

				_startMaxSkillAnime = _go.AddComponent<UIPlayTween>();
				_startMaxSkillAnime.tweenTarget = _go;
				_startMaxSkillAnime.includeChildren = true;
				_startMaxSkillAnime.resetOnPlay = true;
				_startMaxSkillAnime.tweenGroup = 1;

				_endMaxSkillAnime = _go.AddComponent<UIPlayTween>();
				_endMaxSkillAnime.tweenTarget = _go;
				_endMaxSkillAnime.includeChildren = true;
				_endMaxSkillAnime.resetOnPlay = true;
				_endMaxSkillAnime.tweenGroup = 2;
			}

			public void PlayStartMaxSkill()
			{
				_startMaxSkillAnime.Play(true);
			}
			public void PlayEndMaxSkill()
			{
				_endMaxSkillAnime.Play(true);
			}
		}

		private GameObject _go;

		private List<SkillGaugeIcon> _skillGaugeIconList;

		public TopPanel()
		{
			_go = Object.Instantiate(
				ABResourceLoader.Instance.Get<GameObject>((int)ABResourceLoader.PATTERN.ABTag.IN_GAME_TOP_PANEL_PREFAB)) as GameObject;
			_go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);

			_skillGaugeIconList = new List<SkillGaugeIcon>();

			List<int> deck = TBsingleton<UserInfoManger>.Instance.GetDeck();

			// Counts every non-empty deck entry, not only the first three; the count offsets each
			// icon's max-effect render queue.
			int uniqueCount = 0;

			for (int i = 0; i < deck.Count; i++)
			{
				if (deck[i]!=(int)wvcore.CHARALIST_ID.NONE)
				{
					uniqueCount++;//白紙じゃない要素数
				}
			}

			// Walks the slots CharBust_1 to CharBust_3. A slot beyond the deck's length, or
			// holding NONE, is hidden and skipped.
			for (int i = 0; i < MAX_DECK_NUM; i++)
			{
				// バストテラスの取得
				GameObject bust_teras_go = TBmonoBehaviour.SearchAssignPass(_go.transform, "Standing/CharBust_"+(i+1));
				// デッキの状態
				// charが設定されていない場合は
				// バストテラスを非表示にして処理終了
				if (deck.Count <= i) {
					bust_teras_go.SetActive (false);
					continue;
				}
				if ((int)wvcore.CHARALIST_ID.NONE == deck [i]) {
					bust_teras_go.SetActive (false);
					continue;
				}

				int characterId = (int)deck[i];

				// initObjectの下にpos_charがある
				UIWidget initObj = TBmonoBehaviour.SearchAssignPass<UIWidget>(bust_teras_go.transform, "pos_char");

				// charIDからキャラのAssetBundleラベルを取得
				int charaAssetBundleLabel = CharaCostumeData.GetCostumedAbLabel(characterId);

				GameObject conversationFaceObj = Object.Instantiate(
					ABResourceLoader.Instance.Get<GameObject>(charaAssetBundleLabel)) as GameObject;
				conversationFaceObj.transform.SetParent(initObj.transform, false);

				// Hides the children of the bust image, leaving only its root sprite.
				GameObject[] childList = conversationFaceObj.transform.GetChildren();
				for(int j = 0; j < childList.Length; j++)
				{
					childList[j].SetActive(false);
				}

				UISprite buss_tera_sprite = conversationFaceObj.GetComponent<UISprite>();
				buss_tera_sprite.depth = 1;

				// 少し左にずらす
				Vector3 initObjPos 	   = initObj.transform.localPosition;
				Vector3 charPos 	   = conversationFaceObj.transform.localPosition;
				Vector3 scale 		   = initObj.transform.localScale;
				UISprite backSprite    = conversationFaceObj.GetComponent<UISprite>();
				Vector2 backSpriteSize = new Vector2(backSprite.width, backSprite.height);
				// Applies the same downward offset as the result screen: half the sprite height
				// times the anchor's y scale.
				Vector3 disp = new Vector3(
					initObjPos.x + charPos.x,
					initObjPos.y - (backSpriteSize.y / 2 * scale.y) + charPos.y,
					initObjPos.z + charPos.z);
				conversationFaceObj.transform.localPosition = disp;

				// 努力値が下がりきっている表現
				UserInfoManger.CHAR_DATA charData = TBsingleton<UserInfoManger>.Instance.GetCharData(characterId);
				bool isHiragana = false;
				// Applies when the character's dirtValue is at least the threshold the parameter
				// table returns for 5.
				if (charData.dirtValue >= TBsingleton<TBDBManager>.Instance._dirtParamAccessor.get_threshold(5))
				{
					int initObjDepth = initObj.depth;

					int charaSubBgAssetBundleLabel = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase02Set(characterId);
					GameObject subBgObj = Object.Instantiate(
						ABResourceLoader.Instance.Get<GameObject>(charaSubBgAssetBundleLabel)) as GameObject;

					// 親要素を設定
					subBgObj.transform.SetParent(bust_teras_go.transform, false);

					// Disabling the tweens keeps the alternate background still. Its sprites take
					// pos_char's depth, and pos_char itself is hidden, so the background replaces
					// the bust image.
					UITweener[] componets = subBgObj.GetComponentsInChildren<UITweener>();
					for(int j = 0; j < componets.Length; j++)
					{
						componets[j].enabled = false;
					}

					UISprite[] uiSprites = subBgObj.GetComponentsInChildren<UISprite>();
					for(int j = 0; j < uiSprites.Length; j++)
					{
						uiSprites[j].depth = initObjDepth;
					}
					GameObject hiraganaEff = TBmonoBehaviour.SearchAssignPass(subBgObj.transform, "null_hiragana/hiragana_eff");
					hiraganaEff.SetActive(false);

					initObj.gameObject.SetActive(false);

					isHiragana = true;
				}
				// The colour id is the slot index, so slots 1 to 3 use the red, green and blue
				// gauge sprites.
				_skillGaugeIconList.Add(new SkillGaugeIcon(bust_teras_go, characterId, i, isHiragana, uniqueCount));

				int lastIndex = _skillGaugeIconList.Count-1;

				TBsingleton<InGame.CharacterManager>.Instance.AddCharIcon(_skillGaugeIconList[lastIndex]);

				MaxSkillAnimation maxSkillAnimationTarget = new MaxSkillAnimation(bust_teras_go);

				// Attaches the animation immediately, before any gauge can fill and call
				// PlaySkillEffect.
				_skillGaugeIconList[lastIndex].SetMaxSkillAnimation(maxSkillAnimationTarget);
			}
		}

		public GameObject gameObject
		{
			get{ return _go; }
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="deltaTime"></param>
		public void Update(float deltaTime)
		{
			for (int i = 0; i < _skillGaugeIconList.Count; i++)
			{
				_skillGaugeIconList[i].Update(deltaTime);
			}
		}

		/// <summary>
		/// 削除
		/// </summary>
		public void Destroy()
		{
			Object.Destroy(_go);
		}

		public void SetCallback(ISimpleCallback callback, int characterId)
		{
			// Gives the callback only to the first icon with the matching character; if none
			// match, nothing changes.
			for (int i = 0; i < _skillGaugeIconList.Count; i++)
			{
				if (_skillGaugeIconList[i].GetCharId() == characterId)
				{
					_skillGaugeIconList[i].SetCallback(callback);
					break;
				}
			}
		}
	}
}
