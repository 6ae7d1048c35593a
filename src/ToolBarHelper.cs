/*
 * Toolbar button IDs, plus a contract that reports each button's default visible and enabled state
 * and handles its clicks.
 */
namespace SelleVan
{
	public enum ToolBarButtonId
	{
		Undo = 0,
		Redo,
		Back,
		Next,
		Save,
		SaveAs,
		Burn,
		Write,
		Abort,
		Export,
		StartExport,
		DiscFormat,
		MultiExport
	}

	public interface IToolBarHelper
	{
		void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable);
		void DoButtonClick(ToolBarButtonId buttonId);
	}
}
