using System.Collections.Generic;

namespace JaldeMex.Automation.SoMachineBasic.CodeGeneratorService
{
    /// <summary>
    /// Outcome of one call to the code generator: whether it succeeded, the value it produced, and the
    /// errors and messages it reported.
    /// </summary>
    public class ActionResult : ITemporaryActionResult
    {
        private readonly List<System.Exception> _executionErrors = new List<System.Exception>();
        private readonly List<CompilationError> _executionMessages = new List<CompilationError>();
        private readonly List<CompilationError> _compilationErrors = new List<CompilationError>();

        /// <summary>
        /// Creates a successful result without a value.
        /// </summary>
        public ActionResult()
        {
            Success = true;
        }

        /// <summary>
        /// Gets or sets whether the call succeeded.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the value the call produced (its type depends on the call).
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// Gets the errors that stopped the call.
        /// </summary>
        public List<System.Exception> ExecutionErrors
        {
            get { return _executionErrors; }
        }

        /// <summary>
        /// Gets the messages the call reported without failing.
        /// </summary>
        public List<CompilationError> ExecutionMessages
        {
            get { return _executionMessages; }
        }

        /// <summary>
        /// Gets the messages of a compilation, each with its POU and line.
        /// </summary>
        public List<CompilationError> CompilationErrors
        {
            get { return _compilationErrors; }
        }

        /// <summary>
        /// Gets the messages of the errors and of the reported messages, to show to the user.
        /// </summary>
        public List<string> UserMessages
        {
            get
            {
                var messages = new List<string>();
                _executionErrors.ForEach(e => messages.Add(e.Message));
                _executionMessages.ForEach(m => messages.Add(m.Message));
                return messages;
            }
        }

        /// <summary>
        /// Marks the result as failed with the given error code and message.
        /// </summary>
        public void SetFailure(object errorCode, string message)
        {
            Success = false;
            int code = 0;
            var convertible = errorCode as System.IConvertible;
            if (convertible != null)
            {
                try
                {
                    code = convertible.ToInt32(System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (System.FormatException)
                {
                }
                catch (System.InvalidCastException)
                {
                }
                catch (System.OverflowException)
                {
                }
            }

            _executionErrors.Add(new BinaryCodeGeneratorException(message, code));
        }

        /// <summary>
        /// Returns a short text with the state and the first error.
        /// </summary>
        public override string ToString()
        {
            return Success ? "Success" : "Failure" + (_executionErrors.Count > 0 ? ": " + _executionErrors[0].Message : string.Empty);
        }
    }
}
