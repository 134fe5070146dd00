/*
 * Two exception types with the standard message and inner-exception constructors and no added
 * members, so callers can catch connection failures separately from authorization failures.
 */
using System;
namespace ElraVia
{
	public class ConnectionException : Exception
	{
		public ConnectionException()
		{
		}

		public ConnectionException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public ConnectionException(string message) : base(message)
		{
		}
	}

	public class AuthorizationException : Exception
	{
		public AuthorizationException()
		{
		}

		public AuthorizationException(string message, Exception innerException) : base(message, innerException)
		{
		}

		public AuthorizationException(string message) : base(message)
		{
		}
	}
}
