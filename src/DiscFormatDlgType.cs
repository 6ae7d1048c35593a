/*
 * Lists the disc-format dialog kinds; BurnVideoData is an alias of NewProject.
 */
namespace SelleVan
{
	public enum DiscFormatDlgType
	{
		NewProject = 0,
		BurnVideoData = NewProject,
		SwitchDiscFormat = 1
	}
}
