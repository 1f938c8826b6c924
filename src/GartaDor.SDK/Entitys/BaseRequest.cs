/*
 * Holds the content model, terminal fields and API version that each request subclass reads and
 * sets.
 */
namespace GartaDor.SDK.Entitys
{
	public abstract class BaseRequest
	{
		protected AopObject contentModel { get; set; }

		protected string terminalType { get; set; }

		protected string terminalInfo { get; set; }

		protected string apiVersion { get; set; }

		public abstract void SetApiVersion(string apiVersion);
	}
}
