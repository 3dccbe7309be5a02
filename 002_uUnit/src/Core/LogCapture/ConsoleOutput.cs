/*
 * Output entry for console text: just a message tagged with the Console type.
 */
namespace uUnit.Core.LogCapture {
    public class ConsoleOutput : LoggableOutput {
        public ConsoleOutput (string message) : base(message) {}

        public override OutputType Type {
            get {
                return OutputType.Console;
            }
        }
    }
}
