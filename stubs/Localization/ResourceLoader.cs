// A stand-in for the hidden string store of the real program, which is not rebuilt here. It
// decodes nothing: every id gives string.Empty, so the licence public key is empty and every
// licence check refuses.
namespace Localization
{
    internal static class ResourceLoader
    {
        internal static string DecryptString(int id)
        {
            return string.Empty;
        }

        internal static string GetAssemblyLocation(object assembly)
        {
            return ((System.Reflection.Assembly)assembly).Location;
        }
    }
}
