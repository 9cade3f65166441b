/*
 * Builds the in-game frame from a prefab asset under the flow's BotPanel and drives two counters
 * inside it. ScoreCounter shows the score as seven digit sprites with two commas and a meter bar.
 * WordCounter shows a number whose digit sprites grow by one when needed. Update passes the flow's
 * ScoreValue and AchieveWord to them, and the score steps toward its target on each call instead
 * of jumping. The pause button also depends on the user's difficulty id, and difficulty 1 keeps it
 * disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;
using InGame;

namespace UI
{
	/// <summary>
	/// フレームパネル.
	/// </summary>
	public class FramePanel
	{
		public class ScoreCounter
		{
			private const int MAX_VALUE = 9999999;
			
			private GameObject _go;
			private List<GameObject> _valueList;
			private GameObject _comma1;
			private GameObject _comma2;

			// スコアメーター.
			private UISprite _scoreMeterBar;
			
			private int _scoreValue;
			
			// スコアの上限値.
			private int _maxScoreValue;
			
			public ScoreCounter(GameObject bust_teras_go)
			{
				_go = bust_teras_go;

				// _go is replaced by its "score" child; every later lookup in this counter
				// searches under that child.
				_go = TBmonoBehaviour.SearchAssignPass(_go.transform, "score");
				_comma1 = TBmonoBehaviour.SearchAssignPass(_go.transform, "comma_1");
				_comma1.SetActive(false);
				_comma2 = TBmonoBehaviour.SearchAssignPass(_go.transform, "comma_2");
				_comma2.SetActive(false);

				_valueList = new List<GameObject>();

				var grid = TBmonoBehaviour.SearchAssignPass(_go.transform, "Grid_1");
				// _valueList ends up with seven digits, value_1 to value_7 in order across the
				// three grids, so index 0 is value_1.
				for (int i=1;i<4;++i){
					var score = TBmonoBehaviour.SearchAssignPass(grid.transform, "value_"+i);
					UISprite spr = score.GetComponent<UISprite>();
					spr.spriteName = "score_0";
					_valueList.Add(score);
				}
				grid = TBmonoBehaviour.SearchAssignPass(_go.transform, "Grid_2");
				for (int i=4;i<7;++i){
					var score = TBmonoBehaviour.SearchAssignPass(grid.transform, "value_"+i);
					UISprite spr = score.GetComponent<UISprite>();
					spr.spriteName = "score_0";
					_valueList.Add(score);
				}
				grid = TBmonoBehaviour.SearchAssignPass(_go.transform, "Grid_3");
				var score_7 = TBmonoBehaviour.SearchAssignPass(grid.transform, "value_7");
				UISprite spr_7 = score_7.GetComponent<UISprite>();
				spr_7.spriteName = "score_0";
				_valueList.Add(score_7);

				// Only the first digit starts visible; SetActive(int) turns digits on and nothing
				// here turns them off.
				SetActive(0);

				_scoreValue = 0;

				GameObject sMeterPlate_LongLoop = TBmonoBehaviour.SearchAssignPass(_go.transform, "SMeterPlate_Base");
				GameObject sMeterPlate_CRO = TBmonoBehaviour.SearchAssignPass(_go.transform, "SMeterPlateFutsuu_Base");
				GameObject sMeterPlate_CRA = TBmonoBehaviour.SearchAssignPass(_go.transform, "SMeterPlateKitsui_Base");
				int difficultyId = TBsingleton<UserInfoManger>.Instance.GetDifficultyId();
				// The difficulty id picks which of three meter plates shows and whose Bar is
				// filled. Ids 2, 3 and 4 map to one plate each, and any other id falls back to the
				// same plate as 3.
				switch(difficultyId){
				case 2:
					sMeterPlate_LongLoop.SetActive(true);
					sMeterPlate_CRO.SetActive(false);
					sMeterPlate_CRA.SetActive(false);
					_scoreMeterBar = TBmonoBehaviour.SearchAssignPass<UISprite>(sMeterPlate_LongLoop.transform, "Bar");
					break;
				case 3:
					sMeterPlate_LongLoop.SetActive(false);
					sMeterPlate_CRO.SetActive(true);
					sMeterPlate_CRA.SetActive(false);
					_scoreMeterBar = TBmonoBehaviour.SearchAssignPass<UISprite>(sMeterPlate_CRO.transform, "Bar");
					break;
				case 4:
					sMeterPlate_LongLoop.SetActive(false);
					sMeterPlate_CRO.SetActive(false);
					sMeterPlate_CRA.SetActive(true);
					_scoreMeterBar = TBmonoBehaviour.SearchAssignPass<UISprite>(sMeterPlate_CRA.transform, "Bar");
					break;
				default:
					sMeterPlate_LongLoop.SetActive(false);
					sMeterPlate_CRO.SetActive(true);
					sMeterPlate_CRA.SetActive(false);
					_scoreMeterBar = TBmonoBehaviour.SearchAssignPass<UISprite>(sMeterPlate_CRO.transform, "Bar");
					break;
				}
				_scoreMeterBar.fillAmount = 0.0f;

				_maxScoreValue = GetMaxScoreValue(difficultyId);
			}

			/// <summary>
			/// Returns the last nonzero partition before the first zero among the difficulty's six
			/// partitions, e.g. 1000, 3000, 6000, 0 gives 6000; if partition 0 is zero the result
			/// is 0.
			/// </summary>
			int GetMaxScoreValue(int difficultyId)
			{
				int val = 0;
				for (int i = 0; i < 6; i++) {
					if (TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_partition (difficultyId, i) == 0) {
						break;
					}
					val = TBsingleton<TBDBManager>.Instance._difficultyTableAccessor.get_partition (difficultyId, i);
				}
				return val;
			}

			void SetActive(int index)
			{
				_valueList[index].SetActive(true);
			}
			
			public void SetValue(int value)
			{
				// The shown score only rises: 111 per call while more than 1000 behind, 11
				// otherwise, clamped to the target. E.g. 4990 toward 5000 steps to 5001 and is
				// clamped to 5000; a lower value leaves it unchanged.
				if(_scoreValue < value)
				{
					if(value - _scoreValue > 1000)
					{
						_scoreValue += 111;
					}
					else
					{
						_scoreValue += 11;
					}
					_scoreValue = Mathf.Min(_scoreValue, value);
				}
				
				// スコアの桁数を確認し、カンマの表示非表示を行う。.
				for(int i=0;i<_scoreValue.ToString().Length;++i){
					if(i == 3){
						_comma1.SetActive(true);
					} else{
						if(i == 6){
							_comma2.SetActive(true);
						}
					}
					SetActive(i);
				}
				
				// Padding to seven characters lets index i read the character at 6 - i, so
				// _valueList[0] shows the ones digit, e.g. 1234 gives "0001234" and value_1 shows
				// 4.
				string str = _scoreValue.ToString("0000000");
				
				for (int i = 0; i < _valueList.Count; ++i) {
					UISprite spr = _valueList [i].GetComponent<UISprite> ();
					spr.spriteName = "score_" + str.Substring (_valueList.Count - 1 - i, 1);
				}

				// The meter fill is the shown score as a fraction of the difficulty's maximum
				// partition.
				float fillValue = (float)_scoreValue / _maxScoreValue;
				_scoreMeterBar.fillAmount = fillValue;
			}
		}
		
		public class WordCounter
		{
			private const int MAX_VALUE = 999;
			
			private GameObject _go;
			private GameObject _value;
			private List<GameObject> _valueList;
			private UIGrid _grid;
			
			public WordCounter(GameObject bust_teras_go)
			{
				_go = bust_teras_go;
				
				// As in ScoreCounter, _go becomes the "Word" child; "value" is a template that
				// CreateValue clones into the grid.
				_go = TBmonoBehaviour.SearchAssignPass(_go.transform, "Word");
				_value = TBmonoBehaviour.SearchAssignPass(_go.transform, "value");
				
				_valueList = new List<GameObject>();
				
				_grid = _go.GetComponentInChildren<UIGrid>();
				CreateValue();
			}
			
			private void Reposition()
			{
				_grid.Reposition ();
			}
			
			void CreateValue()
			{
				// Each clone gets sprite "score_0" and the grid is repositioned so the new digit
				// is laid out with the others.
				GameObject value = (GameObject)UnityEngine.Object.Instantiate (_value);
				value.transform.SetParent (_grid.transform, false);
				UISprite spr = value.GetComponent<UISprite> ();
				spr.spriteName = "score_0";
				Reposition();

				value.SetActive(true);
				_valueList.Add(value);
			}
			
			public void SetValue(int value)
			{
				string str = value.ToString();
				// At most one digit sprite is added per call, when the number has more characters
				// than there are sprites, e.g. going from 9 to 10 adds a second sprite.
				if(str.Length > _valueList.Count)
				{
					CreateValue();
				}
				
				// Digits are written most significant first, so _valueList[0] shows the leading
				// character of value.
				for (int i = 0; i < _valueList.Count; ++i) {
					UISprite spr = _valueList[i].GetComponent<UISprite> ();
					spr.spriteName = "score_" + str.Substring (i, 1);
				}
			}
		}

		GameObject _go;
		ScoreCounter _scoreCounter;
		WordCounter _wordCounter;

		UIButton _pauseButton;

		public FramePanel(InGameFlow flow)
		{
			_go = (GameObject)GameObject.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(160, false));

			// Parented with worldPositionStays false so the frame keeps its prefab layout under
			// BotPanel.
			_go.transform.SetParent(flow.BotPanel.gameObject.transform, false);

			// Both counters receive the same "Score" object and each looks up its own child inside
			// it.
			GameObject bust_teras_go = TBmonoBehaviour.SearchAssignPass(_go.transform, "Score");
			
			_scoreCounter = new ScoreCounter(bust_teras_go);
			_wordCounter = new WordCounter(bust_teras_go);

			_pauseButton = TBmonoBehaviour.SearchAssignPass<UIButton>(_go.transform, "pause_button");

			// pauseOffButtonはひとまずenableしない.
			SetPauseButtonEnabled (false);

			if (TBsingleton<UserInfoManger>.Instance.GetDifficultyId () == 1) {
				_pauseButton.isEnabled = false;
			}
		}

		public GameObject gameObject
		{
			get { return _go; }
		}

		/// <summary>
		/// Each call moves the shown score at most 111 toward ScoreValue, so reaching a large
		/// target takes many calls.
		/// </summary>
		public void Update(InGameFlow entity)
		{
			_scoreCounter.SetValue(entity.ScoreValue);
			_wordCounter.SetValue(entity.AchieveWord);
		}
		
		public void Destroy()
		{
			Object.Destroy(_go);
		}

		public void SetPauseButtonCallback(ISimpleCallback callback)
		{
			// Set replaces any earlier onClick handlers with the callback's Excute.
			EventDelegate.Set(_pauseButton.onClick, callback.Excute);
		}

		public void SetPauseButtonEnabled(bool isEnabled)
		{
			// Difficulty 1 disables the button through isEnabled whatever is passed; other
			// difficulties set the UIButton component's enabled flag instead.
			if (TBsingleton<UserInfoManger>.Instance.GetDifficultyId () == 1) {
				_pauseButton.isEnabled = false;
			} else {
				_pauseButton.enabled = isEnabled;
			}
		}
	}
}
