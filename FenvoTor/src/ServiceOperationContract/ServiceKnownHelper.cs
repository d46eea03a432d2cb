/*
 * Defines the generic answer envelope that service operations return, and the list of extra types
 * the serializer must know.
 */
using FenvoTor.UserStorage;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FenvoTor.ServiceOperationContract
{
	[Serializable]
	public class ServiceAnswer<T>
	{
		public T Data;
		public List<UtilsLib.ApiWorks.Contracts.ServerMessage> Messages;
		public UtilsLib.ApiWorks.Contracts.StatusCode LegacyCode;

		ServiceAnswer()
		{

		}

		public ServiceAnswer(T data, List<UtilsLib.ApiWorks.Contracts.ServerMessage> messages = null, UtilsLib.ApiWorks.Contracts.StatusCode legacyCode = UtilsLib.ApiWorks.Contracts.StatusCode.Success)
		{
			Data = data;
            // A null message list becomes an empty one, so Messages is never null after this
            // constructor.
            Messages = messages ?? new List<UtilsLib.ApiWorks.Contracts.ServerMessage>();
			LegacyCode = legacyCode;
		}
	}

	public static class ServiceKnownTypesHelper
	{
		private static IList<Type> serviceKnownTypes = new List<Type>() { typeof(UserInfo) };

		/// <summary>
		/// The attribute provider is ignored; every operation gets the same list, which holds only
		/// UserInfo.
		/// </summary>
		public static IEnumerable<Type> GetServiceKnownTypes(ICustomAttributeProvider paramIgnored) => serviceKnownTypes;
	}
}
