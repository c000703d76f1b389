using System;
using System.Text.RegularExpressions;
using Lookup;

namespace App.MailRules
{
    public static class TagReplacer
    {
        public static string ReplaceTagged(string c, string d, string e, RegexOptions f = RegexOptions.None)
        {
            string pattern = LookupTables.EG() + d + LookupTables.EG();
            return Regex.Replace(c, pattern, e, f);
        }
    }
}
