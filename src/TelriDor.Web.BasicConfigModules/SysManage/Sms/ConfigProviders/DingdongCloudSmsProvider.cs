/*
 * Talks to a remote SMS service over form-encoded HTTP POSTs sent through the base class's
 * GetContentFromRemote, and turns its replies into an API key, a top-up link, account totals or a
 * table of send records. Calls that take an account and password first trade them for an API key
 * via GetApiKey, and later requests pass that key instead. GetApiKey, GetChargeOnlineUrl and
 * QuerySendRecords log and rethrow only WebException, so parse failures and other exceptions reach
 * the caller unlogged. TestConnection is different: it turns any failure into false.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Net;
using System.Text;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders
{
	/// <summary>
	/// 顶顶客短信平台
	/// </summary>
	public class DingdongCloudSmsProvider:SmsProvider
	{
		public override int Type
		{
			get
			{
				// Type 1 is the key that SmsProviderFactory.CreateSmsProvider matches on. It must
				// stay in step with the id offered in SmsConfig and with the SmsProviderType
				// constant in SmsSendInfoViewer.
				return 1;
			}
		}

		public override string GetApiKey(string account,string password)
		{
			try
			{
				var json = GetContentFromRemote("http://203.0.113.10/T3/sms/getapikey", string.Format("account={0}&pwd={1}", WebUtility.UrlEncode(account), WebUtility.UrlEncode(password)), Encoding.UTF8);
				var jsonObj = (JObject)JsonConvert.DeserializeObject(json);

				if (jsonObj == null)
				{
					throw new Exception("获取ApiKey失败!");
				}
				// If the reply has no "result" member, this indexer gives null and the ToString
				// call throws. That exception is not a WebException, so it is not logged here. The
				// Replace below strips any double quotes left in the token text.
				var apiKey = jsonObj["result"].ToString();
				if (string.IsNullOrEmpty(apiKey))
				{
					throw new Exception("获取ApiKey失败!");
				}

				return apiKey.Replace("\"", "");
			}
			catch (WebException ex)
			{
				LogWrite.Exception(ex);
				throw ex;
			}
		}

		public override string GetChargeOnlineUrl(string account , string password)
		{
			try
			{
				// A fresh API key is fetched on every call, so each call makes two remote round
				// trips.
				var apiKey = GetApiKey(account, password);
				var json = GetContentFromRemote("http://api.dingdongcloud.com/T3/sms/getuser", string.Format("apikey={0}", WebUtility.UrlEncode(apiKey)), Encoding.UTF8);
				var jsonObj = (JObject)JsonConvert.DeserializeObject(json);

				if(jsonObj == null)
				{
					throw new Exception("获取充值地址失败!");
				}
				var gjpPayUrl = jsonObj["result"]["gjpPayUrl"].ToString();
				if(string.IsNullOrEmpty(gjpPayUrl))
				{
					throw new Exception("获取充值地址失败!");
				}

				return gjpPayUrl.Replace("\"", "");
			}
			catch (WebException ex)
			{
				LogWrite.Exception(ex);
				throw ex;
			}
		}

		public override string GetRegisterOnlineUrl()
		{
			return "http://agent.dingdongcloud.com/gjp/gjpRegister";
		}

		public override string GetCustomerServiceOnlineUrl()
		{
			return "http://wpa.qq.com/msgrd?v=3&uin=100000000&site=qq&menu=yes";
		}

		public override bool TestConnection(string account, string password)
		{
			try
			{
				var apiKey = GetApiKey(account, password);
				// Any exception, including a failed key lookup or a reply that is not a JSON
				// object, gives false instead of propagating.
				return !String.IsNullOrEmpty(apiKey);
			}
			catch
			{
				return false;
			}
		}

		public override IHashObject GetAccountInfo(string apiKey)
		{
			try
			{
				var str = GetContentFromRemote("http://203.0.113.10/T3/sms/getuser", string.Format("apikey={0}", WebUtility.UrlEncode(apiKey)), Encoding.UTF8);
				// The reply is read as flat text rather than as JSON: the pair ]} and all braces
				// and quotes are removed, and the rest is split on commas. A segment such as
				// useTotal:3 gives the key useTotal and the value 3, which is stored under the
				// lowercase name "usetotal" that SmsConfig reads.
				var arr = str.Replace("]}", "").Replace("{", "").Replace("}", "").Replace("\"", "").Split(',');
				var hashObj = new HashObject();
				for (int j = 1; j <= arr.Length; j++)
				{
					if (arr[j - 1].Split(':')[0] == "balance")
					{
						hashObj["balance"] = arr[j - 1].Split(':')[1];
					}
					else if (arr[j - 1].Split(':')[0] == "useTotal")
					{
						hashObj["usetotal"] = arr[j - 1].Split(':')[1];
					}
				}
				return hashObj;
			}
			catch (WebException ex)
			{
				// A network failure gives an empty object, so callers see no balance instead of an
				// error.
				LogWrite.Exception(ex);
				return new HashObject();
			}
		}

		public override DataTable QuerySendRecords(string account , string content , DateTime startDate , DateTime endDate)
		{
			var dataTable = new DataTable();
			dataTable.Columns.Add("sendtime", typeof(string));
			dataTable.Columns.Add("phone", typeof(string));
			dataTable.Columns.Add("nick", typeof(string));
			dataTable.Columns.Add("content", typeof(string));
			dataTable.Columns.Add("state", typeof(string));
			var sb = new StringBuilder();
			// The key comes from UserConfigSetting, not from the arguments, and account is only
			// used as a mobile-number filter.
			sb.AppendFormat("apikey={0}", WebUtility.UrlEncode(UserConfigSetting.ApiKey));
			sb.AppendFormat("&pageSize={0}", "99999999");
			// Ticks since the Unix epoch divided by ten million give whole seconds, and the
			// appended "000" turns them into milliseconds. For example, one second after the epoch
			// in UTC becomes "1000". Any sub-second part is dropped.
			sb.AppendFormat("&startTs={0}", (startDate.ToUniversalTime().Ticks - 621355968000000000L) / 10000000 + "000");
			sb.AppendFormat("&endTs={0}", (endDate.ToUniversalTime().Ticks - 621355968000000000L) / 10000000 + "000");
			if (!string.IsNullOrEmpty(account))
			{
				sb.AppendFormat("&mobile={0}", WebUtility.UrlEncode(account));
			}
			if (!string.IsNullOrEmpty(content))
			{
				sb.AppendFormat("&content={0}", WebUtility.UrlEncode(content));
			}
			try
			{
				var json = GetContentFromRemote("http://203.0.113.10/T3/sms/getsmsrecord", sb.ToString(), System.Text.Encoding.UTF8);
				var jsonObj = (JObject)JsonConvert.DeserializeObject(json);
				if (jsonObj == null)
				{
					return dataTable;
				}
				// A credentials error in the reply gives an empty table, not an exception.
				if (jsonObj["msg"].ToString().Replace("\"", "") == "用户名密码或apikey不正确")
				{
					return dataTable;
				}
				if (jsonObj["result"] == null || jsonObj["result"]["data"] == null)
				{
					return dataTable;
				}
				foreach (var item in jsonObj["result"]["data"])
				{
					var row = dataTable.NewRow();
					row["sendtime"] = ConvertToDateTime(long.Parse(item["submitTs"].ToString().Replace("\"", "")));
					row["phone"] = item["mobile"].ToString().Replace("\"", "");
					row["nick"] = item["nick"].ToString().Replace("\"", "");
					row["content"] = item["content"].ToString().Replace("\"", "");
					// A status of "1" maps to the success text, and any other status value maps to
					// the failure text.
					row["state"] = item["status"].ToString().Replace("\"", "") == "1" ? "发送成功" : "发送失败";
					dataTable.Rows.Add(row);
				}
			}
			catch (WebException ex)
			{
				LogWrite.Exception(ex);
				throw ex;
			}
			return dataTable;
		}

		public string ConvertToDateTime(long time)
		{
			// The input is taken as milliseconds since the Unix epoch in UTC, the same unit sent
			// as startTs and endTs. The result is local time, formatted with the current culture.
			DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime dt = startTime.AddMilliseconds(time).ToLocalTime();
			return dt.ToLocalTime().ToString();
		}
	}
}
