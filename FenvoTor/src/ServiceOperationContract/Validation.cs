/*
 * Guard helpers for service inputs: each throws a ServiceValidateException with
 * StatusCode.WrongInput when its value is null, empty or whitespace. The exception records the
 * parameter name and, through CallerMemberName, the calling member's name unless one is passed.
 * Callers catch it and turn it into a status, as OAuthAuthorizer does with InvalidData.
 */
using System.Runtime.CompilerServices;
using UtilsLib.ApiWorks.Contracts;

namespace FenvoTor.ServiceOperationContract
{
	public static class Validation
	{
		public static void ValidatePassword(string password, string nameOfParam = null, [CallerMemberName] string from = null)
		{
            if (string.IsNullOrWhiteSpace(password))
			{
				throw new ServiceValidateException(StatusCode.WrongInput) { From = from, NameOfParam = nameOfParam };
			}
		}

		public static void ValidateLogin(string login, string nameOfParam = null, [CallerMemberName] string from = null)
		{
            if (string.IsNullOrWhiteSpace(login))
			{
				throw new ServiceValidateException(StatusCode.WrongInput) { From = from, NameOfParam = nameOfParam };
			}
		}

		public static void ValidateWindowsUserName(string windowsUserName, string nameOfParam = null, [CallerMemberName] string from = null)
		{
            if (string.IsNullOrWhiteSpace(windowsUserName))
			{
				throw new ServiceValidateException(StatusCode.WrongInput) { From = from, NameOfParam = nameOfParam };
			}
		}

		public static void ValidateOrdinaryString(string ordinaryString, string nameOfParam = null, [CallerMemberName] string from = null)
		{
            if (string.IsNullOrWhiteSpace(ordinaryString))
			{
				throw new ServiceValidateException(StatusCode.WrongInput) { From = from, NameOfParam = nameOfParam };
			}
		}

		public static void ValidateAddinGuid(string addinGuid, string nameOfParam = null, [CallerMemberName] string from = null)
		{
			// Also rejects text Guid.TryParse cannot read: a 36-character hyphenated GUID passes,
			// while "abc" throws.
			if (string.IsNullOrWhiteSpace(addinGuid) || !System.Guid.TryParse(addinGuid, out _))
			{
				throw new ServiceValidateException(StatusCode.WrongInput) { From = from, NameOfParam = nameOfParam };
			}
		}
	}
}
