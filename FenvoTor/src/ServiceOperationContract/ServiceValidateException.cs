using System;
using UtilsLib.ApiWorks.Contracts;

namespace FenvoTor.ServiceOperationContract
{
	/// <summary>
	/// Thrown by Validation: the code to answer with, and which parameter of which method failed.
	/// </summary>
	public class ServiceValidateException : Exception
	{
		public StatusCode ErrorCode { get; }
		public string From { get; set; }
		public string NameOfParam { get; set; }

		public ServiceValidateException(StatusCode errorCode)
			: base($"Parameter is not valid, code {errorCode}.")
		{
			ErrorCode = errorCode;
		}
	}
}
