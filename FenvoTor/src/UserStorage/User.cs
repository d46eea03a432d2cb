/*
 * Describes a locally stored user: public account info, a license cache, per-key properties and
 * credentials. The AuthenticationToken getter renews the token with the server once it is older
 * than TokenUpdatePeriod. Its setter clears the muted message list and records the time whenever
 * the token changes. GetCredentials bundles login, password and token for server requests.
 */
using Newtonsoft.Json;
using FenvoTor.ServiceOperationContract.Licensing;
using System;
using System.Collections.Generic;
using UtilsLib.ApiWorks.Contracts;
using UtilsLib.ApiWorks.ServerInterface;
using UtilsLib.Core.Logging;

namespace FenvoTor.UserStorage
{
	public class UserInfo
	{
		public string DisplayName;
		public string Email;
		public uint Balance;
		public uint? TrialTime;
		public bool IsTester;
		public bool IsTrial;
		public List<AddinInfo> AvailableAddins = new List<AddinInfo>();
		public List<AddinStatus> AddinStatuses = new List<AddinStatus>();
	}

	public class User
	{
		public string WindowsUserName;
		public System.Threading.Timer DeletingTimer;

		public List<string> MutedMessageIdIndex = new List<string>();

		/// <summary>
		/// Private but serialized; the getter renews it and the setter replaces it.
		/// </summary>
		[JsonProperty] string authenticationToken;
		
		public UserInfo PublicUserInfo = new UserInfo();		

		[JsonProperty] internal TransparentCache<CommandInfo, string> LicenseCache { get; set; } = new TransparentCache<CommandInfo, string>();

		public Dictionary<string, Dictionary<string, (string, DateTime)>> Properties = new Dictionary<string, Dictionary<string, (string, DateTime)>>();
		
		[JsonProperty] public DateTime TokenUpdateDateTime { get; private set; }

		[JsonProperty] public string Login { private get; set; }
		
		[JsonProperty] public string Password { private get; set; }

		public string AuthenticationToken
		{
			private get
			{
				// Example: a token set eight days ago exceeds the seven-day period and triggers
				// ReCreateTokenRequest, as does a default TokenUpdateDateTime; on failure or
				// exception the old token is returned.
				if (DateTime.Now - TokenUpdateDateTime > Configuration.TokenUpdatePeriod)
				{
					try
					{
						var request = new ReCreateTokenRequest { Token = authenticationToken };
						var answer = Server.GetInstance().SendReCreateTokenRequest(request);

						if (answer.Status == AuthStatus.Success)
						{
							// Goes through the setter so the update time and muted messages reset.
							AuthenticationToken = answer.Data;
						}
					}
					catch (Exception ex)
					{
						Logger.LogException(ex);
					}
				}

				return authenticationToken;
			}
			set
			{
                // Assigning the same token leaves MutedMessageIdIndex and TokenUpdateDateTime as
                // they were.
                if (value != authenticationToken)
                {
					MutedMessageIdIndex = new List<string>();
					authenticationToken = value;
					TokenUpdateDateTime = DateTime.Now;
                }
			}
		}
		
		public void DropCredentials()
		{
			Login = null;
			Password = null;
			// Through the setter, a null token also clears muted messages and stamps the time, so
			// no renewal is tried for seven days.
			AuthenticationToken = null;
		}

		public Credentials GetCredentials()
		{
			return new Credentials { Login = Login, PasswordHash = Password, Token = AuthenticationToken };
		}

		public AddinInfo GetAddinByManifestCode(Guid manifestCode)
		{
			// Returns the first addin whose manifest codes contain the code, or null if none does.
			return PublicUserInfo.AvailableAddins.Find(it => it.ManifestCodes.Contains(manifestCode));
		}
	
		public void ClearCacheForAddin(string serverId)
		{
			// serverId must match an available addin; otherwise Find returns null and this call
			// throws.
			PublicUserInfo.AvailableAddins.Find(it => it.Id == serverId).ManifestCodes.ForEach(manifestCode =>
				LicenseCache.RemoveData(it => it.Guid == manifestCode));
		}
	}
}
