/*
 * Base for captured output entries: it stores the message and the local time at construction, and
 * leaves the OutputType tag to each subclass.
 */
using System;

namespace uUnit.Core.LogCapture {

    public abstract class LoggableOutput : ILoggableOutput {
        private readonly string _message;
        private DateTime _time;

        protected LoggableOutput(string message) {
            _message = message;
            _time = DateTime.Now;
        }

        public string Message {
            get { return _message; }
        }

        public DateTime Time {
            get { return _time; }
        }

        public abstract OutputType Type { get; }
    }
}
