/*
 * Builds a machine-bound key string by hashing identity values with MD5 and appending two chosen
 * bytes of each hash, formatted with strings from ResourceLoader.DecryptString. Six flags each
 * pick one segment's source: when true, a hardware accessor's value is hashed; when false, the key
 * built so far is hashed instead. Fallback segments therefore chain on every earlier segment, so
 * the result depends on both the machine values and the exact flag combination.
 */
#pragma warning disable 1591
namespace ewmtyr6uXeyrHbdb80
{
    [System.ComponentModel.DesignTimeVisible(false)]
    internal partial class HardwareLicenseProvider : System.ComponentModel.LicenseProvider
    {
        /// <summary>
        /// Segments are appended in the order q, e, n, o, p, r, which is not the parameter order.
        /// Equal flags and equal accessor values give an equal key, because MD5 is deterministic.
        /// </summary>
        internal static string ComputeLicenseKey(bool e, bool n, bool o, bool p,
        bool q, bool r)
        {
            // Callers run one at a time under SyncRoot, so accessor calls from concurrent key
            // computations never interleave.
            lock (SyncRoot)
            {
                var s = "";
                // One MD5 instance serves all six hashes; each ComputeHash call returns 16 bytes,
                // so byte indices 0 to 15 are in range.
                var t = new System.Security.Cryptography.MD5CryptoServiceProvider();
                if (q)
                {
                    // Encoding.Unicode hashes the UTF-16 little-endian bytes of the value, so the
                    // same text always yields the same hash.
                    var u = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetSystemSerialNumber()));
                    s = u[3].ToString(Localization.ResourceLoader.DecryptString(2250));
                    s += u[11] .ToString(Localization.ResourceLoader.DecryptString(2258)) + Localization.ResourceLoader.DecryptString(2266);
                }
                else s = Localization.ResourceLoader.DecryptString(2272);
                if (e)
                {
                    var v = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetFirstInstanceSerial()));
                    s += v[3].ToString(Localization.ResourceLoader.DecryptString(2286));
                    s += v[11].ToString(Localization.ResourceLoader.DecryptString(2294)) + Localization.ResourceLoader.DecryptString(2302);
                }
                else
                {
                    // Hashing s makes this segment depend on everything before it. For example,
                    // with q and e both false, the input is only the fixed starting string, so
                    // this segment matches on every machine.
                    var w = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s));
                    s += w[6].ToString(Localization.ResourceLoader.DecryptString(2308));
                    s += w[7].ToString(Localization.ResourceLoader.DecryptString(2316)) + Localization.ResourceLoader.DecryptString(2324);
                }
                if (n)
                {
                    var x = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetHardwareIdentifier()));
                    s += x[3].ToString(Localization.ResourceLoader.DecryptString(2330));
                    s += x[11].ToString(Localization.ResourceLoader.DecryptString(2338)) + Localization.ResourceLoader.DecryptString(2346);
                }
                else
                {
                    // This fallback takes bytes 15 and 7, other byte positions than the
                    // neighbouring fallbacks use.
                    var y = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s));
                    s += y[15].ToString(Localization.ResourceLoader.DecryptString(2352));
                    s += y[7].ToString(Localization.ResourceLoader.DecryptString(2360)) + Localization.ResourceLoader.DecryptString(2368);
                }
                if (o)
                {
                    var z = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetProcessorIdentity()));
                    s += z[3].ToString(Localization.ResourceLoader.DecryptString(2374));
                    s += z[11].ToString(Localization.ResourceLoader.DecryptString(2382)) + Localization.ResourceLoader.DecryptString(2390);
                }
                else
                {
                    var aa = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s));
                    s += aa[2].ToString(Localization.ResourceLoader.DecryptString(2396));
                    s += aa[14].ToString(Localization.ResourceLoader.DecryptString(2404)) + Localization.ResourceLoader.DecryptString(2412);
                }
                if (p)
                {
                    var ab = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetDiskSerialFromSearch()));
                    s += ab[3].ToString(Localization.ResourceLoader.DecryptString(2418));
                    s += ab[11].ToString(Localization.ResourceLoader.DecryptString(2426)) + Localization.ResourceLoader.DecryptString(2434);
                }
                else
                {
                    var ac = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s));
                    s += ac[1].ToString(Localization.ResourceLoader.DecryptString(2440));
                    s += ac[9].ToString(Localization.ResourceLoader.DecryptString(2448)) + Localization.ResourceLoader.DecryptString(2456);
                }
                if (r)
                {
                    var ad = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(GetCachedWmiValue()));
                    s += ad[3].ToString(Localization.ResourceLoader.DecryptString(2462));
                    // Unlike the earlier segments, the final segment appends no third decrypted
                    // string after its two bytes.
                    s += ad[11].ToString(Localization.ResourceLoader.DecryptString(2470));
                }
                else
                {
                    var ae = t.ComputeHash(System.Text.Encoding.Unicode.GetBytes(s));
                    s += ae[6].ToString(Localization.ResourceLoader.DecryptString(2478));
                    s += ae[8].ToString(Localization.ResourceLoader.DecryptString(2486));
                }
                return s;
            }
        }
    }
}
#pragma warning restore 1591
