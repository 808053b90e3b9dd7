// Stand-in for the PlayFab SDK's PlayFabError, PlayFabErrorCode and PlayFabSettings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace PlayFab
{
	public enum PlayFabErrorCode
	{
		InvalidParams = 1000,
		AccountNotFound = 1001,
		InsufficientFunds = 1059,
		NoRemainingUses = 1060,
		ItemNotFound = 1047,
		WrongPrice = 1086,
		NotAuthenticated = 1074,
		InvalidReceipt = 1080,
		ReceiptAlreadyUsed = 1079,
		PurchaseDoesNotExist = 1227,
		CloudScriptNotFound = 1264
	}

	public class PlayFabError
	{
		public int HttpCode;
		public string HttpStatus;
		public PlayFabErrorCode Error;
		public string ErrorMessage;

		public string GenerateErrorReport()
		{
			return string.Format("{0} ({1}): {2}", Error, HttpCode, ErrorMessage);
		}
	}

	public static class PlayFabSettings
	{
		/// <summary>This machine's id, the same on every start.</summary>
		public static string DeviceUniqueIdentifier
		{
			get
			{
				// The id is the lowercase hex SHA-1 of the machine and user names, not the
				// hardware id a device reports.
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}
}
