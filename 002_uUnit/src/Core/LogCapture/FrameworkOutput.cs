/*
 * Output entry tagged Framework, holding a single message string.
 */
namespace uUnit.Core.LogCapture {
    public class FrameworkOutput : LoggableOutput {
        public FrameworkOutput (string message) : base(message) {}

        public override OutputType Type {
            get {
                return OutputType.Framework;
            }
        }
    }
}
