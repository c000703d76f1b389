/*
 * Declares shared enums for access, switching, results, priority, visibility, direction, payload
 * format and feature bits. It also declares a reporter interface that gives the direction and the
 * last exception.
 */
namespace Connector.Core
{
    public enum AccessMode
    {
        None = 0,
        ReadWrite = 1,
        Append = 2,
        Truncate = 3
    }

    public enum SwitchState
    {
        Off = 0,
        On = 1
    }

    public enum ResultCode
    {
        Unknown = 0,
        Success = 1,
        Failure = 2
    }

    public enum Priority
    {
        Low = 0,
        Normal = 1,
        /// <summary>
        /// Value 2 is skipped, so (Priority)2 has no name; numeric order still ranks Low below
        /// Normal below High.
        /// </summary>
        High = 3
    }

    public enum Visibility
    {
        Public = 0,
        Private = 1
    }

    public enum Direction
    {
        Incoming = 0,
        Outgoing = 1,
        Both = 2,
        None = 3
    }

    public enum PayloadFormat
    {
        Plain = 0,
        Encrypted = 1
    }

    public interface IStatusReporter
    {
        [System.Runtime.CompilerServices.SpecialName()]
        Direction GetDirection();
        [System.Runtime.CompilerServices.SpecialName()]
        System.Exception GetLastError();
    }

    [System.Flags()]
    public enum FeatureFlags
    {
        NoFlags = 0,
        /// <summary>
        /// 255 covers every named bit; for example, Compressed | Cached is 10, and AllFlags &amp;
        /// 10 equals 10.
        /// </summary>
        AllFlags = 255,
        Compressed = 2,
        Logged = 4,
        Cached = 8
    }
}
