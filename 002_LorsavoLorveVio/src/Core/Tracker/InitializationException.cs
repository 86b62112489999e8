/*
 * Defines an exception for failed initialization, plus a static helper that throws one with a
 * given message.
 */
using System;

// ReSharper disable CheckNamespace

namespace Lorsavo.LorveVio.Core.Tracker
{
	public class InitializationException : Exception
	{
		public InitializationException (string message) : base(message)
		{
		}

		public static void Throw (string message)
		{
			throw new InitializationException (message);
		}
	}
}
