/*
 * Builds an in-game HUD from Resources prefabs (a UI root, top and bottom panels, and a timer
 * under the top panel) and counts the timer label down from MAX_TIME each frame. The state starts
 * at NONE, and only LOAD has a transition, to UPDATE; ChangeState sets it directly. The countdown
 * runs whatever the state.
 */
using UnityEngine;
using brivovio;

public class SoldadexScene : TBmonoBehaviour
{
    public enum State
    {
        NONE    = 0,
        LOAD    = 1,
        UPDATE  = 2,
        UNLOAD  = 3,
        END     = 4,
    }

    public static int MAX_TIME = 60;

    private State _state;

    private UILabel _label;
    /// <summary>
    /// Copied from MAX_TIME when the object is created, so changing the static later does not reset
    /// a running counter.
    /// </summary>
    private float   _timeCounter = MAX_TIME;

	// Use this for initialization
	void Start ()
    {
        GameObject uiRoot   = GameObject.Instantiate(Resources.Load("InGame/Prefab/UI Root")) as GameObject;

        GameObject topPanel = GameObject.Instantiate(Resources.Load("InGame/Prefab/TopPanel")) as GameObject;
        topPanel.transform.SetParent(uiRoot.transform, false);

        GameObject botPanel = GameObject.Instantiate(Resources.Load("InGame/Prefab/BotPanel")) as GameObject;
        botPanel.transform.SetParent(uiRoot.transform, false);

        GameObject timer    = GameObject.Instantiate(Resources.Load("InGame/Prefab/Timer")) as GameObject;
        timer.transform.SetParent(topPanel.transform, false);

        _label              = timer.transform.Find("Label").GetComponent<UILabel>() as UILabel;
        _label.text         = MAX_TIME.ToString();
    }
	
	// Update is called once per frame
	void Update ()
    {
        switch (_state)
        {
            case State.LOAD:
                ChangeState(State.UPDATE);
                break;
            case State.UPDATE:
                break;
            case State.UNLOAD:
                break;
            case State.END:
                break;
            default:
                break;
        }

        _timeCounter -= Time.deltaTime;
        // Clamped so the counter stops at zero instead of going negative.
        _timeCounter = Mathf.Max(_timeCounter, 0.0f);
        // The cast truncates, e.g. 59.9 shows 59 and 0.4 shows 0.
        _label.text = ((int)_timeCounter).ToString();
    }

    public void ChangeState(State state)
    {
        _state = state;
    }

}
