/*
 * Wraps a whole embedded message as one body part. Parse reads it from the stream into a new
 * MimeEntity linked to its owner, WriteContent writes that entity back out, and IsModified reports
 * the entity's own change state. The message field is assigned only in Parse, so the other two
 * members rely on a body built by Parse.
 */
using System;
using System.IO;
using System.Text;
using App.MailRules;
using Connector.Core;
using Lookup;

namespace App.Dialogs
{
    /// <summary>
    /// message/rfc822 body (RFC 2046 5.2.1): an entire message, parsed as an entity.
    /// </summary>
    public class MessageRfc822Body : BodyPart
    {
        private MimeEntity message;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="contentType">Content type.</param>
        public MessageRfc822Body(ContentType contentType) : base(contentType)
        {
        }

        /// <summary>
        /// Static and marked new, so it hides the base Parse and is chosen by the class named at
        /// the call, not by virtual dispatch.
        /// </summary>
        protected static new BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
        {
            if (owner == null) {
                throw new ArgumentNullException(LookupTables.au());
            }
            if (defaultContentType == null) {
                throw new ArgumentNullException(LookupTables.aV());
            }
            if (stream == null) {
                throw new ArgumentNullException(LookupTables.av());
            }

            // The owner's own Content-Type wins; the default is used only when the owner has none.
            MessageRfc822Body body = new MessageRfc822Body(owner.GetContentType() ?? defaultContentType);
            body.message = new MimeEntity();
            // The inner message is read with the stream's encoding and gets plain text as its
            // default content type.
            body.message.Parse(stream, stream.Encoding, new ContentType(Providers.TextProviders.Plain));
            body.message.SetParent(owner);

            return body;
        }

        protected internal override void WriteContent(Stream stream, EncodingOptions options, Encoding charset, bool unfoldHeaders)
        {
            message.WriteTo(stream, options, charset, unfoldHeaders);
        }

        /// <summary>
        /// Gets if the message has been changed since it was parsed.
        /// </summary>
        public override bool IsModified()
        {
            return message.IsChanged();
        }
    }
}
