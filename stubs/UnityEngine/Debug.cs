// A plain stand-in for the Unity engine, not the real one: the log, written to the console and handed to the registered log callbacks.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object gate = new object();
		[ThreadStatic] static bool inCallback;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }

		/// <summary>Logged as Unity logs an uncaught exception: "Type: message" with the exception's own stack trace.</summary>
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
		}

		/// <summary>Pauses the editor; a player does nothing.</summary>
		public static void Break() { }

		/// <summary>Nothing is drawn.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }

		static void Write(LogType type, object message)
		{
			Write(type, message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, true).ToString());
		}

		/// <summary>Echoes to the console, then calls both callbacks on the calling thread; what a callback throws is swallowed,
		/// and a callback's own logging reaches only the console.</summary>
		static void Write(LogType type, string message, string stackTrace)
		{
			lock (gate)
			{
				Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
				if (type == LogType.Exception && stackTrace.Length > 0) Console.WriteLine(stackTrace);
			}
			if (inCallback) return;
			inCallback = true;
			try
			{
				foreach (Application.LogCallback callback in new[] { Application.logCallback, Application.threadedLogCallback })
				{
					if (callback == null) continue;
					try { callback(message, stackTrace, type); }
					catch (Exception) { }
				}
			}
			finally
			{
				inCallback = false;
			}
		}
	}
}
