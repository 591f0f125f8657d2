using System;

namespace RenvoTec
{
	/// <summary>
	/// Exception raised by the serialization code.
	/// </summary>
	public class RenvoTecException : Exception
	{
		#region Constructors
		public RenvoTecException()
			: base() {}

		public RenvoTecException(string aMessage)
			: base(aMessage) {}

		public RenvoTecException(string aMessage, Exception aInnerException)
			: base(aMessage, aInnerException) {}
		#endregion
	}
}
