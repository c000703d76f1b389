using App.MailRules;
using Connector.Core;

namespace App.Views
{
    /// <summary>
    /// application/pkcs7-mime body (RFC 5751), kept as raw data.
    /// </summary>
    public class bl : BinaryBody
    {
        public bl(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new bl(mediaType));
        }
    }

    /// <summary>
    /// message/delivery-status body (RFC 3464), kept as raw data.
    /// </summary>
    public class bJ : BinaryBody
    {
        public bJ(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new bJ(mediaType));
        }
    }

    /// <summary>
    /// audio/* body, kept as raw data.
    /// </summary>
    public class bd : BinaryBody
    {
        public bd(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new bd(mediaType));
        }
    }

    /// <summary>
    /// image/* body, kept as raw data.
    /// </summary>
    public class bE : BinaryBody
    {
        public bE(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new bE(mediaType));
        }
    }

    /// <summary>
    /// message/* body other than message/rfc822 and message/delivery-status, kept as raw data.
    /// </summary>
    public class be : BinaryBody
    {
        public be(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new be(mediaType));
        }
    }
}
