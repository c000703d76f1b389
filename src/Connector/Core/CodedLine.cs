using System;
using Lookup;

namespace Connector.Core
{
    /// <summary>
    /// This class represents a response line that starts with a three-digit code.
    /// </summary>
    public class CodedLine
    {
        private int _code;
        private string _text;
        private bool _spaced = true;

        /// <summary>
        /// Default constructor.
        /// </summary>        
        public CodedLine(int code, string text, bool spaced)
        {
            // Null text is replaced so Text and ToString never return or concatenate null.
            if (text == null)
            {
                text = LookupTables.c();
            }

            _code = code;
            _text = text;
            _spaced = spaced;
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        public int Code
        {
            get { return _code; }
        }

        /// <summary>
        /// Gets response text after the code and separator.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Gets if the code is followed by a space.
        /// </summary>
        public bool Spaced
        {
            get { return _spaced; }
        }

        /// <summary>
        /// Parses raw response line and returns CodedLine. Throws exception if line doesn't start with a three-digit code.
        /// </summary>
        /// <param name="line">Raw response as string.</param>
        public static CodedLine Parse(string line)
        {
            if (line == null)
            {
                throw new ArgumentNullException(LookupTables.aM());
            }

            // Any line shorter than three characters cannot carry a code, e.g. "25" is rejected
            // here before Substring(0, 3) could throw.
            if (line.Length < 3)
            {
                throw new TextException(LookupTables.am() + line + LookupTables.aN());
            }

            int code = 0;
            // int.TryParse accepts a leading sign or whitespace, so "+12" or " 12" parse as codes
            // 12 here.
            if (!int.TryParse(line.Substring(0, 3), out code))
            {
                throw new TextException(LookupTables.am() + line + LookupTables.an());
            }

            // A bare three-character line such as "250" counts as spaced, with empty text.
            bool spaced = true;
            if (line.Length > 3)
            {
                // Any character other than a space at index 3 (for example '-' in "250-x") clears
                // the flag; that character is dropped, not kept in Text.
                spaced = (line[3] == ' ');
            }

            string text = LookupTables.c();
            // Text starts at index 4, so "250 OK" yields "OK"; with exactly four characters the
            // text stays empty.
            if (line.Length > 4)
            {
                text = line.Substring(4);
            }

            return new CodedLine(code, text, spaced);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>Returns a string that represents the current object.</returns>
        public override string ToString()
        {
            // The separator written back depends on Spaced, so a parsed line renders with the same
            // kind of separator it had.
            if (_spaced)
            {
                return _code.ToString() + LookupTables.aO() + _text + LookupTables.ao();
            }

            return _code.ToString() + LookupTables.N() + _text + LookupTables.ao();
        }
    }
}
