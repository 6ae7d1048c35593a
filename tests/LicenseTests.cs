/*
 * Checks what the program allows when its policy hands out no licence, and that the enabled
 * document types follow the shared configuration.
 */
using Ellemex.Framework.Policy;
using Ellemex.License;
using SelleVan.Common;
using Xunit;

namespace SelleVan.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void WithoutALicenceNothingIsGrantedAndUpgradesShow()
        {
            var policy = new Ellemex11Policy(EllemexApplicationId.AppIdMacrovisionVideoEditor);
            // GetUnderlyingObject returns null here, so SetLicense is given no licence at all.
            LicenseHelper.SetLicense(policy.GetUnderlyingObject("ApplicationLicense") as IApplicationLicense);

            // Capture and export are offered only where their limitation is 1.
            Assert.Equal(0, LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.MoreSources, false));
            Assert.Equal(0, LicenseHelper.GetLimitationGlobalValue(LicenseLimitationId.EXPORT_RENDER_AS, false));
            // 501 is not one of the enum's named values, and the answer is still 0.
            Assert.Equal(0, LicenseHelper.GetLimitationValue((LicenseLimitationId)501, false, true));
            // With no licence, the upgrade icon is shown for Blu-ray production.
            Assert.True(LicenseHelper.IsShowUpgradeIcon(LicenseLimitationId.BR_HD_MOVIE_PRODUCTION));
        }

        [Fact]
        public void DocumentTypesFollowTheConfiguration()
        {
            Assert.True(DocTypePermission.IsBluRayEnabled());
            // The setting lives on the shared configuration, so the finally block restores it for
            // the other tests. DVD staying enabled shows that each type has its own switch.
            AppSolution.Configuration.DocTypes.BluRay = false;
            try
            {
                Assert.False(DocTypePermission.IsBluRayEnabled());
                Assert.True(DocTypePermission.IsDVDVideoEnabled());
            }
            finally
            {
                AppSolution.Configuration.DocTypes.BluRay = true;
            }
        }
    }
}
