/*
 * Draws an ink stroke that follows the first touch. Create builds it from a tip object, 28 trail
 * parts (the same 14 angles at an outer and an inner radius) and 7 line parts, all under one root
 * object. Each Update reads touch 0's phase and runs the handler for _state. Start moves None to
 * Drawing, and the touch began, moved and ended handlers place the tip and trails; TouchEnd lays
 * out the lines and moves to DrawEnd. Erase moves DrawEnd to Cleaning, which fades alpha to zero;
 * Cleanup then resets every part, returns to None and fires the finish callback.
 */
using brivovio;
using UnityEngine;
using System.Collections.Generic;

public class InkBrush {
	// ------ 構造体 ----------------------------
	public delegate void FinishCallback ();
	/// <summary>
	/// Parking position for the tip and trail objects between strokes; Cleanup puts _position back
	/// here.
	/// </summary>
	private static readonly Vector3 _init_position = new Vector3 (-100f, -100f, 0f);
	/// <summary>
	/// Scale applied to deltaTime in UpdateAlpha and the default fade length for Erase and
	/// DrawInkBrush, so fade lengths are measured in deltaTime units times 1000.
	/// </summary>
	private const float TRANSPARENT_TIME = 1000f; 

	/// <summary>
	/// Advances elapsedTime by deltaTime*1000, caps it at fadeTime, and scales fromAlpha by the
	/// remaining fraction; results under 0.001 become 0. Callers pass the current alpha as
	/// fromAlpha, so each step compounds: with fadeTime 1000 and deltaTime 0.1, alpha 0.7 becomes
	/// 0.63 (elapsed 100), then 0.63*0.8 = 0.504 (elapsed 200), and reaches 0 once elapsed equals
	/// fadeTime.
	/// </summary>
	public static float UpdateAlpha (ref float elapsedTime, float deltaTime, float fadeTime, float fromAlpha) 
	{
		elapsedTime += deltaTime * TRANSPARENT_TIME;
		elapsedTime = ( fadeTime < elapsedTime ) ? fadeTime : elapsedTime;
		float alpha = fromAlpha * ( fadeTime - elapsedTime ) / fadeTime;
		alpha = ( 0.001f > alpha ) ? 0f : alpha;
		return alpha;
	}
	/// <summary>
	/// One trail that rides at a fixed angle and radius around the brush point; _length sums its
	/// travel and _faint freezes it in place.
	/// </summary>
	private class InkBrushParts
	{
		public GameObject	_obj;
		public TrailRenderer	_tr;		//!< トレールレンダラー参照
		public Material		_trMat;
		public float			_angle;	//!< トレールへの位置補正角度
		public float			_radius;	//!< トレールへの位置補正距離
		public float			_length;	//!< トレールの長さ
		public bool			_faint;	//!< トレールのフェード中フラグ
		public float			_fadeTime;

		public InkBrushParts (GameObject obj, float angle, float radius)
		{
			_obj = obj;
			_tr = obj.GetComponent<TrailRenderer>();
			_tr.Clear();
			_trMat = _tr.sharedMaterial;
			// sharedMaterial is the material asset rather than a per-renderer copy, so this shader
			// and every later color write through _trMat reach all renderers that use it.
			_trMat.shader = Shader.Find("00:Caltenex/TBunlitColor");
			_angle = angle;
			_radius = radius;
			_length = 0f;
			_faint = false;
			_fadeTime = 0f;
		}

		/// <summary>
		/// Readies the trail for a new stroke: time 0 leaves no visible trail until TouchBegan sets
		/// it to Infinity, and alpha returns to 0.7.
		/// </summary>
		public void Init()
		{
			_tr.Clear ();
			_tr.time = 0f;
			Color col = _trMat.color;
			col.a = 0.7f;
			_trMat.color = col;
			_length = 0f;
			_faint = false;
			_fadeTime = 0f;
		}

		/// <summary>
		/// Steps this part's fade counter and returns true once the faded alpha is at or below
		/// toAlpha, in which case the alpha is pinned to toAlpha.
		/// </summary>
		public bool UpdateAlpha(float deltaTime, float fadeTime, float toAlpha)
		{
			bool bEnd = false;
			Color col = _trMat.color;
			float alpha = InkBrush.UpdateAlpha( ref _fadeTime, deltaTime, fadeTime, col.a );
			if( toAlpha >= alpha ){
				alpha = toAlpha;
				bEnd = true;
			}
			col.a = alpha;
			_trMat.color = col;
			return bEnd;
		}

		/// <summary>
		/// Moves the trail to vec plus an offset on a circle of _radius at _angle + angle + 90
		/// degrees, so a part's _angle is measured from the perpendicular of the motion direction;
		/// for example, _angle 0 with angle 0 gives offset (0, _radius).
		/// </summary>
		public void Position(Vector3 vec, float angle)
		{
			if (_faint) {
				return;//フェード中は補正しない
			}
			float theta = angle + 90f;	//角度を変えるだけでなく90度補正かけます
			Vector3 position = GetPosition(_angle + theta,_radius);
			Vector3 positionBefore = new Vector3(_tr.transform.position.x, _tr.transform.position.y, _tr.transform.position.z);
			_tr.transform.position = vec + position;
			Vector3 positionAfter = new Vector3(_tr.transform.position.x, _tr.transform.position.y, _tr.transform.position.z);
			// The distance includes the jump from wherever the transform was, so a call right
			// after TouchBegan has placed the trail on the touch point adds about _radius.
			_length += Vector3.Distance(positionAfter,positionBefore);
		}

		private Vector3 GetPosition (float angle, float radius)
		{
			// Converts degrees to radians; the sine goes into Y, so the offset lies in the XY
			// plane the brush draws on, with z left at 0.
			float posX = ((float)Mathf.Cos (angle * Mathf.Deg2Rad)) * radius;
			float posZ = ((float)Mathf.Sin (angle * Mathf.Deg2Rad)) * radius;
			return new Vector3 (posX, posZ, 0f);
		}
	}

	/// <summary>
	/// A two-point line used for the stroke's end marks; TouchEnd sets its points, and it fades
	/// together with the trails.
	/// </summary>
	private class InkBrushRepleParts
	{
		public GameObject	_obj;
		public LineRenderer	_lr;		//!< LIneレンダラー参照
		public Material	_lrMat;
		public float _fadeTime;

		public InkBrushRepleParts (GameObject obj, float fromWidth, float toWidth)
		{
			_obj = obj;
			_lr = _obj.GetComponent<LineRenderer>();
			_lr.startWidth = fromWidth;
			_lr.endWidth = toWidth;
			// Setting the second point to zero keeps the line collapsed until TouchEnd gives it a
			// length.
			_lr.SetPosition(1, Vector3.zero);
			_lrMat = _lr.sharedMaterial;
			_lrMat.shader = Shader.Find("00:Caltenex/TBunlitColor");
			Color col = _lrMat.color;
			col.a = 0.7f;
			_lrMat.color = col;

			_fadeTime = 0f;
		}

		public void Init()
		{
			_lr.SetPosition(1, Vector3.zero);
			Color col = _lrMat.color;
			col.a = 0.7f;
			_lrMat.color = col;
			_fadeTime = 0f;
		}

		public bool UpdateAlpha(float deltaTime, float fadeTime, float toAlpha)
		{
			bool bEnd = false;
			Color col = _lrMat.color;
			float alpha = InkBrush.UpdateAlpha( ref _fadeTime, deltaTime, fadeTime, col.a );
			if( toAlpha >= alpha ){
				alpha = toAlpha;
				bEnd = true;
			}
			col.a = alpha;
			_lrMat.color = col;
			return bEnd;
		}
	}

	private Camera		_camera;
	private GameObject	_go;
	private GameObject	_objBrush;//!< インクTIP
	private CircleCollider2D	_brushCollider;
	private List<InkBrushParts>	_inkBrushs;//!< インク情報
	private List<InkBrushRepleParts>	_inkBrushRepels;//!< リプレ情報
	private float		_eraseFadeOutTime;//!< 消しゴムフェード速度
	private FinishCallback	_finishCallback;//!< 終了コールバック
	private float		_angle;//!< TRの回転角
	/// <summary>
	/// Sum of deltaTime over frames where a move position was read; DrawInkBrush fades only when it
	/// is above zero, and Cleanup zeroes it.
	/// </summary>
	private float		_touchTime;//!< クリックから離すまで
	/// <summary>
	/// Screen distance of the last drawn move divided by deltaTime; it is zeroed at the start of
	/// each move frame and capped at TOUCH_MOVE_SPEED_MAX in TouchEnd.
	/// </summary>
	private float		_touchMoveSpeed;//!< クリックから離すまで
	/// <summary>
	/// Phase read from TBinput at the top of every Update; Start and Erase decide from this value.
	/// </summary>
	private TBinput.TouchPhase	_touchPhase = TBinput.TouchPhase.DoNot;//!< 0タッチフェイズ
	public Vector3 _position = _init_position;//!< TRの座標
	/// <summary>
	/// Unit vector from the newest brush point back to the previous one; TouchEnd uses it to aim
	/// the end lines.
	/// </summary>
	private Vector2		_directionBefore = Vector2.zero;	//!< 移動方向前回値
	private Vector2		_touchPos = TBUnityUtility.Vector2Zero;//!< 最終タップ座標
	private GUIStyle	_guiStyle = new GUIStyle();

    // drawing render queue
    private const int RENDER_QUEUE = 3010;

	//! インク情報
	private const float OUT_RADIUS = 0.03f;//!< 外周トレールの半径
	private const float IN_RADIUS = 0.01f;//!< 内周トレールの半径
	private const float OUT_START_WIDTH = 0.01f;//!< 外周トレールの開始太さ
	private const float IN_START_WIDTH = 0.02f;//!< 内周トレールの開始太さ

	//! TIPの移動速度の上限
	private const float TOUCH_MOVE_SPEED_MAX = 600f;

	//! 処理の状態
	private enum State {
		None = 0,//!< 何もしてない
		Startup,//!< 開始直後
		Cleaning,//!< 消しゴムのフェード
		Cleanup,//!< 消しゴムのフェード終了後のクリア
		Drawing,//!< ドラッグ中
		DrawEnd,//!< インク線用リプレーサーの移動中
	};
	/// <summary>
	/// Drives Update through the cycle None, Drawing, DrawEnd, Cleaning, Cleanup and back to None;
	/// TouchEnd jumps straight to Cleanup when the stroke began outside the draw area.
	/// </summary>
	private State	_state;

	//--------------------------------------------------------------------
	/** @brief コンストラクタ
	 */
	public InkBrush ()
	{
	}

	//--------------------------------------------------------------------
	/** @brief トレール追加
	 *
	 *	@param	prefab	トレールのプレハブ
	 *	@param	parent	親
	 *	@param	angle	位置補正角度
	 *	@param	radius	位置補正距離
	 *	@param	width	開始太さ
	 */
	private void AddInkBrushParts(Object prefab, Transform parent, float angle, float radius, float width)
	{
		// Each part is its own prefab instance parked at _init_position; trail time 0 keeps it
		// empty, and the end width is twice the start width.
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
		obj.name = prefab.name;
		obj.transform.position = _init_position;
		obj.transform.parent = parent;
		InkBrushParts parts = new InkBrushParts(obj, angle, radius);
		parts._tr.time = 0f;
		parts._tr.startWidth = width;
		parts._tr.endWidth = width * 2f;
		parts._trMat.renderQueue = RENDER_QUEUE;
		_inkBrushs.Add( parts );
	}

	//--------------------------------------------------------------------
	/** @brief 生成
	 *
	 *	@param	camera
	 *
	 *	@retval	true	成功
	 *	@retval	false	失敗
	 */
	public bool Create(Camera camera)
	{
		_camera = camera;
		// Root for every object created here, placed beside the camera under the camera's parent
		// so that Destroy can remove it as one.
		_go = new GameObject(GetType().Name);
		_go.transform.parent = _camera.transform.parent;

		// TIP
		_inkBrushs = new List<InkBrushParts>();
		// Prefabs come from the asset bundle manager by numeric type ID, and instances are named
		// after their prefabs.
		var objBrush = TBsingleton<AssetBundleFileManager>.Instance.Get<Object>(151, false);//!< インクBrush assetbundlefileTypeID
		_objBrush = (GameObject)GameObject.Instantiate(objBrush);
		_objBrush.name = objBrush.name;
		_objBrush.transform.position = _position;
		_objBrush.transform.parent = _go.transform;
		// The tip's CircleCollider2D is kept so that ChangeThickness can resize it.
		_brushCollider = _objBrush.GetComponent<CircleCollider2D> ();

		// 色付TrailRenderer
		var objPrefab = TBsingleton<AssetBundleFileManager>.Instance.Get<Object>(153, false);//!< インクLine assetbundlefileTypeID
		// 外側の Trail
		AddInkBrushParts(objPrefab, _go.transform, 0f, OUT_RADIUS, OUT_START_WIDTH);
		// Outer ring: 12 angles 30 degrees apart plus -75 and -105. ChangeThickness relies on
		// these 14 being added before the 14 inner ones.
		AddInkBrushParts(objPrefab, _go.transform, -30f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 30f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -60f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 60f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -90f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 90f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -120f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 120f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -150f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 150f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 180f, OUT_RADIUS, OUT_START_WIDTH);

		AddInkBrushParts(objPrefab, _go.transform, -75f, OUT_RADIUS, OUT_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -105f, OUT_RADIUS, OUT_START_WIDTH);

		// 内側の Trail
		AddInkBrushParts(objPrefab, _go.transform, 0f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -30f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 30f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -60f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 60f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -90f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 90f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -120f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 120f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -150f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 150f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, 180f, IN_RADIUS, IN_START_WIDTH);

		AddInkBrushParts(objPrefab, _go.transform, -75f, IN_RADIUS, IN_START_WIDTH);
		AddInkBrushParts(objPrefab, _go.transform, -105f, IN_RADIUS, IN_START_WIDTH);

		// リプレ
		var objRepPrefab = TBsingleton<AssetBundleFileManager>.Instance.Get<Object>(155, false);//!< インクReplaser assetbundlefileTypeID
		_inkBrushRepels = new List<InkBrushRepleParts>();
		// Exactly seven lines: TouchEnd fills a position array sized by this list but writes only
		// indices 0 to 6, so the count must stay seven.
		for (int i = 0; i < 7; ++i) {
			GameObject obj = (GameObject)GameObject.Instantiate(objRepPrefab);
			obj.name = objRepPrefab.name;
			obj.transform.position = _init_position;
			obj.transform.parent = _go.transform;
			InkBrushRepleParts parts = new InkBrushRepleParts(obj, OUT_START_WIDTH, 0.001f);
            parts._lrMat.renderQueue = RENDER_QUEUE;
			_inkBrushRepels.Add( parts );
		}
		// Created idle; nothing is drawn until Start moves the state to Drawing.
		_state = State.None;
		return true;
	}
	
	//--------------------------------------------------------------------
	/** @brief 破棄
	 *
	 */
	public void Destroy()
	{
		// Returning to None first means Update does no further work with the parts being
		// destroyed; children go first, then the tip and the root.
		_state = State.None;

		if (null != _inkBrushs) {
			for (int i = 0; i < _inkBrushs.Count; ++i) {
				InkBrushParts parts = _inkBrushs [i];
				if (null != parts._obj) {
					GameObject.Destroy (parts._obj);
				}
				parts._obj = null;
			}
			_inkBrushs.Clear ();
		}
		_inkBrushs = null;

		if (null != _inkBrushRepels) {
			for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
				InkBrushRepleParts parts = _inkBrushRepels [i];
				if (null != parts._obj) {
					GameObject.Destroy (parts._obj);
				}
				parts._obj = null;
			}
			_inkBrushRepels.Clear ();
		}
		_inkBrushRepels = null;
		if (null != _objBrush) {
			GameObject.Destroy (_objBrush);
		}
		_objBrush = null;
		if (null != _go) {
			GameObject.Destroy (_go);
		}
		_go = null;
	}

	//--------------------------------------------------------------------
	/** @brief 描画開始要求
	 */
	public bool Start()
	{
		// Accepted only when idle and when no touch was in progress as of the last Update, so a
		// touch already held down does not start a stroke mid-drag.
		if ((_state == State.None) && (_touchPhase == TBinput.TouchPhase.DoNot)) {
			_state = State.Drawing;
			return true;
		}
		return false;
	}

	//--------------------------------------------------------------------
	/** @brief 消去要求
	 */
	public bool Erase(float fadeOut = TRANSPARENT_TIME, FinishCallback finishCallback = null)
	{
		// Accepted only after a finished stroke, once the touch has ended or is absent. Fade
		// counters are reset so that Cleaning fades each part from its current alpha over fadeOut.
		if (_state == State.DrawEnd) {
			if ((_touchPhase == TBinput.TouchPhase.Ended) || (_touchPhase == TBinput.TouchPhase.DoNot)) 
			{
				for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
					InkBrushParts parts = _inkBrushs [i];
					parts._fadeTime = 0f;
				}
				for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
					InkBrushRepleParts parts = _inkBrushRepels [i];
					parts._fadeTime = 0f;
					_inkBrushRepels [i] = parts;
				}
				_eraseFadeOutTime = fadeOut;
				_finishCallback = finishCallback;
				_state = State.Cleaning;
				return true;
			}
		}
		return false;
	}
	
	//--------------------------------------------------------------------
	/** @brief 更新
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	public void Update(float deltaTime, Rect drawRect)
	{
		// The touch phase is refreshed before dispatch, so the handlers, and any later Start or
		// Erase call, see this frame's phase.
		_touchPhase = TBinput.GetTouchPhase (0);
		switch (_state) {
		case State.None:

			break;
		case State.Startup:
			Startup(deltaTime, drawRect);
			break;
		case State.Cleaning:
			Cleaning(deltaTime, drawRect);
			break;
		case State.Cleanup:
			Cleanup(deltaTime, drawRect);
			break;
		case State.Drawing:
			Drawing(deltaTime, drawRect);
			break;
		case State.DrawEnd:
			DrawInkBrush(deltaTime, drawRect);
			break;
		default:
			break;
		}
	}
	
	//--------------------------------------------------------------------
	/** @brief 太さ変更
	 *
	 *	@param	bold	trueで太い
	 */
	public void ChangeThickness (bool bold)
	{
		if( bold ){
			_brushCollider.radius = 0.06f;
		}else{
			_brushCollider.radius = OUT_RADIUS;
		}
		// Create adds the 14 outer trails before the 14 inner ones, so indices below half are
		// outer. Bold sets the outer radius to 0.06 and the inner radius to 0.02, with wider
		// trails and a larger collider; normal thickness uses OUT_RADIUS and IN_RADIUS.
		int n = _inkBrushs.Count / 2;
		for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
			InkBrushParts parts = _inkBrushs [i];
			if( n > i ){
				if( bold ){
					parts._radius = 0.06f;
					parts._tr.startWidth = IN_START_WIDTH; parts._tr.endWidth = 0.04f;
				}else{
					parts._radius = OUT_RADIUS;
					parts._tr.startWidth = OUT_START_WIDTH; parts._tr.endWidth = IN_START_WIDTH;
				}
			}else{
				if( bold ){
					parts._radius = IN_START_WIDTH;
					parts._tr.startWidth = 0.04f; parts._tr.endWidth = 0.08f;
				}else{
					parts._radius = IN_RADIUS;
					parts._tr.startWidth = IN_START_WIDTH; parts._tr.endWidth = IN_START_WIDTH;
				}
			}
		}
		// Line widths change too; the line points themselves are set only at TouchEnd.
		for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
			InkBrushRepleParts parts = _inkBrushRepels [i];
			if( bold ){
				parts._lr.startWidth = IN_START_WIDTH; parts._lr.endWidth = 0.002f;
			}else{
				parts._lr.startWidth = OUT_START_WIDTH; parts._lr.endWidth = 0.001f;
			}
			_inkBrushRepels [i] = parts;
		}
	}
	
	//--------------------------------------------------------------------
	/** @brief 起動後
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	private void Startup(float deltaTime, Rect drawRect)
	{
	}
	
	//--------------------------------------------------------------------
	/** @brief 消しゴムがかかって行く途中
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	private void Cleaning(float deltaTime, Rect drawRect)
	{
		// The switch to Cleanup follows the last trail's result, since ret is overwritten on each
		// pass; the lines fade in the same frame but do not affect the switch.
		bool ret = false;
		for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
			InkBrushParts parts = _inkBrushs [i];
			ret = parts.UpdateAlpha(deltaTime, _eraseFadeOutTime, 0f);
		}
		if (ret) {
			_state = State.Cleanup;
		}

		for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
			InkBrushRepleParts parts = _inkBrushRepels [i];
			ret = parts.UpdateAlpha(deltaTime, _eraseFadeOutTime, 0f);
			_inkBrushRepels [i] = parts;
		}
	}
	
	//--------------------------------------------------------------------
	/** @brief 消した後の後始末
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	private void Cleanup(float deltaTime, Rect drawRect)
	{
		// Resets input tracking and parks the tip before reinitialising every part.
		_touchTime = 0f;
		_touchPos = Vector2.zero;
		_position = _init_position;
		_objBrush.transform.position = _position;

		for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
			InkBrushParts parts = _inkBrushs [i];
			parts.Init();
		}
		for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
			InkBrushRepleParts parts = _inkBrushRepels [i];
			parts.Init();
			_inkBrushRepels [i] = parts;
		}
		// The state goes to None and the callback field is cleared before the call, so the
		// callback runs once and may call Start right away.
		_state = State.None;
		FinishCallback finishCallback = _finishCallback;
		_finishCallback = null;
		if (null != finishCallback) {
			finishCallback();
		}
	}
	
	//--------------------------------------------------------------------
	/** @brief 主な描画
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	private void Drawing(float deltaTime, Rect drawRect)
	{
		// Canceled and no-touch phases leave the stroke as it is, and the state stays in Drawing.
		switch (_touchPhase) {
		case TBinput.TouchPhase.Began:
			TouchBegan(deltaTime, drawRect);
			break;
		case TBinput.TouchPhase.Moved:		//離さずに移動した場合
		case TBinput.TouchPhase.Stationary:	//移動せずに押しっぱなし
			TouchMoved(deltaTime, drawRect);
			break;
		case TBinput.TouchPhase.Ended:		// 最後はそのまま跳ねて消えてゆく。
			TouchEnd(deltaTime, drawRect);
			break;
		case TBinput.TouchPhase.Canceled:
		case TBinput.TouchPhase.DoNot:		//!< 離してるとき
			break;
		default:
			break;
		}
	}

	//--------------------------------------------------------------------
	/** @brief 描画終了状態 フェードアウトして整理
	 *
	 *	@param	deltaTime	経過時間
	 *	@param	drawRect	描画領域
	 */
	private void DrawInkBrush(float deltaTime, Rect drawRect)
	{
		// Runs only if the stroke had any move time. Every part fades toward 0.7 from an alpha
		// that Create and Init set to 0.7, so each step pins it back to 0.7.
		if (0f < _touchTime) {
			for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
				InkBrushParts parts = _inkBrushs [i];
				if (parts._angle == 0f || parts._angle == 180f) {// 外周トレールの最後は軽くフェードアウト
					parts.UpdateAlpha (deltaTime, TRANSPARENT_TIME, 0.7f);
				} else {
					parts.UpdateAlpha (deltaTime, TRANSPARENT_TIME, 0.7f);
				}
			}
			for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
				InkBrushRepleParts parts = _inkBrushRepels [i];
				parts.UpdateAlpha (deltaTime, TRANSPARENT_TIME, 0.7f);
			}
		}
	}

	//---------------------------------------------
	//	TouchBegan
	//---------------------------------------------
	private void TouchBegan (float deltaTime, Rect drawRect)
	{
		Vector2 touchPos = new Vector2();
		// Does nothing if no began position is available for touch 0.
		if( TBinput.GetBeganPosition(0, ref touchPos) ){
			_objBrush.SetActive (true);
			// Converts screen to world with z forced to 0, so the stroke stays in the drawing
			// plane.
			_position = _camera.ScreenToWorldPoint (new Vector3 (touchPos.x, touchPos.y, 0f));
			_position.z = 0f;
			_angle = 0f;
			// Trails are cleared and moved to the start point first, so no segment joins the end
			// of the previous stroke.
			for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
				InkBrushParts parts = _inkBrushs [i];
				parts._tr.Clear();
				parts._tr.transform.position = _position;
			}
			Vector3 pos = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform.InverseTransformPoint(_position);

			// drawRect is read as minimum x and y plus maximum x and y (width and height used as
			// upper bounds) in the UI root's local space. The bounds are exclusive, so a point on
			// the edge counts as outside.
			if ( drawRect.x < pos.x && pos.x < drawRect.width && drawRect.y < pos.y && pos.y < drawRect.height ) {//描画領域外で始めたときは描かない
				for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
					InkBrushParts parts = _inkBrushs [i];
					parts._tr.Clear();
					parts._tr.transform.position = _position;
					// Infinity keeps every drawn point for the rest of the stroke, until Init sets
					// the time back to 0.
					parts._tr.time = Mathf.Infinity;
					parts.Position(_position, _angle);
				}
				_objBrush.transform.position = _position;
				_touchPos = touchPos;
			} else {
				// A hidden tip marks the stroke as out of bounds: TouchMoved then draws nothing,
				// and TouchEnd goes straight to Cleanup.
				_objBrush.SetActive (false);
			}
		}
	}
	
	//---------------------------------------------
	//	TouchMoved
	//---------------------------------------------
	private void TouchMoved (float deltaTime, Rect drawRect)
	{
		Vector2 touchPos = new Vector2();
		if( TBinput.GetMovePosition(0, ref touchPos) ){
			// Each move sample recomputes the world point the same way TouchBegan does.
			_position = _camera.ScreenToWorldPoint (new Vector3 (touchPos.x, touchPos.y, 0f));
			_position.z = 0f;
			bool isDraw = false;

			Vector3 pos = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform.InverseTransformPoint(_position);
			// Drawing needs both the point inside drawRect and the tip still active.
			if ( drawRect.x < pos.x && pos.x < drawRect.width && drawRect.y < pos.y && pos.y < drawRect.height && _objBrush.activeSelf ) {//描画領域外にいたときは描かない
				isDraw = true;
			}
			_touchMoveSpeed = 0f;
			if (isDraw && _objBrush.transform.position != _position) {
				Vector2 before = new Vector2 (_objBrush.transform.position.x, _objBrush.transform.position.y);
				Vector2 move = new Vector2 (_position.x, _position.y);
				// The direction points from the new point back toward the previous one, and the
				// aim angle is recomputed only when that direction changes.
				Vector2 direction = (before - move).normalized;

				if (_directionBefore != direction) {
					_angle = GetAim (before, move);
					_directionBefore = direction;
				}

				// Once a part has moved more than 0.1 units, it freezes if it is an outer part at
				// 0 or 180 degrees, any part between 0 and 180 degrees, or an inner part. With
				// Create's radii, only the seven outer parts with negative angles keep following.
				for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
					InkBrushParts parts = _inkBrushs [i];
					if (0.1f < parts._length) {
						if (parts._angle == 0f || parts._angle == 180f) {//外周トレールの両端はフェードアウトさせておく
							parts._faint = true;
						}
					}
					if (0.1f < parts._length && 0f < parts._angle && parts._angle < 180f) {//外周トレールの上半分はフェードアウトさせておく
						parts._faint = true;
					}
					if (0.1f < parts._length && parts._radius == IN_RADIUS) {//内周トレールの全体はフェードアウトさせておく
						parts._faint = true;
					}
					parts.Position(_position, _angle);
				}
				_objBrush.transform.position = _position;
				// Speed is measured in screen units between touch samples; for example, 12 units
				// over a deltaTime of 0.02 gives 600, the cap used in TouchEnd.
				float distance = Vector2.Distance (_touchPos, touchPos);
				_touchMoveSpeed = distance / deltaTime;

				// The sound starts only after at least one screen unit of movement and is not
				// restarted while it is still playing.
				if (1f <= distance) {
					if (!TBsingletonMonoBehaviour<SoundManager>.Instance.IsPlaySE (53)) {
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (53);
					}
				}
				_touchPos = touchPos;
			}
			// Counted whenever a move position was read, even if nothing was drawn.
			_touchTime += deltaTime;
		}
	}
	
	//---------------------------------------------
	//	TouchEnd
	//---------------------------------------------
	private void TouchEnd (float deltaTime, Rect drawRect)
	{
		{
			// Line length grows with the last move speed, capped at 600. Speed 600 with deltaTime
			// 0.016 gives 0.03 + 9.6/100 = 0.126 world units, and with no move speed the length is
			// just OUT_RADIUS.
			float touchMoveSpeed = ( TOUCH_MOVE_SPEED_MAX > _touchMoveSpeed ) ? _touchMoveSpeed : TOUCH_MOVE_SPEED_MAX;
			float lineWidthRatio = OUT_RADIUS + (touchMoveSpeed * deltaTime / 100f);
			Vector3[] repVec = new Vector3[_inkBrushRepels.Count];
			// The seven base points lie on a circle of OUT_RADIUS, flipped by -1 to the side ahead
			// of the motion. The asin offsets put their sideways distances at 0, ±1/6, ±1/2 and
			// ±5/6 of the radius, that is 0, ±0.005, ±0.015 and ±0.025.
			float angle = Mathf.Atan2 (_directionBefore.y, _directionBefore.x);
			float theta = angle;
			repVec [0] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (1 / 6f) + angle;
			repVec [1] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (-1 / 6f) + angle;
			repVec [2] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (1 / 2f) + angle;
			repVec [3] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (-1 / 2f) + angle;
			repVec [4] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (5 / 6f) + angle;
			repVec [5] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;
			theta = Mathf.Asin (-5 / 6f) + angle;
			repVec [6] = _position + new Vector3 (Mathf.Cos (theta) * OUT_RADIUS, Mathf.Sin (theta) * OUT_RADIUS, 0f) * -1f;

			// Negating the backward direction points the lines forward along the stroke.
			Vector3 vec = new Vector3 (_directionBefore.x, _directionBefore.y, 0f) * lineWidthRatio * -1f;	// ここで方向決定

			for (int i = 0, j = _inkBrushRepels.Count; i < j; ++i) {
				InkBrushRepleParts parts = _inkBrushRepels [i];
				// positions
				Vector3[] pos = new Vector3[2];
				pos [0] = Vector3.zero;	// リプレ位置
				// Each line is 10% shorter per index: index 0 gets 0.9 of vec and index 6 gets
				// 0.3.
				pos [1] = vec * (1 - ((i + 1) * 0.1f));	// トレールの先
				bool outSide = false;
				// リプレ位置
				Vector3 tgtPos = repVec [i] + pos [1];
				// The line's far end is tested against drawRect in UI root space, using the same
				// min/max reading as TouchBegan; leaving the rect on either axis collapses the
				// line to zero length.
				Vector3 outSidePos = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform.InverseTransformPoint(tgtPos);
				if (drawRect.x > outSidePos.x) {
					outSidePos.x = drawRect.x;
					outSide = true;
				} else if (drawRect.width < outSidePos.x) {
					outSidePos.x = drawRect.width;
					outSide = true;
				}
				if (drawRect.y > outSidePos.y) {
					outSidePos.y = drawRect.y;
					outSide = true;
				} else if (drawRect.height < outSidePos.y) {
					outSidePos.y = drawRect.height;
					outSide = true;
				}

				// transform
				parts._lr.transform.position = repVec [i];
				// witch position
				if(outSide)
				{
					pos [1] = Vector3.zero;
				}
				// set
				parts._lr.SetPositions (pos);
				_inkBrushRepels [i] = parts;
			}
			// Ends the stroke. A hidden tip means the stroke began outside drawRect, so the state
			// skips DrawEnd and the stroke is cleared on the next Update.
			if (_state == State.Drawing) {
				_state = State.DrawEnd;
			}
			if (!_objBrush.activeSelf) {
				_state = State.Cleanup;
			}
			// The tip is hidden after every release, and TouchBegan shows it again.
			_objBrush.SetActive (false);
		}
	}
	
	//--------------------------------------------------------------------
	/** @brief 移動角度取得
	 *
	 *	前回座標から移動先座標の角度
	 */
	private float GetAim (Vector2 p1, Vector2 p2)
	{
		// Returns the angle in degrees from p1 to p2, between -180 and 180; for example, (0,0) to
		// (0,1) gives 90.
		float dx = p2.x - p1.x;
		float dy = p2.y - p1.y;
		
		float rad = Mathf.Atan2(dy, dx);
		return rad * Mathf.Rad2Deg;
	}
	
	//--------------------------------------------------------------------
	/** @brief デバッグ情報
	 *
	 */
	[System.Diagnostics.Conditional("TB_DEBUG")]
	[System.Diagnostics.Conditional("TB_RELEASE")]
	public void OnGUI ()
	{
		// The Conditional attributes drop calls to this method unless TB_DEBUG or TB_RELEASE is
		// defined where it is called. It lists the touch state and each trail's position, alpha
		// and length.
		_guiStyle.normal.textColor = Color.black;
		
		GUILayout.BeginArea(new Rect(10f,10f,Screen.width,Screen.height));
		GUILayout.Label("touch status " + TBinput.GetTouchPhase(0).ToString() + " pos (" + _touchPos.x.ToString() + "," + _touchPos.y.ToString() + ") time " + _touchTime.ToString("###.0") + " angle " + _angle.ToString("###.0") + " speed " + _touchMoveSpeed.ToString(),_guiStyle);
		for (int i = 0, j = _inkBrushs.Count; i < j; ++i) {
			InkBrushParts parts = _inkBrushs [i];
			GUILayout.Label (i.ToString("0#") + " x " + parts._tr.transform.position.x.ToString("0.000") + "  y " + parts._tr.transform.position.y.ToString("0.000") + "   a " + parts._trMat.color.a.ToString("0.000") + "   L " + parts._length.ToString() ,_guiStyle);
		}
		GUILayout.EndArea();
	}
}
