// Stand-in for LogicNP.CryptoLicensing, a licence library that checks signed licence codes and
// activates them with a licence service. This stand-in always refuses: no signature validates, the
// status is never Valid, there are no features and activation fails. No key, setting or date
// changes that. The machine code is computed from this machine.
using System;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
	[Flags]
	public enum LicenseStatus
	{
		NotValidated = 0,
		Valid = 1,
		SignatureInvalid = 2,
		ActivationFailed = 4,
		ServiceNotificationFailed = 8,
		DateRollbackDetected = 16,
	}

	public enum LicenseStorageMode
	{
		None,
	}

	public class CryptoLicense
	{
		public string ValidationKey { get; set; }
		public string LicenseServiceURL { get; set; }
		public LicenseStorageMode StorageMode { get; set; }
		public string LicenseCode { get; set; }

		/// <summary>No code carries a signature this stand-in accepts, so nothing is ever validated.</summary>
		public bool ValidateSignature() => false;

		/// <summary>An empty code is not validated; any other code fails its signature check and activation.</summary>
		public LicenseStatus Status => string.IsNullOrEmpty(LicenseCode) ? LicenseStatus.NotValidated : LicenseStatus.SignatureInvalid | LicenseStatus.ActivationFailed;

		/// <summary>The ID of a validated licence; none is ever validated.</summary>
		public long ID => 0;

		public bool HasFeatures => false;
		public int Features => 0;
		public bool HasMaxUsageDays => false;
		public int CurrentUsageDays => 0;
		public int RemainingUsageDays => 0;

		/// <summary>A hash of this machine's name and the user's name.</summary>
		public string GetLocalMachineCodeAsString()
		{
			using var sha = SHA256.Create();
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\n" + Environment.UserName));
			return Convert.ToBase64String(hash, 0, 15);
		}

		/// <summary>Returns the error behind the given status flag when the current status has it, else null.</summary>
		public Exception GetStatusException(LicenseStatus status)
		{
			LicenseStatus current = Status;
			if ((current & status) == 0)
				return null;
			return new InvalidOperationException($"The licence is not valid ({current & status}).");
		}

		/// <summary>User data comes only from a validated licence code.</summary>
		public string GetUserDataFieldValue(string name, string separator) => null;

		/// <summary>No evaluation is kept, so there is nothing to reset.</summary>
		public void ResetEvaluationInfo()
		{
		}

		public string EncryptString(string value) => throw new InvalidOperationException("Encryption needs a valid licence.");

		public string DecryptString(string value) => throw new InvalidOperationException("Decryption needs a valid licence.");
	}
}
