/*
 * Checks licensing on a machine with no valid licence. A well-formed file with a bad signature is
 * refused and yields no data, and the activation calls fail when no licence is installed. The
 * hardware id and licence key stay the same from call to call.
 */
using System;
using System.Text;
using ewmtyr6uXeyrHbdb80;
using LicenseActivation;
using LicenseVerification;
using Xunit;

namespace CmsService.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void LicenceFileWithBogusSignatureIsRefusedAndGivesNoData()
        {
            // Well formed: hardware id line, data line, then a Base64 signature that is not valid.
            string text = HardwareLicenseProvider.GetHardwareId() + "\nsome licence data\n" + Convert.ToBase64String(new byte[128]);
            byte[] licenseFile = Encoding.UTF8.GetBytes(text);

            // The file splits cleanly into id, data and signature, so the refusal has to come from
            // the signature check, and no data is loaded.
            Assert.False(LicenseVerifier.IsLicenseFileValid(licenseFile));
            Assert.Empty(LicenseVerifier.LoadLicenseData(licenseFile));
        }

        [Fact]
        public void ActivationRefusesWithoutInstalledLicence()
        {
            Assert.False(LicenseActivator.Reactivate("some code"));
            Assert.Equal("", LicenseActivator.Deactivate());
            Assert.Null(new HardwareLicenseProvider().GetLicense(null, typeof(LicensingTests), null, false));
        }

        [Fact]
        public void HardwareIdAndLicenseKeyAreStable()
        {
            string id = HardwareLicenseProvider.GetHardwareId();
            Assert.NotEmpty(id);
            Assert.Equal(id, HardwareLicenseProvider.GetHardwareId());

            string key = HardwareLicenseProvider.ComputeLicenseKey(true, true, true, true, true, true);
            Assert.Equal(key, HardwareLicenseProvider.ComputeLicenseKey(true, true, true, true, true, true));
            // Turning off every option changes the key, so the flags feed into its value.
            Assert.NotEqual(key, HardwareLicenseProvider.ComputeLicenseKey(false, false, false, false, false, false));
        }
    }
}
