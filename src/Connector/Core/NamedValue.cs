using System;
using Lookup;

namespace Connector.Core
{
    /// <summary>
    /// Immutable once built: both key and value are checked for null in the constructor and never
    /// reassigned, so ToString never sees null.
    /// </summary>
    public class NamedValue
    {
        private string _key;
        private string _value;

        /// <summary>
        /// Constructs NamedValue.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>        
        /// <exception cref="ArgumentNullException">Raised when <b>key</b> or <b>value</b> is null.</exception>
        public NamedValue(string key, string value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(LookupTables.aK());
            }

            if (value == null)
            {
                throw new ArgumentNullException(LookupTables.ak());
            }

            _key = key;
            _value = value;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>Returns a string that represents the current object.</returns>
        public override string ToString()
        {
            // A key of letters, digits and safe specials is written as is; otherwise it is quoted.
            // The value side is handled the same way in both branches and is quoted only when
            // ValueRules.RequiresQuoting returns true.
            if (StringUtil.IsUnreservedString(_key))
            {
                return _key + LookupTables.aL() + (ValueRules.RequiresQuoting(_value) ? LookupTables.T() + _value + LookupTables.al() : _value);
            }

            return StringUtil.Quote(_key) + LookupTables.aL() + (ValueRules.RequiresQuoting(_value) ? LookupTables.T() + _value + LookupTables.al() : _value);
        }
    }
}
