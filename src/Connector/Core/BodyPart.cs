/*
 * Abstract base for MIME entity bodies. It holds the body's ContentType and the MimeEntity it is
 * attached to, and leaves writing (WriteContent) and change tracking (IsModified) to subclasses.
 * Attach links a body to its owner and can copy the body's content type onto it. Parse here only
 * checks its arguments, so concrete bodies such as BinaryBody hide it with their own static Parse.
 */
using Lookup;
using System.IO;
using System.Text;
using App.MailRules;
using App.Dialogs;

namespace Connector.Core
{
    /// <summary>
    /// This class represents base class for all MIME entity bodies.
    /// </summary>
    public abstract class BodyPart
    {
        /// <summary>
        /// Null until Attach runs; Owner returns it unchanged.
        /// </summary>
        private MimeEntity owner = null;

        protected internal abstract void WriteContent(Stream stream, EncodingOptions options, Encoding charset, bool unfoldHeaders);

        public abstract bool IsModified();

        private ContentType contentType;

        /// <summary>
        /// The public constructor requires a non-null content type, so MediaType works right after
        /// construction.
        /// </summary>
        public BodyPart(ContentType contentType)
        {
            if (contentType == null)
            {
                throw new System.ArgumentNullException(LookupTables.aU());
            }

            this.contentType = contentType;
        }

        /// <summary>
        /// Leaves contentType null, so MediaType and Attach with setContentType need
        /// ContentType(value) to be called first.
        /// </summary>
        internal BodyPart()
        {
        }

        protected static BodyPart Parse(MimeEntity owner, ContentType defaultContentType, ForwardingStream stream)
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

            // This is reached after every check passes, so this base Parse never returns a body; a
            // subclass declares its own Parse with new, as BinaryBody does.
            throw new System.NotImplementedException(LookupTables.aW());
        }

        /// <summary>
        /// Sets owner message entity.
        /// </summary>
        /// <param name="setContentType">If true message <b>Content-Type</b> header field is included in it.</param>
        internal virtual void Attach(MimeEntity owner, bool setContentType)
        {
            this.owner = owner;
            if (setContentType == true)
            {
                // The owner's content type is replaced only when it has none or its media type
                // differs ignoring case. For example, an owner holding TEXT/PLAIN and a body of
                // text/plain keeps the owner's own ContentType object and its parameters.
                if (owner.GetContentType() == null || !string.Equals(owner.GetContentType().GetMediaType(), this.MediaType(), System.StringComparison.InvariantCultureIgnoreCase))
                {
                    owner.SetContentType(this.contentType);
                }
            }
        }

        /// <summary>
        /// Gets message entity owner object.
        /// </summary>
        public MimeEntity Owner()
        {
            return owner;
        }

        /// <summary>
        /// Gets media type. Eg text/plain or text/html.
        /// </summary>
        public string MediaType()
        {
            return contentType.GetMediaType();
        }

        internal ContentType ContentType()
        {
            return contentType;
        }

        /// <summary>
        /// Replaces only this body's reference; a ContentType already given to the owner by Attach
        /// stays as it was.
        /// </summary>
        internal void ContentType(ContentType value)
        {
            contentType = value;
        }
    }
}
