using System;

using Connector.Core;
using Lookup;
using App.Dialogs;
using App.MailRules;

namespace App.Views
{
    /// <summary>
    /// This class represents a MIME body whose content is kept as raw data.
    /// </summary>
    public class BinaryBody : StreamContent
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="mediaType">Content media type.</param>
        public BinaryBody(string mediaType) : base(new ContentType(mediaType))
        {
        }

        /// <summary>
        /// Hides BodyPart.Parse. Because the method is static, it is chosen by the type named at
        /// the call, not by the instance.
        /// </summary>
        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            return Load(owner, defaultContentType, stream, mediaType => new BinaryBody(mediaType));
        }

        /// <summary>
        /// The Parse of every body kept as raw data: create makes the body for the media type, and
        /// the rest of the stream is its data.
        /// </summary>
        protected static BodyPart Load(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream, Func<string, BinaryBody> create)
        {
            if (owner == null)
            {
                throw new System.ArgumentNullException(LookupTables.au());
            }

            if (defaultContentType == null)
            {
                throw new System.ArgumentNullException(LookupTables.aV());
            }

            if (stream == null)
            {
                throw new System.ArgumentNullException(LookupTables.av());
            }

            BinaryBody body = null;
            // The owner's content type takes precedence. defaultContentType is used only when the
            // owner has none.
            if (owner.GetContentType() != null)
            {
                body = create(owner.GetContentType().GetMediaType());
            }
            else
            {
                body = create(defaultContentType.GetMediaType());
            }

            ValueRules.CopyStream(stream, body.GetRawStream(), stream.GetBufferSize());

            return body;
        }
    }
}
