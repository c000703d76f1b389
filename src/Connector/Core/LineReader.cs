using System;
using System.Text;
using System.IO;

namespace Connector.Core{
	/// <summary>
	/// Provides stream functionality what can read lines.
	/// </summary>
	public class LineReader 
	{
		#region Members
		
		private Stream source           		 = null;
		private string encoding    				 = Lookup.LookupTables.DefaultText();
		private bool   crlfOnly 					 = true;
		private int    growSize                  = 1024;
		/// <summary>
		/// Starting buffer for a line. A longer line grows a local copy by growSize, and this field
		/// keeps its size: a 1500-byte line grows 1024 to 2048 once, and the next long line grows
		/// again.
		/// </summary>
		private byte[] lineBuffer                  = new byte[1024];
 
		#endregion
		
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="stream">Stream where to read.</param>
		public LineReader(System.IO.Stream stream)
		{
			source = stream;
		}

		#endregion



		#region Internal methods

		/// <summary>
		/// Read bytes from the stream. 
		/// </summary>
		/// <returns>Bytes readed.</returns>
		public byte[] ReadLineBytes()
		{		
			byte[] bufferToUse = lineBuffer;
			
			int readedCount    = 0;
			int current			   = source.ReadByte();
			// With crlfOnly false, an LF at the start is an empty line. It is tested before the
			// look-ahead byte is read, so that byte stays for the next line.
			if(!crlfOnly && current == 10){
				return new byte[0];
			}
			// One byte of look-ahead: current is this byte and next the following one, so a CR ends the line
			// only when an LF follows it.
			int next              = source.ReadByte();
			while(current > -1){   
                if(current == 13 && next == 10){
					// CR and LF are both consumed and left out. An empty line gives an empty
					// array, not null.
					byte[] ret = new byte[readedCount];
					Array.Copy(bufferToUse,ret,readedCount);
					return ret;
				}
				// With crlfOnly false, a bare LF also ends the line. The byte before it is kept
				// and the LF is dropped.
				if(!crlfOnly && next == 10){
					byte[] ret    = new byte[readedCount + 1];
					Array.Copy(bufferToUse,ret,readedCount);
					ret[readedCount] = (byte)current;
					return ret;
				}

				if(readedCount == bufferToUse.Length){
					byte[] newbuffer = new byte[bufferToUse.Length + growSize];

					Array.Copy(bufferToUse,newbuffer,bufferToUse.Length);

					bufferToUse = newbuffer;
				}

				bufferToUse[readedCount] = (byte)current;
				readedCount++;

				current = next;
				next = source.ReadByte();
			}

			// At end of stream a partial last line is returned, a trailing lone CR included. Null
			// comes only when nothing was read.
			if(readedCount > 0){
				byte[] ret = new byte[readedCount];
				Array.Copy(bufferToUse,ret,readedCount);
				return ret;
			}
			
			return null;
		}

		/// <summary>
		/// Read string from the stream. 
		/// </summary>
		/// <returns>Line readed.</returns>
		public string ReadLine()
		{
			System.Byte[] data = this.ReadLineBytes();
			if(data != null){
				if(encoding == null || encoding == Lookup.LookupTables.DefaultText()){
					return System.Text.Encoding.Default.GetString(data);
				}
				return System.Text.Encoding.GetEncoding(encoding).GetString(data);
			}

			return null;
		}

		#endregion


		#region Properties implementation

        /// <summary>
		/// Gets or sets stream encoding.
		/// </summary>
		public string Encoding
		{
			get{
				return encoding;
			}

			set{
				// Looked up only so that an unknown or null name throws here, before the field
				// takes it.
				System.Text.Encoding.GetEncoding(value);

				encoding = value;
			}
		}
 
        /// <summary>
		/// Gets or sets if a bare LF also ends a line; false: only CRLF does.
		/// </summary>
		public bool AllowBareLf
		{
			get{
				return !crlfOnly;
			}

			set{
				crlfOnly = !value;
			}
		}

		#endregion
	}
}
