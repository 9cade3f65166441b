/*
 * Shows a web page in a native web view placed over a cloned dialog prefab that has a title and up
 * to three buttons. The constructor clones the prefab under UIDialogManager, hides the buttons,
 * works out screen margins from the call_web_view placeholder and builds In and Out tween players.
 * The caller then calls setUrl, sets buttons with the SetBtn callback setters and calls
 * PlayInAnime. The web view appears once the In tweens end. A button press plays the Out tweens,
 * and when they end Clear resets the buttons and destroys the web view, so each new showing needs
 * setUrl again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class WebDialog
    {
        UnityEngine.GameObject _go;
        private UIPanel _panel;
        private UnityEngine.GameObject _webViewGo;
        private UnityEngine.GameObject _com_btn_R;
        private UnityEngine.GameObject _com_btn_L;
        private UnityEngine.GameObject _com_btn_C;
        private UnityEngine.GameObject _txt_Index;
        private UILabel _titleLabel;
        private UILabel _btn_R_Label;
        private UILabel _btn_L_Label;
        private UILabel _btn_C_Label;
        /// <summary>
        /// Built from the tweeners selected with 1. When it ends, OnInAnimFinished reveals the web
        /// view.
        /// </summary>
        private UITWPlayerAndActiveCallbacker _inAnimeList;
        private UITWPlayerAndActiveCallbacker _outAnimeList;
        /// <summary>
        /// Caller callback for the next Out end. It is removed from the Out player after that end
        /// fires.
        /// </summary>
        private VoidDelegateCallback _outAnimeEndCallback;
        private WebViewObject _webViewObject;
        public int depth { get { return _panel.depth; } }
        /// <summary>
        /// True from PlayInAnime until Clear, and it stops PlayInAnime from restarting a dialog
        /// that is already showing.
        /// </summary>
        private bool _isShow;
        /// <summary>
        /// Margins in screen pixels between the web view and each screen edge, passed to SetMargins
        /// in left, top, right, bottom order.
        /// </summary>
        int marginL;
        int marginR;
        int marginU;
        int marginD;
        string _url;
        
        public WebDialog(UnityEngine.GameObject webDialog, string url=null)
        {
            _go = GameObject.Instantiate(webDialog) ;
            _go.name = webDialog.name;
            _go.transform.SetParent(UIDialogManager.GameObj.transform, false);

            _url = url;            

            _panel = _go.GetComponent<UIPanel>();            

            // All three buttons start hidden, and only the SetBtn setters show them again.
            _com_btn_R = brivovio.TBmonoBehaviour.SearchAssignPass(this._go.transform, "com_btn_R");
            _com_btn_R.SetActive(false);
            _com_btn_L = brivovio.TBmonoBehaviour.SearchAssignPass(this._go.transform, "com_btn_L");
            _com_btn_L.SetActive(false);
            _com_btn_C = brivovio.TBmonoBehaviour.SearchAssignPass(this._go.transform, "com_btn_close");
            _com_btn_C.SetActive(false);
            _titleLabel = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(this._go.transform, "Txt_index");
            _titleLabel.text = string.Empty;
            _btn_R_Label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_com_btn_R.transform, "Txt_btn_R");
            _btn_L_Label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_com_btn_L.transform, "Txt_btn_L");
            _btn_C_Label = brivovio.TBmonoBehaviour.SearchAssignPass<UILabel>(_com_btn_C.transform, "Txt_btn_close");

            UIWidget call_web_view = brivovio.TBmonoBehaviour.SearchAssignPass<UIWidget>(this._go.transform, "call_web_view");
            UIRoot uiRoot = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot();
            // The placeholder's position in the dialog's local space is multiplied by the dialog's
            // local scale to get offsets in UI root units.
            Vector3 pupet_local = _go.transform.InverseTransformPoint(call_web_view.transform.position);
            float pupet_call_index_x = pupet_local.x * _go.transform.localScale.x;
            float pupet_call_index_y = pupet_local.y * _go.transform.localScale.y;
            float call_web_view_width = call_web_view.width * _go.transform.localScale.x;
            float call_web_view_height = call_web_view.height * _go.transform.localScale.y;
            // UI units are converted to pixels by screen height over manualHeight. For example, a
            // 1080 pixel screen with manualHeight 720 gives 1.5, so a 600 wide placeholder becomes
            // 900 pixels.
            var scale = (float)Screen.height / uiRoot.manualHeight;
            var width = call_web_view_width * scale;
            var height = call_web_view_height * scale;
            // Left and right margins split the spare width evenly and then shift by the
            // placeholder's x offset in pixels; a 1080 screen, 800 wide view and x of 10 give
            // marginL 150 and marginR 130.
            marginL = (int)((Screen.width - width) / 2.0f + pupet_call_index_x * scale);
            marginR = (int)((Screen.width - width) / 2.0f - pupet_call_index_x * scale);
            // Vertical margins use the opposite sign to the horizontal ones. A 720 screen, 400
            // tall view and a y term of 20 give marginU 140 and marginD 180.
            marginU = (int)((Screen.height - height) / 2.0f - pupet_call_index_y * scale); 
            marginD = (int)((Screen.height - height) / 2.0f + pupet_call_index_y * scale);
            this._go.SetActive(false);
            List<UITweener> uiTweeners = new List<UITweener>();
            brivovio.TBmonoBehaviour.SearchTrnasform<UITweener>(this._go.transform, ref uiTweeners);

            _inAnimeList = new UITWPlayerAndActiveCallbacker(UITweeners.Get(uiTweeners, 1));
            _inAnimeList.EventRegister(OnInAnimFinished);
            _outAnimeList = new UITWPlayerAndActiveCallbacker(UITweeners.Get(uiTweeners, 2));
            _outAnimeList.EventRegister(OnOutAnimFinished);

            // The In flag starts false and the Out flag true, so Execute ignores the back key
            // until the first In animation has ended.
            inAnimeFinished = false;
            outAnimeFinished = true;
        }



        /// <summary>
        /// Must run before PlayInAnime, since PlayInAnime, PlayOutAnime and OnInAnimFinished all
        /// use _webViewObject. Each call creates a new web view GameObject.
        /// </summary>
        public void setUrl(string title, string url) {

            _url = url;           

            _txt_Index = brivovio.TBmonoBehaviour.SearchAssignPass(this._go.transform, "Txt_index");
            _txt_Index.SetActive(true);
            UILabel label = _txt_Index.GetComponent<UILabel>();
            label.text = title;
            _webViewGo = new GameObject("WebViewObject");
            _webViewObject = _webViewGo.AddComponent<WebViewObject>();
            // The page, error and load callbacks only write to the log.
            _webViewObject.Init
               (
                   cb: (msg) =>
                   {
                       Debug.Log(string.Format("CallFromJS[{0}]", msg));
                   },
                   transparent: false,
                   ua: string.Empty,
                   err: (msg) =>
                   {
                       Debug.Log(string.Format("CallOnError[{0}]", msg));
                   },
                   ld: (msg) =>
                   {
                       Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
                   },
                   enableWKWebView: false
               );
            // The view is only positioned here, and it is made visible later in OnInAnimFinished.
            _webViewObject.SetMargins(marginL, marginU, marginR, marginD);
        }

        public void Execute(float deltaTime)
        {
            // The back key is handled only when neither animation is running. It presses the right
            // button if shown, otherwise the close button, and never the left one.
            if(inAnimeFinished && outAnimeFinished)
            {
                if (SystemManager.downBackKey)
                {
                    if (_com_btn_R.activeSelf)
                    {
                        UIButton button = _com_btn_R.GetComponent<UIButton>();
                        // Running onClick directly fires every handler the setter added, including
                        // the closing callback, just as a tap would.
                        EventDelegate.Execute(button.onClick);
                    }
                    else if(_com_btn_C.activeSelf)
                    {
                        UIButton button = _com_btn_C.GetComponent<UIButton>();
                        EventDelegate.Execute(button.onClick);
                    }
                }
            }
        }

        public bool IsShow()
        {
            return this._isShow;
        }

        public bool inAnimeFinished { get; private set; }
        private void OnInAnimFinished()
        {
            _inAnimeList.FastPlay(false);
            // The web view is shown only after the In tweens end, then re-parented under the
            // dialog with its local values kept.
            _webViewObject.SetVisibility(true);
            _webViewObject.transform.SetParent(_go.transform, false);

            inAnimeFinished = true;
        }

        public bool outAnimeFinished { get; private set; }
        private void OnOutAnimFinished()
        {
            // Clear runs first, and then the one-shot end callback is removed so it fires for this
            // close only.
            Clear();

            if (null != _outAnimeEndCallback)
            {
                _outAnimeList.EventRemove(_outAnimeEndCallback);
                _outAnimeEndCallback = null;
            }

            outAnimeFinished = true;
        }

        private void Clear()
        {
            // All three onClick lists are emptied so the next showing starts without earlier
            // handlers.
            UIButton button = null;
            button = _com_btn_R.GetComponent<UIButton>();
            button.onClick.Clear();
            _com_btn_R.SetActive(false);

            button = _com_btn_L.GetComponent<UIButton>();
            button.onClick.Clear();
            _com_btn_L.SetActive(false);

            button = _com_btn_C.GetComponent<UIButton>();
            button.onClick.Clear();
            _com_btn_C.SetActive(false);

            _titleLabel.text = string.Empty; 

            this._go.SetActive(false);
            // ネイティブWebviewは削除
            GameObject.Destroy(_webViewGo);
            // Resetting this flag lets PlayInAnime show the dialog again.
            _isShow = false;
        }
        public void Destroy()
        {
            GameObject.Destroy(this._go);
            _go = null;
        }

        public void SetBtnL_Callback(EventDelegate.Callback callback)
        {
            _com_btn_L.SetActive(true);

            UIButton button = _com_btn_L.GetComponent<UIButton>();
            // Set replaces any earlier handlers and Add then appends YesCallback, so the caller's
            // callback runs before the Out animation starts.
            EventDelegate.Set(button.onClick, callback);
            EventDelegate.Add(button.onClick, YesCallback);
            button.defaultColor = button.defaultColor;

        }

        public void SetBtnR_Callback(EventDelegate.Callback callback)
        {
            _com_btn_R.SetActive(true);

            UIButton button = _com_btn_R.GetComponent<UIButton>();
            EventDelegate.Set(button.onClick, callback);
            EventDelegate.Add(button.onClick, CloseCallback);
            button.defaultColor = button.defaultColor;
        }

        public void SetBtnC_Callback(EventDelegate.Callback callback = null)
        {
            _com_btn_C.SetActive(true);

            UIButton button = _com_btn_C.GetComponent<UIButton>();
            // Without a callback, the close button only plays the closing sequence.
            if (null != callback)
            {
                EventDelegate.Set(button.onClick, callback);
                EventDelegate.Add(button.onClick, CloseCallback);
            }
            else
            {
                EventDelegate.Set(button.onClick, CloseCallback);
            }           
            button.defaultColor = button.defaultColor;

        }

        /// <summary>
        /// YesCallback differs from CloseCallback only in its sound id and in leaving
        /// enableSkinShip untouched.
        /// </summary>
        void YesCallback()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(1);
            PlayOutAnime();
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
        }

        void CloseCallback()
        {
            TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(2);
            PlayOutAnime();
            TBsingletonMonoBehaviour<UIDialogManager>.Instance.HalfBlackPlayOutAnime();
            // Only the right and close buttons pass through here, so only they set enableSkinShip.
            brivovio.TBsingleton<FavoriteCharacter>.Instance.enableSkinShip = true;
        }

        public void SetTitleLabel(string text)
        {
            _titleLabel.text = text;
        }
        public void SetLBtnLabel(string text)
        {
            _btn_L_Label.text = text;
        }

        public void SetRBtnLabel(string text)
        {

            _btn_R_Label.text = text;
        }

        public void SetCBtnLabel(string text)
        {
            _btn_C_Label.text = text;
        }

        public void PlayInAnime()
        {
            // The In flag is cleared on every call, but the dialog is activated and the animation
            // started only when it is not already showing.
            inAnimeFinished = false;
            if (!this._isShow)
            {
                this._isShow = true;
                this._go.SetActive(true);
                this._outAnimeList.FastPlay(false);
                this._inAnimeList.Play();
                // Loads whichever URL was last given, by setUrl or the constructor.
                _webViewObject.LoadURL(_url);
            }
        }

        private void PlayOutAnime()
        {
            // Clearing the flag blocks back-key handling in Execute until OnOutAnimFinished sets
            // it again. The native view is hidden at once rather than after the tweens.
            outAnimeFinished = false;
            if(null != _outAnimeList)
                _outAnimeList.Play();
            _webViewObject.SetVisibility(false);
        }

        public void setAnimEndCallback(VoidDelegateCallback animEndCallback)
        {
            // Registers on the Out player, and OnOutAnimFinished removes it after the next Out
            // end.
            _outAnimeEndCallback = animEndCallback;

            if (null != _outAnimeList && null != _outAnimeEndCallback)
            {
                _outAnimeList.EventRegister(_outAnimeEndCallback);
            }
        }
    }

   
}
