/*
 * Routes log messages to the Unity console through static wrappers, each gated by a compile symbol
 * so that calls disappear from builds that don't define it. Because of [Conditional], the compiler
 * removes the whole call at each call site, including the evaluation of its arguments. A costly
 * message string built inline therefore costs nothing when its channel is off. The Debug alias
 * picks UnityEngine.Debug over the System.Diagnostics.Debug that the using directive would
 * otherwise make ambiguous.
 */
using System;
using System.Diagnostics;

using UnityEngine;
using Debug = UnityEngine.Debug;

public class ConsolePrint
{
    /// <summary>
    /// The symbol is checked where the caller is compiled, so it must be defined for the calling
    /// code, not only for this class.
    /// </summary>
    [Conditional("DEBUG_CONSOLE_PRINTS_LOGS")]
    public static void Log(
        System.Object message)
    {
        Debug.Log(message);
    }

    /// <summary>
    /// When a context object is given, the Unity console highlights that object when the entry is
    /// selected.
    /// </summary>
    [Conditional("DEBUG_CONSOLE_PRINTS_LOGS")]
    public static void Log(
        System.Object message,
        UnityEngine.Object context)
    {
        Debug.Log(message, context);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_PEDANTIC")]
    public static void LogPedantic(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_PEDANTIC")]
    public static void LogPedantic(
        System.Object message,
        UnityEngine.Object context)
    {
        Debug.Log(message, context);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_UISYSTEM")]
    public static void LogUISystem(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_UISYSTEM")]
    public static void LogUISystem(
        System.Object message,
        UnityEngine.Object context)
    {
        Debug.Log(message, context);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_CONTROLLERS")]
    public static void LogControllers(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_SAVELOAD")]
    public static void LogSaveLoad(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_USERS")]
    public static void LogUsers(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
    public static void LogEditor(
        System.Object message)
    {
        Debug.Log(message);
    }

    [Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
    public static void LogEditor(
        System.Object message,
        UnityEngine.Object context)
    {
        Debug.Log(message, context);
    }

	/// <summary>
	/// Pedantic warnings share the pedantic symbol, so they switch on and off together with
	/// LogPedantic.
	/// </summary>
	[Conditional("DEBUG_CONSOLE_PRINTS_PEDANTIC")]
	public static void LogPedanticWarning(System.Object message)
	{
		Debug.LogWarning(message);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_PEDANTIC")]
	public static void LogPedanticWarning(System.Object message, UnityEngine.Object context)
	{
		Debug.LogWarning(message, context);
	}

	//
	// Exposed utilties to Unity Debug API
	//
	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogError(System.Object message)
	{
		// Errors are gated as well: unless DEBUG_CONSOLE_PRINTS_ENABLE is defined, they are not
		// reported at all through these wrappers.
		Debug.LogError(message);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogError(System.Object message, UnityEngine.Object context)
	{
		Debug.LogError(message, context);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogException(Exception exception)
	{
		// Logs the exception object itself, with its stack trace, instead of a formatted message.
		Debug.LogException(exception);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogException(Exception exception, UnityEngine.Object context)
	{
		Debug.LogException(exception, context);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogWarning(System.Object message)
	{
		Debug.LogWarning(message);
	}

	[Conditional("DEBUG_CONSOLE_PRINTS_ENABLE")]
	public static void LogWarning(System.Object message, UnityEngine.Object context)
	{
		Debug.LogWarning(message, context);
	}
}
