using System;

namespace Connector.Core
{
	/// <summary>
	/// Well-known protocol port numbers.
	/// </summary>
	public class Limits
	{
		/// <summary>
		/// Only static members are used, so instances carry no state. The ports are static readonly
		/// rather than const. They are read at run time, so they cannot appear in switch case
		/// labels, attribute arguments or other constant expressions.
		/// </summary>
		public Limits()
		{
		}

		/// <summary>
		/// Specifies File Transfer Protocol data transfer. See RFC 959 for more information.
		/// </summary>
		public static readonly int FtpDataPort = 20;

		/// <summary>
		/// Specifies File Transfer Protocol control, which controls how data is transfered. See RFC 959 for more information.
		/// </summary>
		public static readonly int FtpPort = 21;

		/// <summary>
		/// Specifies Simple Mail Transfer Protocol used to transfer mail between SMTP servers. See RFC 821 for more information.
		/// </summary>
		public static readonly int SmtpPort = 25;

		/// <summary>
		/// Specifies DNS used for DNS domain name queries.
		/// </summary>
		public static readonly int DnsPort = 53;

		/// <summary>
		/// Specifies Hypertext Transfer Protocol used by http servers. See RFC 2616 for more info.
		/// </summary>
		public static readonly int HttpPort = 80;

		/// <summary>
		/// Specifies Post Office Protocol Version 3 used to transfer mail for pop3 mail servers.
		/// </summary>
		public static readonly int Pop3Port = 110;        

		/// <summary>
		/// Specifies network news transfer protocol (nntp) used for newsgroup service that runs over tcp/ip.
		/// </summary>
		public static readonly int NntpPort = 119;        

		/// <summary>
		/// Network Time Protocol is used to synchronize computer clock times in a network of computers.
		/// </summary>
		public static readonly int NtpPort = 123;

		/// <summary>
		/// Specifies Internet Message Access Protocol (IMAP) used to access mail on a mail server.
		/// </summary>
		public static readonly int ImapPort = 143;

		/// <summary>
		/// Specifies this port is used for SSL encrypted web trafic.
		/// </summary>
		public static readonly int HttpsPort = 443;

		/// <summary>
		/// Specifies SMTPS (Simple Mail Transfer Protocol over SSL).
		/// </summary>
		public static readonly int SmtpsPort = 465;

		/// <summary>
		/// Specifies FTPS (File Transfer Protocol over SSL);
		/// </summary>
		public static readonly int FtpsPort = 990;

		/// <summary>
		/// Specifies IMAP4S (Internet Message Access Protocol Version 4 over SSL).
		/// </summary>
		public static readonly int ImapsPort = 993;

		/// <summary>
		/// Specifies POP3S (Post Office Protocol Version 3 over SSL)
		/// </summary>
		public static readonly int Pop3sPort = 995;
	}
}
