/*
 * Defines one body class per multipart subtype, all built the same way. Each hides MultipartBody's
 * static Parse with its own, which passes Load the owner, the default content type, the stream and
 * a factory lambda, so the body that comes back is of that subtype. Because these Parse methods
 * are static and new, the one that runs is chosen by the class named at the call, not by the
 * runtime type. Only the digest class changes behaviour, by overriding GetPartType. The
 * alternative class is in App.Dialogs and the rest are in App.Views.
 */
using App.Dialogs;
using App.MailRules;
using Connector.Core;
using Lookup;

namespace App.Dialogs
{
    /// <summary>
    /// multipart/alternative (RFC 2046 5.1.4) body.
    /// </summary>
    public class MultipartAlternativeBody : MultipartBody
    {
        public MultipartAlternativeBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory receives a ContentType from Load and wraps it in a
            // MultipartAlternativeBody.
            return Load(owner, defaultContentType, stream, contentType => new MultipartAlternativeBody(contentType));
        }
    }
}

namespace App.Views
{
    /// <summary>
    /// multipart/digest (RFC 2046 5.1.5) body; a part without a Content-Type field is a message/rfc822.
    /// </summary>
    public class MultipartDigestBody : MultipartBody
    {
        public MultipartDigestBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // Same pattern as the other subtypes; only the class the factory creates differs.
            return Load(owner, defaultContentType, stream, contentType => new MultipartDigestBody(contentType));
        }

        /// <summary>
        /// The only override in this file. Its value comes from LookupTables, while every other
        /// class here keeps the base GetPartType.
        /// </summary>
        protected override string GetPartType()
        {
            return LookupTables.aX();
        }
    }

    /// <summary>
    /// multipart/encrypted (RFC 1847) body.
    /// </summary>
    public class MultipartEncryptedBody : MultipartBody
    {
        public MultipartEncryptedBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartEncryptedBody, so Load returns that subtype.
            return Load(owner, defaultContentType, stream, contentType => new MultipartEncryptedBody(contentType));
        }
    }

    /// <summary>
    /// multipart/form-data (RFC 7578) body.
    /// </summary>
    public class MultipartFormDataBody : MultipartBody
    {
        public MultipartFormDataBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartFormDataBody for the ContentType that Load passes in.
            return Load(owner, defaultContentType, stream, contentType => new MultipartFormDataBody(contentType));
        }
    }

    /// <summary>
    /// multipart/mixed (RFC 2046 5.1.3) body.
    /// </summary>
    public class MultipartMixedBody : MultipartBody
    {
        public MultipartMixedBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartMixedBody, so Load returns that subtype.
            return Load(owner, defaultContentType, stream, contentType => new MultipartMixedBody(contentType));
        }
    }

    /// <summary>
    /// multipart/parallel (RFC 2046 5.1.6) body.
    /// </summary>
    public class MultipartParallelBody : MultipartBody
    {
        public MultipartParallelBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartParallelBody for the ContentType that Load passes in.
            return Load(owner, defaultContentType, stream, contentType => new MultipartParallelBody(contentType));
        }
    }

    /// <summary>
    /// multipart/related (RFC 2387) body.
    /// </summary>
    public class MultipartRelatedBody : MultipartBody
    {
        public MultipartRelatedBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartRelatedBody, so Load returns that subtype.
            return Load(owner, defaultContentType, stream, contentType => new MultipartRelatedBody(contentType));
        }
    }

    /// <summary>
    /// multipart/report (RFC 6522) body.
    /// </summary>
    public class MultipartReportBody : MultipartBody
    {
        public MultipartReportBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartReportBody for the ContentType that Load passes in.
            return Load(owner, defaultContentType, stream, contentType => new MultipartReportBody(contentType));
        }
    }

    /// <summary>
    /// multipart/signed (RFC 1847) body.
    /// </summary>
    public class MultipartSignedBody : MultipartBody
    {
        public MultipartSignedBody(ContentType contentType) : base(contentType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            // The factory creates a MultipartSignedBody, so Load returns that subtype.
            return Load(owner, defaultContentType, stream, contentType => new MultipartSignedBody(contentType));
        }
    }
}
