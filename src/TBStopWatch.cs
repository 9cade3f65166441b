using TBDebug = System.Diagnostics.Debug;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

// システム時間からの固定long型時間
public class TBStopWatch {
	private Stopwatch _sw;
	private long _offset;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public TBStopWatch() {
		_sw = new Stopwatch();
		_offset = 0L;
	}
	/// <summary>
	/// 時間を渡すコンストラクタ
	/// </summary>
	/// <param name="time">過去のチック時間</param>
	public TBStopWatch(long time) {
		_sw = new Stopwatch();
		_offset = time;
	}

	// Stopwatch.ElapsedTicksを取得
	public long GetElapsedTicks() {
		return _sw.ElapsedTicks;
	}

	// システム時間を戻す
	public long GetTBFixedTime() {
		// Units of 1/60000 s. Example: at 10,000,000 ticks per second, 5,000,000 ticks gives
		// 30000. Multiplying first keeps precision. _offset is added to the elapsed ticks.
		return (((_sw.ElapsedTicks + _offset) * 60000) / Frequency);
	}

	// 周波数
	public static long Frequency {
		get {
			return Stopwatch.Frequency;
		}
	}

	/// <summary>
	/// 計測開始。
	/// </summary>
	public void Start() {
		_sw.Start();
	}

	/// <summary>
	/// 計測停止。
	/// </summary>
	public void Stop() {
		_sw.Stop();
	}

	/// <summary>
	/// 計測再開する。
	/// 現在までの経過時間はElapsedTicksデータ型から超える場合はリセットされる。
	/// </summary>
	public void Restart() {
		// Folds elapsed ticks into _offset before resetting the stopwatch.
		_offset += _sw.ElapsedTicks;
		_sw.Reset();
		_sw.Start();
	}
	/// <summary>
	/// 計測再開する。
	/// 現在までの経過時間はElapsedTicksデータ型から超える場合はリセットされる。
	/// </summary>
	public void Restart(long time) {
		// Replaces the offset instead of accumulating it.
		_offset = time;
		_sw.Reset();
		_sw.Start();
	}
}
