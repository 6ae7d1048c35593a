namespace SelleVan
{
	public enum MakeMovieType
	{
		/// <summary>
		/// Values are explicit, and NormalMakeMovie, being 0, is the default.
		/// </summary>
		NormalMakeMovie = 0,
		EditMakeMovie = 1, //Edit Make movie 
		NewMakeMovie = 2,
	}
}
