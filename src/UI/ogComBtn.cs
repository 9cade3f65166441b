/*
 * Drives the shared back and home buttons as one panel, with each button animating in and out on
 * its own. Create sorts each button's UITweener components into in and out lists. Show turns an
 * option bitmask into the tweens to play, and PlayAnime runs them while counting how many have
 * finished. When the out tweens end, OutCallback removes the click handler of every button marked
 * Out and hides it, then hides the panel once neither button is active. While the panel is ready,
 * the device back key fires the back button's click handlers on each frame it is down.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	public class ogComBtn : PanelBase
	{
		private UIButton _btnBack;
		private UIButton _btnHome;
		private List<UITweener> _uiTwHomeIns;
		private List<UITweener> _uiTwHomeOuts;
		/// <summary>
		/// Last state requested for each button; Show skips a button that is already in the
		/// requested state, so repeating a show or hide does not replay its tweens.
		/// </summary>
		private PanelBase.AnimeType _backAnime;
		private PanelBase.AnimeType _homeAnime;
		/// <summary>
		/// Delegates returned when a click handler is set, kept so that exact entry can be removed
		/// later.
		/// </summary>
		private EventDelegate _evBackDel;
		private EventDelegate _evHomeDel;

		/// <summary>
		/// Bit flags for Show; an option of 0 is read as Back and Home together (1 + 2 = 3).
		/// </summary>
		public enum Option
		{
			Back = 1,
			Home = 2,
		}

		public override void Create(GameObject go)
		{
			_panel = GameObject.Instantiate(go) as GameObject;
			_panel.name = go.name;
			// Parented with worldPositionStays false, so the copy keeps its local layout under the
			// UI root.
			_panel.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);
			_panel.SetActive(false);

			_ready = false;
			_uiTwLoops = null;
			_uiTwIns = null;
			_uiTwOuts = null;
			_uiTwHomeIns = null;
			_uiTwHomeOuts = null;

			_userInCallback = null;
			_userOutCallback = null;

			// Registered before any tween runs, so OutCallback always clears the click handlers
			// of hidden buttons and hides them once an out animation ends.
			SetUserCallback(this.InCallback, this.OutCallback);

			GameObject item = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "btn_back");
			_btnBack = item.GetComponent<UIButton>();

			_uiTwIns = new List<UITweener>();
			_uiTwOuts = new List<UITweener>();

			UITweener[] utp = item.GetComponents<UITweener>();
			if (utp != null)
			{
				for (int loop = 0; loop < utp.Length; ++loop)
				{
					UITweener ut = utp[loop];
					ut.enabled = false;
					// These tweens follow Time.timeScale rather than real time.
					ut.ignoreTimeScale = false;
					switch (ut.tweenGroup)
					{
						case UITweener.INS_TYPE.NONE:
							break;
						case UITweener.INS_TYPE.IN_ANIME:
							ut.SetOnFinished(this.OnInAnimeFinished);
							_uiTwIns.Add(ut);
							break;
						case UITweener.INS_TYPE.OUT_ANIME:
							ut.tweenFactor = 1.0f;
							ut.SetOnFinished(this.OnOutAnimeFinished);
							_uiTwOuts.Add(ut);
							break;
						default:
							break;
					}
				}
			}

			item = brivovio.TBmonoBehaviour.SearchAssignPass(_panel.transform, "btn_home");
			_btnHome = item.GetComponent<UIButton>();
			item.AddComponent<brivovio.TBUIButtonAssistant>();

			_uiTwHomeIns = new List<UITweener>();
			_uiTwHomeOuts = new List<UITweener>();

			utp = item.GetComponents<UITweener>();
			if (utp != null)
			{
				for (int loop = 0; loop < utp.Length; ++loop)
				{
					UITweener ut = utp[loop];
					ut.enabled = false;
					ut.ignoreTimeScale = false;
					switch (ut.tweenGroup)
					{
						case UITweener.INS_TYPE.NONE:
							break;
						case UITweener.INS_TYPE.IN_ANIME:
							ut.SetOnFinished(this.OnInAnimeFinished);
							_uiTwHomeIns.Add(ut);
							break;
						case UITweener.INS_TYPE.OUT_ANIME:
							ut.tweenFactor = 1.0f;
							ut.SetOnFinished(this.OnOutAnimeFinished);
							_uiTwHomeOuts.Add(ut);
							break;
						default:
							break;
					}
				}
			}

			// Both buttons start as Out and inactive, so the first Show(false) for either one
			// always plays its in tweens.
			_backAnime = AnimeType.Out;
			_homeAnime = AnimeType.Out;
			_btnBack.gameObject.SetActive(false);
			_btnHome.gameObject.SetActive(false);
			return;
		}

		public override void Destroy()
		{
			_btnHome = null;
			_btnBack = null;

			base.Destroy();
			return;
		}

		public override void Update()
		{
			base.Update();
			// Every PlayAnime call clears _ready and the out path never sets it, so the back key
			// is ignored during an in animation and after a hide.
			if (_ready == true && SystemManager.downBackKey == true)
			{
				EventDelegate.Execute(_btnBack.onClick);
			}
			return;
		}
		public override void Show(bool hide, int option)
		{
			AnimeType anime = hide ? AnimeType.Out : AnimeType.In;
			List<UITweener> uiTweenIns = new List<UITweener>();
			List<UITweener> uiTweenOuts = new List<UITweener>();

			// オプションが０だったら、backとhome両方のオプションが指定されてるとみなす
			option = (option == 0) ? (int)Option.Back + (int)Option.Home : option;

			// Example: with back In and home Out, Show(false, 0) adds only the home in tweens,
			// because back already matches the request.
			if (((option & (int)Option.Back) == (int)Option.Back) && (_backAnime != anime))
			{
				if (hide == false)
				{
					// The button is activated before its in tweens play; hiding does not
					// deactivate it here, since OutCallback does that after the out animation.
					_btnBack.gameObject.SetActive(true);
					uiTweenIns.AddRange(_uiTwIns);
				}
				else
				{
					uiTweenOuts.AddRange(_uiTwOuts);
				}
				_backAnime = anime;
			}
			if (((option & (int)Option.Home) == (int)Option.Home) && (_homeAnime != anime))
			{
				if (hide == false)
				{
					_btnHome.gameObject.SetActive(true);
					uiTweenIns.AddRange(_uiTwHomeIns);
				}
				else
				{
					uiTweenOuts.AddRange(_uiTwHomeOuts);
				}
				_homeAnime = anime;
			}

			// Called even when both lists are empty, so the in or out callback still runs at once.
			PlayAnime(anime, null, uiTweenIns, uiTweenOuts);
			return;
		}

		/// <summary>
		/// Any tweens of the opposite direction that are passed in are disabled first, so they stop
		/// driving the same properties.
		/// </summary>
		private void PlayAnime(AnimeType animeType, List<UITweener> uiTwLoops, List<UITweener> uiTwIns, List<UITweener> uiTwOuts)
		{
			_ready = false;

			if (animeType == AnimeType.In)
			{
				if (uiTwOuts != null)
				{
					if (0 < uiTwOuts.Count)
					{
						for (int loop = 0; loop < uiTwOuts.Count; ++loop)
						{
							UITweener ut = uiTwOuts[loop];
							ut.enabled = false;
						}
					}
				}

				_panel.SetActive(true);

				if (uiTwLoops != null)
				{
					for (int loop = 0; loop < uiTwLoops.Count; ++loop)
					{
						UITweener ut = uiTwLoops[loop];
						ut.enabled = true;
						ut.ResetToBeginning();
						ut.PlayForward();
					}
				}

				// The count lets the inherited in-finish handler tell when the last in tween has
				// ended.
				_inAnimeCount = 0;
				if (uiTwIns != null && 0 < uiTwIns.Count)
				{
					_inAnimeCount = uiTwIns.Count;
					for (int loop = 0; loop < uiTwIns.Count; ++loop)
					{
						UITweener ut = uiTwIns[loop];
						ut.enabled = true;
						ut.ResetToBeginning();
						ut.PlayForward();
					}
				}
				else
				{
					// With no in tweens the panel becomes ready at once and the in callback runs
					// here instead of from a tween finish.
					_ready = true;
					if (_userInCallback != null)
					{
						_userInCallback();
					}
				}
			}
			else if (animeType == AnimeType.Out)
			{
				if (uiTwIns != null)
				{
					if (0 < uiTwIns.Count)
					{
						for (int loop = 0; loop < uiTwIns.Count; ++loop)
						{
							UITweener ut = uiTwIns[loop];
							ut.enabled = false;
						}
					}
				}

				_outAnimeCount = 0;
				if (uiTwOuts != null && 0 < uiTwOuts.Count)
				{
					_outAnimeCount = uiTwOuts.Count;
					for (int loop = 0; loop < uiTwOuts.Count; ++loop)
					{
						UITweener ut = uiTwOuts[loop];
						ut.enabled = true;
						ut.ResetToBeginning();
						ut.PlayForward();
					}
				}
				else
				{
					// With no out tweens, the panel is hidden here once both buttons are out, and the
					// out callback runs at once, not from a tween finish.
					if (_backAnime == AnimeType.Out && _homeAnime == AnimeType.Out)
					{
						_panel.SetActive(false);
					}
					if (_userOutCallback != null)
					{
						_userOutCallback();
					}
				}

				// Loop tweens stop only on an out request; the panel itself stays active until
				// OutCallback or the branch above hides it.
				if (uiTwLoops != null)
				{
					for (int loop = 0; loop < uiTwLoops.Count; ++loop)
					{
						UITweener ut = uiTwLoops[loop];
						ut.enabled = false;
					}
				}
			}
			return;
		}

		/// <summary>
		/// Removes only the delegate this method set earlier, then records the new one for
		/// ClearButtonBack.
		/// </summary>
		public void SetButtonBack(EventDelegate.Callback click)
		{
			ClearButtonBack();
			_evBackDel = EventDelegate.Set(_btnBack.onClick, click);
			return;
		}

		private void ClearButtonBack()
		{
			if (_evBackDel != null)
			{
				EventDelegate.Remove(_btnBack.onClick, _evBackDel);
				_evBackDel = null;
			}
			return;
		}

		public void SetButtonHome(EventDelegate.Callback click)
		{
			ClearButtonHome();
			_evHomeDel = EventDelegate.Set(_btnHome.onClick, click);
			return;
		}

		private void ClearButtonHome()
		{
			if (_evHomeDel != null)
			{
				EventDelegate.Remove(_btnHome.onClick, _evHomeDel);
				_evHomeDel = null;
			}
			return;
		}

		private void OnOutAnimeFinished()
		{
			// Each out tween's finish counts down. Example: two out tweens set the count to 2, and
			// the second finish brings it to 0 and runs the out callback once.
			if (0 >= --_outAnimeCount)
			{
				if (_userOutCallback != null)
				{
					_userOutCallback();
				}
			}
			return;
		}

		private void InCallback()
		{
			return;
		}

		private void OutCallback()
		{
			// Only a button whose recorded state is Out loses its handler and is hidden; a button
			// shown again in the meantime keeps both.
			if (_backAnime == AnimeType.Out)
			{
				ClearButtonBack();
				if (_btnBack.gameObject.activeSelf == true)
				{
					_btnBack.gameObject.SetActive(false);
				}
			}
			if (_homeAnime == AnimeType.Out)
			{
				ClearButtonHome();
				if (_btnHome.gameObject.activeSelf == true)
				{
					_btnHome.gameObject.SetActive(false);
				}
			}

			// The panel is hidden only when neither button remains active.
			if (_btnBack.gameObject.activeSelf == false && _btnHome.gameObject.activeSelf == false)
			{
				_panel.SetActive(false);
			}
			return;
		}
	}
}
