/*
 * Identifies application pages; the values count up from None at zero.
 */
namespace SelleVan
{
	public enum PageId
	{
		None = 0,
		StartPage,
		CaptureToHDPage,
		CaptureToMediaPage,
		ContentPage,
		AVChaptersPage,
		StillPictureGroupPage,
		PreviewPage,
		RecordSetupPage,
		RecordPage,
		EditingPage,
		PVRChaptersPage,
		ExportPage,
		EditMVRVideoPage,
		EditBDAVVideoPage,
		PlaylistsPage,
		EditPlaylistPage,
		MVRChaptersPage,
		VirtualContentPage,
		BDAVChaptersPage,
		/// <summary>
		/// TimelinePage, declared after this, reuses EditingPage's value, so the two compare equal.
		/// </summary>
		MenuAuthoringPage,
		/// <summary>
		/// The timeline is on the editing page.
		/// </summary>
		TimelinePage = EditingPage,
	}
}
