/*
 * Static helpers that run the license provider's call on supplied license bytes under its SyncRoot
 * lock, plus an MD5 hash of a stored string.
 */
using System.Security.Cryptography;
using System.Text;
using Localization;

namespace LicenseVerification
{
    internal class LicenseVerifier
    {
        /// <summary>
        /// Reset to empty at each load and returned afterward, so it stays empty unless something
        /// sets it during the provider call.
        /// </summary>
        internal static byte[] LicenseData = new byte[0];

        public static bool IsLicenseFileValid(byte[] licenseFile)
        {
            bool result;
            lock (ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.SyncRoot)
            {
            	// The file counts as valid when the call returns non-null; only the last three
            	// flags differ from LoadLicenseData's call.
            	result = (new ewmtyr6uXeyrHbdb80.HardwareLicenseProvider().ePjJJh3sw(null, typeof(LicenseVerifier), null, true, false, false, false, "", "", licenseFile, false, true, false) != null);
            }
            return result;
        }

        public static byte[] LoadLicenseData(byte[] licenseFile)
        {
        	LicenseData = new byte[0];
            lock (ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.SyncRoot)
            {
            	new ewmtyr6uXeyrHbdb80.HardwareLicenseProvider().ePjJJh3sw(null, typeof(LicenseVerifier), null, true, false, false, false, "", "", licenseFile, false, false, true);
            }
            return LicenseData;
        }

        public static byte[] ComputeFingerprint()
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            // Returns 16 bytes: the MD5 of the UTF-16 encoding of a stored string.
            return md5.ComputeHash(Encoding.Unicode.GetBytes(ResourceLoader.DecryptString(12244)));
        }
    }
}
