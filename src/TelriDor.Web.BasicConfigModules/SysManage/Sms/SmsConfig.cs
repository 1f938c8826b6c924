/*
 * Backs the SMS settings page: it offers the provider list, loads the stored configuration row
 * with the live balance and usage count added from the provider, and exposes web methods that pass
 * connection tests and link lookups to the provider chosen by its numeric type. SaveConfig gets an
 * API key from the provider before writing anything. It then rewrites the local configuration and
 * registers this database in a shared SysDataDB table. Every provider call goes through
 * SmsProviderFactory, so an unknown type fails there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.Logger;
using TelriDor.Web.Core;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
	/// <summary>
	/// 短信参数设置
	/// </summary>
	public class SmsConfig:DbPage
	{
		/// <summary>
		/// 短信服务供应商创建工厂
		/// </summary>
		protected SmsProviderFactory ProviderFacotry { get; set; }

		public SmsConfig()
		{
			ProviderFacotry = SmsProviderFactory.Default;
		}

		public override void Initialize()
		{
			base.Initialize();

			// The id must equal a provider's Type value, because the page sends it back as smsType
			// to the web methods below.
			Context["SmsProviders"] = new List<object>()
			{
				new { id = 1, name = "顶顶客" }
			};

            Context["Config"] = GetConfig();
        }

		private IHashObject GetConfig()
		{
			var config = DbHelper.SelectFirstRow("SELECT * From SMSConfig ");
		    // When no settings are saved, no remote call is made and the page gets an empty
		    // object.
		    if (config == null)
		    {
		        return new HashObject();
		    }

			var smsType = config.GetValue<int>("smscompany");
			string apiKey = config.GetValue<string>("apikey");

			// This makes a remote request on every page load. A network failure only makes
			// GetAccountInfo return an empty object, but other failures propagate out of
			// Initialize.
			var accountInfo = ProviderFacotry.CreateSmsProvider(smsType).GetAccountInfo(apiKey);
			config["balance"] = accountInfo.GetValue<string>("balance");
			config["usetotal"] = accountInfo.GetValue<string>("usetotal");

			return config;
		}

		/// <summary>
		/// 测试连接
		/// </summary>
		/// <param name="smsType"></param>
		/// <param name="account"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		[WebMethod]
		public bool TestConnection(int smsType , string account , string password)
		{
			return ProviderFacotry.CreateSmsProvider(smsType).TestConnection(account,password);
		}

		/// <summary>
		/// 获取充值地址
		/// </summary>
		/// <param name="smsType"></param>
		/// <param name="account"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetChargeOnlineUrl(int smsType , string account , string password)
		{
			return (ProviderFacotry.CreateSmsProvider(smsType).GetChargeOnlineUrl(account,password));
			
		}

		/// <summary>
		/// 获取注册地址
		/// </summary>
		/// <param name="smsType"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetRegisterOnlineUrl(int smsType)
		{
			return ProviderFacotry.CreateSmsProvider(smsType).GetRegisterOnlineUrl();
		}

		/// <summary>
		/// 获取客服地址
		/// </summary>
		/// <param name="smsType"></param>
		/// <returns></returns>
		[WebMethod]
		public string GetCustomerServiceOnlineUrl(int smsType)
		{
			return ProviderFacotry.CreateSmsProvider(smsType).GetCustomerServiceOnlineUrl();
		}

		/// <summary>
		/// 保存账户信息
		/// </summary>
		/// <param name="userCode"></param>
		/// <param name="password"></param>
		/// <param name="smsType"></param>
		/// <returns></returns>
		[WebMethod]
		public bool SaveConfig(string userCode , string password , int smsType,string smsName)
		{
			var apiKey = string.Empty;
            // TRUNCATE leaves SMSConfig with only the one row inserted here. The apikey entry in
            // Sys_Userconfig is deleted and inserted again, so exactly one such entry remains.
            var sqlStr = @"
                TRUNCATE TABLE SMSConfig
                INSERT INTO SMSConfig(SMSUserCode,SMSUserPassword,SMSCompany,SMSCompanyname,apikey) values(@SMSUserCode,@SMSUserPassword,@SMSCompany,@SMSCompanyname,@apikey) 
                IF  EXISTS(SELECT 1 FROM Sys_Userconfig WHERE ConfigName = 'apikey')
                BEGIN
                    delete from Sys_Userconfig where ConfigName = 'apikey'
	                INSERT INTO Sys_Userconfig(ConfigName,Value,ETypeId,IsAll)VALUES('apikey',@apikey,'','')
                END
                ELSE
                BEGIN
	                INSERT INTO Sys_Userconfig(ConfigName,Value,ETypeId,IsAll)VALUES('apikey',@apikey,'','')
                END
                ";

			try
			{
				// The key is fetched before any SQL runs, so a bad account or a network error
				// returns false and leaves the stored settings untouched. A failure after the
				// first batch also returns false, even though SMSConfig has already been
				// rewritten.
				apiKey = ProviderFacotry.CreateSmsProvider(smsType).GetApiKey(userCode, password);

				DbHelper.AddParameter("SMSUserCode", userCode);
				DbHelper.AddParameter("SMSUserPassword", password);
				DbHelper.AddParameter("SMSCompany", smsType);
				DbHelper.AddParameter("SMSCompanyname", smsName);
				DbHelper.AddParameter("apikey", apiKey);

				DbHelper.ExecuteNonQuerySQL(sqlStr);
				
				// The database name is taken from the session connection string by an exact,
				// case-sensitive match on the key. For example, "Data Source=s;Initial
				// Catalog=Acct01" gives "Acct01". If that key is missing, the name stays empty.
				var connectionArr = ConnectionUtils.GetSessionConnectionString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
				var databaseName = string.Empty;
				foreach (var item in connectionArr)
				{
					var pair = item.Split('=');
					if (pair[0] == "Initial Catalog")
					{
						databaseName = pair[1];
						break;
					}
				}

				var currentDirectory = AppDomain.CurrentDomain.BaseDirectory;

                // The table's columns are read through a select, and the dic column is added when
                // it is missing, because the insert below writes it.
                if (!DbHelper.ExecuteSQL("select * from [SysDataDB].[dbo].UserDataBaseToSendSMS").Columns.Contains("dic"))
				{
					DbHelper.ExecuteNonQuerySQL("ALTER TABLE [SysDataDB]..UserDataBaseToSendSMS ADD dic VARCHAR(800) NULL");
				}
                // This database, key and application directory are registered once, so saving the
                // same triple again inserts nothing. A change to any one of the three adds a new
                // row next to the old one.
                sqlStr = @"
                IF NOT EXISTS (SELECT 1 FROM   [SysDataDB].[dbo].UserDataBaseToSendSMS WHERE  dataname = @dataname AND  apikey = @apikey AND dic=@dic)  
                INSERT INTO [SysDataDB].[dbo].UserDataBaseToSendSMS(dataname,apikey,dic) values(@dataname,@apikey,@dic)";
				
				DbHelper.AddParameter("dataname", databaseName);
				DbHelper.AddParameter("apikey", apiKey);
				DbHelper.AddParameter("dic", currentDirectory);

				DbHelper.ExecuteNonQuerySQL(sqlStr);
			}
			catch (Exception ex)
			{
				LogWrite.Exception(ex);
				return false;
			}
			return true;
		}
	}

	
}
