/*
 * Keeps one shared instance of each SMS provider in a static list and hands it out by its Type
 * value through Default, which the private constructor makes the only factory.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders
{
	/// <summary>
	/// 短信供应商工厂创建类
	/// </summary>
	public class SmsProviderFactory
	{
		protected static readonly List<ISmsProvider> Providers = new List<ISmsProvider>(){ new DingdongCloudSmsProvider()};

		public static readonly SmsProviderFactory Default;

		static SmsProviderFactory()
		{
			Default = new SmsProviderFactory();
		}

		private SmsProviderFactory()
		{
		}
		/// <summary>
		/// 创建短信发送提供程序
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public ISmsProvider CreateSmsProvider(int type)
		{
			// First throws InvalidOperationException when no provider has the requested type, and
			// every caller gets the same instance.
			return Providers.First(item => item.Type == type);
		}
	}
}
