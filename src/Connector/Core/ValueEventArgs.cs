using System;

namespace Connector.Core
{
    /// <summary>
    /// Completion arguments of an asynchronous operation.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="value">The operation that completed.</param>
        public ValueEventArgs(T value)
        {
        }
    }

    /// <summary>
    /// Completion arguments of a message or stream operation.
    /// </summary>
    public class SignalArgs<T> : ValueEventArgs<T>
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="value">The operation that completed.</param>
        public SignalArgs(T value) : base(value)
        {
        }
    }
}
