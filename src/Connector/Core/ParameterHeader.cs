using System;
using System.Collections.Generic;
using System.Text;
using LumiSoft.Net.MIME;

namespace Connector.Core
{
    /// <summary>
    /// Header field of the form "Name: value; parameter=value; ..." (RFC 2045 5.1), the shared part
    /// of Content-Type and Content-Disposition.
    /// </summary>
    public abstract class ParameterHeader : MIME_h
    {
        private string name;
        private string value;
        private string source;
        private List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="name">Header field name.</param>
        /// <param name="value">Field value before the parameters.</param>
        protected ParameterHeader(string name, string value)
        {
            if (value == null) {
                throw new ArgumentNullException("value");
            }

            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Parses value and parameters from the field's source text, which is kept to be written back
        /// while the field is unmodified. Quoted and RFC 2047 encoded parameter values are decoded.
        /// </summary>
        internal ParameterHeader Load(string field)
        {
            string[] parts = StringUtil.Split(TextCodec.Unfold(field.Substring(field.IndexOf(':') + 1)), ';');
            value = parts[0].Trim();
            for (int i = 1; i < parts.Length; i++) {
                int equals = parts[i].IndexOf('=');
                if (equals > 0) {
                    parameters.Add(new KeyValuePair<string, string>(parts[i].Substring(0, equals).Trim(), EncodingOptions.DecodeWords(StringUtil.Unquote(parts[i].Substring(equals + 1)))));
                }
            }
            source = field;

            return this;
        }

        /// <summary>
        /// Gets the field value before the parameters.
        /// </summary>
        protected string GetValue()
        {
            return value;
        }

        /// <summary>
        /// Gets the value of the named parameter (case-insensitive), or null if there is none.
        /// </summary>
        public string GetParameter(string name)
        {
            int i = parameters.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));

            return i < 0 ? null : parameters[i].Value;
        }

        /// <summary>
        /// Sets the named parameter in its place, or appends it. Value null removes it.
        /// </summary>
        protected void SetParameter(string name, string value)
        {
            int i = parameters.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            if (i >= 0) {
                parameters.RemoveAt(i);
            }
            if (value != null) {
                parameters.Insert(i < 0 ? parameters.Count : i, new KeyValuePair<string, string>(name, value));
            }
            source = null;
        }

        /// <summary>
        /// Gets this header field as string. Parameter values that are not tokens are quoted; with a
        /// word encoder, not ASCII values are RFC 2047 encoded.
        /// </summary>
        public override string ToString(EncodingOptions wordEncoder, Encoding parmetersCharset, bool reEncode)
        {
            if (!reEncode && source != null) {
                return source;
            }

            StringBuilder retVal = new StringBuilder(name + ": " + value);
            foreach (KeyValuePair<string, string> parameter in parameters) {
                string text = wordEncoder != null ? wordEncoder.EncodeText(parameter.Value) : parameter.Value;
                retVal.Append("; " + parameter.Key + "=" + (ValueRules.RequiresQuoting(text) ? StringUtil.Quote(text) : text));
            }

            return retVal.Append("\r\n").ToString();
        }

        /// <summary>
        /// Gets if the field was built or changed rather than parsed.
        /// </summary>
        public override bool IsModified
        {
            get { return source == null; }
        }

        /// <summary>
        /// Gets header field name.
        /// </summary>
        public override string Name
        {
            get { return name; }
        }
    }
}
