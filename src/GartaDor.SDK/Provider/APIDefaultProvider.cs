/*
 * Sends the dog licence calls to a licence server and returns their replies. Most call methods
 * build a request object, set its version and content model where needed, then create a new
 * DefaultAopClient with the provider's app ID, keys, format, charset and sign type, and execute
 * the request. The two-argument constructor picks protocol version "2.0" and a freshly made AES
 * key; the obsolete no-argument constructor reverts to "1.0". The 2.0 variants and the
 * access-token, clear-identity and status calls also pass the app secret. BindUrl changes the base
 * URL that all later calls use.
 */
using GartaDor.SDK.Entitys;
using GartaDor.SDK.Util;
using System;
using System.Web;

namespace GartaDor.SDK.Provider
{
	public class APIDefaultProvider : IAPIProvider
	{
		/// <summary>
		/// Set only through BindUrl; while it is null, the getter's fallback chain applies.
		/// </summary>
		private string serviceUrl;

		public string ServiceUrl
		{
			get
			{
				// Until BindUrl is called, every request goes to the licence server set at start
				// (AppInfo:DogClient:HostUrl, handed to the licence client's Launcher), else to this
				// default base URL; the value must end with a slash because API paths are appended directly.
				return serviceUrl ?? JalviTec.DogClient.Launcher.Configuration?.HostUrl ?? "http://license.vendor.example/api/";
			}
			// Private, so the URL changes only through BindUrl.
			private set
			{
				serviceUrl = value;
			}
		}

		/// <summary>
		/// 该构造方法将作废,请使用一个新的参构造
		/// </summary>

		[Obsolete("仅针对API接口为1.0的有效")]
		public APIDefaultProvider() : this("YOUR_APP_ID", "")
		{
			// Runs after the chained two-argument constructor has set version "2.0" and generated
			// an AES key. The instance therefore ends on "1.0" but keeps that generated key.
			version = "1.0";
		}

		/// <summary>
		/// Reads the app ID and secret from the configuration; a null apiConfig throws a
		/// NullReferenceException before the chained constructor runs.
		/// </summary>
		public APIDefaultProvider(IApiConfiguration apiConfig) : this(apiConfig.AppID, apiConfig.AppSecret)
		{
		}

		private string charset = "utf-8";
		private string format = "json";
		private string sign_type = "RSA2";
		/// <summary>
		/// Replaced by Encrypt.CreateKey() in the two-argument constructor, which every constructor
		/// runs, so the initial value here is always overwritten.
		/// </summary>
		private string client_Aes = "YOUR_AES_KEY";
		private string client_private_key = "YOUR_CLIENT_PRIVATE_KEY";
		/// <summary>
		/// Passed to every client as the server public key.
		/// </summary>
		private string server_public_key = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAsy3Nj4qCsJNafLQh2UMRoQ4o+BYmwyetkn2VM2utK8P30LEDIT3Z1MVTVaPrjsyV34OxWimi3j/GRqnwzLXhZ6bn/eyhLD6EJFfUv6raeKA/m2tCOVnFJscf61JsJfRKKRHNELPOr2zhk1TpcVqXN7ZuGd+as4SVmbCKUWvlApza9Yi+9DBw3pWaXN9qNWVSu6Ztawb2wa+IBuKsbC5dnJijqUGIvM2JK3UTByeQX8dyAHZL6I2cg+5vEPHzS5zgjK0Bhuh9eFIPffp0iEgA+BGH3aYaSZnGKe8GhTEY3OpS9RZchnJG1AXN81ll4CL70urx/YdNKTDQRnLi5e6ELQIDAQAB";
		private string appID = "YOUR_APP_ID";
		private string appSecret = "";
		/// <summary>
		/// Set by the constructors: "2.0" by the two-argument one, then "1.0" again in the obsolete
		/// one. Every client receives it as the protocol version, which is separate from each
		/// request's own API version.
		/// </summary>
		private string version = "1.0";

		public APIDefaultProvider(string appId, string appSecret)
		{
			appID = appId;
			this.appSecret = appSecret;
			version = "2.0";
			// Each provider instance gets its own key from Encrypt.CreateKey.
			this.client_Aes = Encrypt.CreateKey();
		}

		/// <summary>
		/// Replaces the base URL for all later calls on this instance and returns the same string.
		/// Passing null restores the getter's fallback.
		/// </summary>
		public string BindUrl(string url)
		{
			this.ServiceUrl = url;
			return url;
		}

		/// <summary>
		/// Posts an empty form to Dogs/IsTest/ under the base URL and returns the reply parsed as
		/// an int. A non-numeric reply or any exception gives 0; for example, a reply of "1"
		/// returns 1, while "yes" or a timeout returns 0.
		/// </summary>
		public int IsTest()
		{
			try
			{
				WebUtils kjWeb = new WebUtils();
				kjWeb.Timeout = 60000;
				string url = string.Format("{0}Dogs/IsTest/", this.ServiceUrl) + "?charset=" + charset;
				string vstring = kjWeb.DoPost(url, new ApiDictionary(), charset);
				if (int.TryParse(vstring, out int vcode))
				{
					return vcode;
				}
			}
			catch
			{
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// Asks the server for its date with a ServerDateRequest that has no content model, on a
		/// client built without the app secret. If Execute returns null, reading ServerDate throws.
		/// </summary>
		public string GetServerDate()
		{
			ServerDateRequest req = new ServerDateRequest();
			DefaultAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			aiLangsaiClient.SetTimeout(100000);
			ServerDateEntity kjEntity = aiLangsaiClient.Execute<ServerDateEntity>(req);
			return kjEntity.ServerDate;
		}

		/// <summary>
		/// Returns the reply's AccessToken when Code is 0 and an empty string for any other code,
		/// so callers detect failure by checking for empty.
		/// </summary>
		public string GetAccessToken(AccessToken_Entity entity)
		{
			AccessTokenRequest t = new AccessTokenRequest();
			// Always requests API version "2.0", whatever the provider's own version field holds.
			t.SetApiVersion("2.0");
			t.SetContentModel(entity);
			IAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, "YOUR_AES_KEY");
			AccessTokenResponse response = aiLangsaiClient.Execute<AccessTokenResponse>(t);
			if (response.Code == 0)
			{
				return response.AccessToken;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Version 1.0 verify: the client is built without the app secret, and the reply is
		/// returned as is, with no check of its code.
		/// </summary>
		public DogInfoResponse VerificaDogInfo(DogInfo_VerificaApi_Entity entity)
		{
			VerificaDogRequest t = new VerificaDogRequest();

			t.SetApiVersion("1.0");
			t.SetContentModel(entity);
			IAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return aiLangsaiClient.Execute<DogInfoResponse>(t);
		}

		/// <summary>
		/// Same as VerificaDogInfo, except that the request version is "2.0" and the app secret is
		/// passed to the client.
		/// </summary>
		public DogInfoResponse VerificaDogInfo_20(DogInfo_VerificaApi_Entity entity)
		{
			VerificaDogRequest t = new VerificaDogRequest();

			t.SetApiVersion("2.0");
			t.SetContentModel(entity);
			IAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return aiLangsaiClient.Execute<DogInfoResponse>(t);
		}

		/// <summary>
		/// Version 1.0 activation; like VerificaDogInfo, its client is built without the app
		/// secret.
		/// </summary>
		public DogInfoResponse ActiveDog(DogInfo_ActiveApi_Entity entity)
		{
			ActiveDogRequest t = new ActiveDogRequest();
			t.SetApiVersion("1.0");
			t.SetContentModel(entity);

			IAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			DogInfoResponse response = aiLangsaiClient.Execute<DogInfoResponse>(t);
			return response;
		}

		/// <summary>
		/// Activation with request version "2.0" and the app secret passed to the client; the reply
		/// is returned unchecked.
		/// </summary>
		public DogInfoResponse ActiveDog_V20(DogInfo_ActiveApi_Entity entity)
		{
			ActiveDogRequest t = new ActiveDogRequest();
			t.SetApiVersion("2.0");
			t.SetContentModel(entity);
			IAopClient aiLangsaiClient = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			DogInfoResponse response = aiLangsaiClient.Execute<DogInfoResponse>(t);
			return response;
		}

		/// <summary>
		/// Sets no request version, so the request reports a null API version; the client does
		/// receive the app secret.
		/// </summary>
		public ClearDogIdentity_Response ClearDogIdentity(ClearDogIdentity_API_Entity entity)
		{
			ClearDogIdentity_Request request = new ClearDogIdentity_Request();
			request.SetContentModel(entity);
			IAopClient client = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return client.Execute(request);
		}

		/// <summary>
		/// Sets neither a request version nor the app secret; the UpdateDogInfo_API_Entity becomes
		/// the content model.
		/// </summary>
		public DogInfoResponse UpdateDogInfo(UpdateDogInfo_API_Entity entity)
		{
			UpdateDogInfo_Request request = new UpdateDogInfo_Request();
			request.SetContentModel(entity);
			IAopClient client = new DefaultAopClient(ServiceUrl, appID, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return client.Execute(request);
		}

		/// <summary>
		/// Unlike UpdateDogInfo, sets request version "2.0" and passes the app secret to the
		/// client.
		/// </summary>
		public DogInfoResponse UpdateDogInfo_V20(UpdateDogInfo_API_Entity entity)
		{
			UpdateDogInfo_Request request = new UpdateDogInfo_Request();
			request.SetApiVersion("2.0");
			request.SetContentModel(entity);
			IAopClient client = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return client.Execute(request);
		}

		/// <summary>
		/// Queries a dog's status with the app secret and no request version; the result arrives as
		/// a string in DogInfoStatus_Response.Status.
		/// </summary>
		public DogInfoStatus_Response DogInfoStatus(DogInfoStatus_API_Entity entity)
		{
			DogInfoStatus_Request request = new DogInfoStatus_Request();
			request.SetContentModel(entity);
			IAopClient client = new DefaultAopClient(ServiceUrl, appID, appSecret, client_private_key, format, version, sign_type, server_public_key, charset, client_Aes);
			return client.Execute(request);
		}
	}
}
