using System;
using System.Text;
using Connector.Core;

namespace LumiSoft.Net.MIME
{
    public class MIME_h_Unstructured : MIME_h
    {
        #region Fields

        private string          m_OrigString;
        private string          m_Name       = string.Empty;
        private string          m_Value      = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="name">Header field name.</param>
        /// <param name="value">Header field value.</param>
        /// <exception cref="ArgumentNullException">Is raised when <b>name</b> is null reference.</exception> 
        /// <exception cref="ArgumentNullException">Is raised when <b>value</b> is null reference.</exception>
        /// <exception cref="ArgumentException">Is raised when <b>name</b> has invalid value.</exception>
        public MIME_h_Unstructured(string name,string value)
        {
            if(name == null){
                throw new ArgumentNullException("name");
            }
            if(name == string.Empty){
                throw new ArgumentException("Argument 'name' value must be specified.","name");
            }
            if(value == null){
                throw new ArgumentNullException("value");
            }

            m_Name  = name;
            m_Value = value;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        private MIME_h_Unstructured()
        {
        }

        #endregion


        #region Static methods

        /// <summary>
        /// Parses "unstructured" header field from string.
        /// </summary>
        /// <param name="value">Header fields raw string.</param>
        /// <returns>Returns parsed header field.</returns>
        /// <exception cref="ArgumentNullException">Is raised when <b>value</b> is null reference.</exception>
        public static MIME_h_Unstructured Parse(string value)
        {
            if(value == null){
                throw new ArgumentNullException("value");
            }

            MIME_h_Unstructured retVal = new MIME_h_Unstructured();

            // Count 2 splits at the first colon only, so the value may hold colons: "Subject: Re:
            // hi" gives name "Subject" and value " Re: hi".
            string[] name_value = value.Split(new char[]{':'},2);

            // Only a blank or whitespace-only name is rejected here, as in ": x". A line without
            // any colon passes, with the whole line as the name.
            if(name_value[0].Trim() == string.Empty){
                throw new TextException("Header field 'n/v' part must contain ':' char ! Field value: " + value + ".");
            }

            // The name is stored untrimmed, so "Subject " keeps its trailing space.
            retVal.m_Name  = name_value[0];
            // Leading whitespace after the colon is dropped. The value is then unfolded before
            // decoding, so a value spread over continuation lines is decoded as one line. A
            // missing colon yields an empty value.
            retVal.m_Value = EncodingOptions.DecodeWords(TextCodec.Unfold(name_value.Length == 2 ? name_value[1].TrimStart() : string.Empty));
            // The raw source is kept so an unmodified field can be written back exactly as it was
            // read.
            retVal.m_OrigString = value;

            return retVal;
        }

        #endregion

        #region override method ToString

        /// <summary>
        /// Gets this header field as string.
        /// </summary>
        /// <param name="wordEncoder">8-bit word encoder.  Value null means no encoding.</param>
        /// <param name="parmetersCharset">Charset to use to encode 8-bit parameters. For example: file name.</param>
        /// <param name="reEncode">If true always generates new <b>n/v</b> pair. Otherwise returns original source(eg. if parsed from source). NOTE: field m_OrigString.</param>
        /// <returns>Returns this header field as string.</returns>
        public override string ToString(EncodingOptions wordEncoder, Encoding parmetersCharset, bool reEncode)
        {
            // A field built by the constructor, or one whose Value was assigned, has no source and
            // is always rebuilt. A rebuilt field always ends with "\r\n". A returned source string
            // ends however the parsed input did.
            if(reEncode || m_OrigString == null){
                if(wordEncoder != null){
                    return m_Name + ": " + wordEncoder.EncodeText(m_Value) + "\r\n";
                }
                else{
                    return m_Name + ": " + m_Value + "\r\n";
                }                
            }
            else{
                return m_OrigString;
            }
        }

        #endregion


        #region Properties Implementation

        /// <summary>
        /// Gets if "unstructured" header field source string has been modified(Value property has been assigned a new value).
        /// This can be used if we just parse header from source and check if it has been modified.
        /// </summary>
        /// <example>
		/// MIME_h_Unstructured h = MIME_h_Unstructured.Parse("mail_from: asdasd");
		/// if(!h.IsModified){
        ///		Console.WriteLine(h.ToString());		// Writes original header string to console.
        /// }
		/// else{
		/// 	Console.WriteLine(h.ToString());		// Writes regenerated header value.
		/// }
        /// </example>
		public override bool IsModified
        {
            // This is also true for fields created by the public constructor, since they were
            // never parsed.
            get{ return m_OrigString == null; }
        }

        /// <summary>
        /// Gets header field name.
        /// </summary>
        public override string Name
        {
            get{ return m_Name; }
        }

        /// <summary>
        /// Gets header field value.
        /// </summary>
        public string Value
        {
            get{ return m_Value; }

            set{
                if(value == null){
                    throw new ArgumentNullException("value");
                }

                m_Value = value;
                // Dropping the source forces ToString to rebuild the field from name and value.
                m_OrigString = null;
            }
        }

        #endregion

    }
}
