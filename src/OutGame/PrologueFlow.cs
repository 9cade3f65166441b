/*
 * Plays the prologue by polling in Update. Init starts loading the panel bundle. The Load state
 * builds and shows the panel once the bundle is ready. Each later state waits for the panel's
 * finished flag for the current step and then starts the next one. After the out step the flow
 * jumps to the main menu, and Free tears down the panel and its bundle.
 */
using brivovio;
using Flow;
using UI;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Plays the prologue (first word, background change, second word, third word with particles,
	/// out), clears the first tutorial step, then goes to the main menu.
	/// </summary>
	public class PrologueFlow : TBflow
	{
		/// <summary>
		/// One state per animation step; each is left only when the panel reports that step
		/// finished, so the steps run strictly in order.
		/// </summary>
		enum State
		{
			Load,
			FirstWord,
			ChangeBG,
			SecondWord,
			TherdWord,
			Out,
			Wait,
		}

		/// <summary>
		/// Loaded in Init, polled in the Load state and unloaded in Free.
		/// </summary>
		const string PROLOGUE_PANEL = "2dassets/outgame/prologue/prologue.prefab";

		State _state;
		ProloguePanel _panel;

		public PrologueFlow()
		{
		}

		public override bool Init()
		{
			_state = State.Load;
			_panel = null;
			AssetBundleFileManager.Instance.Load(PROLOGUE_PANEL);
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state) {
			case State.Load:
				int errorno;
				// errorno is not read; the state only moves on once the bundle reports loaded.
				if (AssetBundleFileManager.Instance.IsLoaded(PROLOGUE_PANEL, out errorno)) {
					_panel = new ProloguePanel();
					// The panel is built from the loaded prefab, so this must wait for IsLoaded.
					_panel.Create(AssetBundleFileManager.Instance.Get<GameObject>(PROLOGUE_PANEL));
					_panel.Show();
					FadeManager.Instance.Request(FadeManager.Type.Out);
					_panel.PlayFirstWord();
					_state = State.FirstWord;
				}
				break;
			case State.FirstWord:
				if (_panel.IsFinishedFirstWord) {
					_panel.PlayChangeBG();
					_state = State.ChangeBG;
				}
				break;
			case State.ChangeBG:
				if (_panel.IsFinishedChangeBG) {
					_panel.PlaySecondWord();
					_state = State.SecondWord;
				}
				break;
			case State.SecondWord:
				if (_panel.IsFinishedSecondWord) {
					_panel.PlayTherdWord();
					// The third word and the particles start on the same frame and share one wait.
					_panel.PlayParticle();
					_state = State.TherdWord;
				}
				break;
			case State.TherdWord:
				if (_panel.IsFinishedTherdWord) {
					_panel.PlayOut();
					_state = State.Out;
				}
				break;
			case State.Out:
				if (_panel.IsFinishedOut) {
					// The tutorial step is cleared before the jump is requested; Wait has no case,
					// so nothing runs again while the flow manager switches flows.
					TutorialManager.Instance.ClearTutorial(TutorialManager.No.Init);
					TBflowManager.Instance.nextFlowID = FlowIDs.FlowID.MainMenu;
					TBflowManager.Instance.JumpFlow();
					_state = State.Wait;
				}
				break;
			}
		}

		public override void Free()
		{
			// The panel is destroyed before the bundle it was created from is unloaded.
			_panel.Destroy();
			AssetBundleFileManager.Instance.Unload(PROLOGUE_PANEL);
		}

		public override void ExecFinalize()
		{
		}
	}
}
