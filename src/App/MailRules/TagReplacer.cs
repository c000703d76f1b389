/*
 * Replaces every regex match of tag wrapped in LookupTables.EG() on both sides; tag is not
 * escaped, so regex metacharacters in it take effect.
 */
using System;
using System.Text.RegularExpressions;
using Lookup;

namespace App.MailRules
{
    public static class TagReplacer
    {
        public static string ReplaceTagged(string text, string tag, string replacement, RegexOptions options = RegexOptions.None)
        {
            string pattern = LookupTables.EG() + tag + LookupTables.EG();
            return Regex.Replace(text, pattern, replacement, options);
        }
    }
}
