/*
 * Wraps another IAsyncResult so that callers see their own user state and callback, while the wait
 * handle and completion flags are read from an inner result. The sender, delegate, callback and
 * state are fixed in the constructor. The inner result is attached later through SetInnerResult.
 */
using System;
using System.Threading;
using Lookup;
namespace Connector.Core {
	#region internal class AsyncOperationResult

	/// <summary>
	/// This class implements IAsyncResult.
	/// </summary>
	internal class AsyncOperationResult : IAsyncResult {
		#region Fields Init

		private object sender;
		private Delegate asyncDelegate;
		private AsyncCallback callback;
		private object userState;
		/// <summary>
		/// Stays null until SetInnerResult runs, so reading AsyncWaitHandle, CompletedSynchronously
		/// or IsCompleted before then throws NullReferenceException.
		/// </summary>
		private IAsyncResult innerResult;
		/// <summary>
		/// Only stored here; it changes solely through SetEndCalled.
		/// </summary>
		private bool endCalled = false;
		
		#endregion


		#region Constructor

		public AsyncOperationResult(object sender,Delegate asyncMethod,AsyncCallback callback,object userData) {
			this.sender = sender;
			asyncDelegate = asyncMethod;
			this.callback = callback;
			userState = userData;
		}
		#endregion
		#region Properties Implementation

		public object AsyncState {
			get {
				return userState;
			}
		}

		public WaitHandle AsyncWaitHandle {
			get {
				return innerResult.AsyncWaitHandle;
			}
		}

		public bool CompletedSynchronously {
			get {
				return innerResult.CompletedSynchronously;
			}
		}

		public bool IsCompleted {
			get {
				return innerResult.IsCompleted;
			}
		}

		#endregion
		#region Accessors

		/// <summary>
		/// Returns the sender from the constructor.
		/// </summary>
		public object GetSender() {
			return sender;
		}

		public Delegate GetDelegate() {
			return asyncDelegate;
		}

		public IAsyncResult GetInnerResult() {
			return innerResult;
		}

		public bool GetEndCalled() {
			return endCalled;
		}

		public void SetEndCalled(bool value) {
			endCalled = value;
		}

		#endregion


		#region Methods

		public void SetInnerResult(IAsyncResult ar) {
			// A null inner result is rejected, so the forwarding properties always have a target
			// once this has been called.
			if(ar == null){
				throw new ArgumentNullException(LookupTables.x());
			}

			innerResult = ar;
		}

		public void InvokeCallback(IAsyncResult ar) {
			if(callback != null){
				// The callback gets this wrapper rather than ar, so its AsyncState is the
				// constructor's userData; ar itself is ignored.
				callback(this);
			}
		}

		#endregion
	}
	#endregion
}
