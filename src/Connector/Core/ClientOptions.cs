/*
 * Holds a fixed set of option-name strings as public static readonly fields of ClientOptions. Each
 * field is filled once from its own Lookup.LookupTables call when the type is first initialized.
 * Callers only read the fields, and nothing here changes them afterwards.
 */
using System.Net.Security;
using System.Security.Authentication;

namespace Connector.Core{
	/// <summary>
	/// Only static fields are declared, so the class is used through its type name and an instance
	/// adds nothing.
	/// </summary>
	public class ClientOptions
	{
        #region Texts
            /// <summary>
            /// Static initializers run in declaration order, so the lookups run from EightBitMime to
            /// StartTls.
            /// </summary>
            public static readonly string EightBitMime   = Lookup.LookupTables.OptionText1();
                        public static readonly string Atrn   = Lookup.LookupTables.OptionText2();
                    public static readonly string Auth = Lookup.LookupTables.OptionText3();
            public static readonly string BinaryMime   = Lookup.LookupTables.OptionText4();
                public static readonly string Burl = Lookup.LookupTables.OptionText5();
            public static readonly string Checkpoint   = Lookup.LookupTables.OptionText6();
            public static readonly string Chunking = Lookup.LookupTables.OptionText7();
            public static readonly string Conneg   = Lookup.LookupTables.OptionText8();
                        public static readonly string Conperm = Lookup.LookupTables.OptionText9();
         /// <summary>
         /// If any lookup call here throws, the whole static initializer fails, and every later
         /// access to any field of this class raises TypeInitializationException.
         /// </summary>
         public static readonly string DeliverBy  = Lookup.LookupTables.OptionText10();
         public static readonly string Dsn  = Lookup.LookupTables.OptionText11();
            public static readonly string EnhancedStatusCodes  = Lookup.LookupTables.OptionText12();
        public static readonly string Etrn = Lookup.LookupTables.OptionText13();
          public static readonly string Expn   = Lookup.LookupTables.OptionText14();
         public static readonly string FutureRelease    = Lookup.LookupTables.OptionText15();
            public static readonly string Help   = Lookup.LookupTables.OptionText16();
         public static readonly string MtPriority  = Lookup.LookupTables.OptionText17();
           public static readonly string Mtrk   = Lookup.LookupTables.OptionText18();
         public static readonly string NoSoliciting  = Lookup.LookupTables.OptionText19();
            public static readonly string Pipelining   = Lookup.LookupTables.OptionText20();
         public static readonly string Size  = Lookup.LookupTables.OptionText21();
          public static readonly string SmtpUtf8   = Lookup.LookupTables.OptionText22();
         /// <summary>
         /// These are runtime-initialized readonly fields, not const, so they can't serve as switch
         /// case labels or attribute arguments and must be compared by value.
         /// </summary>
         public static readonly string StartTls  = Lookup.LookupTables.OptionText23();
            
        #endregion
    }
}
