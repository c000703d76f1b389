/*
 * Tests how ForwardingStream reads replies. The cases are a period-terminated body copied with
 * dot-unstuffing, line reads that leave the rest of the stream for later, LineReader's line-ending
 * rules, and a read cut short by the end of the stream. Each async case passes when
 * ReadPeriodTerminated returns true or when the copier's Completed handler fires within five
 * seconds.
 */
using System.IO;
using System.Text;
using System.Threading;
using App.MailRules;
using Connector.Core;
using Xunit;

namespace App.Tests
{
    public class NetStreamTests
    {
        /// <summary>
        /// Wraps ASCII text in a MemoryStream so that replies can be read without a connection.
        /// </summary>
        private static ForwardingStream Over(string text)
        {
            return new ForwardingStream(new MemoryStream(Encoding.ASCII.GetBytes(text)), true);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BodyIsUnstuffedAndEndsAtTheLoneDot(bool async)
        {
            // A leading '..' becomes '.', a single '.' before text is dropped, and only a line
            // holding just '.' ends the body. The expected body shows each case, and the
            // terminating line itself is not copied.
            ForwardingStream stream = Over("a\r\n..b\r\n.c\r\n..\r\n\r\n.\r\nnext line\r\n");
            MemoryStream body = new MemoryStream();
            ForwardingStream.BodyCopier copier = new ForwardingStream.BodyCopier(body, long.MaxValue, ReportLevel.Compact);
            ManualResetEvent raised = new ManualResetEvent(false);
            copier.AddCompleted((sender, e) => raised.Set());

            Assert.True(stream.ReadPeriodTerminated(copier, async) || raised.WaitOne(5000));
            Assert.Null(copier.GetError());
            Assert.Equal("a\r\n.b\r\nc\r\n.\r\n\r\n", Encoding.ASCII.GetString(body.ToArray()));
            Assert.Equal(body.Length, copier.GetBytesCopied());

            // The line after the end is left for the next read.
            ForwardingStream.ReplyReader reader = new ForwardingStream.ReplyReader(new ByteBuffer(100), ReportLevel.Detailed);
            Assert.True(stream.ReadLine(reader, false));
            Assert.Equal("next line", reader.GetLine());
            // The 11 bytes are 'next line' (9) plus CRLF (2).
            Assert.Equal(11, reader.GetBytesRead());
        }

        [Fact]
        public void LineReaderEndsLinesAtCrlfAndAtABareLfWhenAllowed()
        {
            LineReader reader = new LineReader(new MemoryStream(Encoding.ASCII.GetBytes("a\n\nb\r\n\r\nc")));
            reader.AllowBareLf = true;
            // With AllowBareLf set, both LF and CRLF end a line, so "a\n\n" gives 'a' and an empty
            // line. The final 'c' without a break is still returned, and null marks the end.
            Assert.Equal(new[] { "a", "", "b", "", "c", null }, new[] { reader.ReadLine(), reader.ReadLine(), reader.ReadLine(), reader.ReadLine(), reader.ReadLine(), reader.ReadLine() });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void RemoteClosingMidReadEndsTheRead(bool async)
        {
            ForwardingStream stream = Over("+OK\r\nhalf a bo");
            ForwardingStream.ReplyReader reader = new ForwardingStream.ReplyReader(new ByteBuffer(100), ReportLevel.Detailed);
            Assert.True(stream.ReadLine(reader, false));
            Assert.Equal("+OK", reader.GetLine());

            ForwardingStream.BodyCopier copier = new ForwardingStream.BodyCopier(new MemoryStream(), long.MaxValue, ReportLevel.Compact);
            ManualResetEvent raised = new ManualResetEvent(false);
            copier.AddCompleted((sender, e) => raised.Set());
            Assert.True(stream.ReadPeriodTerminated(copier, async) || raised.WaitOne(5000));
            // The body is cut off before its terminating line, so the copier records
            // EndOfStreamException instead of the read failing the test.
            Assert.IsType<EndOfStreamException>(copier.GetError());

            // A line read at the end reads 0 bytes: the remote side has closed.
            ForwardingStream.ReplyReader last = new ForwardingStream.ReplyReader(new ByteBuffer(100), ReportLevel.Detailed);
            Assert.True(stream.ReadLine(last, false));
            Assert.Equal(0, last.GetBytesRead());
        }
    }
}
