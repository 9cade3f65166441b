// OutGame.Equip.Main.StackManager: the stack of equip screen elements.
using System.Collections.Generic;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// Stack of the equip screen's elements. Only the top element is updated. Push calls PushInit
	/// on the new element; Pop calls PopInit on the removed one and PeekInit on the element that
	/// becomes the top.
	/// </summary>
	public class StackManager
	{
		private List<BaseElement> _elements = new List<BaseElement>();

		/// <summary>Set when an element changed user data that the screens below show.</summary>
		public bool isResetData { get; set; }

		public void Push(BaseElement element)
		{
			_elements.Add(element);
			element.PushInit();
		}

		/// <summary>
		/// Removes the element. An element that is not on the stack is ignored.
		/// </summary>
		public void Pop(BaseElement element)
		{
			int index = _elements.LastIndexOf(element);
			if (index < 0)
			{
				return;
			}
			bool was_top = (index == _elements.Count - 1);
			_elements.RemoveAt(index);
			element.PopInit();
			if (was_top && _elements.Count > 0)
			{
				_elements[_elements.Count - 1].PeekInit();
			}
		}

		/// <summary>The top element, or null when the stack is empty.</summary>
		public BaseElement Peek()
		{
			if (_elements.Count == 0)
			{
				return null;
			}
			return _elements[_elements.Count - 1];
		}

		/// <summary>The element just under the top, or null.</summary>
		public BaseElement GetPreElement()
		{
			if (_elements.Count < 2)
			{
				return null;
			}
			return _elements[_elements.Count - 2];
		}

		/// <summary>Ends every element, the top first, and empties the stack.</summary>
		public void Clear()
		{
			for (int i = _elements.Count - 1; i >= 0; i--)
			{
				_elements[i].End();
			}
			_elements.Clear();
		}

		public void Update()
		{
			BaseElement top = Peek();
			if (top != null)
			{
				top.Update();
			}
		}
	}
}
