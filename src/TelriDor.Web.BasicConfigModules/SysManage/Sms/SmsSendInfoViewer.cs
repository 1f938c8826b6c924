/*
 * Shows records of sent messages, which are fetched from SMS provider type 1 rather than from the
 * local database. Initialize gives the page a pager data source built from the page parameters,
 * and GetSendRecords runs the same provider query directly for the filters it is given.
 * SetQueryParams copies the client's filter values into the parameter object that DoQuery reads.
 */
using System;
using System.Data;

using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

using TelriDor.Web.Core.Pages;
using TelriDor.Web.BasicConfigModules.SysManage.Sms.ConfigProviders;
using TelriDor.DbConnection;

namespace TelriDor.Web.BasicConfigModules.SysManage.Sms
{
    public class SmsSendInfoViewer : ParamsPagerController<SmsSendInfoViewerParams>
    {
        /// <summary>
        /// 短信服务供应商代码
        /// </summary>
        public const int SmsProviderType = 1;

        public override void Initialize()
        {
            base.Initialize();
            Context["SendRecords"] = new SmsSendInfoViewerPagerDateSource(SmsProviderType, this.pageParams);
        }

        [WebMethod]
        public DataTable GetSendRecords(SmsSendInfoViewerParams queryParams)
        {
            // A null or empty phone or content adds no filter to the provider query.
            return SmsProviderFactory.Default.CreateSmsProvider(SmsProviderType).QuerySendRecords(queryParams.Phone.AsEmptyIfNull(), queryParams.Content.AsEmptyIfNull(), queryParams.StartDate, queryParams.EndDate);
        }
    }

    [Serializable]
    public class SmsSendInfoViewerParams : PageBaseParams
    {
        public string Phone { get; set; }

        public string Content { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    [Serializable]
    public class SmsSendInfoViewerPagerDateSource : DbPagerDataSource<SmsSendInfoViewerParams>
    {
        public int SmsType { get; set; }

        public SmsSendInfoViewerPagerDateSource(int smsType, SmsSendInfoViewerParams pageParams)
        {
            SmsType = smsType;
            this.queryParams = pageParams;
        }

        protected override DataTable DoQuery()
        {
            using (CreateDbHelper(ConnectionUtils.GetSessionConnectionString, true))
            {
                return SmsProviderFactory.Default.CreateSmsProvider(SmsType).QuerySendRecords(queryParams.Phone.AsEmptyIfNull(), queryParams.Content.AsEmptyIfNull(), queryParams.StartDate, queryParams.EndDate);
            }
        }

        public override void SetQueryParams(IHashObject queryParams)
        {
            // When no values are supplied, the previous filters stay in place. Otherwise all four
            // are overwritten together from the lowercase keys.
            if(queryParams == null || queryParams.Count == 0)
            {
                return;
            }
            this.queryParams.Phone = queryParams.GetValue<string>("phone");
            this.queryParams.Content = queryParams.GetValue<string>("content");
            this.queryParams.StartDate = queryParams.GetValue<DateTime>("startdate");
            this.queryParams.EndDate = queryParams.GetValue<DateTime>("enddate");
        }
    }
}
