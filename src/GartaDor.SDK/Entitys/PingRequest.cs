/*
 * Describes Dogs.Ping. GetApiVersion always returns "2.0", whatever was passed to SetApiVersion.
 */
namespace GartaDor.SDK.Entitys
{
	public partial class PingRequest : BaseRequest, IAopRequest<PingResponse>
	{
		public string GetApiName()
		{
			return "Dogs.Ping";
		}

		public string GetApiVersion()
		{
			return "2.0";
		}

		public override void SetApiVersion(string apiVersion)
		{
			this.apiVersion = apiVersion;
		}
	}
}
