/*
 * Describes the Dogs.IsExists call on top of WLTBaseRequest, overriding only the API name and the
 * version setter.
 */
using GartaDor.SDK.Entitys.WLT;
using Newtonsoft.Json;

namespace GartaDor.SDK.Entitys
{
	public class IsExists_Request : WLTBaseRequest, IAopRequest<IsExists_Response>
	{
		public override string GetApiName()
		{
			return "Dogs.IsExists";
		}

		public override void SetApiVersion(string apiVersion)
        {
			this.apiVersion = apiVersion;
		}
	}
}
