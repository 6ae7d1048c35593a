/*
 * Contract for a recent project whose full path can be read and written.
 */
namespace SelleVan
{
	public interface IRecentProject
	{
		string FullPath { get; set; }
	}
}
