/*
 * Keeps the top header in step with the player's data: the GetSoulNum and GetDiamond counts, the
 * level, the experience gauge, the AP gauge and the AP recovery timer. Each Update polls
 * UserInfoManger and OutGameManager and writes a label only when its value differs from a cached
 * _before field. Show resets those caches, so the first frame after showing redraws everything.
 * The diamond plus button gets its handler from the caller through SetButtonClick, and OutCallback
 * removes it. The level and AP gauges open other windows once the tutorial is finished.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
	public class ogComHeader : PanelBase
	{
		private UILabel _labelNumOfSyokon = null;
		private UILabel _labelNumOfDiamond = null;
		private UILabel _labelPlayerLv = null;
		private UISprite _spritePlayerExp = null;
		private UISprite _spriteAP = null;
		private GameObject _TimeUnit = null;
		private UILabel _labelTimeMin = null;
		private UILabel _labelTimeSec = null;
		private UILabel _labelAP = null;
		private UILabel _labelAPMax = null;
		private UIButton _uiButton = null;
		private EventDelegate _evDel = null;
		/// <summary>
		/// The count caches start at -1, so the first Update always writes their labels.
		/// </summary>
		private int _beforeNumOfSyokon = -1;
		private long _beforeNumOfDiamond = -1;
		private int _beforeLevel = -1;
		private int _beforeExp = -1;
		/// <summary>
		/// The AP and timer caches start at 0 to match the "0" text that Create puts on their
		/// labels.
		/// </summary>
		private int _beforeAP = 0;
		private int _beforeMaxAP = 0;
		private int _beforeMinute = 0;
		private int _beforeSecond = 0;

		public override void Create(GameObject go)
		{
			base.Create(go);
			SetUserCallback(this.InCallback, this.OutCallback);

			// ヘッダー
			GameObject baseGrid = TBmonoBehaviour.SearchAssignPass(_panel.transform, "HeadPlate");
			// プレイヤー
			GameObject item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "PlayerName");
			// 外片
			item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "NumOfSyokon");
			_labelNumOfSyokon = item.GetComponent<UILabel>();
			_beforeNumOfSyokon = -1;
			// ダイヤ
			item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "NumOfDiamond");
			_labelNumOfDiamond = item.GetComponent<UILabel>();
			_beforeNumOfDiamond = -1;

			// ダイヤ追加ボタン
			GameObject DplusBase = TBmonoBehaviour.SearchAssignPass(item.transform, "DiamondPlusButton");
			// Unlike the level and AP buttons, this button gets no handler here; callers attach
			// one with SetButtonClick.
			_uiButton = DplusBase.GetComponent<UIButton>();
			DplusBase.AddComponent<brivovio.TBUIButtonAssistant>();

			// プレイヤーLV
			item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "gauge_Lv_base");
			UIButton lvButton = item.GetComponent<UIButton>();
			item.AddComponent<brivovio.TBUIButtonAssistant>();
			EventDelegate.Set(lvButton.onClick, this.OnClickLV);
			// プレイヤー経験値バー
			item = TBmonoBehaviour.SearchAssignPass(item.transform, "gauge_Lv_bar");
			_spritePlayerExp = item.GetComponent<UISprite>();
			_beforeExp = -1;
			// プレイヤーLV数値
			item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "Num_plyer_Lv");
			_labelPlayerLv = item.GetComponent<UILabel>();
			_beforeLevel = -1;

			// HP下地
			item = TBmonoBehaviour.SearchAssignPass(baseGrid.transform, "null_HP_gauge");
			UIButton hpButton = item.GetComponent<UIButton>();
			item.AddComponent<brivovio.TBUIButtonAssistant>();
			EventDelegate.Set(hpButton.onClick, this.OnClickAP);
			// HP数値下地
			DplusBase = TBmonoBehaviour.SearchAssignPass(item.transform, "gauge_HP_base");
			// HPバー
			_spriteAP = TBmonoBehaviour.SearchAssignPass<UISprite>(DplusBase.transform, "gauge_HP_bar");
			// 回復時間下地
			_TimeUnit = TBmonoBehaviour.SearchAssignPass(item.transform, "Txt_time_unit");
			// Kept hidden until UpdateAP decides whether AP is still recovering.
			_TimeUnit.SetActive(false);
			// 回復時間（秒）
			_labelTimeSec = TBmonoBehaviour.SearchAssignPass<UILabel>(_TimeUnit.transform, "Txt_time_sec");
			_labelTimeSec.text = "0";
			_beforeSecond = 0;
			// 回復時間（分）
			_labelTimeMin = TBmonoBehaviour.SearchAssignPass<UILabel>(_TimeUnit.transform, "Txt_time_min");
			_labelTimeMin.text = "0";
			_beforeMinute = 0;

			// HP最大
			DplusBase = TBmonoBehaviour.SearchAssignPass(item.transform, "Txt_HP_unit");
			_labelAPMax = TBmonoBehaviour.SearchAssignPass<UILabel>(DplusBase.transform, "Txt_HP_max");
			_labelAPMax.text = "0";
			_beforeMaxAP = 0;
			// HP現在
			_labelAP = TBmonoBehaviour.SearchAssignPass<UILabel>(DplusBase.transform, "Txt_HP_current");
			_labelAP.text = "0";
			_beforeAP = 0;

			return;
		}

		public override void Destroy()
		{
			base.Destroy();
			return;
		}

		public override void Update()
		{
			base.Update();
			UpdatePlayerLv();
			UpdatePlayerExp();
			UpdateNumOfSyokone();
			UpdateNumOfDiamond();
			UpdateAP();
			return;
		}

		public override void Show(bool hide = false, int option = 0)
		{
			base.Show(hide, option);
			if (hide == false)
			{
				_beforeNumOfSyokon = -1;
				_beforeNumOfDiamond = -1;
				_beforeLevel = -1;
				_beforeExp = -1;
				// AP and timer caches are reset to -1, so the next Update writes every label
				// again, including a real value of 0.
				_beforeAP = -1;
				_beforeMaxAP = -1;
				_beforeMinute = -1;
				_beforeSecond = -1;
			}
			return;
		}

		public void SetButtonClick(EventDelegate.Callback click)
		{
			// The returned delegate is kept so OutCallback can remove exactly this entry.
			_evDel = EventDelegate.Set(_uiButton.onClick, click);
			return;
		}

		private void ClearButtonClick()
		{
			EventDelegate.Remove(_uiButton.onClick, _evDel);
			_evDel = null;
			return;
		}

		private void InCallback()
		{
			return;
		}

		private void OutCallback()
		{
			// Runs as the user out callback registered in Create, which drops the diamond button's
			// handler.
			this.ClearButtonClick();
			return;
		}

		private void UpdateNumOfSyokone()
		{
			if (_beforeNumOfSyokon != TBsingleton<UserInfoManger>.Instance.GetSoulNum())
			{
				_beforeNumOfSyokon = TBsingleton<UserInfoManger>.Instance.GetSoulNum();
				_labelNumOfSyokon.text = _beforeNumOfSyokon.ToString();
			}
			return;
		}

		private void UpdateNumOfDiamond()
		{
			if (_beforeNumOfDiamond != TBsingleton<UserInfoManger>.Instance.GetDiamond())
			{
				_beforeNumOfDiamond = TBsingleton<UserInfoManger>.Instance.GetDiamond();
				_labelNumOfDiamond.text = _beforeNumOfDiamond.ToString();
			}
			return;
		}

		private void UpdatePlayerLv()
		{
			if (_beforeLevel != TBsingleton<UserInfoManger>.Instance.GetLevel())
			{
				_beforeLevel = TBsingleton<UserInfoManger>.Instance.GetLevel();
				_labelPlayerLv.text = _beforeLevel.ToString();
			}
			return;
		}

		private void UpdatePlayerExp()
		{
			if (_beforeExp != TBsingleton<UserInfoManger>.Instance.GetExp())
			{
				_beforeExp = TBsingleton<UserInfoManger>.Instance.GetExp();
				float fillAmount = 0;
				uint size = TBsingleton<TBDBManager>.Instance._userExpTableAccessor.GetSize();
				// level is the level in the last row of the user exp table; at or above it the
				// gauge stays at 0.
				int level = TBsingleton<TBDBManager>.Instance._userExpTableAccessor.get_level((int)size - 1);
				int userLevel = TBsingleton<UserInfoManger>.Instance.GetLevel();
				if (level > userLevel)
				{
					// get_exp is called with the level itself. Example: exp 200 at the current
					// level, 300 at the next and a player exp of 250 give a fill of 0.5.
					int nowExp = TBsingleton<TBDBManager>.Instance._userExpTableAccessor.get_exp(userLevel);
					int nextExp = TBsingleton<TBDBManager>.Instance._userExpTableAccessor.get_exp(userLevel + 1);
					float gauge = _beforeExp - nowExp;
					float gaugeMax = nextExp - nowExp;
					fillAmount = gauge / gaugeMax;
				}
				_spritePlayerExp.fillAmount = fillAmount;
			}
			return;
		}

		private void SetAP(int ap, int maxAP)
		{
			bool isChange = false;
			if (_beforeAP != ap)
			{
				_labelAP.text = ap.ToString();
				isChange = true;
			}
			// The cache is updated even when nothing changed, but the fill ratio is recomputed
			// only when AP or max AP changed; for example, 30 of 50 gives 0.6.
			_beforeAP = ap;

			if (_beforeMaxAP != maxAP)
			{
				_labelAPMax.text = maxAP.ToString();
				isChange = true;
			}
			_beforeMaxAP = maxAP;

			if (isChange == true)
			{
				_spriteAP.fillAmount = (float)ap / (float)maxAP;
			}

			return;
		}

		private void SetRecoveryTime(int min, int sec, bool stop)
		{
			// The timer shows only while AP is below the max, because stop is true once AP reaches
			// it.
			if (stop == true)
			{
				_TimeUnit.SetActive(false);
			}
			else
			{
				_TimeUnit.SetActive(true);
			}

			// Both labels are two digits wide, and each one is rewritten only when its value
			// changes.
			if (_beforeMinute != min)
			{
				_labelTimeMin.text = min.ToString("D2");
			}
			_beforeMinute = min;

			if (_beforeSecond != sec)
			{
				_labelTimeSec.text = sec.ToString("D2");
			}
			_beforeSecond = sec;

			return;
		}

		private void UpdateAP()
		{
			int level = TBsingleton<UserInfoManger>.Instance.GetLevel();
			// Max AP is looked up for the current level on every frame, so a level up raises the
			// cap at once.
			int maxAp = TBsingleton<UserInfoManger>.Instance.GetMaxAp(level);
			int ap = TBsingleton<UserInfoManger>.Instance.GetAp();
			SetAP(ap, maxAp);

			int recoveryTime = TBsingleton<OutGameManager>.Instance.GetRecoveryTime();
			// Example: 125 seconds remaining give min 2 and sec 5, shown as "02" and "05".
			int min = recoveryTime / 60;
			int sec = recoveryTime % 60;
			SetRecoveryTime(min, sec, (ap >= maxAp));
			return;
		}

		private void OnClickLV()
		{
			// Taps are ignored until the tutorial is finished; after that, the decision sound
			// plays and the user options open.
			if (TutorialManager.IsTutorialFinished() == false)
			{
				return;
			}

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SE_TYPE.DECISION);
			TBsingleton<OutGameManager>.Instance.ShowOptionUser();
			return;
		}

		private void OnClickAP()
		{
			// Same tutorial gate; after it, a tap opens the AP recovery panel.
			if (TutorialManager.IsTutorialFinished() == false)
			{
				return;
			}

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE((int)SoundManager.SE_TYPE.DECISION);
			TBsingleton<OutGameManager>.Instance.Show(OutGameManager.PanelID.RecoveryAp, false, 0);
			return;
		}
	}
}
