/*
 * Output entry tagged Exception that keeps only the exception's Message, not its type or stack.
 */
using System;

namespace uUnit.Core.LogCapture {
    public class ExceptionOutput : LoggableOutput {
        public ExceptionOutput (Exception exception) : base(exception.Message) {}

        public override OutputType Type {
            get { return OutputType.Exception; }
        }
    }
}
