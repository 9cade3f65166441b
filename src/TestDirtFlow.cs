/*
 * Debug overlay for a nursing screen that splits a centered play area into a 10-row by 6-column
 * grid and measures how much of each cell is covered by dark pixels. OnGUI shows the tools only
 * while the top flow's name contains "NursingFlow". 読込 runs LoadScreenData, which hides background
 * UI, reads the frame and fills per-cell counts; 生成 then lets setDirtData turn those counts into
 * ON flags on the clipboard. _debugMode carries the step between these calls, and debugMass and
 * debugInfo draw the grid and cell labels.
 */
using UnityEngine;
using System;
using System.Collections;

public class TestDirtFlow : MonoBehaviour
{
	/// <summary>
	/// Set only when this component created SystemManager itself; while false OnGUI draws nothing.
	/// </summary>
	private bool _start = false;
	private UIRoot _uiRoot = null;
	private bool _debug = false;
	/// <summary>
	/// Step of the tool: 0 grid only, 1 capture running, 2 percentages from a capture, 3 flags from
	/// the character tables, 4 flags generated from the capture.
	/// </summary>
	private int _debugMode = 0;

	// 画像情報
	private string[][] _info = null;
	private int[][] _dirtData = null;
	/// <summary>
	/// Per-cell dark-pixel and total-pixel counts from the last capture; setDirtData divides one by
	/// the other, so a capture must run first.
	/// </summary>
	private int[][] _charCount = null;
	private int[][] _fullCount = null;
	private string _countMsg = null;

	// ラインマテリアル
	private Material lineMaterial;

	// GUIスキン
	[SerializeField]
	private GUISkin _guiSkin;
	private GUIStyle _guiStyle = new GUIStyle();

	// 判定値
	private const int VALUE_MASS_Y = 10;
	/// <summary>
	/// Rows run top to bottom and cells are numbered row by row, so row 2 column 3 is cell 15.
	/// </summary>
	private const int VALUE_MASS_X = 6;
	/// <summary>
	/// A cell must exceed this percent to be ON; the arrow buttons keep it within 10 to 90.
	/// </summary>
	private int _threshold = 50;
	/// <summary>
	/// Rows with a lower index never count dark pixels, so with 3 the top three rows count no dirt;
	/// buttons keep it within 1 to 5.
	/// </summary>
	private int _dirtTop = 3;

	/// <summary>
	/// [Awake].
	/// </summary>
	private void Awake()
	{
		// 判定情報生成
		_info = new string[VALUE_MASS_Y][];
		_dirtData = new int[VALUE_MASS_Y][];
		_charCount = new int[VALUE_MASS_Y][];
		_fullCount = new int[VALUE_MASS_Y][];
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			_info[i] = new string[6];
			_dirtData[i] = new int[6];
			_charCount[i] = new int[6];
			_fullCount[i] = new int[6];
		}
	}

	/// <summary>
	/// [Start].
	/// </summary>
	private IEnumerator Start()
	{
		// システム初期化
		if(SystemManager.InstanceExist() == false){
			SystemManager.CreateInstance();
			while(SystemManager.Instance.IsInitialize() == false){
				yield return TBUnityUtility.WaitForEndOfFrame;
			}
			brivovio.TBflowManager.Instance.nextFlowID = Flow.FlowIDs.FlowID.Title;
			brivovio.TBflowManager.Instance.JumpFlow();

			_uiRoot = UIRootPanelManager.Instance.GetUIRoot();
			_start = true;
		}

		yield return TBUnityUtility.WaitForEndOfFrame;
	}

	/// <summary>
	/// [Update].
	/// </summary>
	public void Update()
	{
		// スクリーンショット
		if(Input.GetKeyDown(KeyCode.S) == true){
			StartCoroutine(Screenshot());
		}
	}

	/// <summary>
	/// [GUI表示].
	/// </summary>
	public void OnGUI()
	{
		// Refreshed each call because GUI.skin is only readable inside OnGUI.
		_guiStyle.normal.textColor = GUI.skin.label.normal.textColor;

		if(_start == true){
			// Skipped during a capture so the title is not in the frame LoadScreenData reads.
			if(_debugMode != 1){
				GUI.Label(new Rect(40, 10, 600, 20), "汚れデータチェック");
			}
			string flow = brivovio.TBflowManager.Instance.GetTopFlow().ToString();
			if(0 <= flow.IndexOf("NursingFlow")){
				// 判定情報ボタン
				if(GUI.Button(new Rect(Screen.width - 60 ,  20 ,  60 , 20) , "DirtDeb") == true)
				{
					_debug = !_debug;
					if(_debug == true){
						_countMsg = string.Empty;
						_debugMode = 0;
					}
				}

				// デバッグ
				if(_debug == true)
				{
					// 現在データ
					if(GUI.Button(new Rect(Screen.width - 60 , 50 , 60 , 20) , "現データ") == true){
						// num runs 0 to 59 in the grid's row-by-row order and is passed as the
						// cell index with the favorite character's table value.
						int num = 0;
						int count = 0;
						// お気に入り番号
						int favorite = brivovio.TBsingleton<UserInfoManger>.Instance.GetFavoriteCharId();
						// 汚れしきい値
						int threshold = brivovio.TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_dirtTable(favorite);
						for(int i = 0; i < VALUE_MASS_Y; i += 1){
							for(int k = 0; k < VALUE_MASS_X; k += 1){
								// 判定値
								byte flg = (byte)brivovio.TBsingleton<TBDBManager>.Instance._characterDirtParamAccessor.get_dirtTables(threshold , num);
								if(flg != 0){ _info[i][k] = "ON"; count += 1;}
								else{ _info[i][k] = string.Empty; }
								num += 1;
							}
						}
						_countMsg = "  " + count + "箇所";
						_debugMode = 3;
					}

					// 読込ボタン
					if(_debugMode == 0 || _debugMode == 3 || _debugMode == 4){
						// 読込 shows in steps 0, 3 and 4, 生成 in step 2, and neither in step 1, so a
						// capture cannot start twice.
						if(GUI.Button(new Rect(Screen.width - 60 , 80 , 60 , 20) , "読込") == true){
							_debugMode = 1;				// 読込中
							StartCoroutine(LoadScreenData());
						}
					}
					else if(_debugMode == 2){
						// 生成ボタン
						if(GUI.Button(new Rect(Screen.width - 60 , 80 , 60 , 20) , "生成") == true){
							setDirtData();
							_debugMode = 4;
						}
					}

					// 開始位置
					if(GUI.Button(new Rect(Screen.width - 60 , 110 , 29 , 20) , "") == true){
						// The start row only changes counts, so a finished capture (step 2) is
						// rerun at once.
						if(1 < _dirtTop){
							_dirtTop -= 1;
							if(_debugMode == 2){
								_debugMode = 1;			// 読込中
								StartCoroutine(LoadScreenData());
							}
						}
					}
					if(GUI.Button(new Rect(Screen.width - 29 , 110 , 29 , 20) , "") == true){
						if(5 > _dirtTop){
							_dirtTop += 1;
							if(_debugMode == 2){
								_debugMode = 1;			// 読込中
								StartCoroutine(LoadScreenData());
							}
						}
					}
					GUI.Label(new Rect(Screen.width - 60 , 114 , 30 , 20) , "開始=" + _dirtTop , _guiStyle);

					// 判定閾値
					if(GUI.Button(new Rect(Screen.width - 60 , 140 , 29 , 20) , "") == true){
						// The threshold only affects setDirtData, so generated flags (step 4) are
						// rebuilt at once.
						if(10 < _threshold){
							_threshold -= 1;
							if(_debugMode == 4){
								setDirtData();
							}
						}
					}
					if(GUI.Button(new Rect(Screen.width - 29 , 140 , 29 , 20) , "") == true){
						if(90 > _threshold){
							_threshold += 1;
							if(_debugMode == 4){
								setDirtData();
							}
						}
					}
					GUI.Label(new Rect(Screen.width - 60 , 144 , 30 , 20) , "閾値=" + _threshold , _guiStyle);

					GUI.TextField(new Rect(Screen.width - 60 , 174 , 60 , 20) , _countMsg , _guiStyle);

					// Step 1 draws no grid or labels, keeping the overlay out of the captured
					// frame.
					switch(_debugMode){
					case 0:
						debugMass(_guiStyle);
						break;
					case 2:
					case 3:
					case 4:
						// デバッグ線
						debugMass(_guiStyle);
						// デバッグ情報
						debugInfo(_guiStyle);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// 汚れ情報設定.
	/// </summary>
	private void setDirtData()
	{
		int count = 0;
		string dirtData = string.Empty;
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			for(int k = 0; k < VALUE_MASS_X; k += 1){
				_info[i][k] = string.Empty;
				_dirtData[i][k] = 0;
				// Example: 400 dark of 1000 pixels gives (40000 + 50) / 1000 = 40, ON only if the
				// threshold is 39 or less.
				int rate = ((_charCount[i][k] * 100) + 50) / _fullCount[i][k];
				if(_threshold < rate){
					_info[i][k] = "ON";
					_dirtData[i][k] = 1;

					// OFF cells leave an empty field; tabs separate all 60 fields, 59 in total.
					dirtData += _dirtData[i][k].ToString();
					count += 1;
				}
				if(i != (VALUE_MASS_Y - 1) || k != (VALUE_MASS_X - 1)){
					dirtData += "\t";
				}
			}
		}
		_countMsg = "  " + count + "箇所";
		GUIUtility.systemCopyBuffer = dirtData;
	}

	/// <summary>
	/// スクリーンショット.
	/// </summary>
	private IEnumerator Screenshot()
	{
		// Waiting for end of frame lets ReadPixels see the finished frame.
		yield return new WaitForEndOfFrame();
		Texture2D texture = new Texture2D(Screen.width , Screen.height);
		texture.ReadPixels(new Rect(0f , 0f , (float)Screen.width , (float)Screen.height) , 0 , 0);
		texture.Apply();

		byte[] buf = texture.EncodeToPNG();
		System.IO.File.WriteAllBytes("ScreenCapture.png" , buf);

		UnityEngine.Object.Destroy(texture);
	}

	/// <summary>
	/// 読込位置.
	/// </summary>
	private IEnumerator LoadScreenData()
	{
		yield return new WaitForEndOfFrame();
		// 対象外オブジェクト表示OFF
		GameObject camUI = brivovio.TBmonoBehaviour.SearchAssignPass(_uiRoot.transform , "UICamera");
		GameObject bg1 = brivovio.TBmonoBehaviour.SearchAssignPass(_uiRoot.transform , "NursingPanel/bg");
		GameObject bg2 = brivovio.TBmonoBehaviour.SearchAssignPass(_uiRoot.transform , "ogComBG");
		camUI.SetActive(false);
		bg1.SetActive(false);
		bg2.SetActive(false);

		yield return new WaitForEndOfFrame();

		// 画像面積計算
		int areaTop = 0;
		int areaHeight = Screen.height;
		// Reference width scaled to screen height, at 80%, centered: 1080 high, reference
		// 1280x720, screen 1920 wide gives 1.5 × 1280 × 0.8 = 1536 wide, left 192.
		int areaWidth = (int)(((float)Screen.height / (float)_uiRoot.manualHeight) * (float)_uiRoot.manualWidth * 0.8f);
		int areaLeft = (Screen.width - areaWidth) / 2;

		// 画像情報取得
		Texture2D texture = new Texture2D(areaWidth , areaHeight);
		texture.ReadPixels(new Rect(areaLeft , areaTop , areaWidth , areaHeight) , 0 , 0);
		texture.Apply();
		Color[] pixels = texture.GetPixels();
		UnityEngine.Object.Destroy(texture);

		// 情報クリア
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			for(int k = 0; k < VALUE_MASS_X; k += 1){
				_charCount[i][k] = 0;
				_fullCount[i][k] = 0;
			}
		}

		// 判定処理
		for(int idxY = 0; idxY < texture.height; idxY += 1){
			// GetPixels lists rows from the bottom, so starting at row height-idxY-1 makes grid
			// row 0 the top of the screen.
			int fromY = (texture.width * (texture.height - idxY - 1));
			for(int idxX = 0; idxX < texture.width; idxX += 1){
				// Example: height 1080, idxY 500 gives 5000 / 1080 = row 4.
				int area_y = (idxY * VALUE_MASS_Y) / texture.height;
				int area_x = (idxX * VALUE_MASS_X) / texture.width;
				_fullCount[area_y][area_x] += 1;
				float value = pixels[fromY].r + pixels[fromY].g + pixels[fromY].b;
				// Channels range 0 to 1, so a sum under 2.9 counts any pixel not near white as
				// dark.
				if(2.9f > value && _dirtTop <= area_y){
					_charCount[area_y][area_x] += 1;
				}
				fromY += 1;
			}
		}

		// 割合情報
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			for(int k = 0; k < VALUE_MASS_X; k += 1){
				int rate = ((_charCount[i][k] * 100) + 50) / _fullCount[i][k];
				_info[i][k] = rate + "%";
			}
		}

		// データ保管
		_debugMode = 2;							// 読込完了

		pixels = null;

		// 対象オブジェクト表示ON
		camUI.SetActive(true);
		bg1.SetActive(true);
		bg2.SetActive(true);
	}

	/// <summary>
	/// デバッグ情報表示.
	/// </summary>
	private void debugInfo(GUIStyle _guiStyle)
	{
		// With the 1920x1080 example cells are 108 high and 256 wide; the first label sits at y 44
		// and x 192 + 128 - 18 = 302, near the center for a 38-wide field.
		int height = Screen.height / 10;
		int _top = (height * 50 / 100) - 10;
		float _width = ((float)Screen.height / (float)_uiRoot.manualHeight) * (float)_uiRoot.manualWidth * 0.8f;
		int mass_x = (int)_width / 6;
		int _left = (int)((Screen.width - _width) / 2f + (mass_x / 2) - 18f);
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			int _indLeft = _left;
			for(int k = 0; k < VALUE_MASS_X; k += 1){
				if(0 < _info[i][k].Length){
					// 判定情報
					GUI.TextField(new Rect(_indLeft , _top , 38 , 20) , _info[i][k]);
				}
				_indLeft += mass_x;
			}
			_top += height;
		}
	}

	/// <summary>
	/// デバッグ線表示.
	/// </summary>
	private void debugMass(GUIStyle _guiStyle)
	{
		// Lines use UI root local units with the origin at the center.
		float _areaWidth = (float)_uiRoot.manualWidth * 0.8f;
		float _areaHeight = (float)_uiRoot.manualHeight;

		// 水平線
		for(int i = 0; i < VALUE_MASS_Y; i += 1){
			// Ten lines from -0.4 to +0.5 of the height; with height 720 they sit at -288 up to
			// 360.
			float _height = _areaHeight / VALUE_MASS_Y * (float)(i - 4);
			drawLine(-(_areaWidth / 2f) , _height , +(_areaWidth / 2f) , _height , Color.white);
		}

		// 垂直線
		for(int i = 0; i < VALUE_MASS_X + 1; i += 1){
			// Seven lines from -0.5 to +0.5 of the width, so both side edges are drawn.
			float _width = _areaWidth / VALUE_MASS_X * (float)(i - (VALUE_MASS_X / 2));
			drawLine(_width , -(_areaHeight / 2f) , _width , +(_areaHeight / 2f) , Color.white);
		}
	}

	/// <summary>
	/// デバッグ線表示.
	/// </summary>
	private void drawLine(float px0 , float py0 , float px1 , float py1)
	{
		drawLine(px0 , py0 , px1 , py1 , Color.white);
	}

	/// <summary>
	/// デバッグ線表示.
	/// </summary>
	private void drawLine(float px0 , float py0 , float px1 , float py1 , Color color )
	{
		// Built once: alpha blending, no culling and no depth write let lines draw over the UI,
		// and HideAndDontSave keeps the material out of the scene.
		if(null == lineMaterial){
			Shader shader = Shader.Find("Hidden/Internal-Colored");
            lineMaterial = new Material( shader );
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            lineMaterial.SetInt( "_SrcBlend" , (int)UnityEngine.Rendering.BlendMode.SrcAlpha );
            lineMaterial.SetInt( "_DstBlend" , (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha );
            lineMaterial.SetInt( "_Cull" , (int)UnityEngine.Rendering.CullMode.Off );
            lineMaterial.SetInt( "_ZWrite" , 0 );
		}
		lineMaterial.SetPass(0);
		GL.PushMatrix();
		// Makes the vertex values UI root local coordinates, matching debugMass.
		GL.MultMatrix(UIRootPanelManager.Instance.GetUIRoot().transform.localToWorldMatrix);
		GL.Begin( GL.LINES );
		GL.Color( color );
		GL.Vertex3( px0 , py0 , 2.1f);
		GL.Vertex3( px1 , py1 , 2.1f);
		GL.End();
		GL.PopMatrix();
	}
}
