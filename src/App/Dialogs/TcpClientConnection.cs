using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Diagnostics;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;

namespace App.Dialogs{
	/// <summary>
    /// TCP client connection.
    /// </summary>
    public class TcpClientConnection : Connector.Core.ConnectionBase
    {
		#region Members
		
		private bool              isDisposed      	  	  = false;
		private string            connectionId        	  = Lookup.LookupTables.DefaultText();
		private bool              isConnected        	  = false;
		private DateTime          connectedAt;
		private System.Net.IPEndPoint      localEndPoint       	  = null;
		private System.Net.IPEndPoint      remoteEndPoint       	  = null;
		private bool              isSecure   	          = false;
		private App.MailRules.ForwardingStream    tcpStream 		          = null;
		private App.MailRules.EventSink     logger          = null;
        private RemoteCertificateValidationCallback certificateValidator = null;
        /// <summary>
        /// Socket send and receive timeout in milliseconds. It is read only when a connect starts,
        /// so a change applies to the next connection. It is separate from the connect timeout
        /// argument.
        /// </summary>
        private int timeout    = 61000;
        /// <summary>
        /// Host name given to ConnectWithOptions; the TLS handshakes check the certificate against
        /// it, or against the dialled address when there is none.
        /// </summary>
        private string host = null;
      
	
		#endregion
		
		#region Constructor
	
		/// <summary>
		/// Default constructor.
		/// </summary>
		public TcpClientConnection()
		{	
		}
		
		#endregion
		

		#region Destructor

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		public override void Dispose()
		{
			// Calling this more than once does nothing after the first time. Disconnect throws
			// when not connected, which is ignored here. isDisposed is set only afterwards because
			// Disconnect throws once it is set.
			lock(this){
				if(isDisposed){
					return;
				}
			
				try{
					this.Disconnect();
				}
                catch{
                }
				
				isDisposed = true;		
			}		
		}

		#endregion
		

		#region Public methods
			
		/// <summary>
		/// Connects to server. Method blocks while client has connected.
		/// </summary>
		/// <param name="host">Server DNS name or IP.</param>
		/// <param name="port">Server port number.</param>
		public void Connect(string host, int port)
		{
			// Connect and ConnectTo pass -1, so they wait without limit.
			this.ConnectWithOptions(host,port,false,-1);
		}
		
		/// <summary>
		/// Connects to server. Method blocks while client has connected.
		/// </summary>
		/// <param name="host">Server DNS name or IP.</param>
		/// <param name="port">Server port number.</param>
		/// <param name="useSsl">Specifies if server uses SSL connection.</param>
		/// <param name="timeout">Specifies max time in milliseconds how long connect operation takes. -1 means infinite.</param>
		public void ConnectWithOptions(string host,int port,bool useSsl, int timeout = -1)
		{      
			if(isDisposed){
				throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
			}		
			if(isConnected){
				throw new InvalidOperationException(Lookup.LookupTables.GetString754());
			}
			if(string.IsNullOrEmpty(host)){
                throw new ArgumentException(Lookup.LookupTables.GetString755());
			}
			// Only the lower bound is checked here. IPEndPoint throws ArgumentOutOfRangeException
			// for a port above 65535.
			if(port < 1){
                throw new ArgumentException(Lookup.LookupTables.GetString514());
			}

			this.host = host;
			// Resolved addresses are tried in order, and the loop stops at the first success. An
			// empty address list returns without connecting and without an exception.
			IPAddress[] ips = Dns.GetHostAddresses(host);
			for(int i=0;i<ips.Length;i++){
				try
                {
					this.ConnectFromLocal(null,new System.Net.IPEndPoint(ips[i],port),useSsl,timeout);
				}
                catch(Exception x){
					// Once connected, an error is rethrown instead of trying the next address.
					if(this.IsConnected){
						throw x;
					}
					// The error from the last address is the one reported.
					if(i == ips.Length-1){
						throw x;
					}
					else{
						continue;
					}
				}
				
				break;
			}
		}
		
		/// <summary>
		/// Connects to remote end point. Method blocks while client has connected.
		/// </summary>
		/// <param name="remoteEP">Remote IP end poind.</param>
		/// <param name="useSsl">Specifies if SSL connection is used.</param>
		public void ConnectTo(IPEndPoint remoteEP,bool useSsl)
		{
			this.ConnectFromLocal(null,remoteEP,useSsl,-1);
		}
		
		/// <summary>
		/// Connects to remote end point. Method blocks while client has connected.
		/// </summary>
		/// <param name="localEP">Local IP end point to use. Value null means any.</param>
		/// <param name="remoteEP">Remote IP end poind.</param>
		/// <param name="useSsl">Specifies if SSL connection is used.</param>
        /// <param name="timeout">Specifies max time in milliseconds how long connect operation takes. -1 means infinite.</param>
		public void ConnectFromLocal(IPEndPoint localEP,IPEndPoint remoteEP,bool useSsl, int timeout = -1)
		{ 
			this.ConnectFromLocalWithValidator(localEP,remoteEP,useSsl,null,timeout);
		}
		
        /// <summary>
		/// Connects to remote end point. Method blocks while client has connected.
		/// </summary>
		/// <param name="localEP">Local IP end point to use. Value null means any.</param>
		/// <param name="remoteEP">Remote IP end poind.</param>
		/// <param name="useSsl">Specifies if SSL connection is used.</param>
        /// <param name="certificateValidator">User callback for validating remote certificate. Value null means default check.</param>
        /// <param name="timeout">Specifies max time in milliseconds how long connect operation takes. -1 means infinite.</param>
        public void ConnectFromLocalWithValidator(IPEndPoint localEP,IPEndPoint remoteEP,bool useSsl,RemoteCertificateValidationCallback certificateValidator, int timeout = -1)
		{				
            // Done is released either by the operation's Completed event or directly below when
            // StartConnect returns false, never by both.
            TcpClientConnection.ConnectWaiter waiter = new TcpClientConnection.ConnectWaiter();	

			if(isDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}		
			if(isConnected){
				throw new InvalidOperationException(Lookup.LookupTables.GetString754());
			}
			if(remoteEP == null){
				throw new ArgumentNullException(Lookup.LookupTables.GetString756());
			}

            waiter.Done = new ManualResetEvent(false);
			// Start connection at background				
			using(TcpClientConnection.ConnectOperation session = new TcpClientConnection.ConnectOperation(localEP,remoteEP,useSsl,certificateValidator)){
                // The handler is subscribed before starting so that a completion on another thread
                // cannot be missed.
                session.Completed += new EventHandler<Connector.Core.ValueEventArgs<TcpClientConnection.ConnectOperation>>(waiter.OnCompleted);
				// False means the operation already finished inside Start, before Completed could
				// be raised, so the wait is released here.
				if(!this.StartConnect(session)){
                    waiter.Done.Set();
				}

				// A timeout of -1 waits without limit.
				if(!waiter.Done.WaitOne(timeout)){
					// Closed only when up, and without a protocol's Disconnect override (which
					// would talk to a session that never started), so the timeout error is the
					// one reported.
					if(isConnected){
						this.Close();
					}

					throw new InvalidOperationException(Lookup.LookupTables.GetString757());
				}
				waiter.Done.Close();
				// Connection failed
				if(session.GetLastError() != null){
					// GetLastError is valid only after completion and before the using block
					// disposes the operation.
					throw session.GetLastError();
				}
            }
		}

		/// <summary>
		/// Starts specified connect operation.
		/// </summary>
		/// <param name="operation">Connect operation.</param>
		/// <returns>Returns true if operation started and is still running, otherwise false.</returns>
		public bool StartConnect(TcpClientConnection.ConnectOperation operation)
		{
			if(isDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}
			if(operation == null){
				throw new ArgumentNullException(Lookup.LookupTables.OperationParamName());
			}
            // Only an operation still in its initial state is accepted. Start, completion and
            // Dispose move its state to Outgoing, Both or None.
            if(operation.GetDirection() != Connector.Core.Direction.Incoming){
                throw new ArgumentException(Lookup.LookupTables.InvalidOperationStateText(),Lookup.LookupTables.OperationParamName());
            }
			

			return operation.Start(this);
		}
       
        /// <summary>
		/// Disconnects client.
		/// </summary>
		public override void Disconnect()
		{
			if(isDisposed){
				throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
			}		
			if(!isConnected){
				throw new InvalidOperationException(Lookup.LookupTables.GetString758());
			}

			this.Close();
		}

		private void Close()
		{
			// isConnected is cleared first, so the log entry below is written without connection
			// ID and end points, and a second call throws.
			isConnected = false;
			localEndPoint = null;
			remoteEndPoint = null;
			host = null;
			tcpStream.Dispose();
			isSecure = false;
			tcpStream = null;
			
            this.LogEvent(Lookup.LookupTables.GetString759());
        }

        /// <summary>
		/// Starts disconnecting client.
		/// </summary> 
		/// <param name="callback">Callback to be called when disconnected.</param>
		/// <param name="state">User data.</param>
		/// <returns>Returns asynchronous result.</returns>
		/// <remarks>This is Asynchronous method, use <b>EndDisconnect</b> to see eventual error.</remarks>
		public IAsyncResult BeginDisconnect(AsyncCallback callback,object state)
		{
			if(isDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}		
			if(!isConnected){
				throw new InvalidOperationException(Lookup.LookupTables.GetString758());
			}


			// Disconnect runs on a thread pool thread through the delegate's BeginInvoke. Its
			// exception comes out of EndDisconnect.
			TcpClientConnection.DisconnectDelegate dlg = new TcpClientConnection.DisconnectDelegate(this.Disconnect);
            Connector.Core.AsyncOperationResult asyncResult = new Connector.Core.AsyncOperationResult(this,dlg,callback,state);
            asyncResult.SetInnerResult(dlg.BeginInvoke(new AsyncCallback(asyncResult.InvokeCallback),null));

			return asyncResult;
		}

		/// <summary>
        /// Ends a pending asynchronous disconnect request.
		/// </summary>
        /// <param name="asyncResult">This object is returned by method <b>BeginDisconnect</b>.</param>
		public void EndDisconnect(IAsyncResult asyncResult)
		{
			if(isDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}
			if(asyncResult == null){
				throw new ArgumentNullException(Lookup.LookupTables.AsyncResultParamName());
			}
            Connector.Core.AsyncOperationResult ar = asyncResult as Connector.Core.AsyncOperationResult;
            // Only a result from this instance's BeginDisconnect is accepted, and only once.
            if(ar == null || ar.GetSender() != this){
                throw new ArgumentException(Lookup.LookupTables.GetString760());
            }
            if(ar.GetEndCalled()){
                throw new InvalidOperationException(Lookup.LookupTables.GetString761());
            }
			ar.SetEndCalled(true);
			
            // EndInvoke waits for Disconnect to finish and rethrows its exception.
            if(ar.GetDelegate() is TcpClientConnection.DisconnectDelegate){
                ((TcpClientConnection.DisconnectDelegate)ar.GetDelegate()).EndInvoke(ar.GetInnerResult());
			}
			else{
                throw new ArgumentException(Lookup.LookupTables.GetString760());
			}
		}

		#endregion

      
		#region Virtual methods
		
		/// <summary>
		/// Switches connection to secure mode.
        /// </summary>
        protected void SwitchToSecure()
		{
			// Synchronous counterpart of StartSslHandshake. It requires a connection that is up
			// and not yet secure.
			if(isDisposed){
				throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
			}		
			if(!isConnected){
				throw new InvalidOperationException(Lookup.LookupTables.GetString758());
			}
			if(isSecure){
				throw new InvalidOperationException(Lookup.LookupTables.GetString762());
			}
			
            this.LogEvent(Lookup.LookupTables.GetString763());
			
            // Switch to SSL. As in SslAuthOperation, the SslStream owns the source stream, so
            // Disconnect closes the socket.
			SslStream sslStream = new SslStream(tcpStream.SourceStream,false,new RemoteCertificateValidationCallback(this.ValidateRemoteCertificate));
			// The handshake runs before the swap, so if it throws, tcpStream and isSecure keep
			// their previous values.
			sslStream.AuthenticateAsClient(this.TargetHost());
			// IsOwner false stops disposal of the old wrapper from closing the source stream that
			// the SslStream now reads.
			tcpStream.IsOwner = false;
			tcpStream.Dispose();
			isSecure = true;
			tcpStream = new App.MailRules.ForwardingStream(sslStream,true);
		}
		// The name the server certificate must carry.
		private string TargetHost(IPEndPoint remoteEP = null)
		{
			return host ?? (remoteEP ?? remoteEndPoint).Address.ToString();
		}

		// Default server TLS certificate validation
        private bool ValidateRemoteCertificate(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors sslPolicyErrors)
		{
            // We have external cert. validator, use it to validate the cert.
			if(certificateValidator != null){
				return certificateValidator(sender,certificate,chain,sslPolicyErrors);
			}
			
            // Accept only certificates without errors.
            if(sslPolicyErrors == SslPolicyErrors.None){
                return true;
            }

            // Do not allow this client to communicate with unauthenticated servers.
			return false;
		}
        
        /// <summary>
		/// Starts switching the connection to secure mode.
		/// </summary>
		/// <param name="operation">TLS handshake operation.</param>
		/// <returns>Returns true if operation started and is still running, otherwise false.</returns>
		protected bool StartSslHandshake(TcpClientConnection.SslAuthOperation operation)
		{		
			// Same start contract as StartConnect: false means the handshake already finished or
			// failed inside Start, and Completed will not be raised.
			if(this.IsDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}
			if(!this.IsConnected){
                throw new InvalidOperationException(Lookup.LookupTables.GetString765());
			}
			if(this.IsSecure){
                throw new InvalidOperationException(Lookup.LookupTables.GetString766());
			}
			if(operation == null){
				throw new ArgumentNullException(Lookup.LookupTables.OperationParamName());
			}
            if(operation.GetDirection() != Connector.Core.Direction.Incoming){
                throw new ArgumentException(Lookup.LookupTables.InvalidOperationStateText(),Lookup.LookupTables.OperationParamName());
            }
			
            // Start processing session
            return operation.Start(this);
		}

		/// <summary>
		/// Does session post processing.
		/// </summary>
		protected virtual void OnBeforeCallback()
		{
		}

		/// <summary>
		/// Runs session post processing and reports the result to the specified callback.
		/// </summary>
		/// <param name="callback">Callback what gets the exception what occured while processing or null.</param>
		protected virtual void RunCallback(TcpClientConnection.CallbackDelegate callback)
		{
			// An exception from OnBeforeCallback is passed to the callback instead of propagating.
			// For a connect it becomes the operation's error.
			try{
				this.OnBeforeCallback();

				callback(null);
			}
            catch(Exception x){
				callback(x);
			}
		}

        /// <summary>
		/// Reads line text.
		/// </summary>
		/// <returns>Returns line text.</returns>
		protected string ReadLine()
		{
            // Read line
			App.MailRules.ForwardingStream.ReplyReader reader = new App.MailRules.ForwardingStream.ReplyReader(new App.MailRules.ByteBuffer(32000),App.MailRules.ReportLevel.Detailed);
			
			// The reader's error is thrown rather than returned.
			this.Stream.ReadLine(reader,false);
			if(reader.GetError() != null){
				throw reader.GetError();
			}
			
            string retVal = reader.GetLine();
            if(reader.GetBytesRead() > 0){
                this.LogRead(reader.GetBytesRead(),retVal);
            }
			else{
                // A read of zero bytes logs an event instead of a line.
                this.LogEvent(Lookup.LookupTables.GetString767());
			}
			
            return retVal;
        }
        
        /// <summary>
		/// Writes specified line to the remote side.
		/// </summary>
		/// <param name="line">Line to send.</param>
		protected void Send(string line)
		{
			if(line == null){
				throw new ArgumentNullException(Lookup.LookupTables.LineParamName());
			}
			
            // The line is logged with the byte count WriteLine reports.
            int bytesSent = this.Stream.WriteLine(line);

			this.LogWrite(bytesSent,line);
		}

		#endregion
		
		#region Internal methods
	
		/// <summary>
        /// Logs read line text.
		/// </summary>
        protected internal void LogRead(long size,string text)
		{
			// Logging errors are swallowed so that a failing logger never breaks the connection.
			// With no logger set, nothing is logged.
			try{
				if(logger != null){
					logger.AddRead(this.ConnectionId,Identity,size,text,LocalEndPoint,RemoteEndPoint);
				}
            }
            catch{
            }
		}

		/// <summary>
		/// Logs written line text.
		/// </summary>
        protected internal void LogWrite(long size,string text)
		{
			try{
				if(logger != null){
					logger.AddWrite(this.ConnectionId,Identity,size,text,LocalEndPoint,RemoteEndPoint);
				}
            }
            catch{
            }
		}

        /// <summary>
		/// Logs specified text.
		/// </summary>
		/// <param name="text">Logging text.</param>
		protected internal void LogEvent(string text)
		{
            try{
                if(logger != null){
                    // The IsConnected checks are needed because ConnectionId and the end point
                    // properties throw when not connected. Events before connect or after
                    // Disconnect are logged without them.
                    logger.AddText(this.IsConnected ? this.ConnectionId : Lookup.LookupTables.DefaultText(),this.IsConnected ? Identity : null,text,this.IsConnected ? LocalEndPoint : null,this.IsConnected ? RemoteEndPoint : null);
                }
            }
            catch{
            }
		}

        /// <summary>
		/// Logs specified text and exception.
		/// </summary>
		/// <param name="text">Logging text.</param>
		/// <param name="x">Exception happened.</param>
        protected internal void LogError(string text,Exception x)
		{
            try{
                if(logger != null){
                    logger.AddException(this.IsConnected ? this.ConnectionId : Lookup.LookupTables.DefaultText(),this.IsConnected ? Identity : null,text,this.IsConnected ? LocalEndPoint : null,this.IsConnected ? RemoteEndPoint : null,x);
                }
            }
            catch{
            }
		}

		#endregion
		
		#region Properties Implementation

        /// <summary>
		/// Gets if this object has disposed.
		/// </summary>	
		public bool IsDisposed
		{
			get{
				return isDisposed;
			}
		}
		
		/// <summary>
		/// Gets or sets logging system what is used to log all transactions.
		/// </summary>
		public App.MailRules.EventSink Logger
		{
			get{
				return logger;
			}

			set{
				logger = value;
			}
		}

		///<inheritdoc />
		public override bool IsConnected
		{
			get{
				return isConnected;
			}
		}	
		///<inheritdoc />
		public override string ConnectionId
		{
			get{
				// Like the other state properties, this throws when disposed or not connected, so
				// callers check IsConnected first.
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return connectionId;
			}
		}

		///<inheritdoc />
		public override DateTime ConnectedAt
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return connectedAt;
			}
		}

		///<inheritdoc />
		public override DateTime LastActivity
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}		
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				// Comes from the current stream wrapper, which is replaced when the connection
				// switches to TLS.
				return tcpStream.LastActivity;
			}
		}

		///<inheritdoc />
		public override IPEndPoint LocalEndPoint
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}		
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return localEndPoint;
			}
		}

		///<inheritdoc />
		public override IPEndPoint RemoteEndPoint
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}		
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return remoteEndPoint;
			}
		}

		///<inheritdoc />
		public override bool IsSecure
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}		
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return isSecure;
			}
		}

		///<inheritdoc />
		public override App.MailRules.ForwardingStream Stream
		{
			get{
				if(isDisposed){
					throw new ObjectDisposedException(Lookup.LookupTables.GetString753());
				}		
				if(!isConnected){
					throw new InvalidOperationException(Lookup.LookupTables.GetString758());
				}

				return tcpStream;
			}
		}

        /// <summary>
		/// Gets or sets TLS callback to validate server TLS certificate.
		/// If null, default validation is used.
		/// </summary>
		public RemoteCertificateValidationCallback CertificateValidator
		{
			get{
				return certificateValidator;
			}

			set{
				// Used only by the synchronous handshake in SwitchToSecure. The connect methods and
				// SslAuthOperation take their own validator argument instead.
				certificateValidator = value;
			}
		}
		
		/// <summary>
		/// Gets or sets socket send and receive timeout in milliseconds.
		/// </summary>
		public int Timeout
		{
			get{
				return timeout;
			}

			set{
				timeout = value;
			}
		}

		#endregion

        #region Obsolete

        /// <summary>
		/// Ends a pending asynchronous connect operation.
		/// </summary>
		/// <param name="asyncResult">Asynchronous operation result.</param>
		/// <remarks>This is Asynchronous method waits while operation has completed.</remarks>
        [Obsolete("Use method ConnectAsync instead.")]
        public void EndConnect(IAsyncResult asyncResult)
		{
            if(isDisposed){
				throw new ObjectDisposedException(this.GetType().Name);
			}
            if(asyncResult == null){
                throw new ArgumentNullException(Lookup.LookupTables.AsyncResultParamName());
            }
            Connector.Core.AsyncOperationResult ar = asyncResult as Connector.Core.AsyncOperationResult;
            if(ar == null || ar.GetSender() != this){
                throw new ArgumentException(Lookup.LookupTables.GetString768());
            }
            if(ar.GetEndCalled()){
                throw new InvalidOperationException(Lookup.LookupTables.GetString769());
            }
            ar.SetEndCalled(true);

            // Results from both connect delegate kinds are accepted. EndInvoke waits and rethrows
            // the connect error.
            if(ar.GetDelegate() is TcpClientConnection.ConnectHostDelegate){
                ((TcpClientConnection.ConnectHostDelegate)ar.GetDelegate()).EndInvoke(ar.GetInnerResult());
            }
            else if(ar.GetDelegate() is TcpClientConnection.ConnectEndpointsDelegate){
                ((TcpClientConnection.ConnectEndpointsDelegate)ar.GetDelegate()).EndInvoke(ar.GetInnerResult());
            }
            else{
                throw new ArgumentException(Lookup.LookupTables.GetString768());
            }
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="x">Exception happened.</param>
        [Obsolete("Don't use this method.")]
        protected void ObserveFailure(Exception x)
		{
			try{
				
			}
            catch{
            }
		}
		
		#endregion



        /// <summary>
        /// Asynchronous connect operation.
        /// </summary>
        public class ConnectOperation : IDisposable,Connector.Core.IStatusReporter
        {
			#region Members
			
			private object        lockObject       = new object();
			/// <summary>
			/// Lifecycle: initial value until Start, Outgoing while running, Both once finished,
			/// None after Dispose.
			/// </summary>
			private Connector.Core.Direction state;
			private Exception     lastError       = null;
            private IPEndPoint localEP       = null;
			private IPEndPoint remoteEP  = null;
			private bool          useSsl		  = false;
            private RemoteCertificateValidationCallback certificateValidator = null;
            
			private TcpClientConnection	      owner		  = null;
			private Socket        socket         = null;
			private System.IO.Stream    stream		  = null;
			/// <summary>
			/// Set under lockObject once Start is done. Until then, completion is reported by
			/// Start's return value instead of Completed.
			/// </summary>
			private bool          started     = false;

			#endregion

			
			#region Constructor
		
			/// <summary>
			/// Default constructor.
			/// </summary>
			/// <param name="localEP">Local IP end point to use. Value null means any.</param>
			/// <param name="remoteEP">Remote IP end point.</param>
			/// <param name="useSsl">Specifies if SSL connection is used.</param>
			/// <param name="certificateValidator">TLS certificate validation callback.</param>
			public ConnectOperation(IPEndPoint localEP,IPEndPoint remoteEP,bool useSsl,RemoteCertificateValidationCallback certificateValidator)
			{
				if(remoteEP == null){
					throw new ArgumentNullException(Lookup.LookupTables.RemoteEndPointParamName());
				}
				
				this.localEP = localEP;
				this.remoteEP = remoteEP;
				this.useSsl = useSsl;
				this.certificateValidator = certificateValidator;
			}

			#endregion
			
			
			
			#region Destructor
			
			/// <summary>
			/// Cleans up any resources being used.
			/// </summary>
			public void Dispose()
			{
                // Calling this more than once does nothing after the first time. State becomes
                // None first, after which SetState ignores late callbacks, so Completed is not
                // raised after disposal. Socket and stream are only dropped, not closed: on
                // success the owner's tcpStream wraps stream.
                if(state == Connector.Core.Direction.None){
					return;
				}
				
                this.SetState(Connector.Core.Direction.None);
				
				lastError = null;
				localEP = null;
				remoteEP = null;
				useSsl = false;
				certificateValidator = null;
				owner = null;
				
				socket = null;
				stream   = null;
                Completed  = null;
			}

			#endregion
			
			
			#region Atom methods

			
            /// <summary>
            /// Runs on the caller's thread up to BeginConnect. The rest continues in OnConnected
            /// and OnAuthenticated on callback threads.
            /// </summary>
            internal bool Start(TcpClientConnection client)
			{
				if(client == null){
					throw new ArgumentNullException(Lookup.LookupTables.OwnerParamName());
				}
				
				// owner is set before anything can fail, so the catch below can log through it.
				owner = client;

				this.SetState(Connector.Core.Direction.Outgoing);

				try{	
					if(remoteEP.AddressFamily == AddressFamily.InterNetwork){
						socket = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
						// These timeouts apply to synchronous socket calls, not to BeginConnect.
						socket.ReceiveTimeout = owner.timeout;
						socket.SendTimeout    = owner.timeout;
					}
					else if(remoteEP.AddressFamily == AddressFamily.InterNetworkV6){
						socket = new Socket(AddressFamily.InterNetworkV6,SocketType.Stream,ProtocolType.Tcp);
						socket.ReceiveTimeout = owner.timeout;
						socket.SendTimeout    = owner.timeout;
					}
					// Bind to local end point.(Multi homed servers)
					if(localEP != null){
						socket.Bind(localEP);
					}
									
                    owner.LogEvent(Lookup.LookupTables.StringAt1029() + remoteEP.ToString() + Lookup.LookupTables.StringAt1030());
					socket.BeginConnect(remoteEP,new AsyncCallback(OnConnected),null);                  
				}
				catch(Exception x){
					// A synchronous failure ends in Both with started still false, so Completed is
					// not raised and Start returns false.
					lastError   = x;
					this.CloseConnection();
				
					if(owner != null){
						owner.LogError(Lookup.LookupTables.GetString471() + x.Message,x);
					}

					this.SetState(Connector.Core.Direction.Both);

					return false;
				}	
			
				// started and the return value are decided under the same lock that SetState uses.
				// Completion is therefore reported either by the event or by the return value,
				// exactly once.
				lock(lockObject){
					started = true;

                    return state == Connector.Core.Direction.Outgoing;
				}
			}

            private void SetState(Connector.Core.Direction newState)
			{
                // After Dispose, state changes are ignored.
                if(state == Connector.Core.Direction.None){
					return;
				}
				
				lock(lockObject){
					state = newState;

                    if(state == Connector.Core.Direction.Both && started){
						RaiseCompleted();
					}
				}
			}

            private void OnConnected(IAsyncResult ar)
			{
				try{
					socket.EndConnect(ar);
					
                    owner.LogEvent(Lookup.LookupTables.StringAt1031() + socket.LocalEndPoint.ToString() + Lookup.LookupTables.StringAt1032() + socket.RemoteEndPoint.ToString() + Lookup.LookupTables.ConnectedSuffixText());

                    #region Connect

					if(useSsl){
						owner.LogEvent(Lookup.LookupTables.StringAt1033());
                        // NetworkStream owns the socket and the SslStream does not leave it open,
                        // so disposing stream also closes the socket. The certificate is checked
                        // with this operation's validator, not the owner's CertificateValidator
                        // property.
                        this.stream = new SslStream(new NetworkStream(socket,true),false,this.ValidateCertificate);
						((SslStream)stream).BeginAuthenticateAsClient(owner.TargetHost(remoteEP),new AsyncCallback(OnAuthenticated),null);
					}
                    else{
						// Same ownership without TLS: disposing stream closes the socket.
						stream = new NetworkStream(socket,true);

						this.OnConnectionReady();
					}
					
					#endregion
				}
				catch(Exception x){
					// Any failure, including a rejected certificate or failed handshake, is
					// stored, the connection is closed and the operation completes with that
					// error.
					lastError = x;

					this.CloseConnection();

					if(owner != null){
						owner.LogError(Lookup.LookupTables.GetString471() + x.Message,x);
					}
					this.SetState(Connector.Core.Direction.Both);
				}
			}
		
            private void OnAuthenticated(IAsyncResult ar)
			{
				try{
					((SslStream)stream).EndAuthenticateAsClient(ar);
					owner.LogEvent(string.Format(Lookup.LookupTables.StringAt1034(),((SslStream)stream).SslProtocol));
					
					this.OnConnectionReady();
				}
				catch(Exception x){
					lastError = x;

					this.CloseConnection();

					if(owner != null){
						owner.LogError(Lookup.LookupTables.GetString471() + x.Message,x);
					}
					this.SetState(Connector.Core.Direction.Both);
				}
			}
			
            // Default server TLS certificate validation
            private bool ValidateCertificate(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors sslPolicyErrors)
		    {
                // We have external cert. validator, use it to validate the cert.
			    if(certificateValidator != null){
				    return certificateValidator(sender,certificate,chain,sslPolicyErrors);
			    }
			
                // Accept only certificates without errors.
                if(sslPolicyErrors == SslPolicyErrors.None){
                    return true;
                }

                // Do not allow this client to communicate with unauthenticated servers.
			    return false;
            }

			
			private void CloseConnection()
			{
				try{
					if(stream != null){
						stream.Dispose();
					}
					if(socket != null){
						socket.Close();
					}
                }
                catch{
                    // We don't need to check errors here
                }
			}

			
			private void OnConnectionReady()
			{
				// Owner fields are filled before RunCallback, so OnBeforeCallback in a derived
				// class sees a connected session.
				owner.isConnected   	  = true;
				// A new GUID for every connection, returned as ConnectionId.
				owner.connectionId   = Guid.NewGuid().ToString();
				// Local time, not UTC.
				owner.connectedAt   = DateTime.Now; 
				owner.localEndPoint = (System.Net.IPEndPoint)socket.LocalEndPoint;
				owner.remoteEndPoint = (System.Net.IPEndPoint)socket.RemoteEndPoint;
				owner.tcpStream = new App.MailRules.ForwardingStream(stream,true);			
				// Text written and read through this wrapper uses UTF-8.
				owner.tcpStream.Encoding = System.Text.Encoding.UTF8;
				
				owner.RunCallback(new TcpClientConnection.CallbackDelegate(OnCallbackDone));
			}

			
			private void OnCallbackDone(Exception x)
			{
				// x is null on success. Setting Both raises Completed, which releases a waiting
				// connect. A failed post-processing step closes the connection again, so the
				// failed connect leaves the client unconnected.
				lastError   = x;
				if(x != null && owner != null && owner.isConnected){
					owner.Close();
				}

				this.SetState(Connector.Core.Direction.Both);
			}

			#endregion
			
			
			#region Properties Implementation
			
			/// <summary>
            /// Gets current atom processing state.
			/// </summary>
			public Connector.Core.Direction GetDirection()
			{
				return state;
			}
			
			/// <summary>
            /// Gets error happened while processing this session. Returns null if no error happened.
			/// </summary>
            /// <exception cref="InvalidOperationException">Is raised when session processing has not completed yet.</exception>
            public Exception GetLastError()
			{
                // GetLastError, Socket and Stream are valid only after completion and before
                // disposal.
                if(state == Connector.Core.Direction.None){
					throw new ObjectDisposedException(this.GetType().Name);
				}
				if(state != Connector.Core.Direction.Both){
                    throw new InvalidOperationException(Lookup.LookupTables.StringAt772());
				}

				return lastError;
			}
			
			/// <summary>
            /// Gets client communiction socket.
			/// </summary>
            public Socket Socket
			{
				get{
	                if(state == Connector.Core.Direction.None){
						throw new ObjectDisposedException(this.GetType().Name);
					}
					if(state != Connector.Core.Direction.Both){
						throw new InvalidOperationException(Lookup.LookupTables.StringAt841());
					}
					// Socket and Stream throw the stored error rather than hand out a failed
					// connection.
					if(lastError != null){
						throw lastError;
					}

					return socket;
				}
			}

			/// <summary>
            /// Gets client input/output stream.
			/// </summary>
            public System.IO.Stream Stream
			{
				get{
	                if(state == Connector.Core.Direction.None){
						throw new ObjectDisposedException(this.GetType().Name);
					}
					if(state != Connector.Core.Direction.Both){
	                    throw new InvalidOperationException(Lookup.LookupTables.StringAt1035());
					}
					if(lastError != null){
						throw lastError;
					}

					return stream;
				}
			}

            /// <summary>
			/// Is raised when this session has completed.
			/// </summary>
            public event EventHandler<Connector.Core.ValueEventArgs<ConnectOperation>> Completed = null;

			#endregion
			

			#region Event handlers
            

            private void RaiseCompleted()
            {
                // Called from SetState while lockObject is held, on the thread that completed the
                // operation, which can be a socket callback thread.
                if (Completed != null) {
                    Completed(this, new Connector.Core.ValueEventArgs<ConnectOperation>(this));
                }
            }
            #endregion
        }
        
        /// <summary>
        /// Asynchronous TLS handshake operation.
        /// </summary>
        protected class SslAuthOperation : IDisposable, Connector.Core.IStatusReporter
        {
			#region Members
			
			private object        lockObject       = new object();
			private Connector.Core.Direction state;
			private Exception     lastError       = null;
			private RemoteCertificateValidationCallback certificateValidator = null;
            
			private TcpClientConnection	      owner		  = null;

			private SslStream     sslStream     = null;

			private bool          started     = false;

			#endregion

			
			#region Constructor

			/// <summary>
            /// Default constructor.
			/// </summary>
			/// <param name="certificateValidator">TLS certificate validation callback.</param>
            public SslAuthOperation(RemoteCertificateValidationCallback certificateValidator)
			{
				this.certificateValidator = certificateValidator; 
			}

			#endregion
			
			
			#region Destructor
			
			/// <summary>
			/// Cleans up any resources being used.
			/// </summary>
			public void Dispose()
			{
                // Calling this more than once does nothing after the first time, as in
                // ConnectOperation. The owner and its stream are left untouched.
                if(state == Connector.Core.Direction.None){
					return;
				}
				
                this.SetState(Connector.Core.Direction.None);
			
				lastError = null;
				certificateValidator = null;
                sslStream = null;
                Completed = null;
            }
            #endregion
            

			#region Atom methods
			
            internal bool Start(TcpClientConnection client)
			{
				if(client == null){
					throw new ArgumentNullException(Lookup.LookupTables.OwnerParamName());
				}
				
				owner = client;
				this.SetState(Connector.Core.Direction.Outgoing);
				
				try{					
					// leaveInnerStreamOpen is false, so from here the SslStream owns the source
					// stream.
					sslStream = new SslStream(owner.tcpStream.SourceStream,false,ValidateCertificate);
					sslStream.BeginAuthenticateAsClient(owner.TargetHost(),new AsyncCallback(OnAuthenticated),null);
				}
				catch(Exception x){
					lastError = x;

					// A synchronous failure leaves tcpStream and isSecure unchanged. Start returns
					// false and Completed is not raised.
					this.SetState(Connector.Core.Direction.Both);
				}	
			
				lock(lockObject){
					started = true;

                    return state == Connector.Core.Direction.Outgoing;
				}
			}


			private void SetState(Connector.Core.Direction newState)
			{
                if(state == Connector.Core.Direction.None){
					return;
				}
				
				lock(lockObject){
					state = newState;

                    if(state == Connector.Core.Direction.Both && started){
						this.RaiseCompleted();
					}
				}
			}

			// Default server TLS certificate validation
			private bool ValidateCertificate(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors sslPolicyErrors)
			{
			    // We have external cert. validator, use it to validate the cert.
				if(certificateValidator != null){
					return certificateValidator(sender,certificate,chain,sslPolicyErrors);
				}
				
				// Accept only certificates without errors.
                if(sslPolicyErrors == SslPolicyErrors.None){
                    return true;
                }

                // Do not allow this client to communicate with unauthenticated servers.
				return false;
			}
			
            private void OnAuthenticated(IAsyncResult ar)
            {
                try{
					sslStream.EndAuthenticateAsClient(ar);
					// The old wrapper must not close the source stream that the SslStream now
					// owns.
					owner.tcpStream.IsOwner = false;						
					owner.tcpStream.Dispose();					
					owner.isSecure = true;
					owner.tcpStream	  = new App.MailRules.ForwardingStream(sslStream,true);
				}
				catch(Exception x){
					// On failure the plain stream stays in place and isSecure stays false. The
					// error is reported through GetLastError.
					lastError = x;
				}
			
				// Reached on success and failure alike.
				this.SetState(Connector.Core.Direction.Both);
			}
			
			#endregion
			
			
			#region Properties Implementation
			
            /// <summary>
            /// Gets current atom processing state.
			/// </summary>
			public Connector.Core.Direction GetDirection()
			{
				return state;
			}

            #endregion
            
			
			#region Public Methods Implementation
			
			/// <summary>
            /// Gets error happened while processing this session. Returns null if no error happened.
			/// </summary>
            /// <exception cref="InvalidOperationException">Is raised when session processing has not completed yet.</exception>
            public Exception GetLastError()
			{
                if(state == Connector.Core.Direction.None){
					throw new ObjectDisposedException(this.GetType().Name);
				}
				if(state != Connector.Core.Direction.Both){
                    throw new InvalidOperationException(Lookup.LookupTables.StringAt772());
				}

				return lastError;
			}
            #endregion
            
			/// <summary>
			/// Is raised when this session has completed.
			/// </summary>
            public event EventHandler<Connector.Core.ValueEventArgs<SslAuthOperation>> Completed = null;

			#region Event handlers

            /// <summary>
			/// Raises Completed event.
			/// </summary>
            private void RaiseCompleted()
			{
				if(Completed != null){
					Completed(this,new Connector.Core.ValueEventArgs<SslAuthOperation>(this));
				}
            }
            #endregion
        }

        /// <summary>
        /// Signals when a connect operation has completed.
        /// </summary>
        private sealed class ConnectWaiter
        {
            /// <summary>
            /// Assigned before the operation starts, because OnCompleted relies on it being set.
            /// </summary>
            public ManualResetEvent Done;

            internal void OnCompleted(object sender,Connector.Core.ValueEventArgs<TcpClientConnection.ConnectOperation> e)
            {
                Done.Set();
            }
        }
        
		#region Delegates

        /// <summary>
        /// Delegate what is used to connect to a host asynchronously.
        /// </summary>
        /// <param name="host">Server DNS name or IP.</param>
        /// <param name="port">Server port number.</param>
        /// <param name="useSsl">Specifies if SSL connection is used.</param>
        private delegate void ConnectHostDelegate(string host,int port,bool useSsl);
			
		///<summary>
		/// Delegate what is used to disconnect asynchronously.
		///</summary>
        private delegate void DisconnectDelegate();
			
		///<summary>
		/// Delegate what is used to report the post processing result.
		///</summary>
        protected delegate void CallbackDelegate(System.Exception x);

        /// <summary>
        /// Delegate what is used to connect to end points asynchronously.
        /// </summary>
        /// <param name="localEP">Local IP end point.</param>
        /// <param name="remoteEP">Remote IP end poind.</param>
        /// <param name="useSsl">Specifies if SSL connection is used.</param>
        private delegate void ConnectEndpointsDelegate(System.Net.IPEndPoint localEP,System.Net.IPEndPoint remoteEP,bool useSsl);

		#endregion
    }
}
