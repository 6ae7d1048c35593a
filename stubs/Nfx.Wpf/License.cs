// Stand-in for the maker's licensing (Nfx.Wpf). This build has no licence to give: every licence
// query is refused, and nothing (no key, setting or date) changes that.
using System;
using System.Globalization;

namespace Ellemex.License
{
    public enum EllemexApplicationId
    {
        AppIdMacrovisionVideoEditor
    }

    public enum LicenseLimitationId
    {
        MoreSources,
        EXPORT_RENDER_AS,
        CPProduceAVCHD,
        DVDMovieProduction,
        BR_HD_MOVIE_PRODUCTION,
        VIDEO_MaxProjectLengthAVCHD,
        VIDEO_MaxProjectLengthBD,
        VIDEO_MaxProjectLengthDVD,
        VIDEO_MaxProjectLengthVCD
    }

    public enum WebLinkId
    {
        Ndvsp_Getcompletecontent,
        Policy_URL_LaunchVisionDownloadContent,
        Wizard_URL_EllemexOnlineVersions
    }

    /// <summary>
    /// The application a licence belongs to.
    /// </summary>
    public interface IEllemexApplication
    {
    }

    /// <summary>
    /// A licence of the product: its name, the value of each limitation, its web links and its
    /// language.
    /// </summary>
    public interface IApplicationLicense : IDisposable
    {
        string GetProductName();
        int GetLimitationValue(LicenseLimitationId id);
        string GetWebLink(WebLinkId id);
        CultureInfo Language { get; }
    }

    public static class Global
    {
        /// <summary>
        /// Always refuses: there is no licence in this build.
        /// </summary>
        public static IApplicationLicense CheckAndInitLicense(EllemexApplicationId applicationId)
        {
            return null;
        }
    }

    /// <summary>
    /// Checks the licences of installed content; with no licence there is nothing to release.
    /// </summary>
    public class ContentLicenseChecker
    {
        public static ContentLicenseChecker Instance { get; } = new ContentLicenseChecker();

        public void DeInit()
        {
        }
    }
}
