/*
 * Runs the delegated sign-in flow for a Windows user against the remote server. GetDelegateLink
 * creates a new token, sends it in a delegate request and, on success, stores the token on a local
 * user that a timer deletes after five minutes. WaitAuthorization checks that user's credentials
 * with an account request and, on success, stops the timer and marks the user as a confirmed
 * non-trial account. GetTempTokenKey asks the server to clone the user's token as temporary. Bad
 * input and non-success answers come back as an AuthStatus.
 */
using FenvoTor.UserStorage;
using System;
using System.Security.Cryptography;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.ApiWorks.ServerInterface;
using UtilsLib.Core.Logging;

namespace FenvoTor.ServiceOperationContract
{
	class OAuthAuthorizer : IOAuthAuthorizer
	{
		public (AuthStatus, string) GetDelegateLink(string windowsUserName)
		{
			try
			{
				Validation.ValidateWindowsUserName(windowsUserName, nameof(windowsUserName));
			}
			catch (ServiceValidateException)
			{
				// A null or whitespace name returns InvalidData before any server call.
				return (AuthStatus.InvalidData, null);
			}

			var getNewTokenResult = GetNewToken();
			var authStatus = getNewTokenResult.Item1;
			var token = getNewTokenResult.Item2;

			if (authStatus != AuthStatus.Success)
			{
				return (authStatus, null);
			}

			var request = new DelegateRequest { Token = token };
			var answer = Server.GetInstance().SendDelegateRequest(request);

			if (answer.Status != AuthStatus.Success)
			{
				return (answer.Status, null);
			}

			// The local user is added only after the server accepted the delegate request;
			// answer.Data is returned as the second item.
			AddTempUser(windowsUserName, token);

			return (answer.Status, answer.Data);
		}

		public AuthStatus WaitAuthorization(string windowsUserName)
		{
			var userStorage = LocalUserStorage.GetInstance();
			var user = userStorage.FindUser(windowsUserName);

			if (user == null)
			{
				return AuthStatus.NotAuthenticated;
			}

			var request = new AccountRequest();
			// GetCredentials reads AuthenticationToken, which may first renew the token with the
			// server if it is older than TokenUpdatePeriod.
			var answer = Server.GetInstance().SendAccountRequest(request, user.GetCredentials());

			if (answer.Status == AuthStatus.Success)
			{
				// Disposing the timer cancels the pending deletion, so the confirmed user stays in
				// storage; login and password are cleared and the display name comes from the
				// server.
				user.DeletingTimer?.Dispose();
				user.DeletingTimer = null;
				user.Login = null;
                user.Password = null;
				user.PublicUserInfo.TrialTime = null;
				user.PublicUserInfo.IsTrial = false;
				user.PublicUserInfo.DisplayName = answer.Data.DisplayName;
			}

			return answer.Status;
		}

		public (AuthStatus, string) GetTempTokenKey(string windowsUserName)
		{
			var userStorage = LocalUserStorage.GetInstance();
			var user = userStorage.FindUser(windowsUserName);

			if (user == null)
			{
				return (AuthStatus.NotAuthenticated, null);
			}

			// The request is marked Temporary; the user's own token is not changed locally.
			var request = new CloneTokenRequest { Token = user.GetCredentials().Token, Temporary = true };
			var answer = Server.GetInstance().SendCloneTokenRequest(request);

			if (answer.Status == AuthStatus.Success)
			{
				return (answer.Status, answer.Data);
			}

			return (answer.Status, null);
		}

		#region Helper methods

		private (AuthStatus, string) GetNewToken()
		{
			var tokenRequest = new CreateTokenRequest { };

			try
			{
				var tokenAnswer = Server.GetInstance().SendCreateTokenRequest(tokenRequest);

				if (tokenAnswer.Status != AuthStatus.Success)
				{
					Logger.WriteLine($"Failed generate token. Response \"{tokenAnswer.Status.ToString()}\".");
					return (tokenAnswer.Status, null);
				}
				else
				{
					Logger.WriteLine($"Token generated. Response \"{tokenAnswer.Status.ToString()}\".");
					return (tokenAnswer.Status, tokenAnswer.Data);
				}
			}
			catch (CryptographicException cryptoException)
			{
				Logger.WriteLine($"Unable to generate token. Cryptography exception. {cryptoException.Message}.");
				return (AuthStatus.ServerError, null);
			}
		}

		private void AddTempUser(string windowsUserName, string token)
		{
			// Fires once after five minutes, since InfiniteTimeSpan disables repeats, and deletes
			// whichever user then has this name; it is created before the lookup so both branches
			// use it.
			var timer = new System.Threading.Timer((userName) =>
			{
				LocalUserStorage.GetInstance().DeleteUser((string)userName);
			}, windowsUserName, TimeSpan.FromMinutes(5), System.Threading.Timeout.InfiniteTimeSpan);


			var existingUser = LocalUserStorage.GetInstance().FindUser(windowsUserName);
			if (existingUser != null)
			{
				// Assigning a different token also resets the user's muted messages and token
				// time; the old timer is disposed so only the newest five-minute window applies.
				existingUser.AuthenticationToken = token;
				existingUser.DeletingTimer?.Dispose();
				existingUser.DeletingTimer = timer;
				return;
            }

			var tempUser = new User()
			{
				AuthenticationToken = token,
				WindowsUserName = windowsUserName,
				DeletingTimer = timer
			};

			LocalUserStorage.GetInstance().AddUser(tempUser);
		}

		#endregion
	}
}
