/*
 * A cached license string that counts as expired once TimeWithoutConnection has passed since it
 * was created.
 */
using Newtonsoft.Json;
using System;

namespace FenvoTor.UserStorage
{
	public class License
	{
		public readonly string LicenseString;

		[JsonProperty] readonly DateTime expireDateTime;

		public License(string licenseString)
		{
			LicenseString = licenseString;
			expireDateTime = DateTime.Now + Configuration.TimeWithoutConnection;
		}

		public bool IsExpired => expireDateTime < DateTime.Now;
	}
}
