// TEMPORARY compile scaffold for the MIME area: replace each type with the real one and delete this file.
using System;
using System.IO;
using System.Text;
using App.MailRules;
namespace LumiSoft.Net.MIME
{
    public abstract class MIME_h
    {
        public abstract string ToString(Connector.Core.EncodingOptions wordEncoder, Encoding parmetersCharset, bool reEncode);
        public abstract bool IsModified { get; }
        public abstract string Name { get; }
    }
    public static class TextCodec
    {
        public static string Unfold(string s) { throw new NotImplementedException(); }
    }
}
namespace Connector.Core
{
    using LumiSoft.Net.MIME;
    public class HeaderParser { }
    public class HeaderList
    {
        public HeaderList(HeaderParser p) { }
        public MIME_h GetFirst(string name) { throw new NotImplementedException(); }
        public void Remove(string name) { throw new NotImplementedException(); }
        public void Add(MIME_h h) { throw new NotImplementedException(); }
        public void Replace(MIME_h h) { throw new NotImplementedException(); }
        public void Store(Stream s, EncodingOptions o, Encoding e, bool unfold) { throw new NotImplementedException(); }
        public void Parse(ForwardingStream s, Encoding e) { throw new NotImplementedException(); }
        public bool IsChanged() { throw new NotImplementedException(); }
    }
    public static class HeaderFieldNames
    {
        public const string Subject = "Subject", Sender = "Sender", Keywords = "Keywords", Date = "Date", Comments = "Comments",
            ContentID = "Content-ID", ContentDescription = "Content-Description", ContentLocation = "Content-Location",
            ContentLanguage = "Content-Language", ContentBase = "Content-Base", ContentMD5 = "Content-MD5",
            ContentType = "Content-Type", ContentDisposition = "Content-Disposition";
    }
    public class ContentType : MIME_h
    {
        public ContentType(string mediaType) { }
        public string c() { throw new NotImplementedException(); }
        public string E() { throw new NotImplementedException(); }
        public void a(string charset) { throw new NotImplementedException(); }
        public string Param_Name { set { throw new NotImplementedException(); } }
        public override string ToString(EncodingOptions w, Encoding e, bool r) { throw new NotImplementedException(); }
        public override bool IsModified { get { throw new NotImplementedException(); } }
        public override string Name { get { throw new NotImplementedException(); } }
    }
    public class ContentDisposition : MIME_h
    {
        public ContentDisposition(string type) { }
        public void SetFileName(string f) { throw new NotImplementedException(); }
        public void SetSize(long s) { throw new NotImplementedException(); }
        public override string ToString(EncodingOptions w, Encoding e, bool r) { throw new NotImplementedException(); }
        public override bool IsModified { get { throw new NotImplementedException(); } }
        public override string Name { get { throw new NotImplementedException(); } }
    }
    public static class StringResources
    {
        public static string ContentHeaderGetFailed = "", DispositionHeaderGetFailed = "";
    }
    public static class Providers
    {
        public static class TextProviders { public static string Plain = "", PlainEncoded = ""; }
        public static class StreamProviders { public static string Default = ""; }
    }
    public static class ValueRules
    {
        public static long A(Stream s, Stream d, int block) { throw new NotImplementedException(); }
        public static bool a(string v) { throw new NotImplementedException(); }
        public static byte[] B(byte[] q) { throw new NotImplementedException(); }
    }
    public static class KeyRules { public static bool a(string k) { throw new NotImplementedException(); } }
    public static class KeyEscaper { public static string A(string k) { throw new NotImplementedException(); } }
    public static class EncodingHelper { public static string A(Encoding e, string s) { throw new NotImplementedException(); } }
    public static class z { public static string Bw = "", Bx = "", BY = "", By = "", BX = ""; }
}
namespace App.Dialogs
{
    public class MemoryBuffer : MemoryStream { }
    public class ReadWriteStream : Stream
    {
        public ReadWriteStream(ForwardingStream s, FileAccess a) { }
        public override bool CanRead => throw new NotImplementedException();
        public override bool CanSeek => throw new NotImplementedException();
        public override bool CanWrite => throw new NotImplementedException();
        public override long Length => throw new NotImplementedException();
        public override long Position { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public override void Flush() { throw new NotImplementedException(); }
        public override int Read(byte[] b, int o, int c) { throw new NotImplementedException(); }
        public override long Seek(long o, SeekOrigin s) { throw new NotImplementedException(); }
        public override void SetLength(long v) { throw new NotImplementedException(); }
        public override void Write(byte[] b, int o, int c) { throw new NotImplementedException(); }
    }
    public class CompressedStream : ReadWriteStream
    {
        public CompressedStream(Stream s, bool owner, bool lines, FileAccess a) : base(null, a) { }
        public void A(bool b) { throw new NotImplementedException(); }
        public void A() { throw new NotImplementedException(); }
    }
    public class ReadOnlyStream : ReadWriteStream
    {
        public ReadOnlyStream(Stream s, FileAccess a) : base(null, a) { }
    }
    public class Bn : Connector.Core.BodyPart { public Bn() : base(null) { } public override bool IsInline() { throw new NotImplementedException(); } protected internal override void WriteContent(Stream s, Connector.Core.EncodingOptions o, Encoding e, bool r) { throw new NotImplementedException(); } }
    public class BN : Bn { }
    public class BO : Bn { }
}
namespace App.Views
{
    public class bl : App.Dialogs.Bn { }
    public class bF : App.Dialogs.Bn { }
    public class bf : App.Dialogs.Bn { }
    public class bG : App.Dialogs.Bn { }
    public class bg : App.Dialogs.Bn { }
    public class bH : App.Dialogs.Bn { }
    public class bh : App.Dialogs.Bn { }
    public class bI : App.Dialogs.Bn { }
    public class bi : App.Dialogs.Bn { }
    public class bJ : App.Dialogs.Bn { }
    public class bd : App.Dialogs.Bn { }
    public class bE : App.Dialogs.Bn { }
    public class be : App.Dialogs.Bn { }
}
namespace App.MailRules
{
    public class Message : Connector.Core.MimeEntity
    {
        public static Message A(byte[] raw) { throw new NotImplementedException(); }
        public string B() { throw new NotImplementedException(); }
        public string c() { throw new NotImplementedException(); }
        // Engine-facing API (issue 7 calls these; keep the names and signatures):
        public string GetFrom() { throw new NotImplementedException(); }          // address of From, null if none
        public System.Collections.Generic.List<string> GetRecipients() { throw new NotImplementedException(); } // To and Cc addresses
    }
}
