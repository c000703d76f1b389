using System.Collections.Generic;
using System.IO;
using System.Text;
using App.Dialogs;
using App.Views;
using Connector.Core;
using LumiSoft.Net.MIME;

namespace App.MailRules
{
    /// <summary>
    /// A mail message parsed from its raw bytes.
    /// </summary>
    public class Message : MimeEntity
    {
        /// <summary>
        /// Parses a raw message; header text is read as UTF-8.
        /// </summary>
        public static Message FromBytes(byte[] raw)
        {
            Message message = new Message();
            message.Parse(new ForwardingStream(new MemoryStream(raw), true), Encoding.UTF8, new ContentType(Providers.TextProviders.Plain));

            return message;
        }

        /// <summary>
        /// Gets the subject, null if none.
        /// </summary>
        public string GetSubjectText()
        {
            return GetSubject();
        }

        /// <summary>
        /// Gets the body text: the text of a text body, or of the first text part of a multipart body
        /// (depth first); null if there is none.
        /// </summary>
        public string GetBodyText()
        {
            return GetText(this);
        }

        private static string GetText(MimeEntity entity)
        {
            if (entity.GetBody() is TextContent) {
                return ((TextContent)entity.GetBody()).GetText();
            }
            if (entity.GetBody() is MultipartBody) {
                foreach (MimeEntity part in ((MultipartBody)entity.GetBody()).GetParts()) {
                    string text = GetText(part);
                    if (text != null) {
                        return text;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the address of the From field, e.g. "a@b.c" from "Name &lt;a@b.c&gt;"; null if none.
        /// </summary>
        public string GetFrom()
        {
            List<string> retVal = GetAddresses(HeaderFieldNames.From);

            return retVal.Count > 0 ? retVal[0] : null;
        }

        /// <summary>
        /// Gets the addresses of the To and Cc fields, in order.
        /// </summary>
        public List<string> GetRecipients()
        {
            List<string> retVal = GetAddresses(HeaderFieldNames.To);
            retVal.AddRange(GetAddresses(HeaderFieldNames.Cc));

            return retVal;
        }

        // Reads an address list (RFC 5322 3.4) from the field's undecoded value: display names,
        // quoted strings, comments, routes and group names are skipped; each mailbox gives the address
        // in its angle brackets, or its whole addr-spec.
        private List<string> GetAddresses(string name)
        {
            List<string> retVal = new List<string>();
            MIME_h field = GetHeaders().GetFirst(name);
            if (field == null) {
                return retVal;
            }
            string value = TextCodec.Unfold(field.ToString(null, null, false));
            value = value.Substring(value.IndexOf(':') + 1);
            StringBuilder word = new StringBuilder();
            StringBuilder angle = null;
            string address = null;
            int comment = 0;
            bool quoted = false;
            for (int i = 0; i <= value.Length; i++) {
                char c = i < value.Length ? value[i] : ',';
                if (comment > 0 || (c == '(' && !quoted && angle == null)) {
                    comment += c == '(' ? 1 : c == ')' ? -1 : 0;
                    i += c == '\\' ? 1 : 0;
                }
                else if (quoted || c == '"') {
                    quoted = c == '"' ? !quoted : quoted;
                    (angle ?? word).Append(c);
                    if (c == '\\' && i + 1 < value.Length) {
                        (angle ?? word).Append(value[++i]);
                    }
                }
                else if (c == '<') {
                    angle = new StringBuilder();
                }
                else if (c == '>' && angle != null) {
                    address = angle.ToString();
                    angle = null;
                }
                else if (c == ':') {
                    (angle ?? word).Length = 0;
                }
                else if ((c == ',' || c == ';') && angle == null) {
                    address = (address ?? word.ToString()).Trim();
                    if (address.Length > 0) {
                        retVal.Add(address);
                    }
                    address = null;
                    word.Length = 0;
                }
                else {
                    (angle ?? word).Append(c);
                }
            }

            return retVal;
        }
    }
}
