/*
 * Abstracts an SMS provider identified by an integer Type: it tests account credentials, returns
 * charge, registration and customer service URLs, gets an API key, reads account info by key and
 * queries send records by account, content and date range.
 */
using Galbenia.Web.Script;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders
{
    public interface ISmsProvider
    {
        int Type { get; }

        bool TestConnection(string account, string password);

        string GetChargeOnlineUrl(string account, string password);

        string GetRegisterOnlineUrl();

        string GetCustomerServiceOnlineUrl();

        string GetApiKey(string account, string password);

        IHashObject GetAccountInfo(string apiKey);

        DataTable QuerySendRecords(string account, string content, DateTime startDate, DateTime endDate);
    }
}
