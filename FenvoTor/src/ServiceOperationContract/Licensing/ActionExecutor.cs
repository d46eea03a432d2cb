using System;
using System.Collections.Generic;
using FenvoTor.UserStorage;
using UtilsLib.ApiWorks.Contracts;

namespace FenvoTor.ServiceOperationContract.Licensing
{
	/// <summary>
	/// The server stopped an operation: the action it asked for, its messages and its status.
	/// </summary>
	internal class TaldaTorHaltException : Exception
	{
		public Actions OptionalAction { get; }
		public List<ServerMessage> Messages { get; }
		public StatusCode LegacyCode { get; }

		public TaldaTorHaltException(LicenseAnswer answer)
			: base($"Server requested {answer.Action} with status {answer.OperationStatus}.")
		{
			OptionalAction = answer.Action;
			Messages = answer.Messages;
			LegacyCode = answer.OperationStatus.ToStatusCode();
		}
	}

	internal static class ActionExecutor
	{
		/// <summary>
		/// Hands back an answer whose action is PROCEED; for any other action does its local part
		/// and throws TaldaTorHaltException, which LicenseManagerV2Proxy.TryExecute handles.
		/// </summary>
		public static TAnswer CatchAction<TAnswer>(TAnswer answer, User user) where TAnswer : LicenseAnswer
		{
			switch (answer.Action)
			{
				case Actions.PROCEED:
					return answer;
				case Actions.DROP_AUTHENTICATION:
					user.DropCredentials();
					break;
				case Actions.FORCE_UPDATE:
					LocalUserStorage.GetInstance().IsUpdateRequired = true;
					break;
				case Actions.SYNCHRONIZE:
					user.LicenseCache = new TransparentCache<CommandInfo, string>();
					user.Properties.Clear();
					break;
			}
			throw new TaldaTorHaltException(answer);
		}
	}
}
