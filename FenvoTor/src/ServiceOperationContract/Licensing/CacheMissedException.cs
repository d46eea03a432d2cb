using System;

namespace FenvoTor.ServiceOperationContract.Licensing
{
	/// <summary>
	/// We can't even check license from file on computer.
	/// </summary>
	internal sealed class CacheMissedException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CacheMissedException"/> class.
		/// Constructor with specific error message and inner exception
		/// </summary>
		/// <param name="message">Specific error message</param>
		/// <param name="innerException">Last inner exception with specific details</param>
		public CacheMissedException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
