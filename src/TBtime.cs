/*
 * Frame timer driven by shared per-frame delta values: UpdateGlobalTime copies Unity's deltas into
 * statics, and each instance's Update adds one of them to its elapsed time. StartTime resets the
 * timer and can arm a signal time. Signal turns true once elapsed time reaches that time, and
 * SignalOnce reports it a single time and stops the timer.
 */
using UnityEngine;


public class TBtime {

	// 同フレーム内の同時処理ではフレームごとの増分時間に差のある要素により発する不具合を回避する
	static float _globalDeltaTime; // 今回は同じ時間として扱う
	static float _unScaledGlobalDeltaTime;

	public static float DeltaTime {
		get { return _globalDeltaTime; }
	}

	public static float UnScaledDeltaTime {
		get { return _unScaledGlobalDeltaTime; }
	}

	public static void InitializeGlobalTime()
	{
	}

	public static void UpdateGlobalTime()
	{
		// Every instance reads these statics, so all timers updated in the same frame advance by
		// the same amount.
		_globalDeltaTime = Time.deltaTime;
		_unScaledGlobalDeltaTime = Time.unscaledDeltaTime;
	}

	public TBtime() {
	}

	protected float _time;
	protected float _signalTime;

	protected bool _signal;
	protected bool _start;
	protected bool _signalOnce;

	// TimeScale 0 で停止する演出。ステータスなどを実装する時に使いたい
	protected bool _useUnScaledDeltaTimeIfNotTimeScale0;

	public void Update()
	{
		if(_start == true)
		{
			float delta;
			if(_useUnScaledDeltaTimeIfNotTimeScale0) {
				delta = UnScaledDeltaTime;
			} else {
				delta = DeltaTime;
			}
			_time += delta;
			// A negative _signalTime means no signal; StartTime(2f) with 0.5 s frames sets _signal
			// on the fourth Update, when _time reaches 2.
			if(_signal == false && 
			   0 <= _signalTime && _signalTime <= _time) {
				_signal = true;
			}
		}
	}
	
	// work関数
	public void StartTime ()		{ _time = 0; _signalTime=-1; _signal=false; _signalOnce=false; _start=true; }
	public void StartTime (float i_SignalTime)
	{ _time = 0; _signalTime = i_SignalTime; _signal=false; _signalOnce=false; _start=true; }
	public void StopTime ()			{ _start=false; }
	public void Restart () 			{ _start=true; }
	
	// 取得系はここから
	
	public float GetTime()			{ return _time; }
	public bool Signal()			{ return _signal; }
	/// <summary>
	/// Returns true at most once per StartTime call, which clears _signalOnce. It also
	/// stops the timer.
	/// </summary>
	public bool SignalOnce() {
		if(_signalOnce == true) {
			return false; // として呼び出す度に更新する方式に
		}
		if(_signal == true)
		{
			if(_signalOnce == false) {
				_signalOnce = true;
			}
			StopTime();
			return true;
		}
		return false;
	}

	public void UseUnScaledDeltaTimeIfNotTimeScale0()
	{
		_useUnScaledDeltaTimeIfNotTimeScale0 = true;
	}
	
	public bool GetStart()			{ return _start; }
}
