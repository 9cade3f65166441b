// The still-art element of the equip screen: the card's still art, closed by a tap.
namespace OutGame.Equip
{
	namespace Main
	{
		/// <summary>
		/// カードスチル スタック要素 (the caller has set the card with CardStillWinIns.InitData).
		/// </summary>
		public class StillStackElement : WindowStackElement
		{
			public StillStackElement(StackManager stack, MainFlow owner)
				: base(stack, owner)
			{
			}

			protected override UI.PanelBase Win
			{
				get { return CardStillWinIns; }
			}

			protected override void SetCallbacks(bool set)
			{
				CardStillWinIns.SetTapCallback(set ? OnCloseTap : null);
			}

			/// <summary>The still art opens without a sound.</summary>
			protected override void PlayOpenSE()
			{
			}
		}
	}
}
