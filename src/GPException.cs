using System;

namespace MG4ArcGIS
{
    /// <summary>
    /// GP exception.
    /// </summary>
    public class GPException : ApplicationException
    {
        /// <summary>
        /// Exception severity.
        /// </summary>
        private GPExceptionSeverity _exceptionSeverity;

        /// <summary>
        /// Initializes an instance of the GPException class.
        /// </summary>
        /// <param name="exceptionSeverity">Exception severity.</param>
        /// <param name="message">Message.</param>
        public GPException(GPExceptionSeverity exceptionSeverity, string message) :
            base(message)
        {
            // The severity decides which message channel LogException writes to.
            _exceptionSeverity = exceptionSeverity;
        }

        /// <summary>
        /// Initializes an instance of the GPException class.
        /// </summary>
        /// <param name="exceptionSeverity">Exception severity.</param>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Inner exception.</param>
        public GPException(GPExceptionSeverity exceptionSeverity, string message, Exception innerException) :
            base(message, innerException)
        {
            _exceptionSeverity = exceptionSeverity;
        }

        /// <summary>
        /// Log exception.
        /// </summary>
        /// <param name="gpMessages">GP messages.</param>
        public void LogException(IGPMessages gpMessages)
        {
            // The severity chooses the channel: Warn, Error and Fatal map to the matching message
            // kinds, and Info is deliberately never written.
            String exceptionMessage = String.Empty;

            exceptionMessage = GetMessage();

            switch (_exceptionSeverity)
            {
                case GPExceptionSeverity.Info:
                    break;
                case GPExceptionSeverity.Warn:
                    gpMessages.AddWarn(exceptionMessage);
                    break;
                case GPExceptionSeverity.Error:
                    gpMessages.AddError(exceptionMessage);
                    break;
                case GPExceptionSeverity.Fatal:
                    gpMessages.AddFatal(exceptionMessage);
                    break;

            }
        }

        /// <summary>
        /// Get message.
        /// </summary>
        /// <returns>Message.</returns>
        private string GetMessage()
        {
            // The message is wrapped in newlines and the inner exception's message is appended
            // directly, so both read as one block in the tool's message pane.
            String message = "\n" + this.Message;
            if (InnerException != null)
            {
                message += this.InnerException.Message;
            }
            message += "\n";

            return message;
        }
    }
}
