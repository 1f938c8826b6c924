/*
 * Gives cache stores debug logging that writes only when the debugging flag passed in at
 * construction is set.
 */
namespace Galbenia.Web.Script.Internal {
	using System.Web;
	using Galbenia.Logging;

	//CacheStoreBase
	internal class CacheStoreBase
	{
		protected bool isDebugging;

		public CacheStoreBase(bool isDebugging) {
			this.isDebugging = isDebugging;
		}

		/// <summary>
		/// Formatting happens only after the debugging check, so nothing is formatted when
		/// debugging is off; isInfo selects the Info or the Warn level.
		/// </summary>
		private void DebugLog(bool isInfo, string format, params object[] args) {
			if (!this.isDebugging) return;
			string log = string.Format(format, args);
			if (isInfo)
				Log.Info(log);
			else
				Log.Warn(log);
		}

		protected void DebugInfo(string format, params object[] args) {
			this.DebugLog(true, format, args);
		}

		protected void DebugWarn(string format, params object[] args) {
			this.DebugLog(false, format, args);
		}
	}
}
