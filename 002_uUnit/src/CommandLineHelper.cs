/*
 * Reads uUnit's options from the process command line by having the CommandLine parser fill a
 * fresh UnitTestArguments object, then returning one of its fields. Each query re-reads and
 * re-parses the arguments from scratch, so no state is kept between calls and they may be made in
 * any order. On the web player each query returns false or an empty string without touching the
 * command line.
 */
using System;
using UnityEngine;
using CommandLine;

namespace uUnit
{
	public static class CommandLineHelper
	{
		/// <summary>
		/// Target object that the parser fills according to each field's Argument attribute. Fields
		/// the parser leaves unset keep the C# defaults: false for the bools and null for the
		/// strings.
		/// </summary>
		private class UnitTestArguments
		{
			[Argument(ArgumentType.AtMostOnce,
				HelpText = "Immediately run unit tests.")]
			public bool RunTests;

			[Argument(ArgumentType.AtMostOnce,
				HelpText = "Exit application after tests.")]
			public bool ExitAfterTests;

			[Argument(ArgumentType.MultipleUnique,
				HelpText = "Comma-separated list of names of the test cases, fixtures or namespaces to run or explore. Regular expressions are allowed. This option may be repeated. ")]
			public string Test;

			[Argument(ArgumentType.AtMostOnce,
				HelpText = "File to receive test output.")]
			public string Output;

			[Argument(ArgumentType.AtMostOnce,
				HelpText = "Path of the directory to use for output files.")]
			public  string Work;

			[DefaultArgument(ArgumentType.AtMostOnce,
				HelpText = "An output specification for saving the test results. The output specification gives the name of a file to receive the output and may also specify a built-in format or the name of a user-supplied transform. This option may be repeated to produce multiple output files.")]
			public string Result;
		}

		/// <summary>
		/// Returns true only when the parsed arguments set RunTests; if the argument is absent the
		/// field stays false.
		/// </summary>
		public static bool ShouldRunTests()
		{
			if (Application.isWebPlayer)
				return false;

			// GetCommandLineArgs puts the program path first, and that element goes to the parser
			// along with the rest.
			string[] arguments = Environment.GetCommandLineArgs();
			// Each argument is passed to the parser as one token, so a quoted argument containing
			// a space stays whole.
			string argString = String.Join(" ", arguments);
			var unsplitargs = arguments;
			var options = new UnitTestArguments();
			Parser.ParseArguments(unsplitargs, options);
			return options.RunTests;
		}

		/// <summary>
		/// Returns the Work value, the directory given for output files, or null when the argument
		/// is absent.
		/// </summary>
		internal static string XmlOutputFilePath()
		{
			if (Application.isWebPlayer)
				return string.Empty;
			string[] arguments = Environment.GetCommandLineArgs();
			string argString = String.Join(" ", arguments);
			var unsplitargs = arguments;
			var options = new UnitTestArguments();
			Parser.ParseArguments(unsplitargs, options);
			return options.Work;
		}

		/// <summary>
		/// Returns the Output value, or null when the argument is absent; on the web player the
		/// empty string is returned instead.
		/// </summary>
		internal static string XmlOuputFilename()
		{
			if (Application.isWebPlayer)
				return string.Empty;
			string[] arguments = Environment.GetCommandLineArgs();
			string argString = String.Join(" ", arguments);
			var unsplitargs = arguments;
			var options = new UnitTestArguments();
			Parser.ParseArguments(unsplitargs, options);
			return options.Output;
		}
		
		/// <summary>
		/// True only when ExitAfterTests was set on the command line.
		/// </summary>
		internal static bool ExitWhenFinished()
		{
			if (Application.isWebPlayer)
				return false;
			string[] arguments = Environment.GetCommandLineArgs();
			string argString = String.Join(" ", arguments);
			var unsplitargs = arguments;
			var options = new UnitTestArguments();
			Parser.ParseArguments(unsplitargs, options);
			return options.ExitAfterTests;
		}
	}
}
