using System;
using System.Net;
using System.Security.Principal;

namespace App.MailRules
{
    /// <summary>
    /// Transaction log of a connection: every entry goes to the program's debug log, and an
    /// exception also raises the error handler.
    /// </summary>
    public class EventSink
    {
        private EventHandler<ErrorEventArgs> errorHandler;

        /// <summary>
        /// Sets the handler raised for each logged exception.
        /// </summary>
        public void SetErrorHandler(EventHandler<ErrorEventArgs> handler)
        {
            errorHandler = handler;
        }

        /// <summary>
        /// Logs data read from the remote side.
        /// </summary>
        public void AddRead(string connectionId, GenericIdentity identity, long size, string text, IPEndPoint local, IPEndPoint remote)
        {
            Logger.LogDebug("S: " + text);
        }

        /// <summary>
        /// Logs data written to the remote side.
        /// </summary>
        public void AddWrite(string connectionId, GenericIdentity identity, long size, string text, IPEndPoint local, IPEndPoint remote)
        {
            Logger.LogDebug("C: " + text);
        }

        /// <summary>
        /// Logs a connection event.
        /// </summary>
        public void AddText(string connectionId, GenericIdentity identity, string text, IPEndPoint local, IPEndPoint remote)
        {
            Logger.LogDebug(text);
        }

        /// <summary>
        /// Logs an error and raises the error handler. The handler runs first, so a failing log
        /// does not keep it from the error.
        /// </summary>
        public void AddException(string connectionId, GenericIdentity identity, string text, IPEndPoint local, IPEndPoint remote, Exception x)
        {
            if (errorHandler != null)
            {
                errorHandler(this, new ErrorEventArgs(x));
            }
            Logger.LogDebug(text);
        }
    }

    /// <summary>
    /// Carries an exception logged by <see cref="EventSink"/>.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        private Exception error;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="error">The logged exception.</param>
        public ErrorEventArgs(Exception error)
        {
            this.error = error;
        }

        /// <summary>
        /// Gets the logged exception.
        /// </summary>
        public Exception GetError()
        {
            return error;
        }
    }
}
