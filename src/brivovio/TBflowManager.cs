/*
 * Keeps a stack of flow entries, with the last list element as the top, and switches flows through
 * deferred messages. Jump, call, return and exit requests only store a message and a target in one
 * shared slot, so the last request before Excute wins. Excute then applies that request, updates
 * the top flow, and loops while new messages appear. Initialize must run before any request or
 * Excute, and SetFactory must run before any flow is created by ID. Registered callbacks hear of
 * each Init and each Free.
 */
using System.Collections.Generic;
using Flow;


namespace brivovio
{
	public class TBflowManager : TBsingleton<TBflowManager>
	{
		public class TBflowInfo
		{
			private TBflow _flow;
			private FlowIDs.FlowID _flowID;
			/// <summary>
			/// Marks an entry whose flow was freed, possibly while it still sits on the stack after
			/// a CALL, so that Free runs once and a return knows to rebuild it.
			/// </summary>
			private bool _is_free;

			public TBflow flow
			{
				get { return _flow; }
				set { _flow = value; }
			}

			public FlowIDs.FlowID flowID
			{
				get { return _flowID; }
				set { _flowID = value; }
			}

			public bool isFree
			{
				get { return _is_free; }
				set { _is_free = value; }
			}

			public TBflowInfo()
			{
				_flow = null;
				_flowID = FlowIDs.FlowID.Invalid;
				_is_free = false;
			}

			~TBflowInfo()
			{}

			public string GetName()
			{
				return _flow.GetName();
			}

			public FlowIDs.FlowID GetFlowID()
			{
				return _flowID;
			}

			public bool IsFree()
			{
				return _is_free;
			}

			public TBflow GetScene()
			{
				return _flow;
			}
		}

		public enum FLOWCON_MSG
		{
			FLOWCON_MSG_NONE = 0,
			FLOWCON_MSG_JUMP,
			FLOWCON_MSG_CALL,
			FLOWCON_MSG_CALLFAST,
			FLOWCON_MSG_RETURN,
			FLOWCON_MSG_EXIT,
			FLOWCON_MSG_MAX,
			FLOWCON_MSG_force_32 = 0x7FFFFFFF,
		}


		public TBflowManager()
		{
			_prevFlowID = FlowIDs.FlowID.Advertise;
		}

		public void SetFactory(TBflowFactory flowFactory)
		{
			_flowFactory = flowFactory;
		}

		public TBflowFactory GetFactory()
		{
			return _flowFactory;
		}

		/// <summary>
		/// Callers check IsEnd first, since an empty stack has no top. With isRemoveStack false,
		/// the freed entry stays on the stack as a placeholder that a later RETURN rebuilds.
		/// </summary>
		private void DeleteTopFlow(bool isRemoveStack = true)
		{
			TBflowInfo topInfo = GetTopFlowInfo();

			if (isRemoveStack){
				_prevFlowID = topInfo.GetFlowID();
			} else {
				_prevFlowID = topInfo.GetFlowID();
			}
			if (!topInfo.isFree)
			{
				topInfo.GetScene()?.Free();
				topInfo.isFree = true;

				if(_free_callback_event != null) _free_callback_event(topInfo);
			}

			if(isRemoveStack)
				_flowInfoStack.Remove(topInfo);
		}

		private bool IsTopFlowActive()
		{
			// A top entry with no flow, or a freed one, counts as inactive and gets no updates.
			if (IsEnd() || (GetTopFlowInfo().flow == null) || GetTopFlowInfo().isFree)
			{
				return false;
			}

			return true;
		}

		/**
	 * @brief フローマネージャの実行.
	 * @param deltaTime uif更新用フレーム差分.
	 */
		public void Excute(float deltaTime)
		{
			// 初期化が終わっていないのであれば
			if (!_initialized) {
				return; // 何もしません
			}
			// Each pass takes and clears the pending message. When a flow posts a request from
			// Init or Update, the loop runs again, so a top A calling CallFlow(B) in Update gets A
			// freed and B pushed and updated within this one call.
			do {
				FLOWCON_MSG message = _message;			// メッセージ
				_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_NONE;

				switch (message) {
					case FLOWCON_MSG.FLOWCON_MSG_NONE: break;
					case FLOWCON_MSG.FLOWCON_MSG_JUMP: // シーンジャンプ
						if (!IsEnd()) {
							DeleteTopFlow();
						}
						CreateFlow(_nextFlowInfo);
						break;
					case FLOWCON_MSG.FLOWCON_MSG_CALL: // シーンコール
						if (!IsEnd()) {
							DeleteTopFlow(false);
						}
						CreateFlow(_nextFlowInfo);
						break;
					// Pushes over the top without freeing it; the entry below keeps its state but
					// gets no Update while it is not on top.
					case FLOWCON_MSG.FLOWCON_MSG_CALLFAST: // シーンコール
						CreateFlow(_nextFlowInfo);
						break;
					case FLOWCON_MSG.FLOWCON_MSG_RETURN: // シーンリターン
						// The returning flow's ID is read before the pop so it can be passed to
						// OnComeBack.
						TBflowManager.TBflowInfo lastFlowInfo = GetTopFlowInfo();
						FlowIDs.FlowID lastFlowID = (lastFlowInfo != null) ? lastFlowInfo.flowID : FlowIDs.FlowID.Invalid;
						if (IsEnd()) {
							return;
						}
						DeleteTopFlow();
						if(!IsEnd())
						{
							lastFlowInfo = GetTopFlowInfo();
							// When the target ID is not negative and differs from the new top,
							// another RETURN is posted, and the loop pops one entry per pass until
							// they match. For example, [A,B,C] with ReturnFlow(A) frees C, then B,
							// and A's OnComeBack receives B's ID.
							if (_nextFlowInfo.flowID >= 0 && (_nextFlowInfo.flowID != lastFlowInfo.flowID))
							{
								ReturnFlow(_nextFlowInfo.flowID);
								break;
							}


							// An entry freed by CALL is dropped and built again: through the
							// factory for a real ID, or by running Init again on the same object
							// for an Invalid one.
							if (lastFlowInfo.isFree)
							{
								_flowInfoStack.Remove(lastFlowInfo);
                                CreateFlow(lastFlowInfo);
							}

                            // シーンを継続
                            GetTopFlowInfo()?.flow?.OnComeBack(lastFlowID);
                        }
						else
						{
							//何もないと警告が発生するのでADVに戻す
							TBflowInfo advertiseInfo = new TBflowInfo();
							advertiseInfo.flowID = FlowIDs.FlowID.Advertise;
							CreateFlow(advertiseInfo);
						}
						break;
					case FLOWCON_MSG.FLOWCON_MSG_EXIT: // 終わる
						if (IsEnd()) {
							return;
						}
						// Frees and pops the top, then returns without updating the entry beneath
						// it.
						DeleteTopFlow();
						return;
					default:
						return;
				};
				if (_message == TBflowManager.FLOWCON_MSG.FLOWCON_MSG_NONE) {

					if (IsTopFlowActive())
					{
						GetTopFlowInfo().flow.Update(deltaTime);
					}
				}
			} while (_message != TBflowManager.FLOWCON_MSG.FLOWCON_MSG_NONE);
		}

		/// <summary>
		/// 今のフロー名取得
		/// </summary>
		public string GetNowSceneName()
		{
			return GetTopFlowInfo().flow.GetName();
		}

		/// <summary>
		/// An Invalid ID with an object wraps that object, and a real ID asks the factory. A null
		/// factory result is still pushed and counts as inactive. A flow whose Init fails is not
		/// pushed, though the init callbacks still see the failure.
		/// </summary>
		public bool CreateFlow(TBflowInfo flow)
		{
			// ワークの初期化
			TBflowInfo newFlow;

			if (flow.flowID == FlowIDs.FlowID.Invalid)
			{
				if (flow.flow == null)
				{
					return false;
				}

				newFlow = new TBflowInfo();
				newFlow.flowID = flow.flowID;
				newFlow.flow = flow.flow;
			}
			else {
				TBflow lScn = GetFactory().CreateFlow(flow.flowID);

				newFlow = new TBflowInfo();
				newFlow.flowID = flow.flowID;
				newFlow.flow = lScn;
			}

			if (newFlow.flow != null)
			{
				// Clearing nextFlowID through its setter makes transitionFlow false but keeps
				// nextFlowNeedOpenWindows as the request left it.
				nextFlowID = FlowIDs.FlowID.Invalid;

				bool init_result = newFlow.flow.Init();

				if(_init_callback_event != null) _init_callback_event(newFlow, init_result);

				if (!init_result)
				{
					return false; // 次に強制的に切り替われる
				}
			}

			_flowInfoStack.Add(newFlow);			// スタックにつむ

			return true;
		}

		/// <summary>
		/// Overwrites the single _nextFlowInfo created by Initialize, which replaces any request
		/// not yet processed.
		/// </summary>
		private void SetNextFlowInfo(FlowIDs.FlowID flowID, TBflow flow = null)
		{
			_nextFlowInfo.flowID = flowID;
			_nextFlowInfo.flow = flow;
		}


		/// <summary> 遷移先にこのページを開いたまま遷移する </summary>
		public OutGameManager.PanelID nextFlowNeedOpenWindows { get; set; }

		/// <summary> 次に行くフローをセット </summary>
		public FlowIDs.FlowID nextFlowID { 
			get { return _nextFlowID; } 
			set {
				_nextFlowID = value;
				// Any real target also keeps the common header panel open; setting Invalid leaves
				// the panel setting unchanged.
				if (value != FlowIDs.FlowID.Invalid) nextFlowNeedOpenWindows = OutGameManager.PanelID.CommonHeader;
			} 
		}

		/// <summary> フロー遷移する事が決まっているかどうか </summary>
		public bool transitionFlow { 
			get { return (nextFlowID != FlowIDs.FlowID.Invalid) ? true : false; }
		}

		/// <summary> 遷移を開始する </summary>
		public void JumpFlow()
		{
			// Uses the target stored earlier in nextFlowID; if that is still Invalid, the jump
			// pops the top and CreateFlow pushes nothing.
			SetNextFlowInfo(nextFlowID);

			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_JUMP;
		}

		/// <summary>
		/// 次のフロー指定
		/// </summary>
		public void CallFlow(FlowIDs.FlowID flowID)
		{
			SetNextFlowInfo(flowID);

			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_CALL;
		}

		public void CallFlow(TBflow flow)
		{
			SetNextFlowInfo(FlowIDs.FlowID.Invalid, flow);
			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_CALL;
		}

		public void CallFlowFast(FlowIDs.FlowID flowID)
		{
			SetNextFlowInfo(flowID);

			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_CALLFAST;
		}

		public void CallFlowFast(TBflow flow)
		{
			SetNextFlowInfo(FlowIDs.FlowID.Invalid, flow);
			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_CALLFAST;
		}

		public void ReturnFlow()
		{
			SetNextFlowInfo(FlowIDs.FlowID.Invalid);

			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_RETURN;
		}

		/// <summary>指定Flowが見つかるまでながす</summary>
		public void ReturnFlow(FlowIDs.FlowID flowID)
		{
			SetNextFlowInfo(flowID);

			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_RETURN;
		}

		public void ExitFlow()
		{
			_message = TBflowManager.FLOWCON_MSG.FLOWCON_MSG_EXIT;
		}

		public List<TBflowInfo> GetFlowStack()
		{
			return _flowInfoStack;
		}

		/**
		 *　@brief	シーンスタックのサイズを取得.
		 *　@return	スタックのサイズを返す.
		 */
		public int		GetFlowStackSize()
		{
			if(_flowInfoStack == null) return 0;
			return _flowInfoStack.Count;
		}

		public TBflowInfo GetFlowInfo(int n = 0)
		{
			int size = GetFlowStackSize();

			if(n >= size) return null;

			// n counts down from the top: with [A,B,C], n 0 gives C and n 1 gives index 3-1-1 = 1,
			// which is B; n at or past the size gives null.
			return (_flowInfoStack[size - 1 - n]);
		}

		public bool IsEnd()
		{
			return (GetFlowStackSize() == 0);
		}

		public TBflowInfo GetTopFlowInfo()
		{
			int n = GetFlowStackSize();

			// Gives null before Initialize or on an empty stack; GetTopFlow, GetNowSceneName and
			// GetNowFlowNumber dereference the result directly, so they need a non-empty stack.
			if(_flowInfoStack == null) return null;

			int index = n - 1;
			if (index < 0)
				return null;

			return (_flowInfoStack[index]);
		}

		public TBflow GetTopFlow()
		{
			return GetTopFlowInfo().flow;
		}

		public TBflowInfo GetNextFlowInfo()
		{
			return (_nextFlowInfo);
		}

		public FlowIDs.FlowID GetPrevFrowID()
		{
			return (_prevFlowID);
		}

		public bool initialized
		{
			get { return _initialized; }
			protected set { _initialized = value; }
		}

		public bool IsInitialize()
		{
			return _initialized;
		}

		/**
		 * @brief フローマネージャの初期化.
		 */
		public void Initialize()
		{

			// Calling this again replaces the stack and the pending target with empty ones without
			// freeing the flows already stacked.
			_flowInfoStack = new List<TBflowInfo>();
			_nextFlowInfo = new TBflowInfo();
			_initialized = true;
		}

		~TBflowManager()
		{
			_flowInfoStack.Clear();
		}

		private FlowIDs.FlowID GetNowFlowNumber()
		{
			return (GetTopFlowInfo().flowID);
		}

		public void RegisterInitCallback(InitCallback callback)
		{
			// Each registered delegate runs in registration order when the event fires.
			_init_callback_event += callback;
		}

		public void RemoveInitCallback(InitCallback callback)
		{
			_init_callback_event -= callback;
		}

		public void RegisterFreeCallback(FreeCallback callback)
		{
			_free_callback_event += callback;
		}

		public void RemoveFreeCallback(FreeCallback callback)
		{
			_free_callback_event -= callback;
		}


		public delegate void InitCallback(TBflowInfo flow_info, bool init_result);
		public delegate void FreeCallback(TBflowInfo flow_info);


		private event InitCallback _init_callback_event;
		private event FreeCallback _free_callback_event;

		private FlowIDs.FlowID _nextFlowID;
		protected bool _initialized;
		private FlowIDs.FlowID _prevFlowID;					// 読んだ最後のID
		private FLOWCON_MSG _message;
		private TBflowInfo _nextFlowInfo;
		private TBflowFactory _flowFactory;
		/// <summary>
		/// Sceneリスト
		/// </summary>
		private List<TBflowInfo> _flowInfoStack;
	};
};
