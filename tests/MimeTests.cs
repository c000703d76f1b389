/*
 * Checks MIME writing and reading end to end: text and file entities round-tripped, folded and
 * encoded-word headers, the quoted-printable and base64 stream wrappers used alone, nested
 * multipart boundaries, and a header line without a colon. Round trips compare the written text or
 * bytes exactly, as well as the decoded content. ReadAll drains a stream in fixed blocks so that
 * decoders are tested across small reads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using App.Dialogs;
using App.MailRules;
using Connector.Core;
using Xunit;

namespace App.Tests
{
    public class MimeTests
    {
        private static byte[] Bytes(params string[] lines)
        {
            return Encoding.UTF8.GetBytes(string.Join("\r\n", lines));
        }

        /// <summary>
        /// Copies exactly the count each Read returns and stops at 0; a block of 1 or 3 makes
        /// decoders split escapes and line ends across calls.
        /// </summary>
        private static byte[] ReadAll(Stream stream, int block)
        {
            MemoryStream retVal = new MemoryStream();
            byte[] buffer = new byte[block];
            int n;
            while ((n = stream.Read(buffer, 0, block)) > 0) {
                retVal.Write(buffer, 0, n);
            }

            return retVal.ToArray();
        }

        [Fact]
        public void TextEntitiesRoundTrip()
        {
            // The text holds non-ASCII letters, a 100-character run longer than a line, an '=', a
            // space before CRLF, and a last line ending in a space with no break.
            string text = "Grüße,\r\n" + new string('x', 100) + " = end \r\nlast line without break ";
            foreach (MimeEntity entity in new[] { MimeEntity.FromText(text, Encoding.UTF8, "utf-8"), MimeEntity.FromEncodedText(text, Encoding.UTF8, "utf-8") }) {
                string written = entity.ToText(null, Encoding.UTF8);
                Message parsed = Message.FromBytes(Encoding.UTF8.GetBytes(written));

                Assert.Equal(text, parsed.GetBodyText());
                Assert.Equal(written, parsed.ToText(null, Encoding.UTF8));
                // Splitting on LF leaves the CR on each line, so 77 means 76 characters plus the
                // CR.
                Assert.All(written.Split('\n'), line => Assert.True(line.Length <= 77));
            }
        }

        [Fact]
        public void FileEntityRoundTrips()
        {
            byte[] data = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try {
                // The semicolon and space in the name force quoting in the written filename
                // parameter.
                File.WriteAllBytes(Path.Combine(folder, "report; final.pdf"), data);
                MimeEntity entity = MimeEntity.FromFile(Path.Combine(folder, "report; final.pdf"));
                entity.Save(Path.Combine(folder, "saved.eml"), null, Encoding.UTF8);
                byte[] saved = File.ReadAllBytes(Path.Combine(folder, "saved.eml"));
                Message parsed = Message.FromBytes(saved);
                MemoryStream body = new MemoryStream();
                // WriteBody, SaveBody and GetBodyBytes are each compared with the 5000 source
                // bytes.
                parsed.WriteBody(body);
                parsed.SaveBody(Path.Combine(folder, "body.bin"));

                Assert.Equal(entity.ToBytes(null, Encoding.UTF8), saved);
                Assert.Equal(saved, parsed.ToBytes(null, Encoding.UTF8));
                Assert.Contains("filename=\"report; final.pdf\"; size=5000", Encoding.UTF8.GetString(saved));
                Assert.Equal(data, parsed.GetBodyBytes());
                Assert.Equal(data, body.ToArray());
                Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "body.bin")));
            }
            finally {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FoldedAndEncodedHeadersDecode()
        {
            // Whitespace between two adjacent encoded words is dropped, so only the underscore, a
            // space in Q encoding, separates them. Each fold loses its CRLF but keeps its leading
            // space or tab, as 'a b' and '\tmore' show.
            byte[] raw = Bytes(
                "Subject: =?utf-8?Q?Caf=C3=A9_?=",
                "  =?iso-8859-1?B?7Q==?= and",
                "\tmore",
                "Comments: a",
                " b",
                "",
                "");
            Message message = Message.FromBytes(raw);

            Assert.Equal("Café í and\tmore", message.GetSubjectText());
            Assert.Equal("a b", message.GetComments());
            // Reading alone must not change the raw bytes, folds included.
            Assert.Equal(raw, message.ToBytes(null, Encoding.UTF8));
            message.SetSubject("Grüße");
            Assert.Contains("Subject: =?utf-8?Q?Gr=C3=BC=C3=9Fe?=\r\n", message.ToText(new EncodingOptions(Visibility.Public, Encoding.UTF8), Encoding.UTF8));
            // Twenty-nine two-byte letters plus an emoji make the subject too long for one encoded
            // line, so the round trip checks that the emoji's surrogate pair comes back whole
            // however the writer splits it.
            string emoji = new string('é', 29) + "\U0001F600 end";
            message.SetSubject(emoji);
            Assert.Equal(emoji, Message.FromBytes(message.ToBytes(new EncodingOptions(Visibility.Public, Encoding.UTF8), Encoding.UTF8)).GetSubjectText());
        }

        [Fact]
        public void QuotedPrintableSoftBreaksAndEscapes()
        {
            // In the expected bytes, '=3D' gives '=', the soft breaks and the space and tab before
            // the hard break are dropped, and the lowercase escape decodes. The invalid '=XY' is
            // kept as written and the final lone '=' is dropped.
            byte[] encoded = Encoding.ASCII.GetBytes("a=3Db=\r\nc \t\r\nd=\r\n=e9=XY=");
            Assert.Equal(Encoding.GetEncoding(28591).GetBytes("a=bc\r\nd\u00e9=XY"), ReadAll(new ReadWriteStream(new ForwardingStream(new MemoryStream(encoded), true), FileAccess.Read), 3));

            // Forty '=' characters, each escaped to three, need soft breaks. The trailing space,
            // the tab-led line and the bare LF and CR test which whitespace and line ends get
            // escaped, as the EndsWith check shows.
            byte[] data = Encoding.GetEncoding(28591).GetBytes(new string('=', 40) + "\u00ff \r\n\ttab end \n\r");
            MemoryStream target = new MemoryStream();
            ReadWriteStream encoder = new ReadWriteStream(new ForwardingStream(target, false), FileAccess.ReadWrite);
            // Writing in two chunks checks that the encoder keeps its state across Write calls
            // until Flush.
            encoder.Write(data, 0, 45);
            encoder.Write(data, 45, data.Length - 45);
            encoder.Flush();
            string text = Encoding.ASCII.GetString(target.ToArray());

            Assert.All(text.Split('\n'), line => Assert.True(line.TrimEnd('\r').Length <= 76));
            Assert.EndsWith("=3D=FF=20\r\n\ttab end =0A=0D", text);
            Assert.Equal(data, ReadAll(new ReadWriteStream(new ForwardingStream(new MemoryStream(target.ToArray()), true), FileAccess.Read), 1000));
        }

        [Fact]
        public void Base64DecodesAcrossLineBreaks()
        {
            // The input has CRLFs, a leading space, and a padded group followed by more data; with
            // SetIgnoreInvalid(true) it still decodes to the whole sentence.
            byte[] encoded = Encoding.ASCII.GetBytes("SGVs\r\nbG8g\r\n d29y\r\nbGQ=\r\nIQ==\r\n");
            CompressedStream decoder = new CompressedStream(new MemoryStream(encoded), true, true, FileAccess.Read);
            decoder.SetIgnoreInvalid(true);

            Assert.Equal("Hello world!", Encoding.ASCII.GetString(ReadAll(decoder, 1)));
            // Without SetIgnoreInvalid, the '*' makes the read throw InvalidDataException.
            CompressedStream strict = new CompressedStream(new MemoryStream(Encoding.ASCII.GetBytes("SGVs*bG8=")), true, true, FileAccess.Read);
            Assert.Throws<InvalidDataException>(() => ReadAll(strict, 100));
        }

        [Fact]
        public void MultipartBoundariesSplitParts()
        {
            // A line that only starts with a boundary is body text, trailing spaces after a
            // boundary are allowed, and the preamble and epilogue lie outside the parts.
            byte[] raw = Bytes(
                "Content-Type: multipart/mixed; boundary=outer",
                "",
                "preamble",
                "--outer",
                "Content-Type: multipart/alternative; boundary=inner",
                "",
                "--inner",
                "",
                "plain text",
                "--outer-not-a-boundary",
                "--inner  ",
                "Content-Type: text/html",
                "",
                "<b>html</b>",
                "--inner--",
                "--outer",
                "Content-Type: message/rfc822",
                "",
                "Subject: inner message",
                "",
                "inner body",
                "--outer--",
                "epilogue",
                "");
            Message message = Message.FromBytes(raw);
            EntityCollection parts = ((MultipartBody)message.GetBody()).GetParts();
            EntityCollection alternatives = ((MultipartBody)parts[0].GetBody()).GetParts();

            Assert.Equal(2, parts.Count());
            Assert.IsType<MultipartAlternativeBody>(parts[0].GetBody());
            Assert.IsType<MessageRfc822Body>(parts[1].GetBody());
            Assert.Equal(2, alternatives.Count());
            // The first text part runs to the CRLF before the next real boundary, so the
            // not-a-boundary line belongs to it.
            Assert.Equal("plain text\r\n--outer-not-a-boundary", message.GetBodyText());
            Assert.Equal("<b>html</b>", ((App.Views.TextContent)alternatives[1].GetBody()).GetText());
            // The output matches the input except that the trailing spaces after the boundary are
            // dropped.
            Assert.Equal(Encoding.UTF8.GetString(raw).Replace("--inner  ", "--inner"), message.ToText(null, Encoding.UTF8));
        }

        [Fact]
        public void HeaderLineWithoutColonIsKept()
        {
            // The colon-less line must neither stop header reading nor be lost when writing.
            byte[] raw = Bytes(
                "Subject: still read",
                "this line has no colon",
                "Content-Type: text/plain",
                "",
                "body");
            Message message = Message.FromBytes(raw);

            Assert.Equal("still read", message.GetSubjectText());
            Assert.Equal("body", message.GetBodyText());
            Assert.Equal(raw, message.ToBytes(null, Encoding.UTF8));
        }
    }
}
