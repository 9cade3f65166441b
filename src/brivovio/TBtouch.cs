/*
 * Per-finger press record: Press clears the timers and stores the start position, and Update adds
 * frame time to both timers. The caller sets PrevPos, and Clear leaves PrevPos as it was.
 */
using UnityEngine;

namespace brivovio
{
	internal class TBtouch
	{
		public TBtouch() {
			Clear();
		}

		public void Clear()
		{
			_tapTime = 0;
			_flickTime = 0;
			_startPos = Vector2.zero;
		}

		public void Press(Vector2 pos)
		{
			Clear();
			_startPos = pos;
		}

		public void Update(float delta_time)
		{
			_tapTime += delta_time;
			// Both timers are reset and advanced together, so they hold the same value.
			_flickTime += delta_time;
		}

		public float TapTime {
			get { return _tapTime; }
		}

		public float FlickTime {
			get { return _flickTime; }
		}

		public Vector2 StartPos {
			get { return _startPos; }
		}

		public Vector2 PrevPos {
			get { return _prevPos; }
			set {	_prevPos = value; }
		}

		private float _tapTime; // 初めの１回（接地中）だけのカウント
		private float _flickTime; // 連続のカウント
		private Vector2 _startPos;
		private Vector2 _prevPos;
	}
}
