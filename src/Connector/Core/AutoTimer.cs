using System.Timers;

namespace Connector.Core {
	#region class AutoTimer

	/// <summary>
	/// Represents system timer.
	/// </summary>
	public class AutoTimer : Timer {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public AutoTimer() {
		}

		#region Constructor AutoTimer(double)

		/// <summary>
		/// Constructor with interval.
		/// </summary>
		/// <param name="interval">Timer interval.</param>
		public AutoTimer(double interval) : base(interval) {
		}

		#endregion

		#region Constructor AutoTimer(double,bool)

		/// <summary>
		/// Constructor with interval and auto reset.
		/// </summary>
		/// <param name="interval">Timer interval.</param>
		/// <param name="autoReset">Timer should raise Elapsed event repeatedly or only once.</param>
		public AutoTimer(double interval,bool autoReset) : base(interval) {
			// The base constructor takes only the interval, so AutoReset is set afterwards. false
			// raises Elapsed once per Start.
			base.AutoReset = autoReset;
		}

		#endregion
	}

	#endregion

}
