/*
 * Output entry for a Unity log message, tagged Debug, that also keeps Unity's LogType and the
 * stack trace string, as PipeDebugToTest supplies them.
 */
using UnityEngine;

namespace uUnit.Core.LogCapture {
    public class LogOutput : LoggableOutput {
        private readonly LogType _type;
        private readonly string _stacktrace;

        public LogOutput (string message, LogType type, string stacktrace) : base(message) {
            _type = type;
            _stacktrace = stacktrace;
        }

        public override OutputType Type {
            get { return OutputType.Debug; }
        }

        public LogType LogType {
            get { return _type; }
        }

        public string StackTrace {
            get { return _stacktrace; }
        }
    }
}
