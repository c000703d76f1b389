using System;
using System.Security.Principal;

namespace Connector.Core{	
	/// <summary>
	/// This class is session base for tcp sessions.
	/// </summary>
	public abstract class ConnectionBase : IDisposable
	{		
		#region Members

		#endregion

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ConnectionBase()
		{}

		#region Virtual properties implementation
		
		/// <summary>
		/// Gets if the connection is secure.
		/// </summary>
		public virtual bool IsSecure
		{
			get{
				return false;
			}
		}

		/// <summary>
		/// Gets if this session is authenticated and user has logged on.
		/// </summary>
		public bool HasIdentity
		{
			get{
				// This follows Identity, so it stays false unless a derived class overrides
				// Identity.
				return this.Identity != null;
			}
		}

		/// <summary>
		/// Gets generic identity of the current session.
		/// </summary>
		public virtual GenericIdentity Identity
		{
			get{
				return null;
			}
		}

		#endregion

		#region Abstract methods
		
		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		public abstract void Dispose();

		/// <summary>
		/// Disconnects remote side.
		/// </summary>
		public abstract void Disconnect();

		#endregion
		
		#region Abstract properties implementation

		/// <summary>
		/// Gets if client is connected.
		/// </summary>
		public abstract bool IsConnected
		{
			get;
		}

		/// <summary>
		/// Gets session ID.
		/// </summary>
		public abstract string ConnectionId
		{
			get;
		}

		/// <summary>
		/// Gets time when client connected.
		/// </summary>
		public abstract System.DateTime ConnectedAt
		{
			get;
		}

		/// <summary>
		/// Gets last time when there was some communication in this session.
		/// </summary>
		public abstract System.DateTime LastActivity
		{
			get;
		}

        /// <summary>
		/// Gets local IP end point.
		/// </summary>
		public abstract System.Net.IPEndPoint LocalEndPoint
		{
			get;
		}

        /// <summary>
		/// Gets remote IP end point.
		/// </summary>
		public abstract System.Net.IPEndPoint RemoteEndPoint
		{
			get;
		}

		/// <summary>
		/// Gets stream which can be used to get/send data.
		/// </summary>
		public abstract global::App.MailRules.ForwardingStream Stream
		{
			get;
		}

		#endregion
	}

	/// <summary>
	/// This class handles basic functionality for tcp sessions list.
	/// </summary>
	public class ConnectionRegistry<T0> where T0 : ConnectionBase
	{
        #region Members
        
        /// <summary>
        /// Both maps are guarded by locking sessions. Counts are keyed by address text only, so
        /// connections from one IP on different ports share a count.
        /// </summary>
        private System.Collections.Generic.Dictionary<string,T0> sessions  = null;
		private System.Collections.Generic.Dictionary<string,long> connectionsPerAddress = null;

		#endregion
		
		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		internal ConnectionRegistry()
		{
			// Sessions are keyed by ConnectionId, so each registered session needs a distinct ID.
			sessions  = new System.Collections.Generic.Dictionary<string,T0>();
			connectionsPerAddress = new System.Collections.Generic.Dictionary<string,long>();
		}

		#endregion


		#region Internal methods
		
		/// <summary>
		/// Adds specified session to the sessions list.
		/// </summary>
		/// <param name="session">Session to add.</param>
		internal void Register(T0 session)
		{
			if(session == null){
				throw new ArgumentNullException(Lookup.LookupTables.SessionParamName());
			}
			
			lock(sessions){
				// Add throws on a duplicate ConnectionId before any counting happens, so the
				// counts stay unchanged.
				sessions.Add(session.ConnectionId,session);
                
                // Only sessions that are connected and have a remote end point are counted.
                if(session.IsConnected && session.RemoteEndPoint != null){
                    if(connectionsPerAddress.ContainsKey(session.RemoteEndPoint.Address.ToString())){
						connectionsPerAddress[session.RemoteEndPoint.Address.ToString()]++;
					}
					else{
						connectionsPerAddress.Add(session.RemoteEndPoint.Address.ToString(),1);
					}
				}
			}
		}

		/// <summary>
        /// Removes session from sesions list. If session is not member of this collection, no action is taken.
		/// </summary>
		/// <param name="session">Session to remove.</param>
		internal void Unregister(T0 session)
		{ 
			if(session == null){
				throw new ArgumentNullException(Lookup.LookupTables.SessionParamName());
			}
				
			lock(sessions){
				// Removing an ID that is not present does nothing.
				sessions.Remove(session.ConnectionId);
			
                // The count drops only for a session that is still connected. The entry is removed
                // at zero, so the map holds positive counts only.
                if(session.IsConnected && connectionsPerAddress.ContainsKey(session.RemoteEndPoint.Address.ToString())){
                    connectionsPerAddress[session.RemoteEndPoint.Address.ToString()]--;
                    if(connectionsPerAddress[session.RemoteEndPoint.Address.ToString()] == 0){
                        connectionsPerAddress.Remove(session.RemoteEndPoint.Address.ToString());
                    }
                }
            }
        }

		/// <summary>
		/// Removes all sesions from sessios list.
		/// </summary>
		internal void Clear()
		{
            lock(sessions){
                sessions.Clear();
                connectionsPerAddress.Clear();
            }
		}

		#endregion
		
		#region Properties Implementation
		
		/// <summary>
		/// Gets all sessions.
		/// </summary>
		public T0[] ToArray()
		{
			lock(sessions){
				// The copy is made under the lock so callers can walk it while sessions change.
				T0[] ret = new T0[sessions.Count];
				sessions.Values.CopyTo(ret,0);
				return ret;
			}
		}
		
		/// <summary>
		/// Gets specified client is connected how many times.
		/// </summary>
		/// <param name="ip">IP address what to check.</param>
		/// <returns>Returns number of connections from the specified address.</returns>
		public long GetConnectionCount(System.Net.IPAddress ip)
		{
			if(ip == null){
				throw new ArgumentNullException(Lookup.LookupTables.AddressParamName());
			}
			
			long count = 0;
			// TryGetValue leaves c at 0 for an address with no counted connection.
			lock(sessions){
				connectionsPerAddress.TryGetValue(ip.ToString(),out count);
			}

			return count;
		}
		
		/// <summary>
		/// Gets number of sessions in collection.
		/// </summary>
		public int Count
		{
			get{
				return sessions.Count;
			}
		}

		///<summary>
		/// Gets a session with the specified ID.
		///</summary>
		/// <param name="sessionID">SessionId of the session for which to filter. </param>
		public T0 this[string sessionID]
		{
			get{
				// An unknown ID throws KeyNotFoundException.
				lock(sessions){
					return sessions[sessionID];
				}
			}
		}

		#endregion

		
	}
}
