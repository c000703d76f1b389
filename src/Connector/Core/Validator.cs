namespace Connector.Core
{
    /// <summary>
    /// Validation helper functions.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Checks if specified value is valid. Every value is accepted.
        /// </summary>
        /// <param name="value">Value to check.</param>
        public static bool IsValid(string value)
        {
            return true;
        }
    }
}
