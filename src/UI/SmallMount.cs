/*
 * Copies the flower sprite found under a target object, shrinks it to quarter scale and moves it
 * in world space from the target's position to the GaugeEffect child of a skill gauge icon, taking
 * half a second. The owner calls Update every frame, checks IsDestory, and then calls Destroy to
 * remove the copy.
 */
using UnityEngine;

using brivovio;
namespace UI
{
	/// <summary>
	/// 小さいく花を図る画像
	/// </summary>
	class SmallMount
	{
		private GameObject _go;

		private Vector3 _startPosition;
		private Vector3 _endPosition;

		private float _moveCount;

		private bool _isDestory;

		public SmallMount(GameObject targetObject, GameObject skillGaugeIcon, Transform parent)
		{
			_go = Object.Instantiate(
				TBmonoBehaviour.SearchAssignPass(targetObject.transform, "flower_set/flower")) as GameObject;

			UISprite flowerSprite = _go.GetComponent<UISprite>();
			// Depth 100 draws the copy in front of lower-depth widgets.
			flowerSprite.depth = 100;

			// Both ends of the path are captured once, so later movement of the target or the icon
			// does not change the path.
			_startPosition = targetObject.transform.position;
			// エフェクトの終点を取得
			Transform childTransform = TBmonoBehaviour.SearchAssignPass<Transform>(skillGaugeIcon.transform, "GaugeEffect");
			_endPosition = childTransform.position;

			_go.transform.SetParent(parent, false);
			TBtransform.SetLocalScaleXYZ(_go.transform, 0.25f, 0.25f, 0.25f);

			_moveCount = 0.0f;

			_isDestory = false;
		}

		public bool IsDestory
		{
			get{ return _isDestory; }
		}

		/// <summary>
		/// 描画
		/// </summary>
		/// <param name="deltaTime">毎フレーム時間</param>
		public void Update(float deltaTime)
		{
			// Dividing by 0.5 makes progress reach 1 after half a second in total. At 60 fps, each
			// frame adds about 0.033.
			_moveCount += deltaTime / 0.5f;
			_moveCount = Mathf.Min(_moveCount, 1.0f);

			_go.transform.position = Vector3.Lerp(_startPosition, _endPosition, _moveCount);

			if(_moveCount >= 1.0f)
			{
				_isDestory = true;
			}
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Destroy()
		{
			Object.Destroy(_go);
		}
	}
}
