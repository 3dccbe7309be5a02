/*
 * Log-capture entry holding a trace message; its Type always reports OutputType.Trace.
 */
namespace uUnit.Core.LogCapture
{
    public class TraceOutput : LoggableOutput
    {
        public TraceOutput(string message)
            : base(message)
        {
        }

        override public OutputType Type
        {
            get { return OutputType.Trace; }
        }
    }
}
