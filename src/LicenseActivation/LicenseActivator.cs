/*
 * Static wrappers that run a license provider call while holding the provider's shared SyncRoot
 * lock, then pass one status to three methods on the object returned by eNqYuo972. Deactivate and
 * ActivateWithOptions clear ActivationResult, make the call and return whatever ActivationResult
 * holds afterward. That value is empty unless something sets it during the call. Reactivate
 * instead returns whether the call gave a non-null result. The two Reject methods show a stored
 * message and return false.
 */
using System.Windows.Forms;
using IntelliLock.Licensing;
using Localization;

namespace LicenseActivation
{
    internal class LicenseActivator
    {
        /// <summary>
        /// Static, so all callers share it; each reset and read back happens inside the lock, which
        /// keeps one call's reset from mixing with another call's read.
        /// </summary>
        internal static string ActivationResult = "";

        /// <summary>
        /// Shows a stored message and always returns false, as does RejectWithSecondMessage.
        /// </summary>
        public static bool RejectWithFirstMessage()
        {
            ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.ShowMessage(ResourceLoader.DecryptString(11980));
            return false;
        }

        public static bool RejectWithSecondMessage()
        {
            ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.ShowMessage(ResourceLoader.DecryptString(12112));
            return false;
        }

        public static string Deactivate()
        {
            string result;
            lock (ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.SyncRoot)
            {
            	ActivationResult = "";
            	// Uses the same arguments as ActivateWithOptions, except that the key string is
            	// empty.
            	new ewmtyr6uXeyrHbdb80.HardwareLicenseProvider().ePjJJh3sw(null, typeof(LicenseActivator), null, true, false, true, false, "", "", null, false, false, false);
            	// The same status goes to all three methods in this fixed order, whatever the call
            	// above returned.
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eLCEaWRHi(LicenseStatus.Deactivated);
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().ecexb6G7K(LicenseStatus.Deactivated);
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eSSQa7FPO(LicenseStatus.Deactivated);
            	result = ActivationResult;
            }
            return result;
        }

        public static string ActivateWithOptions(bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
        {
            string result;
            lock (ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.SyncRoot)
            {
            	ActivationResult = "";
            	// The key is computed from the six flags before the call runs, but the status
            	// reported afterward is still Deactivated.
            	new ewmtyr6uXeyrHbdb80.HardwareLicenseProvider().ePjJJh3sw(null, typeof(LicenseActivator), null, true, false, true, false, ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.ComputeLicenseKey(option1, option2, option3, option4, option5, option6), "", null, false, false, false);
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eLCEaWRHi(LicenseStatus.Deactivated);
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().ecexb6G7K(LicenseStatus.Deactivated);
            	e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eSSQa7FPO(LicenseStatus.Deactivated);
            	result = ActivationResult;
            }
            return result;
        }

        public static bool Reactivate(string activationKey)
        {
            bool result;
            lock (ewmtyr6uXeyrHbdb80.HardwareLicenseProvider.SyncRoot)
            {
            	// Passes the caller's key, and the sixth and seventh flags differ from the other
            	// two calls; only a non-null result reports Reactivated.
            	if (new ewmtyr6uXeyrHbdb80.HardwareLicenseProvider().ePjJJh3sw(null, typeof(LicenseActivator), null, true, false, false, true, activationKey, "", null, false, false, false) != null)
            	{
            		e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eLCEaWRHi(LicenseStatus.Reactivated);
            		e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().ecexb6G7K(LicenseStatus.Reactivated);
            		e9RHxKtirIc8UseUpZ.eqClJoq7XJMy7Fsgxi.eNqYuo972().eSSQa7FPO(LicenseStatus.Reactivated);
            		result = true;
            	}
            	else
            	{
            		// On a null result, no status is reported to the three methods.
            		result = false;
            	}
            }
            return result;
        }
    }
}
