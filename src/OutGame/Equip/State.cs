/*
 * Phases numbered zero to three; Max, at four, follows End.
 */
namespace OutGame.Equip
{
	// 装備セットする画面の状態
	public enum State
	{
		Init = 0,
		Create = 1,
		Update,
		End,
		Max
	}
}
