using System;

namespace uUnit.Core.LogCapture
{
    /// <summary>
    /// Source of a captured log line, used to tell framework output apart from test output.
    /// </summary>
    public enum OutputType
    {
        Exception,
        Trace,

        // Direct write to Console.*
        Console,

        // Redirect debug.log to Console.Error
        Debug,
        Framework,
    }


    public interface ILoggableOutput
    {
        OutputType Type { get; }
        string Message { get; }
        DateTime Time { get; }
    }
}
