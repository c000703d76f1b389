using System;

namespace Connector.Core {
	/// <summary>
	/// Represents an error raised while processing text.
	/// </summary>
	public class TextException : Exception {

		#region Constructors

		/// <summary>
		/// The message is passed unchanged to the base exception. No inner exception is kept.
		/// </summary>
		public TextException(string message) : base(message) {
		}

		#endregion
	}
}
