using e9RHxKtirIc8UseUpZ;
using IntelliLock.Licensing;
using Localization;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ewmtyr6uXeyrHbdb80
{
    internal partial class HardwareLicenseProvider : LicenseProvider
    {
        internal static readonly object SyncRoot = new object();

        internal static string keyPrefix = "";
        private static string hardwareIdText = "";
        private static string hardwareInfo = "";

        // Cached hardware values. Each one is looked up once; see the getters in
        // HardwareLicenseProvider.HardwareInfo.cs.
        private static bool instanceSerialLoaded = false;
        private static string instanceSerial = "";
        private static bool processorIdentityLoaded = false;
        private static string processorIdentity = "";
        private static bool processorKeyLoaded = false;
        private static string processorKey = "";
        private static bool systemSerialLoaded = false;
        private static string systemSerial = "";
        private static bool wmiValueLoaded = false;
        private static string wmiValue = "";
        private static bool diskSerialLoaded = false;
        private static string diskSerial = "";
        private static bool driveSerialLoaded = false;
        private static string driveSerial = "";

        // GENERIC_READ and GENERIC_WRITE.
        private static readonly UInt32 readAccess = 0x80000000;
        private static readonly UInt32 writeAccess = 0x40000000;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern UInt32 CreateFile(string fileName, UInt32 desiredAccess, UInt32 shareMode, IntPtr securityAttributes, UInt32 creationDisposition, UInt32 flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UInt32 GetFileSize(UInt32 handle, IntPtr fileSizeHigh);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ReadFile(UInt32 handle, byte[] buffer, UInt32 bytesToRead, ref UInt32 bytesRead, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool WriteFile(UInt32 handle, byte[] buffer, UInt32 bytesToWrite, ref UInt32 bytesWritten, IntPtr overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(UInt32 handle);

        [DllImport("iphlpapi.dll")]
        private static extern Int32 GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);

        /// <summary>
        /// The leading fields of IP_ADAPTER_INFO, up to the adapter address. The rest of the native
        /// block is not declared; ReadRawSmbiosHex regrows its buffer to the size the call asks for.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct NativeAddressBlock
        {
            public IntPtr Next;
            public Int32 ComboIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string AdapterDescription;
            public UInt32 AddressLength;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Address;
        }

        /// <summary>
        /// Wraps RSACryptoServiceProvider, which is sealed, with the two calls used here.
        /// </summary>
        internal class RsaKeyContainer
        {
            private readonly RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            internal void FromXmlString(string keyXml)
            {
                rsa.FromXmlString(keyXml);
            }

            internal bool VerifySignedData(byte[] data, object hashAlgorithm, byte[] signature)
            {
                return rsa.VerifyData(data, hashAlgorithm, signature);
            }
        }

        internal interface ISignatureProvider
        {
            bool VerifySignature(string text, byte[] data, byte[] signature);
            byte[] ApplyKey(byte[] data, byte[] key);
        }

        private sealed class IssuedLicense : License
        {
            private readonly string key;

            internal IssuedLicense(string key)
            {
                this.key = key;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }

        /// <summary>
        /// Despite the name, this decodes nothing: it returns the uppercase hex MD5 digest of the
        /// UTF-16 bytes of text, always 32 characters.
        /// </summary>
        internal static string DecryptString(string text)
        {
            byte[] digest = new MD5CryptoServiceProvider().ComputeHash(Encoding.Unicode.GetBytes(text));
            string result = "";
            foreach (byte b in digest) result += b.ToString("X2");
            return result;
        }

        /// <summary>
        /// The source of the third key segment: the adapter address (or its WMI fallback) followed
        /// by the drive serial name.
        /// </summary>
        private static string GetHardwareIdentifier()
        {
            return GetProcessorKey() + GetDriveSerialName();
        }

        internal static void ShowMessage(string text)
        {
            MessageBox.Show(text);
        }

        /// <summary>
        /// True only when the recorded status is Licensed or Reactivated. While nothing is
        /// recorded yet, the installed licence is checked once and the outcome recorded.
        /// </summary>
        internal static bool EvaluateLicense()
        {
            eqClJoq7XJMy7Fsgxi record = eqClJoq7XJMy7Fsgxi.eNqYuo972();
            lock (SyncRoot)
            {
                if (record.Status == LicenseStatus.NotChecked)
                {
                    LicenseStatus status = LicenseStatus.Licensed;
                    if (new HardwareLicenseProvider().ePjJJh3sw(null, typeof(HardwareLicenseProvider), null, false, false, false, false, "", "", null, false, true, false) == null)
                        status = FileExists(InstalledLicensePath()) ? LicenseStatus.InvalidSignature : LicenseStatus.LicenseFileNotFound;
                    record.eLCEaWRHi(status);
                    record.ecexb6G7K(status);
                    record.eSSQa7FPO(status);
                }
                return record.Status == LicenseStatus.Licensed || record.Status == LicenseStatus.Reactivated;
            }
        }

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            return EvaluateLicense() ? new IssuedLicense(GetHardwareId()) : null;
        }

        /// <summary>
        /// Checks a licence file, or the installed one when licenseFile is null, and returns null
        /// when it is refused. Licence file format: UTF-8 text with "\n" line ends and no newline
        /// at the end. The last line is the Base64 RSA signature of the base part, which is all the
        /// bytes before that line. The base part's first line is the hardware id; the bytes after
        /// its "\n" are the licence data.
        /// </summary>
        internal License ePjJJh3sw(LicenseContext context, Type type, object instance, bool allowExceptions, bool unusedFlag, bool deactivate, bool reactivate, string key, string unusedText, byte[] licenseFile, bool unusedFlag2, bool checkOnly, bool loadData)
        {
            try
            {
                string installedPath = InstalledLicensePath();
                bool installed = licenseFile == null;
                if (installed)
                {
                    if (!FileExists(installedPath)) return null;
                    licenseFile = (byte[])ReadFileBytesBoxed(installedPath);
                }
                int signatureLine = Array.LastIndexOf(licenseFile, (byte)'\n');
                if (signatureLine < 0) return null;
                byte[] basePart = new byte[signatureLine];
                Array.Copy(licenseFile, basePart, signatureLine);
                byte[] signature = (byte[])FromBase64Text(Encoding.UTF8.GetString(licenseFile, signatureLine + 1, licenseFile.Length - signatureLine - 1));
                if (!VerifyRsaSignature(ParseRsaKey(ResourceLoader.DecryptString(4012)), basePart, signature)) return null;

                int idEnd = Array.IndexOf(basePart, (byte)'\n');
                if (idEnd < 0) return null;
                string hardwareId = Encoding.UTF8.GetString(basePart, 0, idEnd);
                if (!StringsEqual(hardwareId, GetHardwareId())) return null;
                License license = new IssuedLicense(hardwareId);
                if (checkOnly) return license;

                if (loadData)
                {
                    byte[] data = new byte[basePart.Length - idEnd - 1];
                    Array.Copy(basePart, idEnd + 1, data, 0, data.Length);
                    LicenseVerification.LicenseVerifier.LicenseData = data;
                }
                // The deactivation code is the transformed key, or the transformed hardware id
                // when no key is given. Reactivation accepts only the code made without a key.
                if (deactivate)
                {
                    if (installed) File.Delete(installedPath);
                    LicenseActivation.LicenseActivator.ActivationResult = DecryptString(string.IsNullOrEmpty(key) ? hardwareId : key);
                }
                if (reactivate && !StringsEqual(key, DecryptString(hardwareId))) return null;
                return license;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The installed licence file: a hidden file name in the directory of this assembly. The
        /// hidden name starts with the path separator.
        /// </summary>
        private static string InstalledLicensePath()
        {
            return (string)ConcatStrings(GetDirectoryName(GetObjectIdentity(typeof(HardwareLicenseProvider).Assembly)), ResourceLoader.DecryptString(3996));
        }
    }
}
