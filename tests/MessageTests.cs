/*
 * Checks that Message turns raw mail bytes into decoded text. The inputs cover encoded-word
 * subjects, quoted-printable and base64 bodies in several charsets, a multipart body with a binary
 * attachment, sender and recipient addresses, and a byte-exact rewrite after two headers are
 * removed. AccountFile is tested on a temporary file that starts with two LookupTables-built lines
 * ahead of the mail. Every input is built with Bytes, so line ends are always CRLF.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using App.Dialogs;
using App.MailRules;
using Connector.Core;
using Lookup;
using Xunit;

namespace App.Tests
{
    public class MessageTests
    {
        /// <summary>
        /// Joins with CRLF but adds none after the last line, so a trailing empty string is what
        /// ends the last real line; Bytes("a", "") gives "a\r\n".
        /// </summary>
        private static byte[] Bytes(params string[] lines)
        {
            return Encoding.UTF8.GetBytes(string.Join("\r\n", lines));
        }

        [Fact]
        public void ParsesEncodedSubjectAndQuotedPrintableBody()
        {
            // The '=' ending the first body line is a soft break, so both lines form one line, and
            // only the final empty string adds the CRLF that the expected body ends with.
            Message message = Message.FromBytes(Bytes(
                "Subject: =?utf-8?B?R3LDvMOfZQ==?=",
                "Content-Type: text/plain; charset=utf-8",
                "Content-Transfer-Encoding: quoted-printable",
                "",
                "Gr=C3=BC=C3=9Fe aus K=",
                "=C3=B6ln",
                ""));

            Assert.Equal("Grüße", message.GetSubjectText());
            Assert.Equal("Grüße aus Köln\r\n", message.GetBodyText());
        }

        [Fact]
        public void StoredFileShowsSubjectBodyAndStatus()
        {
            // GetTempFileName creates the file, so the finally block removes it even when an
            // assertion throws.
            string path = Path.GetTempFileName();
            try {
                // The body is base64 of Latin-1 bytes (code page 28591) under a quoted charset and
                // an upper-case BASE64 name, so GetBody must honour both.
                File.WriteAllBytes(path, Bytes(
                    LookupTables.Ek() + LookupTables.Ef() + "pop.example.org",
                    LookupTables.EL() + LookupTables.Ef() + "joe",
                    "Subject: Hello",
                    "Content-Type: text/plain; charset=\"iso-8859-1\"",
                    "Content-Transfer-Encoding: BASE64",
                    "",
                    Convert.ToBase64String(Encoding.GetEncoding(28591).GetBytes("Café au lait")),
                    ""));
                // With an empty account array, the status is expected to equal LookupTables.El().
                AccountFile file = new AccountFile(new FileInfo(path), new MailAccount[0]);

                Assert.Equal("Hello", file.GetSubject());
                Assert.Equal("Café au lait", file.GetBody());
                Assert.Equal(LookupTables.El(), file.GetStatus());
            }
            finally {
                File.Delete(path);
            }
        }

        [Fact]
        public void MultipartGivesFirstTextPartAndAttachment()
        {
            // The values run 0 to 255 and then 0 to 43, so any text decoding of the attachment
            // would alter some of them; InsertLineBreaks spreads the base64 over several lines.
            byte[] attachment = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            // The boundary holds a semicolon and a space, so it is quoted, and the en dash in the
            // expected text shows that the text part must be read as windows-1252.
            Message message = Message.FromBytes(Bytes(
                "Subject: report",
                "MIME-Version: 1.0",
                "Content-Type: multipart/mixed; boundary=\"=_part; 1\"",
                "",
                "--=_part; 1",
                "Content-Type: text/plain; charset=windows-1252",
                "Content-Transfer-Encoding: quoted-printable",
                "",
                "See the attached file =96 thanks.",
                "--=_part; 1",
                "Content-Type: application/octet-stream; name=\"data.bin\"",
                "Content-Disposition: attachment; filename=\"data.bin\"",
                "Content-Transfer-Encoding: base64",
                "",
                Convert.ToBase64String(attachment, Base64FormattingOptions.InsertLineBreaks),
                "--=_part; 1--",
                ""));
            EntityCollection parts = ((MultipartBody)message.GetBody()).GetParts();

            Assert.Equal("See the attached file – thanks.", message.GetBodyText());
            Assert.Equal(2, parts.Count());
            Assert.Equal(attachment, parts[1].GetBodyBytes());
            // The part's parent must be the message object itself, not an equal copy.
            Assert.Same(message, parts[1].GetParent());
        }

        [Fact]
        public void EngineReadsSenderAndRecipients()
        {
            // The headers mix a quoted name with a comma, a comment, an encoded-word name, a fold,
            // a named group, an empty group and a route. The expected list keeps only the bare
            // addresses in header order, without group names.
            Message message = Message.FromBytes(Bytes(
                "From: \"Doe, John\" <john.doe@example.org> (work)",
                "To: =?utf-8?Q?J=C3=BCrgen_M=C3=BCller?= <jm@example.de>, plain@example.com,",
                " team: a@example.net, \"Q, R\" <q.r@example.net>;, undisclosed-recipients:;",
                "Cc: (copy) <@relay.example:cc@example.com>",
                "Subject: hi",
                "",
                "body"));

            Assert.Equal("john.doe@example.org", message.GetFrom());
            Assert.Equal(new List<string> { "jm@example.de", "plain@example.com", "a@example.net", "q.r@example.net", "cc@example.com" }, message.GetRecipients());
            // Without From, To or Cc, GetFrom gives null and GetRecipients gives an empty list.
            Assert.Null(Message.FromBytes(Bytes("Subject: none", "", "")).GetFrom());
            Assert.Empty(Message.FromBytes(Bytes("Subject: none", "", "")).GetRecipients());
        }

        [Fact]
        public void RemovedFieldsLeaveTheRestByteForByte()
        {
            string[] message = {
                "Received: from mx.example.org (mx.example.org [192.0.2.1])",
                "\tby pop.example.org; Tue, 1 Sep 2026 10:00:00 +0200",
                "From: Ann <ann@example.org>",
                "Subject: =?iso-8859-1?Q?Gr=FC=DFe?=",
                "Content-Type: multipart/alternative;",
                "\tboundary=\"b1\"",
                "",
                "This is a MIME message.",
                "--b1",
                "Content-Type: text/plain; charset=utf-8",
                "",
                "Hallo Welt",
                "--b1",
                "Content-Type: text/html; charset=utf-8",
                "",
                "<p>Hallo Welt</p>",
                "--b1--",
                "" };
            byte[] stored = Bytes(new[] { LookupTables.Ek() + LookupTables.Ef() + "server", LookupTables.EL() + LookupTables.Ef() + "user" }.Concat(message).ToArray());
            Message parsed = Message.FromBytes(stored);

            // Removing both LookupTables-named headers must leave the folded and encoded lines
            // untouched, so the output equals the message lines as text.
            parsed.GetHeaders().Remove(LookupTables.Ek());
            parsed.GetHeaders().Remove(LookupTables.EL());
            byte[] written = parsed.ToBytes(null, Encoding.UTF8);

            Assert.Equal(Encoding.UTF8.GetString(Bytes(message)), Encoding.UTF8.GetString(written));
            Assert.Equal("Grüße", Message.FromBytes(written).GetSubjectText());
            Assert.Equal("Hallo Welt", Message.FromBytes(written).GetBodyText());
        }
    }
}
