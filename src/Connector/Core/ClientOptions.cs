using System.Net.Security;
using System.Security.Authentication;

namespace Connector.Core{
	/// <summary>
	/// Each text is read once, when the type is first used, and then stays fixed. An exception from
	/// any lookup comes out as TypeInitializationException, and the type stays unusable for the
	/// rest of the application domain.
	/// </summary>
	public class ClientOptions
	{
        #region Texts
            /// <summary>
            /// Static initializers run in declaration order, so the lookups run from Text1 to
            /// StartTls.
            /// </summary>
            public static readonly string Text1   = Lookup.LookupTables.OptionText1();
                        public static readonly string Text2   = Lookup.LookupTables.OptionText2();
                    public static readonly string Text3 = Lookup.LookupTables.OptionText3();
            public static readonly string Text4   = Lookup.LookupTables.OptionText4();
                public static readonly string Text5 = Lookup.LookupTables.OptionText5();
            public static readonly string Text6   = Lookup.LookupTables.OptionText6();
            public static readonly string Text7 = Lookup.LookupTables.OptionText7();
            public static readonly string Text8   = Lookup.LookupTables.OptionText8();
                        public static readonly string Text9 = Lookup.LookupTables.OptionText9();
         public static readonly string Text10  = Lookup.LookupTables.OptionText10();
         public static readonly string Text11  = Lookup.LookupTables.OptionText11();
            public static readonly string Text12  = Lookup.LookupTables.OptionText12();
        public static readonly string Text13 = Lookup.LookupTables.OptionText13();
          public static readonly string Text14   = Lookup.LookupTables.OptionText14();
         public static readonly string Text15    = Lookup.LookupTables.OptionText15();
            public static readonly string Text16   = Lookup.LookupTables.OptionText16();
         public static readonly string Text17  = Lookup.LookupTables.OptionText17();
           public static readonly string Text18   = Lookup.LookupTables.OptionText18();
         public static readonly string Text19  = Lookup.LookupTables.OptionText19();
            public static readonly string Text20   = Lookup.LookupTables.OptionText20();
         public static readonly string Text21  = Lookup.LookupTables.OptionText21();
          public static readonly string Text22   = Lookup.LookupTables.OptionText22();
         public static readonly string StartTls  = Lookup.LookupTables.OptionText23();
            
        #endregion
    }
}
