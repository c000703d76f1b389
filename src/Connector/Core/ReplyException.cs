using System;

using Lookup;

namespace Connector.Core
{
    /// <summary>
    /// POP3 server error reply.
    /// </summary>
    public class ReplyException : Exception
    {
        private string statusCode = LookupTables.c();

        private string statusText = LookupTables.c();

        /// <summary>
        /// Gets status code.
        /// </summary>
        public string GetStatusCode()
        {
            return statusCode;
        }

        /// <summary>
        /// Gets status code description.
        /// </summary>
        public string GetStatusText()
        {
            return statusText;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="message">Error message. In POP3 server by the convention 1 word (status code) + 1 SP + status code description. Example: "-ERR invalid user"</param>
        public ReplyException(string message) : base(message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(LookupTables.aP());
            }

            // An empty separator array splits on whitespace, and the limit of 2 keeps the
            // description whole: "-ERR invalid user" gives "-ERR" and "invalid user".
            string[] parts = message.Split(new char[0], 2);
            this.statusCode = parts[0];
            // A one-word reply leaves statusText at its initial value.
            if (parts.Length == 2)
            {
                this.statusText = parts[1];
            }
        }
    }
}
