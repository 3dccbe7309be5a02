using System;

// ReSharper disable once CheckNamespace
namespace CommandLine
{
	/// <summary>
	/// Types of argument.
	/// </summary>
	[Flags]
	public enum ArgumentType
	{
		/// <summary>
		/// Specifies a required argument.
		/// </summary>
		Required = 1,

		/// <summary>
		/// Specifies a unique argument of which only one instance is permitted.
		/// </summary>
		Unique = 2,

		/// <summary>
		/// Specifies a multiple argument of which multiple instances are permitted.
		/// </summary>
		Multiple = 4,

		/// <summary>
		/// Specifies the default argument type.
		/// </summary>
		AtMostOnce = 0,

		/// <summary>
		/// Specifies that if multiple arguments occur, the last one wins.
		/// </summary>
		LastOccurenceWins = Multiple,

		/// <summary>
		/// Specifies that multiple instances are allowed but only one of each will be stored
		/// </summary>
		MultipleUnique = Multiple | Unique
	}

	/// <summary>
	/// Delegate used to report errors.
	/// </summary>
	/// <param name="message">Error message to report.</param>
	public delegate void ErrorReporter(string message);
}
