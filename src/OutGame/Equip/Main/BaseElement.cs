using UnityEngine;

namespace OutGame.Equip.Main
{
	/// <summary>
	/// スタック要素
	/// </summary>
	public abstract class BaseElement
	{
        /** スタックマネージャ */
        protected StackManager _stack;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BaseElement(StackManager stack)
        {
            // Kept so subclasses can pop themselves off the stack that owns them.
            _stack = stack;
        }
        
		/// <summary>
        /// 初期化処理.Push専用初期化処理
        /// </summary>
        public virtual void PushInit() { }
		
		/// <summary>
		/// 更新処理
		/// </summary>
        public virtual void Update() { }
        
		/// <summary>
        /// 初期化処理.Pop専用初期化処理
        /// </summary>
		public virtual void PopInit(){ }

        /// <summary>
        /// 初期化処理.Peek専用初期化処理
        /// </summary>
        public virtual void PeekInit() { }
        
		/// <summary>
		///  終了処理
		/// </summary>
		public virtual void End() { }
	}
}
