/*
 * TraceListener that buffers System.Diagnostics trace text and hands it to a callback. Write only
 * appends; WriteLine appends and sends the whole buffer as one message; TraceEnded sends whatever
 * is left. Empty or null text is ignored, so it never flushes the buffer.
 */
using System;
using System.Diagnostics;
using System.Text;


namespace uUnit.Core {
    internal class OuputTraceLogger : TraceListener {
        public const string TraceListenerName = "uUnit Trace Logger";
        private readonly Action<string> _traceCallback;
        private StringBuilder _sb;


        public OuputTraceLogger(Action<string> traceCallback) {
            _traceCallback = traceCallback;
            _sb = new StringBuilder();
        }

        /// <summary>
        /// Name is the key the runner uses to find and remove an earlier instance in
        /// Trace.Listeners.
        /// </summary>
        public override string Name {
            get {return TraceListenerName;}
        }

        public override void Write(string message) {
            //add the string to the output
            if (string.IsNullOrEmpty(message)){
                return;
            }
            _sb.Append(message);
        }

        public void TraceEnded() {
            //Trace is over, push the callback with the output so it can be added to the test
            string message = _sb.ToString();
            if (!string.IsNullOrEmpty(message)) {
                _traceCallback(message);
            }
            _sb = new StringBuilder();
        }

        public override void WriteLine(string message) {
            if (string.IsNullOrEmpty(message)) {
                return;
            }
            _sb.Append(message);
            _traceCallback(_sb.ToString());
            _sb = new StringBuilder();
        }
    }
}
