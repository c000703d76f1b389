using System.Drawing;

namespace App.MailRules
{
    internal static class ImageResources
    {
        /// <summary>
        /// The program icon, a blank placeholder for missing art.
        /// </summary>
        public static Icon LoadIcon()
        {
            return new Icon(typeof (ImageResources).Assembly.GetManifestResourceStream("ImageResources.ico"));
        }
    }
}
