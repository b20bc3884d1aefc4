/*
 * Collects machine-specific text from WMI queries and a native adapter call, turns it into a
 * grouped identifier string, and provides the surrounding license provider with helpers for files,
 * named streams, registry keys, RSA checks and encodings. RefreshHardwareInfo tries
 * GetProcessorIdentity, then GetDiskSerialFromSearch, then GetFirstInstanceSerial, and passes the
 * first result that did not throw through keyPrefix, DecryptString, Unicode encoding and
 * fixed-offset separator inserts. GetHardwareId runs that refresh first and then applies the same
 * steps to a resource string. The private hardware getters keep their answer in static fields
 * guarded by a loaded flag, so their WMI work runs once per process. Most of the NoInlining
 * methods at the end cast object arguments and forward to a single framework or class member,
 * throwing InvalidCastException on the wrong type.
 */
using ewmtyr6uXeyrHbdb80;
using Localization;
using Microsoft.Win32;
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace ewmtyr6uXeyrHbdb80
{
    internal partial class HardwareLicenseProvider : LicenseProvider
    {
        private UInt32 seedValue = 1;

        /// <summary>
        /// Calls RefreshHardwareInfo first, which resets the static hardwareInfo, then builds the
        /// returned id from a resource string rather than from that hardware text, using the same
        /// shaping steps as RefreshHardwareInfo.
        /// </summary>
        internal static string GetHardwareId()
        {
            RefreshHardwareInfo();
            hardwareIdText = ResourceLoader.DecryptString(2494);
            // keyPrefix is prepended only when it is non-empty, so it must not be null; with an
            // empty prefix the resource text goes straight to DecryptString.
            if (keyPrefix.Length > 0) hardwareIdText = (string)ConcatStrings(keyPrefix, hardwareIdText);
            hardwareIdText = DecryptString(hardwareIdText);
            // Unicode encoding gives two bytes per character and only the first 16 bytes are
            // formatted, so the text must be at least 8 characters long or b[i] throws
            // IndexOutOfRangeException; longer text is cut at 16 bytes.
            byte[] b = (byte[])EncodeStringBytes(GetUnicodeEncoding2(), hardwareIdText); hardwareIdText = ""; for (int i = 0; i < 16; i++) hardwareIdText += b[i].ToString(ResourceLoader.DecryptString(2578));
            hardwareIdText = (string)ConcatThreeStrings(ResourceLoader.DecryptString(2586), hardwareIdText, ResourceLoader.DecryptString(2592));
            // Each offset is measured after the earlier inserts, so the four Insert calls must
            // stay in this order; changing the wrapper strings on the line above shifts where the
            // separators land.
            hardwareIdText = hardwareIdText.Insert(9, ResourceLoader.DecryptString(2598));
            hardwareIdText = hardwareIdText.Insert(14, ResourceLoader.DecryptString(2604));
            hardwareIdText = hardwareIdText.Insert(19, ResourceLoader.DecryptString(2610));
            hardwareIdText = hardwareIdText.Insert(24, ResourceLoader.DecryptString(2616));
            return hardwareIdText;
        }


        /// <summary>
        /// Rebuilds and returns the static hardwareInfo from the first hardware source that does
        /// not throw, then shapes it with the same transform, byte formatting and separators that
        /// GetHardwareId uses.
        /// </summary>
        internal static string RefreshHardwareInfo()
        {
            hardwareInfo = "";
            // The next source is tried only when the previous one throws; an empty string returned
            // without an exception is kept as is. If all three throw, the value stays empty and
            // the steps below still run on the suffix alone.
            try
            {
                hardwareInfo = GetProcessorIdentity();
            }
            catch
            {
                try
                {
                    hardwareInfo = GetDiskSerialFromSearch();
                }
                catch
                {
                    try
                    {
                        hardwareInfo = GetFirstInstanceSerial();
                    }
                    catch
                    {
                        hardwareInfo = "";
                    }
                }
            }
            // The resource suffix is appended first and keyPrefix added afterwards, so the prefix
            // ends up at the front and the suffix at the end of the text handed to DecryptString.
            hardwareInfo = (string)ConcatStrings(hardwareInfo, ResourceLoader.DecryptString(2622));
            if (keyPrefix.Length > 0) hardwareInfo = keyPrefix + hardwareInfo;
            hardwareInfo = DecryptString(hardwareInfo);
            // Same 16-byte rule as in GetHardwareId: the transformed text must encode to at least
            // 16 Unicode bytes.
            byte[] b = (byte[])EncodeStringBytes(GetUnicodeEncoding2(), hardwareInfo); hardwareInfo = ""; for (int i = 0; i < 16; i++) hardwareInfo += b[i].ToString(ResourceLoader.DecryptString(2706));
            hardwareInfo = (string)ConcatThreeStrings(ResourceLoader.DecryptString(2714), hardwareInfo, ResourceLoader.DecryptString(2720));
            // Offsets 9, 14, 19 and 24 each include the separators already inserted, so reordering
            // these calls moves every later separator.
            hardwareInfo = hardwareInfo.Insert(9, ResourceLoader.DecryptString(2726));
            hardwareInfo = hardwareInfo.Insert(14, ResourceLoader.DecryptString(2732));
            hardwareInfo = hardwareInfo.Insert(19, ResourceLoader.DecryptString(2738));
            hardwareInfo = hardwareInfo.Insert(24, ResourceLoader.DecryptString(2744));
            return hardwareInfo;
        }

        /// <summary>
        /// Returns the number of bytes HashDataWithProvider wrote into the stream built from path
        /// and streamName, or 0 when any exception occurs, such as a failed open or write; empty
        /// text also gives 0.
        /// </summary>
        internal static UInt32 ComputeHashSafe(string path, string streamName, string text)
        {
            try
            {
                return HashDataWithProvider(text, path, streamName);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the ASCII text read by ReadProviderStringRaw, or an empty string when opening or
        /// reading throws, so callers cannot tell a missing stream from an empty one.
        /// </summary>
        internal static string ReadProviderStringSafe(string path, string streamName)
        {
            try
            {
                return ReadProviderStringRaw(path, streamName);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Creates a new RsaKeyContainer and loads it from XML key text; any exception from
        /// FromXmlString reaches the caller, since nothing here catches it.
        /// </summary>
        internal static RsaKeyContainer ParseRsaKey(string keyXml)
        {
            RsaKeyContainer rsaProv = new RsaKeyContainer();
            rsaProv.FromXmlString(keyXml);
            return rsaProv;
        }

        /// <summary>
        /// Checks encryptedDigestBuffer against licenseBasePartBuffer with the given key container,
        /// using a hash algorithm created by name from a resource string; ParseRsaKey produces a
        /// container in the form this method takes.
        /// </summary>
        internal static bool VerifyRsaSignature(RsaKeyContainer rsaProvXml, byte[] licenseBasePartBuffer, byte[] encryptedDigestBuffer)
        {
            return rsaProvXml.VerifySignedData(licenseBasePartBuffer, HashAlgorithm.Create(ResourceLoader.DecryptString(2750)), encryptedDigestBuffer);
        }

        /// <summary>
        /// Reads a whole file into a new array through a read-only stream that still lets other
        /// readers open it. The length is cast to Int32, so this handles files only up to
        /// Int32.MaxValue bytes.
        /// </summary>
        internal static byte[] ReadAllFileBytes(string filePath)
        {
            byte[] buffer = null;
            using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                int startIndex = 0;
                Int64 fileLength = GetStreamLength(fileStream);
                int bytesToRead = (Int32)fileLength;
                buffer = new byte[bytesToRead];
                // Read may return fewer bytes than asked, so the loop advances startIndex and
                // shrinks bytesToRead until the buffer is full; for a 10-byte file read as 6 then
                // 4, startIndex goes 0, 6, 10.
                while (bytesToRead > 0)
                {
                    int bytesRead = fileStream.Read(buffer, startIndex, bytesToRead);
                    startIndex += bytesRead;
                    bytesToRead -= bytesRead;
                }
            }
            return buffer;
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one, so afterwards it holds
        /// exactly data; other readers may open it while it is being written.
        /// </summary>
        public static void WriteAllFileBytes(string filePath, byte[] data)
        {
            using (FileStream fileStreamOut = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                fileStreamOut.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Opens the path formed from path, a resource separator string and streamName for reading,
        /// sizes a buffer from GetFileSize, reads into it and decodes it. A handle of 0xFFFFFFFF
        /// counts as failure and raises an Exception carrying only the path, which
        /// ReadProviderStringSafe turns into an empty string.
        /// </summary>
        private static string ReadProviderStringRaw(string path, string streamName)
        {
            UInt32 handle = CreateFile(path + (string)ConcatStrings(ResourceLoader.DecryptString(2760), streamName), readAccess, 0x00000001, IntPtr.Zero, 0x00000003, 0x00000000, IntPtr.Zero);
            if (handle != 0xFFFFFFFF)
            {
                UInt32 bufferSize = GetFileSize(handle, IntPtr.Zero);
                byte[] buffer = new byte[bufferSize];
                UInt32 bytesRead = 0;
                ReadFile(handle, buffer, bufferSize, ref bytesRead, IntPtr.Zero);
                CloseHandle(handle);
                // The whole buffer is decoded, so the result length equals the size GetFileSize
                // reported; bytes above 0x7F become '?' under Encoding.ASCII.
                return Encoding.ASCII.GetString(buffer, 0, buffer.Length);
            }
            else
            {
                throw new Exception(path);
            }
        }

        /// <summary>
        /// Encodes text as ASCII, opens the path built from path, a resource string and streamName
        /// for writing, writes all bytes and returns the count written. The handle is closed before
        /// the result is checked, and a failed write raises Win32Exception from the last error
        /// code, which ComputeHashSafe maps to 0.
        /// </summary>
        private static UInt32 HashDataWithProvider(string text, string path, string streamName)
        {
            // Characters outside ASCII are written as '?', so reading back through
            // ReadProviderStringRaw returns the same text only for ASCII input.
            byte[] data = (byte[])EncodeStringBytes(GetAsciiEncoding(), text);
            UInt32 bytesWritten = 0;
            UInt32 handle = CreateFile(path + (string)ConcatStrings(ResourceLoader.DecryptString(2766), streamName), writeAccess, 0x00000002, IntPtr.Zero, 0x00000002, 0x00000000, IntPtr.Zero);
            bool succeeded = WriteFile(handle, data, (UInt32)data.Length, ref bytesWritten, IntPtr.Zero);
            CloseHandle(handle);
            if (!succeeded) throw new Win32Exception(Marshal.GetLastWin32Error());
            return bytesWritten;
        }

        /// <summary>
        /// Returns the first non-empty value of one property across the instances of a WMI class,
        /// computing it once and keeping it in instanceSerial.
        /// </summary>
        private static string GetFirstInstanceSerial()
        {
            if (instanceSerialLoaded == false)
            {
                try
                {
                    string serial = string.Empty;
                    ManagementClass managmtClass = new ManagementClass(ResourceLoader.DecryptString(2772));
                    ManagementObjectCollection moc = managmtClass.GetInstances();
                    foreach (ManagementObject moItem in moc)
                    {
                        // Once a value is found the loop breaks; an instance whose property is
                        // missing or null throws inside the try and is skipped by the empty catch.
                        if (serial == string.Empty)
                        {
                            try
                            {
                                serial = moItem.Properties[ResourceLoader.DecryptString(2806)].Value.ToString();
                                if (serial.Length == 0) serial = string.Empty; else { break; }
                            }
                            catch { }
                        }
                    }
                    instanceSerial = serial;
                }
                catch { }
                // The flag is set even when the query throws, so a failed lookup is not retried
                // and instanceSerial keeps whatever it held before.
                instanceSerialLoaded = true;
            }
            if (instanceSerial == string.Empty) instanceSerial = "";
            return instanceSerial;
        }

        /// <summary>
        /// Builds processorIdentity once by joining three properties, each taken from the first
        /// instance of one WMI class that yields it; a property that cannot be read adds an empty
        /// string through GetFirstPropertyValue.
        /// </summary>
        private static string GetProcessorIdentity()
        {
            if (processorIdentityLoaded == false)
            {
                // The flag is set before the query, so an exception leaves processorIdentity
                // unchanged and the query is not repeated on later calls.
                processorIdentityLoaded = true;
                try
                {
                    ManagementObjectCollection motherboard = QueryWmiClass(ResourceLoader.DecryptString(2832));
                    processorIdentity = (string)ConcatStrings((string)ConcatStrings(GetFirstPropertyValue(motherboard, ResourceLoader.DecryptString(2866)), GetFirstPropertyValue(motherboard, ResourceLoader.DecryptString(2884))), GetFirstPropertyValue(motherboard, ResourceLoader.DecryptString(2912)));
                }
                catch { }
                if (processorIdentity == string.Empty) processorIdentity = "";
            }
            return processorIdentity;
        }

        /// <summary>
        /// Computes processorKey once: first from ReadRawSmbiosHex, and only when that returns
        /// empty, from the first WMI instance whose boolean property is true and whose text
        /// property is non-empty.
        /// </summary>
        private static string GetProcessorKey()
        {
            if (processorKeyLoaded == false)
            {
                try
                {
                    string cpuKey = ReadRawSmbiosHex();
                    if (cpuKey.Length == 0)
                    {
                        cpuKey = string.Empty;
                        ManagementClass managmtClass = new ManagementClass(ResourceLoader.DecryptString(2940));
                        ManagementObjectCollection moc = managmtClass.GetInstances();
                        foreach (ManagementObject moItem in moc)
                        {
                            // The check at the top of the loop ends the scan after the first
                            // instance that produced a key; errors on single instances, such as a
                            // missing property or a non-bool value in the cast, are swallowed and
                            // the next instance is tried.
                            if (cpuKey != string.Empty) break;
                            try
                            {
                                if (moItem[ResourceLoader.DecryptString(3010)] != null)
                                {
                                    if ((bool)moItem[ResourceLoader.DecryptString(3032)])
                                    {
                                        if (moItem[ResourceLoader.DecryptString(3054)] != null)
                                        {
                                            // The chosen text is upper-cased and a resource
                                            // substring removed, so readings that differ only in
                                            // letter case or in that substring give the same key.
                                            if (moItem[ResourceLoader.DecryptString(3078)].ToString().Length > 0)
                                            {
                                                cpuKey = moItem[ResourceLoader.DecryptString(3102)].ToString().ToUpper();
                                                cpuKey = cpuKey.Replace(ResourceLoader.DecryptString(3126), "");
                                            }
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                    processorKey = cpuKey;
                }
                catch { }
                processorKeyLoaded = true;
            }
            if (processorKey == string.Empty) processorKey = "";
            return processorKey;
        }

        /// <summary>
        /// Returns the ToString of propertyName on the first instance of className whose read does
        /// not throw, even if that text is empty; a null property value throws
        /// NullReferenceException and the next instance is tried. Any failure of the query itself
        /// yields an empty string.
        /// </summary>
        internal static string GetWmiPropertyValue(string className, string propertyName)
        {
            string result = "";
            try
            {
                ManagementClass managmtClass = new ManagementClass(className);
                ManagementObjectCollection moc = managmtClass.GetInstances();
                foreach (ManagementObject moItem in moc)
                {
                    if (result == "")
                    {
                        try
                        {
                            result = moItem[propertyName].ToString();
                            break;
                        }
                        catch { result = ""; }
                    }
                }
            }
            catch { result = ""; }
            return result;
        }

        /// <summary>
        /// Same first-match rule as GetWmiPropertyValue but over a collection already fetched, so
        /// one query can supply several properties, as GetProcessorIdentity and
        /// GetSystemSerialNumber use it.
        /// </summary>
        internal static string GetFirstPropertyValue(ManagementObjectCollection objects, string propertyName)
        {
            string result = "";
            try
            {
                foreach (ManagementObject mo in objects)
                {
                    if (result == "")
                    {
                        try
                        {
                            result = mo[propertyName].ToString();
                            break;
                        }
                        catch { result = ""; }
                    }
                }
            }
            catch { result = ""; }
            return result;
        }

        /// <summary>
        /// Runs GetInstances with no error handling, so callers must catch failures themselves;
        /// both callers here wrap it in try.
        /// </summary>
        internal static ManagementObjectCollection QueryWmiClass(string className)
        {
            ManagementClass managementClass = new ManagementClass(className);
            return managementClass.GetInstances();
        }

        /// <summary>
        /// Joins four properties of one WMI class, each taken independently from its own first
        /// match, so the parts may come from different instances; the result is kept in
        /// systemSerial.
        /// </summary>
        private static string GetSystemSerialNumber()
        {
            if (systemSerialLoaded == false)
            {
                try
                {
                    // The flag is set inside the try but before the query, so a failure still
                    // counts as loaded and the catch leaves systemSerial empty for later calls.
                    systemSerialLoaded = true;
                    ManagementObjectCollection moc = QueryWmiClass(ResourceLoader.DecryptString(3132));
                    systemSerial = (string)ConcatStrings((string)ConcatStrings((string)ConcatStrings(GetFirstPropertyValue(moc, ResourceLoader.DecryptString(3156)), GetFirstPropertyValue(moc, ResourceLoader.DecryptString(3184))), GetFirstPropertyValue(moc, ResourceLoader.DecryptString(3222))), GetFirstPropertyValue(moc, ResourceLoader.DecryptString(3248)));
                }
                catch { systemSerial = ""; }
            }
            return systemSerial;
        }

        /// <summary>
        /// Keeps one property of one WMI class in wmiValue via GetWmiPropertyValue, which already
        /// returns empty on its own failures; the flag is set first so the lookup runs once.
        /// </summary>
        private static string GetCachedWmiValue()
        {
            if (wmiValueLoaded == false)
            {
                try
                {
                    wmiValueLoaded = true;
                    wmiValue = GetWmiPropertyValue(ResourceLoader.DecryptString(3266), ResourceLoader.DecryptString(3312));
                }
                catch { wmiValue = ""; }
            }
            return wmiValue;
        }

        /// <summary>
        /// Finds a device serial with two WMI queries: the first collects identifiers of devices
        /// that pass two null checks and two inequality filters, the second matches those
        /// identifiers against another property and returns the first usable serial, trimmed. Later
        /// calls return diskSerial without querying.
        /// </summary>
        private static string GetDiskSerialFromSearch()
        {
            if (diskSerialLoaded == true) return diskSerial;
            diskSerialLoaded = true;
            try
            {
                ArrayList devices = new ArrayList();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(ResourceLoader.DecryptString(3340));
                foreach (ManagementObject device in searcher.Get())
                {
                    if (device[ResourceLoader.DecryptString(3402)] != null)
                        if (device[ResourceLoader.DecryptString(3422)] != null)
                            if (device[ResourceLoader.DecryptString(3452)].ToString() != ResourceLoader.DecryptString(3482))
                                if (device[ResourceLoader.DecryptString(3492)].ToString() != ResourceLoader.DecryptString(3522))
                                    devices.Add(device[ResourceLoader.DecryptString(3534)].ToString());
                }
                searcher = new ManagementObjectSearcher(ResourceLoader.DecryptString(3554));
                ManagementObjectCollection moc = searcher.Get();
                string strDevProp;
                // The outer loop follows the order of the first query, so the earliest qualifying
                // device wins. A serial that is null, empty or starts with the 0x1F control
                // character breaks the inner loop and moves on to the next identifier.
                foreach (string strIndex in devices)
                {
                    foreach (ManagementObject moItem in moc)
                    {
                        if (moItem[ResourceLoader.DecryptString(3624)] != null)
                        {
                            strDevProp = moItem[ResourceLoader.DecryptString(3634)].ToString();
                            if (strDevProp == strIndex)
                            {
                                if (moItem[ResourceLoader.DecryptString(3644)] != null)
                                {
                                    object oSerial = moItem[ResourceLoader.DecryptString(3672)];
                                    if (oSerial == null || (oSerial.ToString() == String.Empty) || (oSerial.ToString()[0] == Convert.ToChar(0x1f)))
                                    {
                                        break;
                                    }
                                    diskSerial = oSerial.ToString().Trim();
                                    return diskSerial;
                                }
                            }
                        }
                    }
                }
            }
            catch { diskSerial = ""; }
            // Reached when no device gave a usable serial or a query threw; the return is empty,
            // while diskSerial keeps its earlier value unless the catch cleared it.
            return "";
        }

        /// <summary>
        /// Computes driveSerial once from the first WMI instance that yields a non-empty serial
        /// after three rejection checks, then keeps only the text after the last backslash.
        /// </summary>
        private static string GetDriveSerialName()
        {
            if (driveSerialLoaded == false)
            {
                driveSerialLoaded = true;
                try
                {
                    string serial = string.Empty;
                    ManagementClass managmtClass = new ManagementClass(ResourceLoader.DecryptString(3700));
                    ManagementObjectCollection moc = managmtClass.GetInstances();
                    foreach (ManagementObject moItem in moc)
                    {
                        try
                        {
                            if (serial == string.Empty)
                            {
                                if (moItem.Properties[ResourceLoader.DecryptString(3734)] != null)
                                    if (moItem.Properties[ResourceLoader.DecryptString(3760)].Value != null)
                                    {
                                        serial = moItem.Properties[ResourceLoader.DecryptString(3786)].Value.ToString();
                                        // A value containing a resource substring is discarded,
                                        // and so is one where either of two other properties
                                        // equals its resource value; a rejected value leaves
                                        // serial empty, so the loop goes on to the next instance.
                                        if (serial.Length > 0 && serial.IndexOf(ResourceLoader.DecryptString(3812)) >= 0) serial = "";
                                        if (moItem.Properties[ResourceLoader.DecryptString(3830)] != null)
                                            if (moItem.Properties[ResourceLoader.DecryptString(3860)].Value != null)
                                            {
                                                if (moItem.Properties[ResourceLoader.DecryptString(3890)].Value.ToString() == ResourceLoader.DecryptString(3920)) serial = "";
                                                if (moItem.Properties[ResourceLoader.DecryptString(3930)].Value.ToString() == ResourceLoader.DecryptString(3960)) serial = "";
                                            }
                                        if (serial.Length == 0) serial = string.Empty; else { break; }
                                    }
                            }
                        }
                        catch { }
                    }
                    if (serial == string.Empty) serial = "";
                    driveSerial = serial;
                    if (driveSerial.Length > 0)
                    {
                        // Splitting on the backslash and taking the last part turns "A\B\C" into
                        // "C"; a value without a backslash is kept whole.
                        String[] parts = driveSerial.Split('\u005c');
                        driveSerial = parts[parts.Length - 1];
                    }
                }
                catch { driveSerial = ""; }
            }
            return driveSerial;
        }
        /// <summary>
        /// Reads the address bytes of the first entry GetAdaptersInfo returns and formats each with
        /// a resource format string, returning an empty string on any failure.
        /// </summary>
        internal static string ReadRawSmbiosHex()
        {
            string value = string.Empty;
            try
            {
                // The first call uses a buffer sized for one NativeAddressBlock; when the result
                // is 0x6F, bufferLength has been updated through ref, so the buffer is reallocated
                // to that size and the call repeated.
                long bufferLength = Marshal.SizeOf(typeof(NativeAddressBlock));
                IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(bufferLength));
                Int32 result = GetAdaptersInfo(buffer, ref bufferLength);
                if (result == 0x6F)
                {
                    buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(bufferLength));
                    result = GetAdaptersInfo(buffer, ref bufferLength);
                }
                if (result == 0)
                {
                    // Only the structure at the start of the buffer is read, so with several
                    // entries the first decides the value; its AddressLength bytes are formatted
                    // in order, e.g. six bytes give six formatted pieces joined together.
                    IntPtr pt = buffer;
                    NativeAddressBlock block = (NativeAddressBlock)Marshal.PtrToStructure(pt, typeof(NativeAddressBlock));
                    for (int i = 0; i < block.AddressLength; i++) value += block.Address[i].ToString(ResourceLoader.DecryptString(3972));
                    // The buffer is released on the success path here and on the error path in the
                    // else branch.
                    Marshal.FreeHGlobal(buffer);
                }
                else Marshal.FreeHGlobal(buffer);
            }
            catch { }
            if (value == string.Empty) value = "";
            return value;
        }

        /// <summary>
        /// Returns the assembly's full display name; the argument must be an Assembly or the cast
        /// throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyFullName(object assembly)
        {
            return ((Assembly)assembly).FullName;
        }

        /// <summary>
        /// A SortedList indexer returns null for a missing key rather than throwing; a null key
        /// throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSortedListItem(object list, object key)
        {
            return ((SortedList)list)[key];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type ResolveType(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// Returns the AssemblyName array of the assembly's references, boxed as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReferencedAssemblies2(object assembly)
        {
            return ((Assembly)assembly).GetReferencedAssemblies();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object assembly)
        {
            return ((Assembly)assembly).GetName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameFullName(object assemblyName)
        {
            return ((AssemblyName)assemblyName).FullName;
        }

        /// <summary>
        /// Casts both to string and compares by value with ordinal ==; two nulls compare equal, and
        /// a non-string argument throws InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// Returns null when the assembly has no manifest resource with that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream2(object assembly, object resourceName)
        {
            return ((Assembly)assembly).GetManifestResourceStream((string)resourceName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetBinaryReaderBaseStream(object reader)
        {
            return ((BinaryReader)reader).BaseStream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position)
        {
            ((Stream)stream).Position = position;
        }

        /// <summary>
        /// ReadAllFileBytes sizes its buffer from this; a stream that cannot seek throws
        /// NotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object stream)
        {
            return ((Stream)stream).Length;
        }

        /// <summary>
        /// ReadBytes returns fewer than count bytes when the stream ends first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadBinaryBytes(object reader, int count)
        {
            return ((BinaryReader)reader).ReadBytes(count);
        }

        /// <summary>
        /// Returns GetHardwareId's string boxed, so each call repeats the full hardware refresh.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeGetHardwareId()
        {
            return GetHardwareId();
        }

        /// <summary>
        /// string.Concat treats a null argument as empty, so ConcatStrings(null, "x") gives "x".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsValidLicense()
        {
            return EvaluateLicense();
        }

        /// <summary>
        /// Returns null when the subkey does not exist; writable asks for write access to the
        /// opened key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        /// <summary>
        /// Returns null when the value name is absent from the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object key, object name)
        {
            return ((RegistryKey)key).GetValue((string)name);
        }

        /// <summary>
        /// Forwards to the provider's VerifySignature after casting text to string and data and
        /// signature to byte arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool VerifyWithKeyProvider(object provider, object text, object data, object signature)
        {
            return ((ISignatureProvider)provider).VerifySignature((string)text, (byte[])data, (byte[])signature);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetObjectIdentity(object value)
        {
            return ResourceLoader.GetAssemblyLocation(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// File.Exists returns false for null, empty or inaccessible paths instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// Path.GetDirectoryName returns null for a root path or a null input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDirectoryName(object path)
        {
            return Path.GetDirectoryName((string)path);
        }

        /// <summary>
        /// Boxed form of ReadProviderStringSafe, so a missing stream gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadProviderStringBoxed(object path, object streamName)
        {
            return ReadProviderStringSafe((string)path, (string)streamName);
        }

        /// <summary>
        /// Returns an empty string when the special folder does not exist on this system.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder)
        {
            return Environment.GetFolderPath(folder);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// Encoding.Unicode is UTF-16 little-endian, two bytes per character for common text, which
        /// is why the id code needs 8 characters for its 16 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUnicodeEncoding2()
        {
            return Encoding.Unicode;
        }

        /// <summary>
        /// Boxed form of ReadAllFileBytes; errors opening or reading the file propagate to the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadFileBytesBoxed(object path)
        {
            return ReadAllFileBytes((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DecodeBytes(object encoding, object data)
        {
            return ((Encoding)encoding).GetString((byte[])data);
        }

        /// <summary>
        /// Environment.TickCount counts milliseconds since system start and wraps to negative after
        /// about 24.9 days.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTickCount()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// CreateSubKey opens the subkey when it exists and creates it otherwise, returning it with
        /// write access.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateRegistrySubKey(object key, object name)
        {
            return ((RegistryKey)key).CreateSubKey((string)name);
        }

        /// <summary>
        /// Forwards to the provider's ApplyKey with data and key cast to byte arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ApplyKeyOperation(object provider, object data, object key)
        {
            return ((ISignatureProvider)provider).ApplyKey((byte[])data, (byte[])key);
        }

        /// <summary>
        /// SetValue picks the registry value kind from the runtime type of value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key)
        {
            ((RegistryKey)key).Close();
        }

        /// <summary>
        /// Boxed form of ComputeHashSafe, returning its written byte count or 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static uint ComputeHashFromObjects(object path, object streamName, object text)
        {
            return ComputeHashSafe((string)path, (string)streamName, (string)text);
        }

        /// <summary>
        /// Encodes text with the given Encoding; null text throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncodeStringBytes(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStreamBytes(object stream, object data, int offset, int count)
        {
            ((Stream)stream).Write((byte[])data, offset, count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream)
        {
            ((Stream)stream).Close();
        }

        /// <summary>
        /// The mode applies to encryptors created afterwards, so it must be set before
        /// CreateCipherEncryptor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCipherMode2(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        /// <summary>
        /// Key and IV sizes must suit the algorithm or CreateEncryptor throws
        /// CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateCipherEncryptor(object algorithm, object key, object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAsciiEncoding()
        {
            return Encoding.ASCII;
        }

        /// <summary>
        /// Passes the six flags in the same order to ComputeLicenseKey and returns its result
        /// boxed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateOptionsObject(bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            return ComputeLicenseKey(first, second, third, fourth, fifth, sixth);
        }

        /// <summary>
        /// FlushFinalBlock writes the last padded block; it has to run before MemoryStreamToArray
        /// reads the output, or that block is missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FlushCryptoStream2(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        /// <summary>
        /// ToArray copies every written byte regardless of the stream's current Position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MemoryStreamToArray(object stream)
        {
            return ((MemoryStream)stream).ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64Text(object data)
        {
            return Convert.ToBase64String((byte[])data);
        }

        /// <summary>
        /// Throws FormatException when text is not valid Base64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FromBase64Text(object text)
        {
            return Convert.FromBase64String((string)text);
        }
    }
}
