using App.Dialogs;
using App.MailRules;
using Connector.Core;
using Lookup;

namespace App.Dialogs
{
    /// <summary>
    /// multipart/alternative (RFC 2046 5.1.4) body.
    /// </summary>
    public class BN : BO
    {
        public BN(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new BN(contentType));
        }
    }
}

namespace App.Views
{
    /// <summary>
    /// multipart/digest (RFC 2046 5.1.5) body; a part without a Content-Type field is a message/rfc822.
    /// </summary>
    public class bF : BO
    {
        public bF(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bF(contentType));
        }

        protected override string GetPartType()
        {
            return LookupTables.aX();
        }
    }

    /// <summary>
    /// multipart/encrypted (RFC 1847) body.
    /// </summary>
    public class bf : BO
    {
        public bf(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bf(contentType));
        }
    }

    /// <summary>
    /// multipart/form-data (RFC 7578) body.
    /// </summary>
    public class bG : BO
    {
        public bG(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bG(contentType));
        }
    }

    /// <summary>
    /// multipart/mixed (RFC 2046 5.1.3) body.
    /// </summary>
    public class bg : BO
    {
        public bg(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bg(contentType));
        }
    }

    /// <summary>
    /// multipart/parallel (RFC 2046 5.1.6) body.
    /// </summary>
    public class bH : BO
    {
        public bH(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bH(contentType));
        }
    }

    /// <summary>
    /// multipart/related (RFC 2387) body.
    /// </summary>
    public class bh : BO
    {
        public bh(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bh(contentType));
        }
    }

    /// <summary>
    /// multipart/report (RFC 6522) body.
    /// </summary>
    public class bI : BO
    {
        public bI(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bI(contentType));
        }
    }

    /// <summary>
    /// multipart/signed (RFC 1847) body.
    /// </summary>
    public class bi : BO
    {
        public bi(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, contentType => new bi(contentType));
        }
    }
}
