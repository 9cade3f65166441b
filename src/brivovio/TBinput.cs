/*
 * Per-frame touch input singleton. Initialize must run first, because it creates the TBtouch
 * records and the static per-index flag arrays that Update and GetTouchPhase read. Update takes
 * the frame's delta time. It classifies two-finger motion as swipe or pinch, advances each
 * finger's timers and start position, and sets per-index tap, move and stop flags plus a swipe
 * direction. Query methods find touches by fingerId and compare them with the stored start
 * position and timers.
 */
using System.Collections;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;


namespace brivovio
{
	public partial class TBinput : TBsingleton<TBinput>
	{
		public const int TOUCH_INDEX_MAX = 2;

		/// <summary>
		/// Compared against squared distances, so it stands for a distance of 50 screen units.
		/// </summary>
		public const float THRESHOLD_TAP_LENGHT = 50 * 50;
		public const float THRESHOLD_TAP_TIME = 0.4f;
		public const float THRESHOLD_FLICK_TIME = 0.4f;


		public static bool Enable {
			get { return _enable; }
			set { _enable = value; }
		}

		static bool _enable = false;
		static bool _clear = false;

		// TouchID idx 0 は指1本タッチ時に使う
		const int _touchIdxMax = 3;
		/// <summary>
		/// Holds TOUCH_INDEX_MAX records indexed by fingerId, while the flag arrays below hold
		/// _touchIdxMax slots.
		/// </summary>
		TBtouch[] _touch = new TBtouch[TOUCH_INDEX_MAX];
		static TBtime[] _beganTime;
		static TBtime[] _endTime;
		static Vector2[] _lastEndPos;
		static bool[] _tap;
		static Vector2[] _tapStartPos;
		static bool[] _move;
		static bool[] _stop;

		static float _flickDistance;
		static TouchDirection _direction = TouchDirection.DONOT;

		public enum TouchDirection
		{
			DONOT = 0,
			LEFT = 1,
			UP = 2,
			RIGHT = 3,
			DOWN = 4,
		}

		public enum TouchPhase
		{
			Began = 0,
			Moved = 1,
			Stationary = 2,
			Ended = 3,
			Canceled = 4,
			DoNot = 5,
		}

		// ２本指タッチ
		DoubleTouch _doubleTouch = new DoubleTouch();
		/// <summary>
		/// Two-finger gesture state; threshold accumulates time while a different gesture is
		/// detected, before the state switches.
		/// </summary>
		class DoubleTouch {
			public enum State
			{
				None = 0,
				Swipe,
				Pinchi
			}
			public State state = State.None;
			public Vector2 dir = Vector2.zero;
			public float threshold = 0f;
			public bool is_out;
		}

		public bool multiTouchEnable {
			get { return Input.multiTouchEnabled; }
			set { Input.multiTouchEnabled = value; }
		}

		public void Initialize()
		{
			multiTouchEnable = false;

			for(int i = 0; i < TOUCH_INDEX_MAX; i++) {
				_touch[i] = new TBtouch();
			}

			_enable = true;
			_clear = false;

			_beganTime = new TBtime[_touchIdxMax];
			_endTime   = new TBtime[_touchIdxMax];
			_lastEndPos = new Vector2[_touchIdxMax];
			_tap   = new bool[_touchIdxMax];
			_move  = new bool[_touchIdxMax];
			_stop  = new bool[_touchIdxMax];
			_tapStartPos = new Vector2[_touchIdxMax];
			_flickDistance = 0.0f;
			_direction = TouchDirection.DONOT;

			for(int i = 0; i < _touchIdxMax; i++) {
				_beganTime[i]   = new TBtime();
				_endTime[i]     = new TBtime();
				_lastEndPos[i]  = new Vector2();
				_tap[i]   = false;
				_move[i]  = false;
				_stop[i]  = false;
				_tapStartPos[i] = new Vector2();
			}
		}

		/* タッチ情報を更新します */
		public void Update(float delta_time)
		{
			// マルチタッチ
			Vector2 pos_0 = Vector2.zero;
			Vector2 pos_1 = Vector2.zero;
			// Runs before PrevPos is updated below, so a and b are each finger's movement since
			// the previous frame, reversed.
			if(GetTouch(0, ref pos_0) && GetTouch(1, ref pos_1))
			{
				var state = DoubleTouch.State.None;

				Vector2 a = _touch[0].PrevPos - pos_0;
				Vector2 b = _touch[1].PrevPos - pos_1;
				// Both fingers must have moved more than one unit this frame; otherwise the stored
				// state is kept unchanged.
				if(a.sqrMagnitude > 1.0f && b.sqrMagnitude > 1.0f) {
					_doubleTouch.dir = pos_0 - _touch[0].PrevPos;

					// A positive dot product means the fingers moved in broadly the same
					// direction, which counts as a swipe. Otherwise it is a pinch, and is_out is
					// true when the gap between the fingers grew.
					float c = Vector2.Dot(a, b);
					if(c > 0.00f) {
						state = DoubleTouch.State.Swipe;
					}
					else {
						state = DoubleTouch.State.Pinchi;

						var d = _touch[0].PrevPos - _touch[1].PrevPos;
						var e = pos_0 - pos_1;
						_doubleTouch.is_out = d.sqrMagnitude < e.sqrMagnitude;
					}

					// A new gesture only takes over after differing frames add up past 0.3 s; with
					// 0.2 s frames the switch happens on the second one. The accumulator resets
					// only on a switch.
					if(state != _doubleTouch.state) {
						_doubleTouch.threshold += delta_time;
						if(_doubleTouch.threshold > 0.3f) {
							_doubleTouch.threshold = 0.0f;
							_doubleTouch.state = state;
						}
					}
				}
			}
			else {
				// Lifting either finger clears the gesture at once, without the delay.
				_doubleTouch.state = DoubleTouch.State.None;
			}
			// reset
			for(int i = 0; i < TOUCH_INDEX_MAX; i++) {
				var pos = Vector2.zero;
				// A Began touch restarts that finger's timers and start position before they are
				// advanced, so TapTime counts from the press frame.
				if(GetPress(i, ref pos)) {
					_touch[i].Press(pos);
				}
				_touch[i].Update(delta_time);
				if(GetTouch(i, ref pos)) {
					_touch[i].PrevPos = pos;
				}
			}

			var touches = Input.touches;
			for(int i = 0; i < _touchIdxMax; i++)
			{
				// Tap and stop hold only for the frame of the phase change, while move stays set
				// from Moved until Ended, Canceled or the next Began.
				_tap[i] = false;
				_stop[i] = false;

				_beganTime[i].Update();

				// GetTouchLawPhase reports Canceled for absent touches or disabled input, so idle
				// indices stop their timer and clear move every frame.
				switch(GetTouchLawPhase(i))
				{
				case UnityEngine.TouchPhase.Began:
					_beganTime[i].StartTime();
					GetTouchPosition(i, ref _tapStartPos[i]);
					_tap[i]  = true;
					_move[i] = false; // タップ時にはモーションさせない！
					_direction = TouchDirection.DONOT;
					break;
					
				case UnityEngine.TouchPhase.Moved:
					_move[i] = true;
					GetTouchPosition(i, ref _lastEndPos[i]);
					break;
					
				case UnityEngine.TouchPhase.Ended:
					_beganTime[i].StopTime();
					GetTouchPosition(i, ref _lastEndPos[i]);
					_stop[i] = true; // タップ終端の制御
					
					// Flickをチェックする為に方向を見ておく必要ある...
					if(i == 0 && _move[i]) {
						float dx = _lastEndPos[0].x - _tapStartPos[0].x;
						float dy = _lastEndPos[0].y - _tapStartPos[0].y;
						if(Mathf.Abs(dy) < Mathf.Abs(dx)) {
							if(dx < 0) {
								_direction = TouchDirection.LEFT;
							}
							else {
								_direction = TouchDirection.RIGHT;
							}
						}
						else if(Mathf.Abs(dx) < Mathf.Abs(dy)) {
							if(dy < 0) {
								_direction = TouchDirection.DOWN;
							}
							else {
								_direction = TouchDirection.UP;
							}
						}
					}
					_move[i] = false; // 終了時にはモーションしない！
					break;
					
				case UnityEngine.TouchPhase.Canceled:
					_beganTime[i].StopTime();
					_move[i] = false;
					break;
					
				default:
					break;
				}
			}
		}

		// index = TouchID
		static UnityEngine.TouchPhase GetTouchLawPhase(int i_TouchId)
		{
			// Unlike GetTouch, the id is used as a position in Input.touches, not matched against
			// fingerId.
			if(GetInputEnable() == true && 
			   i_TouchId < Input.touchCount) {
				return Input.touches[i_TouchId].phase;
			}
			return UnityEngine.TouchPhase.Canceled;
		}

		/* キー情報が取れます */
		public bool GetKeyDown(KeyCode keyCode)
		{
			return Input.GetKeyDown(keyCode);
		}

		public bool GetKey(KeyCode keyCode)
		{
			return Input.GetKey(keyCode);
		}

		static public bool GetEnable()
		{
			return _enable;
		}

		// 無効か有効かを取得する
		static bool GetInputEnable()
		{
			if(_enable == true && _clear == false) {
				return true;
			}
			return false;
		}

		/* タッチ数を数えます */
		public int GetTouchCount()
		{
			int num = 0;
			num = Input.touchCount;
			return num;
		}

		/// <summary>
		/// Scans the current touches for a matching fingerId; pos is left untouched when none is
		/// found.
		/// </summary>
		public bool GetTouch(int index, ref Vector2 pos)
		{
			var touches = Input.touches;
			for(int i = 0; i < Input.touchCount; i++) {
				var touch = touches[i];
				if(touch.fingerId == index) {
					pos = touch.position;
					return true;
				}
			}
			return false;
		}

		public bool GetTouchLong(int index, ref Vector2 pos)
		{
			var touch_pos = Vector2.zero;
			if(GetTouch(index, ref touch_pos)) {
				pos = touch_pos;
				// pos is set whenever the finger is down, even when the hold has not yet passed
				// THRESHOLD_TAP_TIME and false is returned.
				return _touch[index].TapTime > THRESHOLD_TAP_TIME;
			}
			return false;
		}

		/// <summary>
		/// Matches only the frame in which the finger first touches down.
		/// </summary>
		public bool GetPress(int index, ref Vector2 pos)
		{
			var touches = Input.touches;
			for(int i = 0; i < Input.touchCount; i++) {
				var touch = touches[i];
				if(touch.fingerId == index && touch.phase == UnityEngine.TouchPhase.Began) {
					pos = touch.position;
					return true;
				}
			}
			return false;
		}

		public bool GetRelease(int index, ref Vector2 pos)
		{
			var touches = Input.touches;
			for(int i = 0; i < Input.touchCount; i++) {
				var touch = touches[i];
				if(touch.fingerId == index) {
					if(touch.phase == UnityEngine.TouchPhase.Ended || 
					   touch.phase == UnityEngine.TouchPhase.Canceled) {
						pos = touch.position;
						return true;
					}
				}
			}
			return false;
		}

		public bool GetTap(int index, ref Vector2 pos)
		{
			if(0 <= index && index < TOUCH_INDEX_MAX) {
				var release_pos = Vector2.zero;
				if(GetRelease(index, ref release_pos)) {
					// A tap lands within 50 units of the start and lifts before 0.4 s; start (0,0)
					// and release (30,30) give 1800, under 2500.
					if((release_pos - _touch[index].StartPos).sqrMagnitude < THRESHOLD_TAP_LENGHT &&
					   _touch[index].TapTime < THRESHOLD_TAP_TIME) {
						pos = release_pos;
						return true;
					}
				}
			}
			return false;
		}

		public bool GetSwipeStart(int index, ref Vector2 start)
		{
			var touch_pos = Vector2.zero;
			if(GetTouch(index, ref touch_pos)) {
				// Reports the press position once the finger has moved more than 50 units away
				// from it.
				if((touch_pos - _touch[index].StartPos).sqrMagnitude > THRESHOLD_TAP_LENGHT) {
					start = _touch[index].StartPos;
					return true;
				}
			}
			return false;
		}

		public bool GetSwipeDelta(int index, ref Vector2 delta_dir)
		{
			var touches = Input.touches;
			for(int i = 0; i < Input.touchCount; i++) {
				var touch = touches[i];
				if(touch.fingerId == index) {
					delta_dir = touch.deltaPosition;
					return true;
				}
			}
			return false;
		}

		public bool GetFlick(int index, ref Vector2 dir)
		{
			if(0 <= index && index < TOUCH_INDEX_MAX) {
				var release_pos = Vector2.zero;
				if(GetRelease(index, ref release_pos)) {
					var d = release_pos - _touch[index].StartPos;
					// The opposite of a tap in distance: the release must be over 50 units from
					// the start, yet still come within 0.4 s.
					if(d.sqrMagnitude > THRESHOLD_TAP_LENGHT &&
					   _touch[index].FlickTime < THRESHOLD_FLICK_TIME) {
						dir = d;
						return true;
					}
				}
			}
			return false;
		}

		public bool GetFlick(int index, ref Vector2 start, ref Vector2 end)
		{
			if(0 <= index && index < TOUCH_INDEX_MAX) {
				// end is written by GetRelease even when the distance or time check then fails.
				if(GetRelease(index, ref end)) {
					if((end - _touch[index].StartPos).sqrMagnitude > THRESHOLD_TAP_LENGHT &&
					   _touch[index].FlickTime < THRESHOLD_FLICK_TIME) {
						start = _touch[index].StartPos;
						return true;
					}
				}
			}
			return false;
		}

		public bool GetDoubleSwipe(ref Vector2 dir)
		{
			// dir is finger 0's movement in the last frame in which both fingers moved.
			if(_doubleTouch.state == DoubleTouch.State.Swipe) {
				dir = _doubleTouch.dir;
				return true;
			}
			return false;
		}

		public bool GetPinchi(ref Vector2 dir, ref bool is_out)
		{
			if(_doubleTouch.state == DoubleTouch.State.Pinchi) {
				dir = _doubleTouch.dir;
				is_out = _doubleTouch.is_out;
				return true;
			}
			return false;
		}

		[System.Diagnostics.Conditional("TB_DEBUG")]
		public void DebugLogPrint()
		{
		}

		// 詳細ステータスの取得
		static public TouchPhase GetTouchPhase(int i_TouchId)
		{
			// Flags take priority in the order tap, move, stop, then the raw Canceled and
			// Stationary phases; the id is a position in Input.touches, as in GetTouchLawPhase.
			if(GetInputEnable() == true && 
			   i_TouchId < Input.touchCount) {
				Touch touch = Input.touches[i_TouchId];
				
				if(_tap[i_TouchId] == true) {
					return TouchPhase.Began;
				}
				if(_move[i_TouchId] == true) {
					return TouchPhase.Moved;
				}
				if(_stop[i_TouchId] == true) {
					return TouchPhase.Ended;
				}
				if(touch.phase == UnityEngine.TouchPhase.Canceled) {
					return TouchPhase.Canceled;
				}
				if(touch.phase == UnityEngine.TouchPhase.Stationary) {
					return TouchPhase.Stationary;
				}
				return TouchPhase.DoNot;
			}
			return TouchPhase.DoNot;
		}
	}

}
