/*
 * Builds a dialog from a prefab asset, kept hidden until PlayInAnime shows it over a half-black
 * backdrop from UIDialogManager. Two UIPlayTween components on the root drive tween group 1 to
 * show the dialog and group 2 to hide it. When the hide tween finishes, the backdrop fades, the
 * object is deactivated and _isView is cleared. The button given to SetButtonCallback runs its
 * callback and then starts the hide animation.
 */
using UnityEngine;
using brivovio;

namespace UI
{
	public class DifficultyOpenDialog
	{
		private GameObject _go;

		UIPlayTween _inAnime;
		UIPlayTween _outAnime;

		/// <summary>
		/// True from PlayInAnime until the hide animation finishes.
		/// </summary>
		bool _isView;

		public DifficultyOpenDialog()
		{
			_go = (GameObject)GameObject.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(164, false));
			_go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);

			_go.SetActive(false);

			_inAnime = _go.AddComponent<UIPlayTween>();
			_inAnime.tweenTarget = _go;
			_inAnime.includeChildren = true;
			_inAnime.resetOnPlay = true;
			_inAnime.tweenGroup = 1;

			_outAnime = _go.AddComponent<UIPlayTween>();
			_outAnime.tweenTarget = _go;
			_outAnime.includeChildren = true;
			_outAnime.resetOnPlay = true;
			_outAnime.tweenGroup = 2;
			EventDelegate.Add(_outAnime.onFinished, OutAnimeFinished);

			OutGameMessage.setLabelMessage(_go, "animation/title_btn/Txt_index", 7385);
			OutGameMessage.setLabelMessage(_go, "animation/Txt_contents", 7386);
			OutGameMessage.setLabelMessage(_go, "animation/Txt_sub", 7387);
			OutGameMessage.setLabelMessage(_go, "animation/title_btn/button_C/text", 318);

			_isView = false;
		}

		public void Destory()
		{
			_inAnime = null;
			_outAnime = null;
			
			if(_go != null){
				GameObject.Destroy(_go);
			}

			this._go = null;
		}

		public bool IsHide()
		{
			// Reports hidden only when the dialog is out of view and the backdrop is hidden as
			// well.
			if(!_isView){
				if(TBsingletonMonoBehaviour<UIDialogManager>.Instance.IsHideHalfBlack()){
					return true;
				}
			}
			return false;
		}

		public void SetButtonCallback(EventDelegate.Callback callback)
		{
			UIButton button = TBmonoBehaviour.SearchAssignPass<UIButton>(_go.transform, "animation/title_btn/button_C");
			// Set replaces any earlier handlers, then Add appends PlayOutAnime, so the caller's
			// callback runs before the hide starts.
			EventDelegate.Set(button.onClick, callback);
			EventDelegate.Add(button.onClick, PlayOutAnime);
		}

		public void PlayInAnime()
		{
			UIPanel panel = _go.GetComponent<UIPanel>();
			// The backdrop sits one depth below the dialog's panel so it is drawn beneath it.
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayInAnime(panel.depth - 1);

			// Activated before Play so the tweeners under _go can run.
			_go.SetActive(true);
			_inAnime.Play(true);
			_isView = true;
		}

		public void PlayOutAnime()
		{
			_outAnime.Play(true);
		}

		private void OutAnimeFinished()
		{
			TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
			_go.SetActive(false);
			_isView = false;
		}
	}
}
