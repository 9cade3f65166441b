/*
 * Counts down the in-game remaining time and shows it as a row of digit sprites in a grid, adding
 * or removing digit objects whenever the number of digits changes. The start value is the
 * configured limit plus the word manager's time boost plus one. Update, called every frame,
 * subtracts the elapsed time unless the timer is disabled, sets the countdown and time-up flags,
 * and redraws. AddTime extends the time, capped at 99.
 */
using UnityEngine;
using System.Collections.Generic;

using brivovio;
using ABResourceLoader = AssetBundleFileManager;
namespace UI
{
	public class Timer
	{
		private InGame.InGameFlow _flow;
		private const int MAX_TIME = 99;
		private float _timeCounter;
		private int remitTime;

		private GameObject _go;
		private GameObject _time;
		private List<GameObject> _timeList;

		private UIGrid _grid;

		private bool _isTimeUp;
		private bool _isCountDown;

		public Timer(InGame.InGameFlow flow)
		{
			_flow = flow;

			_go = Object.Instantiate(
				ABResourceLoader.Instance.Get<GameObject>((int)ABResourceLoader.PATTERN.ABTag.IN_GAME_TIMER_PREFAB)) as GameObject;

			_go.transform.SetParent(_flow.FramePanel.gameObject.transform, false);

			_time = TBmonoBehaviour.SearchAssignPass(_go.transform, "time");

			_grid = TBmonoBehaviour.SearchAssignPass<UIGrid>(_go.transform, "Grid");
			_timeList = new List<GameObject>();
			var boost = 0;
			boost = TBsingleton<InGame.WordManager>.Instance.InGameTimeBoost;
			// Together with the check in SetValue, the extra second shows the limit for a full
			// second. For example, a limit of 60 with no boost starts at 61: exactly 61 is shown
			// as 60, and flooring shows 60 until the counter falls below 60.
			remitTime = GameDataManager.remitTime + boost + 1;
			_timeCounter = remitTime;
			SetValue((int)_timeCounter);
		}

		private void Reposition()
		{
			_grid.Reposition();
		}

		private void CreateValue()
		{
			// Each digit is a copy of the time template, reset to digit 0, placed in the grid and
			// activated.
			GameObject go = Object.Instantiate(_time) as GameObject;
			go.transform.SetParent(_grid.transform, false);

			var sprite = go.GetComponent<UISprite>();
			sprite.spriteName = "time_0";
			Reposition();
			go.SetActive(true);
			_timeList.Add(go);

		}
		private void DeleteValue()
		{
			// Removes the rightmost digit object and detaches it from the grid before destroying
			// it, then re-lays out the remaining digits.
			GameObject go = _timeList[_timeList.Count - 1];
			_timeList.Remove(go);
			_grid.RemoveChild(go.transform);
			go.transform.parent = null;
			Object.Destroy(go);
			Reposition();
		}

		public void Update(float deltaTime)
		{
			// インゲーム内での残り時間計算と表示
			if(GameDataManager.disableInGameTimer){
				return;
			}
			_timeCounter -= deltaTime;
			// タイマーが0以下にならないよう補正
			_timeCounter = Mathf.Max(_timeCounter, 0.0f);
			// タイムリミットの判定
			int timer = Mathf.FloorToInt(_timeCounter);
			// The countdown flag follows the floored value, so it is true from 5.99 seconds down.
			if(timer <= 5){
				_isCountDown = true;
			}else{
				_isCountDown = false;
			}
			// Nothing in this class clears the time-up flag once it is set.
			if(timer <= 0)
			{
				// 時間切れにするフラグを立てる
				_isTimeUp = true;
			}
			SetValue(timer);
		}

		public void Destroy()
		{
			Object.Destroy(_go);
		}

		public void SetValue(int time)
		{
			if (time == remitTime) {
				time--;
			}
			string timeString = time.ToString();
			// Matches the digit objects to the string length. For example, going from 10 to 9
			// deletes one object.
			while(timeString.Length != _timeList.Count)
			{
				if(timeString.Length > _timeList.Count)
				{
					CreateValue();
				}
				else
				{
					DeleteValue();
				}
			}

			for (int i = 0; i < _timeList.Count; i++)
			{
				UISprite sprite = _timeList[i].GetComponent<UISprite>();
				sprite.spriteName = "time_" + timeString.Substring(i, 1);
			}
		}

		public bool IsTimeUp()
		{
			return _isTimeUp;
		}

		public bool IsCountDown()
		{
			return _isCountDown;
		}

		/// <summary>
		/// タイマーをプラスしていく
		/// </summary>
		/// <param name="addTime">Add time.</param>
		public void AddTime(float addTime)
		{
			_timeCounter += addTime;
			// 制限時間が規定時間を超えないように補正
			_timeCounter = Mathf.Min (_timeCounter, MAX_TIME);
		}
	}
}
