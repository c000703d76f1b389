// A stand-in for the licence check, which this code base does not hold: it refuses every key,
// never reports the program registered and holds no licensee.

namespace AppSettings
{
    internal static class LicenseValidator
    {
        private const string Refused = "This build holds no licence check, so no key can be registered.";

        /// <summary>
        /// Whether the program is registered.
        /// </summary>
        public static bool b()
        {
            return false;
        }

        /// <summary>
        /// Registers a key.
        /// </summary>
        public static bool A(string key, out string message)
        {
            message = Refused;
            return false;
        }

        /// <summary>
        /// Unregisters a key.
        /// </summary>
        public static bool a(string key, out string message)
        {
            message = Refused;
            return false;
        }
    }

    internal static class ProductInfo
    {
        /// <summary>
        /// The licensee.
        /// </summary>
        public static string A()
        {
            return string.Empty;
        }
    }
}
