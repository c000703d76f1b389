using App.MailRules;
using Connector.Core;

namespace App.Views
{
    /// <summary>
    /// application/pkcs7-mime body (RFC 5751), kept as raw data.
    /// </summary>
    public class ApplicationPkcs7MimeBody : BinaryBody
    {
        public ApplicationPkcs7MimeBody(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new ApplicationPkcs7MimeBody(mediaType));
        }
    }

    /// <summary>
    /// message/delivery-status body (RFC 3464), kept as raw data.
    /// </summary>
    public class MessageDeliveryStatusBody : BinaryBody
    {
        public MessageDeliveryStatusBody(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new MessageDeliveryStatusBody(mediaType));
        }
    }

    /// <summary>
    /// audio/* body, kept as raw data.
    /// </summary>
    public class AudioBody : BinaryBody
    {
        public AudioBody(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new AudioBody(mediaType));
        }
    }

    /// <summary>
    /// image/* body, kept as raw data.
    /// </summary>
    public class ImageBody : BinaryBody
    {
        public ImageBody(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new ImageBody(mediaType));
        }
    }

    /// <summary>
    /// message/* body other than message/rfc822 and message/delivery-status, kept as raw data.
    /// </summary>
    public class MessageBody : BinaryBody
    {
        public MessageBody(string mediaType) : base(mediaType)
        {
        }

        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new MessageBody(mediaType));
        }
    }
}
