using System.Diagnostics;
using System.Globalization;
using Ellemex.License;

namespace SelleVan.Common
{
    /// <summary>
    /// Asks the licence and obeys it. Without a licence every limitation is 0, every upgrade icon
    /// shows and there is no web link.
    /// </summary>
    public static class LicenseHelper
    {
        private static IApplicationLicense _license;

        /// <summary>
        /// The application the licence was issued for.
        /// </summary>
        public static IEllemexApplication EllemexApplication { get; private set; }

        public static CultureInfo Language => _license?.Language ?? CultureInfo.CurrentUICulture;

        public static void SetLicense(IApplicationLicense license)
        {
            _license = license;
        }

        public static void Init()
        {
            NVTrace.TraceOutput(_license == null ? "No licence: the program runs unlicensed." : "Licensed: " + _license.GetProductName());
        }

        public static void SetEllemexApplication(IEllemexApplication application)
        {
            EllemexApplication = application;
        }

        /// <summary>
        /// The ad session is a service that is not part of this build.
        /// </summary>
        public static void InitAdvSession()
        {
            NVTrace.TraceOutput("Ad session: no ad service in this build.");
        }

        public static int GetLimitationGlobalValue(LicenseLimitationId id, bool showUpgradeHint)
        {
            int value = _license == null ? 0 : _license.GetLimitationValue(id);
            if (value == 0 && showUpgradeHint)
            {
                NVTrace.TraceOutput(id + " needs an upgrade.");
            }
            return value;
        }

        /// <summary>
        /// The licence holds one value a limitation for the whole installation, so the global value
        /// is the one asked for.
        /// </summary>
        public static int GetLimitationValue(LicenseLimitationId id, bool showUpgradeHint, bool useGlobalValue)
        {
            return GetLimitationGlobalValue(id, showUpgradeHint);
        }

        /// <summary>
        /// The upgrade icon shows for a feature the licence does not grant.
        /// </summary>
        public static bool IsShowUpgradeIcon(LicenseLimitationId id)
        {
            return GetLimitationGlobalValue(id, false) == 0;
        }

        public static void OpenWebLink(WebLinkId id)
        {
            string url = _license?.GetWebLink(id);
            if (string.IsNullOrEmpty(url))
            {
                NVTrace.TraceOutput("No web link for " + id);
                return;
            }
            Process.Start(url);
        }
    }

    /// <summary>
    /// Which document types this installation offers, as the configuration says.
    /// </summary>
    public static class DocTypePermission
    {
        public static bool IsAVCHDEnabled() => AppSolution.Configuration.DocTypes.AVCHD;
        public static bool IsBluRayEnabled() => AppSolution.Configuration.DocTypes.BluRay;
        public static bool IsDVDVREnabled() => AppSolution.Configuration.DocTypes.DVDVR;
        public static bool IsDVDVideoEnabled() => AppSolution.Configuration.DocTypes.DVDVideo;
        public static bool IsImportAVCHDEnabled() => AppSolution.Configuration.DocTypes.ImportAVCHD;
        public static bool IsMiniDVDEnabled() => AppSolution.Configuration.DocTypes.MiniDVD;
        public static bool IsMovieEnabled() => AppSolution.Configuration.DocTypes.Movie;
    }
}
