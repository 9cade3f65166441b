/*
 * Shows a brief panel for one reward tree square. OpenPanel plays a sound effect, sets the icon
 * sprite and reward name from the square label, and shows the panel. When the in-animation
 * finishes, Opend turns true and a timer starts; Update hides the panel once more than
 * STATE_TIME_SEC of real time has passed, and the out-animation callback sets Ended. ClosePanel
 * hides at once and clears Ended.
 */
using UnityEngine;

namespace UI
{
  // ツリー解放パネル
  public class UIRewardTreeOpenPanel : PanelBase
  {
    public UIRewardTreeOpenPanel() : base()
    {
    }
    
    // パネルを開き切ったとき
    public bool Opend{
      get{
        return _opend;
      }
    }

    // パネルが終了したとき
    public bool Ended{
      get{
        return _ended;
      }
    }

    public override void Create (GameObject go)
    {
      base.Create (go);
      _cachedSpSquare = brivovio.TBmonoBehaviour.SearchTrnasform<UISprite>(_panel.transform,"squares");


      // The button on the same "squares" object is disabled and removed, so the icon takes no
      // clicks.
      UIButton btn = brivovio.TBmonoBehaviour.SearchTrnasform<UIButton>(_panel.transform,"squares");
      if(btn != null)
      {
        btn.enabled = false;
        GameObject.Destroy(btn);
        btn = null;
      }

      _cachedLabel = brivovio.TBmonoBehaviour.SearchTrnasform<UILabel>(_panel.transform,"Label");
      
      SetUserCallback(new EventDelegate.Callback(InAnimeFinishedCallback),new EventDelegate.Callback(OutAnimeFinishCallback));
      _opend = false;
      _ended = false;
      // Zero means no timer is running.
      _started_time_sec = 0;
    }
	
	// パネルを開く
	public void OpenPanel(int squareLabel)
	{
	TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(27);
	  _opend = false;
	  _ended = false;
	  _panel.GetComponent<UIPanel>().alpha = 1;
	  Show(false,0);

	  
	  if(_cachedSpSquare != null)
	  {
		string spname = brivovio.TBsingleton<TBDBManager>.Instance._RewardSquareIdTableAccessor.get_iconSprite(squareLabel);
		_cachedSpSquare.spriteName = spname;
	  }
      if (_cachedLabel != null)
      {
        _cachedLabel.text = RewardTreeUtility.GetRewardNameByLabel(squareLabel, true);
      }
	}

    public override void Update()
    {
      base.Update();
      if(_started_time_sec > 0.0f)
      {
        // Real time is used, so timeScale does not stretch the delay.
        float time = Time.realtimeSinceStartup - _started_time_sec;
        if(time > STATE_TIME_SEC)
        {
          Show(true,0);
          _started_time_sec = 0;
        }
      }
    }

    public override void Destroy ()
    {
      _cachedSpSquare = null;
      _cachedLabel = null;
      base.Destroy ();
    }

    // 開き切った
    void InAnimeFinishedCallback()
    {
      _opend = true;
      _started_time_sec = Time.realtimeSinceStartup;
    }

    // 終了
    void OutAnimeFinishCallback()
    {
      _ended = true;
    }

    // パネルを閉じる
    public void ClosePanel()
    {	
      Show(true,0);
      _ended = false;
    }

    UISprite _cachedSpSquare;
    UILabel _cachedLabel;
    bool    _opend;
    bool    _ended;

	float _started_time_sec;
	const float STATE_TIME_SEC = 1.0f;
  }
}
