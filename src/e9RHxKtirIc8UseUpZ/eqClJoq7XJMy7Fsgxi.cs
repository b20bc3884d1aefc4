using IntelliLock.Licensing;

namespace e9RHxKtirIc8UseUpZ
{
    /// <summary>
    /// The licence status record. Each of the three methods records the status in its own slot,
    /// and Status gives it only when all three agree, else NotChecked.
    /// </summary>
    internal class eqClJoq7XJMy7Fsgxi
    {
        private static readonly eqClJoq7XJMy7Fsgxi instance = new eqClJoq7XJMy7Fsgxi();
        private LicenseStatus first = LicenseStatus.NotChecked;
        private LicenseStatus second = LicenseStatus.NotChecked;
        private LicenseStatus third = LicenseStatus.NotChecked;

        internal static eqClJoq7XJMy7Fsgxi eNqYuo972()
        {
            return instance;
        }

        internal void eLCEaWRHi(LicenseStatus status)
        {
            first = status;
        }

        internal void ecexb6G7K(LicenseStatus status)
        {
            second = status;
        }

        internal void eSSQa7FPO(LicenseStatus status)
        {
            third = status;
        }

        internal LicenseStatus Status
        {
            get { return first == second && second == third ? first : LicenseStatus.NotChecked; }
        }
    }
}
