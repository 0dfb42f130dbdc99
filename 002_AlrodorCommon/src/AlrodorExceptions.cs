/*
 * Defines two exception types for database and application version problems; each can take a
 * custom message or fall back to a fixed default message.
 */
using System;

namespace Alrodor.Common
{
	/// <summary>
	/// AlrodorSuite class library Exceptions
	/// </summary>

	public class DatabaseVersionException: Exception
	{
		public DatabaseVersionException(string message) : base(message) {}
		public DatabaseVersionException() : base("Invalid database version.") {}
	}

	public class ApplicationVersionException: Exception
	{
		public ApplicationVersionException(string message) : base(message) {}
		public ApplicationVersionException() : base("Invalid AlrodorSuite version.") {}
	}

}
