/*
 * Runs the card-draw scene for a one-card or ten-card draw as a per-frame state machine. Create
 * builds two GachaGameObjects sets from the panel, one with one card and one with ten.
 * setFlowInstance stores the flow, picks a set, dresses its cards from the flow and enters
 * STANDBY. Update then shows an arrow and waits for a swipe: up for one card, right for ten. It
 * starts the root Animator, plays jump and landing sounds as the animation time passes fixed
 * marks, and when the animation ends asks the flow's result panel to start acting. Create must run
 * before setFlowInstance.
 */
using System.Collections.Generic;
using UnityEngine ;
using brivovio;
using UI.Equip;
using UnityEngine.Events;
using OutGame.Gacha;

namespace UI {
	public class GachaDrawLotteriesPanel : PanelBase
	{
		public enum State
		{
			INIT,
			STANDBY,
			DRAW01_START,
			DRAW01_START2,
			WAIT01,
			OPEN01,
			DRAW10_START,
			DRAW10_START2,
			WAIT10,
			OPEN10,
			RESULTACT,
			STANDBY_ONEMORE,
			ONEMORE,
			RETURN,
			PANEL_END,
		}

		public enum Button
		{
			HOME,
			BACK,
		}

		#region Member fields
		/// <summary>
		/// Within this class only Create (INIT) and setFlowInstance (STANDBY) set this from outside
		/// Update.
		/// </summary>
		public State _state;

		private GachaFlow _flow;

		/// <summary>
		/// True selects gachaGameObjs[0] and the upward swipe; false selects the ten-card set and
		/// the rightward swipe.
		/// </summary>
		private bool _isOne;

		/// <summary>
		/// _isMouseDown and _mousePos carry the press position, in viewport coordinates, from the
		/// frame the button goes down to the frame it comes up.
		/// </summary>
		private bool _isMouseDown ;

		private Vector3 _mousePos ;

		private Camera _uiCam ;
		public bool _isGoEquip;

		private GachaGameObjects[] gachaGameObjs;
		private GachaGameObjects _current;

		private GameObject _arrow;
		private GameObject _arrow_vertical;
		#endregion

		private UISprite _whiteCard;
		public UISprite whieCard{ get { return _whiteCard; } }
		/// <summary>
		/// One draw layout found by name under the panel: card slots, a second lettered slot per
		/// card, effects, and a background whose tweeners restart with the slide animation. The
		/// jump and landing indexes make each sound play once per run.
		/// </summary>
		public class GachaGameObjects
		{
			public GameObject root;
			public GameObject ef;
			public GameObject ef2;

			public GameObject bg;
			private UITweener[] bgTweeners;

			public GameObject cardsRoot;
			public GameObject[]  cards;
			public GameObject[]  cardAs;

			private const float LAND_BIAS = -12; 
			private const float LAND_BIAS2 = -18;

			private int jumpTimeIndex;
			private int landingTimeIndex;

			private float[] cardJumpTimes;
			private float[] cardLandingTimes;

			private float totalTime;

			/// <summary>
			/// n is the card count. Numbered slots null_card_01 to null_card_NN are paired with
			/// letters in reverse order: for n = 10, index 0 gets null_card_j and index 9 gets
			/// null_card_a; for n = 1 the only card gets null_card_a.
			/// </summary>
			public GachaGameObjects (GameObject parent, string name, int n)
			{
				this.root = TBmonoBehaviour.SearchAssignPass (parent.transform, name);
				this.ef = TBmonoBehaviour.SearchAssignPass (this.root.transform, "ef");
				this.ef2 = TBmonoBehaviour.SearchAssignPass (this.root.transform, "null_card_all/ef");
				this.cardsRoot = TBmonoBehaviour.SearchAssignPass (this.root.transform, "null_card_all");
				this.bg = TBmonoBehaviour.SearchAssignPass (this.root.transform, "null_BG");
				this.bgTweeners = this.GetUITweeners (this.bg).ToArray();
				this.cards = new GameObject[n];
				this.cardAs = new GameObject[n];

				for (int i = 0; i < n; ++i) {
					this.cards [i] = TBmonoBehaviour.SearchAssignPass (this.cardsRoot.transform, "null_card_" + (i + 1).ToString ("D2"));
					this.cardAs [i] = TBmonoBehaviour.SearchAssignPass (this.cardsRoot.transform, "null_card_" + (char)(n - i - 1 + (int)'a'));
				}

				AddCollider();
			}

			/// <summary>
			/// Gives each card slot a 100 by 100 BoxCollider2D; the constructor calls this once.
			/// </summary>
			void AddCollider()
			{
				for (int i = 0; i < this.cards.Length; ++i) 
				{
					this.cards [i].AddComponent<BoxCollider2D>();
					BoxCollider2D bc = this.cards[i].GetComponent<BoxCollider2D>(); 
					bc.size = new Vector2(100.0f, 100.0f);
				}
			}

			/// <summary>
			/// flow.cardUraId and flow.cardGlowColors need an entry for every card index. The back
			/// sprite is gold for 1, rainbow for 2 and green otherwise, set on both slots of the
			/// card. The glow is white for 1, yellow above 1 and hidden at 0 or below. Effects go
			/// off, and the background tweeners are rewound and disabled so StartSlideAndJumpAction
			/// can replay them.
			/// </summary>
			public void PrepareForActing(GachaFlow flow)
			{
				for (int i = 0; i < this.cards.Length; ++i) {
					string bgSpriteName = "card_back_green";
					if (flow.cardUraId[i] == 1) { bgSpriteName = "card_back_gold";	}
					if (flow.cardUraId[i] == 2) { bgSpriteName = "card_back_rainbow"; }

					GameObject nc = this.cards [i].transform.Find ("card").gameObject;
					nc.GetComponent<UISprite>().spriteName = bgSpriteName;
					nc = this.cardAs [i].transform.Find ("card").gameObject;
					nc.GetComponent<UISprite>().spriteName = bgSpriteName;

					GameObject gc = this.cards [i].transform.Find ("glow").gameObject;
					if(flow.cardGlowColors[i]>0)
					{
						gc.GetComponent<UISprite>().color = flow.cardGlowColors[i] == 1 ? Color.white : Color.yellow;
						gc.SetActive(true);
					}
					else
					{
						gc.SetActive(false);
					}
					this.cards [i].SetActive (true);
				}
				this.ef.SetActive (false);
				if (this.ef2 != null) {
					this.ef2.SetActive (false);
				}
				this.bg.SetActive (true);
				SetTweenerDisable(bgTweeners);

			}

			/// <summary>
			/// Restarts the Animator's current layer-0 state at time zero with speed 0, holding the
			/// first frame until StartSlideAndJumpAction sets the speed back to 1.
			/// </summary>
			public void ResetSlideAndJumpAction()
			{
				Animator am = this.root.GetComponent<Animator>();
				AnimatorStateInfo asi = am.GetCurrentAnimatorStateInfo(0);
				am.Play(asi.fullPathHash, 0 ,0.0f);
				am.speed = 0.0f;

			}
			public void StartSlideAndJumpAction()
			{
				Animator am = this.root.GetComponent<Animator>();
				am.speed = 1.0f;

				this.ef.SetActive (true);
				if (this.ef2 != null) {
					this.ef2.SetActive (true);
				}
				this.bg.SetActive (true);
				SetTweenerEnable(bgTweeners);

				// The marks use the same units as totalTime, which UpdateSlideAndJumpAction
				// multiplies by the normalized animation time. One card jumps and lands once; ten
				// cards have ten marks of each.
				if (cards.Length == 1) 
				{
					cardJumpTimes = new float[]{8};
					cardLandingTimes = new float[]{69};
					totalTime = 84;
				} 
				else 
				{
					cardJumpTimes = new float[]{45,52,59,66,73,80,87,94,101,108};
					cardLandingTimes = new float[]{159,164,169,174,179,184,189,194,199,223};
					totalTime = 266;
				}
				// The indexes restart so each sound plays once per run. This method must run
				// before UpdateSlideAndJumpAction, which reads these arrays.
				jumpTimeIndex = 0;
				landingTimeIndex = 0;


					
			}

			List<UITweener> GetUITweeners(GameObject go)
			{
				List<UITweener> twList = new List<UITweener>();
				GetUITweeners(go, twList);
				return twList;
			}

			void GetUITweeners(GameObject go, List<UITweener> tweeners)
			{
				tweeners.AddRange(go.GetComponentsInChildren<UITweener>());
			}

			void SetTweenerEnable(UITweener[] tweeners)
			{
				foreach(UITweener tw in tweeners)
				{
					tw.enabled = true;
					tw.ResetToBeginning();
					tw.PlayForward();
				}
			}

			void SetTweenerDisable(UITweener[] tweeners)
			{
				foreach(UITweener tw in tweeners)
				{
					tw.enabled = false;
					tw.ResetToBeginning();
				}
			}

			/// <summary>
			/// Called each frame while waiting. For example, with ten cards and normalizedTime 0.5,
			/// time is 133: every jump mark up to 108 has passed, and no landing mark (the first is
			/// 159) has.
			/// </summary>
			public bool UpdateSlideAndJumpAction(GachaFlow flow)
			{
				Animator am = this.root.GetComponent<Animator>();
				AnimatorStateInfo asi = am.GetCurrentAnimatorStateInfo(0);
				float time = asi.normalizedTime * totalTime;

				// The loop starts at the first unplayed mark and advances the index for each mark
				// passed. Because the marks ascend, several marks crossed in one frame each play a
				// sound in that frame.
				for (int i = jumpTimeIndex; i < cardJumpTimes.Length; i++) 
				{
					if (time > cardJumpTimes [i]) 
					{
						// card jump sound
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (37);
						jumpTimeIndex++;
					}
				}

				for (int i = landingTimeIndex; i < cardLandingTimes.Length; i++) 
				{
					if (time > cardLandingTimes [i]) 
					{
						int ci = 1;
						// With ten cards, landing indexes 0 to 8 map to results 2 to 10, and the
						// last landing, index 9, maps to result 1. One card always uses result 1.
						// gachaResult must hold that many entries.
						if (cardLandingTimes.Length == 10) 
						{
							ci = (landingTimeIndex < 9) ? landingTimeIndex+2 : 1; 
						}
						// card landing sound	

						// rarity (SE Check)
						int seNum = 38;
						if(flow.gachaResult[ci - 1].rarity == 3)
						{
							seNum = 39;
						}
						if(flow.gachaResult[ci - 1].rarity == 4)
						{
							seNum = 40;
						}						

						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (seNum);
						landingTimeIndex++;
					}
				}

				// True once the current state has played through once. normalizedTime keeps
				// growing past 1 if the state loops.
				return asi.normalizedTime >= 1.0f;
			}
		}

		/// <summary>
		/// 作成
		/// </summary>
		public override void Create(GameObject go)
		{
			base.Create(go);

			// Requires an object named UICamera with a Camera; the swipe checks in Update convert
			// mouse positions through it.
			GameObject uiCam = GameObject.Find("UICamera") ;
			_uiCam = uiCam.GetComponent<Camera>();

			this._arrow = TBmonoBehaviour.SearchAssignPass (this._panel.transform, "arrow");
			this._arrow_vertical = TBmonoBehaviour.SearchAssignPass (this._panel.transform, "arrow_vertical");

			this._whiteCard = TBmonoBehaviour.SearchAssignPass<UISprite> (this._panel.transform, "card_white");
			// Index 0 is the one-card set and index 1 the ten-card set; setFlowInstance, HideCard
			// and RestCard choose between them with _isOne.
			gachaGameObjs = new GachaGameObjects[2];
			gachaGameObjs [0] = new GachaGameObjects (this._panel, "null_card_fry_01", 1);
			gachaGameObjs [1] = new GachaGameObjects (this._panel, "null_card_fry_10", 10);
			_current = null;
			this._state = State.INIT;

		}

		/// <summary>
		/// Moves the daiza panel root under the daiza child of the chosen set and shows it. Because
		/// worldPositionStays is false, it keeps its local transform. If either object is not
		/// found, nothing happens.
		/// </summary>
		public void AtachDaiza(GachaDrawLotteriesDaiza daiza, bool isOne)
		{
			string daizaName = isOne ? "null_card_fry_01" : "null_card_fry_10" ;
			Transform parentTransform = TBmonoBehaviour.SearchTrnasform(this._panel.transform, daizaName) ;
			if( parentTransform != null ) {
				parentTransform = TBmonoBehaviour.SearchTrnasform(parentTransform.transform, "daiza");
				if (parentTransform != null)
				{
					GameObject parentObject = parentTransform.gameObject;
					daiza._gameObject.transform.SetParent(parentTransform, false);
					daiza._gameObject.SetActive(true);
				}
			}
		}

		public override void Show(bool hide = false, int option = 0)
		{
			base.Show (hide, option);
		}

		public void panelOff()
		{
		}

		/// <summary>
		/// Both roots are hidden first so only the chosen set is visible. The flow's card data must
		/// already be filled, since PrepareForActing reads it here.
		/// </summary>
		public void setFlowInstance(GachaFlow flow, bool isOne)
		{
			this._flow = flow;
			this._state = State.STANDBY;
			this._isOne = isOne;
			this._current = this.gachaGameObjs[this._isOne ? 0 : 1];
			this.gachaGameObjs[0].root.SetActive (false);
			this.gachaGameObjs[1].root.SetActive (false);
			this._current.PrepareForActing (this._flow);
			this._current.root.SetActive (true);

			this.Show(false);
		}

		/// <summary>
		/// cardNo is 1-based: cardNo 1 hides cards[0].
		/// </summary>
		public void HideCard(int cardNo)
		{
			GameObject card = this.gachaGameObjs[this._isOne ? 0 : 1].cards[cardNo-1];
			card.SetActive(false);
		}

		/// <summary>
		/// Reactivates every card slot of the set chosen by _isOne.
		/// </summary>
		public void RestCard()
		{
			int a = _isOne ? 0 : 1;
			for (int i = 0; i < this.gachaGameObjs[a].cards.Length; ++i) 
			{
				this.gachaGameObjs [a].cards [i].SetActive (true);
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{		
			switch(this._state)
			{
			case State.INIT:
				break;
			case State.STANDBY:
				if (this._arrow != null) {this._arrow.SetActive (false); }
				if (this._arrow_vertical != null) {this._arrow_vertical.SetActive (false); }
				this._isGoEquip = false;
				// STANDBY lasts one frame: it hides both arrows and branches to the one-card or
				// ten-card path.
				this._state = this._isOne ? State.DRAW01_START : State.DRAW10_START;
				break;
			// Freezes the one-card animation at its first frame and shows the vertical arrow until
			// the swipe.
			case State.DRAW01_START:
				this._state = State.DRAW01_START2;
				this._isMouseDown = false;
				if (this._arrow_vertical != null) {this._arrow_vertical.SetActive (true); }
				this.gachaGameObjs[0].ResetSlideAndJumpAction();
				break;
			// A swipe is a press followed by a release at least 0.1 viewport units higher, a tenth
			// of the view height. A press at y 0.30 and release at 0.45 starts the draw. A release
			// at 0.35 does not, and the next press is measured afresh.
			case State.DRAW01_START2:
				if( !this._isMouseDown && Input.GetMouseButtonDown(0) )
				{
					this._isMouseDown = true;
					this._mousePos = this._uiCam.ScreenToViewportPoint(Input.mousePosition) ;
				}
				else if( this._isMouseDown && Input.GetMouseButtonUp(0) )
				{
					this._isMouseDown = false ;

					if( this._uiCam.ScreenToViewportPoint(Input.mousePosition).y >= this._mousePos.y+0.1f )
					{
						if (this._arrow_vertical != null) {this._arrow_vertical.SetActive (false); }
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (35);
						this._current.StartSlideAndJumpAction();
						this._state = State.WAIT01;
					}
				}
				break;
			case State.WAIT01:
				if (this._current.UpdateSlideAndJumpAction(_flow)) {
					this._state = State.OPEN01;
				}
				break;
			// Runs for one frame, handing off to the result panel; this Update has no transition
			// out of RESULTACT.
			case State.OPEN01:
				this._flow._gachaResultPanel.StartActing();
				this._state = State.RESULTACT;
				break;
			case State.DRAW10_START:
				this._state = State.DRAW10_START2;
				this._isMouseDown = false;
				if (this._arrow != null) { this._arrow.SetActive (true); }
				this.gachaGameObjs[1].ResetSlideAndJumpAction ();
				break;
			case State.DRAW10_START2:
				if( !this._isMouseDown && Input.GetMouseButtonDown(0) )
				{
					this._isMouseDown = true;
					this._mousePos = this._uiCam.ScreenToViewportPoint(Input.mousePosition) ;
				}
				else if( this._isMouseDown && Input.GetMouseButtonUp(0) )
				{
					this._isMouseDown = false ;

					// Same check as the one-card swipe, but rightward on x: a press at x 0.20
					// needs a release at 0.30 or more.
					if( this._uiCam.ScreenToViewportPoint(Input.mousePosition).x >= this._mousePos.x+0.1f )
					{
						if (this._arrow != null) { this._arrow.SetActive (false); }
						TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE (35);
						this._current.StartSlideAndJumpAction();
						this._state = State.WAIT10;
					}
				}
				break;
			case State.WAIT10:
				if (this._current.UpdateSlideAndJumpAction (_flow)) {
					this._state = State.OPEN10;
				}
				break;
			case State.OPEN10:
				this._flow._gachaResultPanel.StartActing();
				this._state = State.RESULTACT;
				break;
			case State.RESULTACT:
				break;
			case State.RETURN:
				break;
			// STANDBY_ONEMORE moves to ONEMORE on the next frame; RESULTACT, RETURN and ONEMORE
			// stay put here.
			case State.STANDBY_ONEMORE:
				this._state = State.ONEMORE;
				break;
			case State.ONEMORE:
				break;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		// button
		public void SetCallback(ISimpleCallback callback,Button state)
		{
			// Both buttons live on the shared common button panel; callback.Excute is handed to
			// its home or back button.
			switch(state)
			{
			case Button.HOME:
				ogComBtn panelComBtn = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				panelComBtn.SetButtonHome( new EventDelegate.Callback(callback.Excute) );
				break;
			case Button.BACK:
				ogComBtn panelComBtn2 = TBsingleton<OutGameManager>.Instance.GetPanelInstance<ogComBtn>(OutGameManager.PanelID.CommonButton);
				panelComBtn2.SetButtonBack( new EventDelegate.Callback(callback.Excute) );
				break;

			default:
				break;
			}
		}

		/// <summary>
		/// Only hides the panel; the state is left as it is.
		/// </summary>
		public void PanelExit() 
		{
			this.Show(true);
		}
	}
}
