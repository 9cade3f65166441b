using UnityEngine;

namespace brivovio
{
	/// <summary>
	/// Touch positions by touch index (the order of Input.touches).
	/// </summary>
	public partial class TBinput
	{
		static public bool GetTouchPosition(int i_TouchId, ref Vector2 pos)
		{
			if (GetInputEnable() == true && i_TouchId < Input.touchCount) {
				pos = Input.touches[i_TouchId].position;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Where the touch began; false when that touch is not down.
		/// </summary>
		static public bool GetBeganPosition(int i_TouchId, ref Vector2 pos)
		{
			if (GetInputEnable() == true && i_TouchId < Input.touchCount) {
				pos = _tapStartPos[i_TouchId];
				return true;
			}
			return false;
		}

		/// <summary>
		/// Where the touch is now, up to the frame it ends.
		/// </summary>
		static public bool GetMovePosition(int i_TouchId, ref Vector2 pos)
		{
			return GetTouchPosition(i_TouchId, ref pos);
		}
	}
}
