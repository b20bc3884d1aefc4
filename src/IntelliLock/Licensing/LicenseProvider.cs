/*
 * Defines where a license can be stored and which statuses a license check can report.
 */
using System.Management;
using IntelliLock.Licensing;

namespace IntelliLock.Licensing
{
	internal enum LicenseLocation
	{
		Inbuilt,
		ExternalAssembly,
		HDD
	}

	internal enum LicenseStatus
	{
		/// <summary>
		/// As the first member it has value zero, so it is the default for any unset status.
		/// </summary>
		NotChecked,
		Licensed,
		EvaluationMode,
		EvaluationExpired,
		LicenseFileNotFound,
		HardwareNotMatched,
		InvalidSignature,
		ServerValidationFailed,
		Deactivated,
		Reactivated,
		FloatingLicenseUserExceeded,
		FloatingLicenseServerError
	}
}
