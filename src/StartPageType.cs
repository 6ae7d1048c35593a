/*
 * Lists the start-page menu variants, with explicit values zero through four.
 */
namespace SelleVan
{
	public enum StartPageType
	{
		NormalMenu = 0,
		CaptureToHardDiscContinueMenu = 1,
		EditContinueMenu = 2,
		BurnContinueMenu = 3,
		RecordToDiscContinueMenu = 4
	}
}
