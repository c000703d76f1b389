using System;
using Lookup;
using System.Text;
using System.Collections;
using System.Collections.Generic;
namespace Connector.Core
{
	/// <summary>
	/// Provides quoting, escaping and splitting helpers for text values.
	/// </summary>
	public class StringUtil
	{
		public StringUtil()
		{
		}

		#region method Quote

		/// <summary>
		/// Encodes specified value as quoted. For example John "CEO" Smith gets John \"CEO\" Smith.
		/// </summary>
		/// <param name="value">Value to encode.</param>
		/// <returns>Returns encoded string.</returns>
		public static string Quote(string value)
		{
			/* RFC 5322 
			quoted-string   =   [CFWS]
								DQUOTE *([FWS] qcontent) [FWS] DQUOTE
								[CFWS]

			qcontent        =   qtext / quoted-pair
			*/

			if(value != null && value.StartsWith(LookupTables.r()) && value.EndsWith(LookupTables.r())){
				// A value that already starts and ends with the wrapping string is returned
				// unchanged, so quoting twice does not escape again.
				return value;
			}
			
			StringBuilder retVal = new StringBuilder();
			// Only backslash and double quote are replaced. Every other char is copied as is, in
			// order.
			for(int i=0;i<value.Length;i++){
				char c = value[i];
				if(c == '\\'){
					retVal.Append(LookupTables.w());
				}
				else if(c == '\"'){
					retVal.Append(LookupTables.X());
				}
				else{
					retVal.Append(c);
				}
			}

			return LookupTables.r() + retVal.ToString() + LookupTables.r();
		}

		#endregion

		#region method Unquote

		/// <summary>
		/// Decodes specified quoted value. For example John \"CEO\" Smith gets John "CEO" Smith.
		/// </summary>
		/// <param name="value">Quoted value.</param>
		/// <returns>Returns decoded string.</returns>
		public static string Unquote(string value)
		{
			// start and count bound the live range [start, count). count is an exclusive end
			// index, not a length. Example: `  "a\"b" ` (9 chars) trims to 2..8, drops the quotes
			// to 3..7, and decodes to a"b.
			int start = 0;
			int count = value.Length;

			// Skip TABs,spaces.
			for(int y=0;y<count;y++){
				if(value[y] == ' ' || value[y] == '\t'){
					start++;
					continue;
				}
				break;
			}
			// This stops at index 1, so a string that is all whitespace is caught by the empty
			// check below.
			for(int y=count-1;y>0;y--){
				if(value[y] == ' ' || value[y] == '\t'){
					count--;
					continue;
				}
				break;
			}

			// Empty or whitespace-only input returns the LookupTables.c() value.
			if(count - start <= 0){
				return LookupTables.c();
			}

			// Remove WS;DQUOTE from start.
			if(value[start] == '\"'){
				start++;
			}
			// Remove WS;DQUOTE from end.
			if(value[count - 1] == '\"'){
				count--;
			}

			if(count == start - 1){
				return LookupTables.c();
			}

			// Decode value.
			char[] decoded = new char[count - start];
			int decodedCount = 0;
			bool inEscape = false;
			for(int y=start;y<count;y++){
				char c = value[y];
				// Escape start.
				if(!inEscape && c == '\\'){
					inEscape = true;
				}
				// Escape char.
				else if(inEscape){
					decoded[decodedCount] = c;
					decodedCount++;

					inEscape = false;
				}
				// Normal character.
				else{
					decoded[decodedCount] = c;
					decodedCount++;

					inEscape = false;
				}
			}

			return new string(decoded,0,decodedCount);
		}

		#endregion

		#region method Escape

		/// <summary>
		/// Encodes any excluded chars with escape. 
		/// </summary>
		/// <param name="value">Value to encode.</param>
		/// <param name="excludedChars">Chars which must be quoted.</param>
		/// <returns>Returns encoded string.</returns>
		public static string Escape(string value,char[] excludedChars)
		{
			char[] encodedChars = new char[value.Length * 2]; // Max possible length.
			int charsCount = 0;

			foreach(char c in value) {
				// See if char must be escaped.
				bool escape = false;
				foreach(char cExcluded in excludedChars){
					if(c == cExcluded){
						escape = true;
						break;
					}
				}
				// Escape it.
				if(escape){
					// A backslash is escaped only when it is itself listed in excludedChars.
					encodedChars[charsCount++] = '\\';
				}
				encodedChars[charsCount++] = c;
			}

			return new string(encodedChars,0,charsCount);
		}

		#endregion

		#region method Unescape

		/// <summary>
		/// Decodes \* escape value encoded value.
		/// </summary>
		/// <param name="value">Value to decode.</param>
		/// <returns>Returns decoded string.</returns>
		public static string Unescape(string value)
		{
			// Decoding only removes chars, so the input length bounds the output. A backslash
			// after a backslash is kept: \\ gives \.
			char[] decodedChars = new char[value.Length];
			int charsCount = 0;
			bool inQuote = false;
			for(int i=0;i<value.Length;i++){
				char c = value[i];
				//--- quote start
				if(!inQuote && c == '\\'){
					inQuote = true;
				}
				//--- check if is quote-ed and if, remove \ character
				else{
					decodedChars[charsCount++] = c;
					inQuote = false;
				}
			}

			return new string(decodedChars,0,charsCount);
		}

		#endregion


		#region static method Split

		/// <summary>
		/// Splits text with specified delimiter.
		/// </summary>
		/// <param name="text">Text to split.</param>
		/// <param name="delimiter">Delimiter.</param>
		/// <returns>Return splitted text.</returns>
		public static string[] Split(string text,char delimiter)
		{
			return SplitUnquoted(text,delimiter,false);
		}

		#endregion

		#region static method SplitUnquoted

		/// <summary>
		/// Splits text with specified delimiter.
		/// </summary>
		/// <param name="text">Text to split.</param>
		/// <param name="delimiter">Delimiter.</param>
		/// <param name="removeQuotes">Remove quotes from returnded value.</param>
		/// <returns>Return splitted text.</returns>
		public static string[] SplitUnquoted(string text,char delimiter,bool removeQuotes)
		{
			// int.MaxValue places no practical limit on the number of parts.
			return SplitLimited(text,delimiter,removeQuotes,int.MaxValue);
		}

		#endregion

		#region static method SplitLimited

		/// <summary>
		/// Splits text with specified delimiter.
		/// </summary>
		/// <param name="text">Text to split.</param>
		/// <param name="delimiter">Delimiter.</param>
		/// <param name="removeQuotes">Remove quotes from returnded value.</param>
		/// <param name="maxCount">Maximum number of splits done.</param>
		/// <returns>Return splitted text.</returns>
		public static string[] SplitLimited(string text,char delimiter,bool removeQuotes,int maxCount)
		{
			if(text == null){
				throw new ArgumentNullException(LookupTables.n());
			}
			
			List<string> retVal = new List<string>();

			int lastPosition = 0;
			bool inQuotes = false;
			// '0' is only a non-backslash seed, so a quote at index 0 still toggles.
			char lastChar = '0';
			for(int i=0;i<text.Length;i++){
				char c = text[i];

				// maxCount counts parts, not delimiters. With maxCount 2, "a,b,c" gives "a" and
				// "b,c". With maxCount 1 or less, the whole text is one part.
				if(retVal.Count + 1 >= maxCount){
					break;
				}

				//Start or end of quotes
				if(lastChar != '\\' && c == '\"'){
					inQuotes = !inQuotes;
				}

				if(!inQuotes && c == delimiter){
					if(removeQuotes){
						retVal.Add(Unquote(text.Substring(lastPosition,i - lastPosition)));
					}
					else{
						retVal.Add(text.Substring(lastPosition,i - lastPosition));
					}

					lastPosition = i + 1;
				}

				lastChar = c;
			}

			// The remainder is always added. The result therefore has at least one element, and a
			// trailing delimiter still yields a last part taken from an empty substring.
			if(removeQuotes){
				retVal.Add(Unquote(text.Substring(lastPosition,text.Length - lastPosition)));
			}
			else{
				retVal.Add(text.Substring(lastPosition,text.Length - lastPosition));
			}

			return retVal.ToArray();
		}

		#endregion

		#region static method IndexOfUnquoted

		/// <summary>
		/// Gets index of specified char in specified text value. This method ignores specified char 
		/// if it is in \".. ..\" string.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="c">Char which index to get.</param>
		/// <returns>Returns char index or -1 if char has not found from value.</returns>
		public static int IndexOfUnquoted(string value,char c)
		{
			int retVal = -1;

			bool isQuoted = false;
			for(int i=0;i<value.Length;i++){
				char current = value[i];
				// Unlike SplitLimited, a backslash before a quote does not stop the toggle here.
				if(current == '\"'){
					isQuoted = !isQuoted;
				}

				// Don't take char from quoted string.
				if(!isQuoted && current == c){
					return i;
				}
			}

			return retVal;
		}

		#endregion

		#region static method SplitSimple

		/// <summary>
		/// Splits string by specified character. Method doesn't look are quotes or what, so
		/// only to split FQDN or simple lines. Note: This is not for splitting email.
		/// </summary>
		/// <param name="value">Value to split.</param>
		/// <param name="splitChar">Split character.</param>
		/// <returns>Returns split parts.</returns>
		public static string[] SplitSimple(string value,char splitChar)
		{
			ArrayList oArray = new ArrayList();

			int start = 0;
			for(int i=0;i<value.Length;i++){
				if(value[i] == splitChar){
					oArray.Add(value.Substring(start,i-start));

					start = i+1; // Skip split char
				}
			}
			// Store the last part.
			if(start <= value.Length){
				oArray.Add(value.Substring(start));
			}

			string[] retVal = new string[oArray.Count];
			oArray.CopyTo(retVal,0);

			return retVal;
		}

		#endregion

		#region static method IsUnreservedString

		/// <summary>
		/// Checks if specified value consists only of letters, digits and the allowed special characters. 
		/// </summary>
		/// <param name="value">Value to check.</param>
		/// <returns>Returns true if value contains only allowed characters.</returns>
		public static bool IsUnreservedString(string value)
		{
			if(value == null){
				throw new ArgumentNullException(value);
			}

			// Apart from ASCII letters and digits, only these chars pass. Any other char,
			// including non-ASCII letters, returns false. An empty string returns true.
			char[] specials = new char[]{'-','.','!','%','*','_','+','`','\'','~'};
			foreach(char c in value){
				// ALPHA
				if(c >= 'A' && c <= 'Z'){
                    continue;
                }
				// alpha
				if(c >= 'a' && c <= 'z'){
					continue;
				}
				// DIGIT
				if(c >= '0' && c <= '9'){
					continue;
				}

				bool has = false;
				foreach(char c2 in specials){
					if(c == c2){
						has = true;
						break;
					}
				}
				if(!has){
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
