using System;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Galbenia.Web.Script;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders
{
	/// <summary>
	/// 短信供应商接口
	/// </summary>
	public abstract class SmsProvider:ISmsProvider
	{
		/// <summary>
		/// 短信供应商类型
		/// </summary>
		public abstract int Type { get; }
		/// <summary>
		/// 测试连接
		/// </summary>
		/// <param name="account"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public abstract bool TestConnection(string account, string password);
		/// <summary>
		/// 获取用户ApiKey
		/// </summary>
		/// <param name="account"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public abstract string GetApiKey(string account,string password);
		/// <summary>
		/// 获取充值地址
		/// </summary>
		/// <param name="account"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public abstract string GetChargeOnlineUrl(string account, string password);
		/// <summary>
		/// 获取注册地址
		/// </summary>
		/// <returns></returns>
		public abstract string GetRegisterOnlineUrl();
		/// <summary>
		/// 获取客服地址
		/// </summary>
		/// <returns></returns>
		public abstract string GetCustomerServiceOnlineUrl();
		/// <summary>
		/// 获取账户信息
		/// </summary>
		/// <param name="apiKey"></param>
		/// <returns></returns>
		public abstract IHashObject GetAccountInfo(string apiKey);

		/// <summary>
		/// 用户发送记录
		/// </summary>
		/// <param name="account"></param>
		/// <param name="content"></param>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public abstract DataTable QuerySendRecords(string account,string content,DateTime startDate , DateTime endDate);
		
		/// <summary>
		/// 发送新的请求到远程主机
		/// </summary>
		/// <param name="remoteUri">远程主机的链接地址</param>
		/// <param name="content">请求内容</param>
		/// <param name="contentEndcoding">内容编码格式</param>
		/// <returns>以字符串形式返回的响应结果</returns>
		protected virtual string GetContentFromRemote(string remoteUri, string content, Encoding contentEndcoding)
		{
			var data = contentEndcoding.GetBytes(content);
			
			var webRequest = (HttpWebRequest)HttpWebRequest.Create(new Uri(remoteUri));
			webRequest.Method = "POST";
			webRequest.ContentType = "application/x-www-form-urlencoded";
			webRequest.ContentLength = data.Length;

			using (Stream requestStream = webRequest.GetRequestStream())
			{
				requestStream.Write(data, 0, data.Length);
				requestStream.Close();
			}
			StreamReader streamReader = new StreamReader(((HttpWebResponse)webRequest.GetResponse()).GetResponseStream(), contentEndcoding);
			return streamReader.ReadToEnd();
		}
	}
}
