/*
 * Serves the message-viewing report page and its ajax methods. Initialize fills the page context
 * with a default date range, the user's row count and a MessageListDataProvider built from the
 * page parameters. The provider pages through the Web_Message_List stored procedure and reads the
 * total row count back from an output parameter. Each web method opens its own database context,
 * calls one stored procedure and returns that procedure's result or a message built from it.
 * MessageListParams carries the filters that the page and the provider share.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using Galbenia.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.DataProviderQuery;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using System.Data;
using DbType = System.Data.DbType;
using Newtonsoft.Json;
namespace TelriDor.Web.ReportModules.MessageList
{
    /// <summary>
    /// One element of the ID list posted for batch delete or batch read. Only id is copied into the
    /// table parameter.
    /// </summary>
    public class IDStr
    {
        public long id { get; set; }
    }

    public class MessageList : ReportBaseController<MessageListParams>
    {
        override public void Initialize()
        {
            base.Initialize();
            // The default range runs from the first day of the current month to today.
            this.Context["startdate"] = UserConfigSetting.MothFirstDay;
            this.Context["enddate"] = UserConfigSetting.NowDate;
            this.Context["userDeRowCount"] = UserInfoSetting.UserDeRowCount;
            // The provider is created once from the filters bound at initialize time, and the
            // page's grid pulls its rows through it.
            this.Context["MessageListSource"] = new MessageListDataProvider(this.pageParams);
        }

        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo()
            {
                PageTitle = "消息查看"
            };
        }

        #region EC接口 扩展

        /// <summary>
        /// 获取消息列表
        /// </summary>
        /// <param name="EID"></param>
        /// <param name="pageNo"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetMessageListToApp(int EID, int pageNo, int pageSize, string pageParams)
        {
            // pageParams arrives as JSON text and is turned into the same filter class the page
            // uses.
            var jsonP = JsonConvert.DeserializeObject<MessageListParams>(pageParams);
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbParam = new SqlDbParameters();
                dbParam.Add("@intOPID", SessionManager.EID);
                dbParam.Add("@datBeginDate", jsonP.StartDate);
                dbParam.Add("@datEndDate", jsonP.EndDate);
                dbParam.Add("@intMessageType", jsonP.MessageType);
                dbParam.Add("@intIfRead", jsonP.IfRead);
                // The sender filter and the sort order are always sent empty on this path, while
                // the provider's Query passes Sender through.
                dbParam.Add("@strSenderList", "");
                dbParam.Add("@strMessage", jsonP.Message.AsEmptyIfNull());
                dbParam.Add("@strOrder", "");
                dbParam.Add("@intPageNo", pageNo);
                dbParam.Add("@intPageSize", pageSize);
                // Both counts are declared as output parameters, but this method returns only the
                // result table and never reads them back.
                dbParam.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
                dbParam.Add("@intPageCount", 0, DbType.Int32, ParameterDirection.Output);

                var dbReturn = dbContext.QueryDataTable("Web_Message_List", dbParam);

                return dbReturn;
            }
        }

        /// <summary>
        /// 判断单据是否存在
        /// </summary>
        /// <param name="BillNumberID"></param>
        /// <param name="BillType"></param>
        /// <returns></returns>
        [WebMethod]
        public int IfBillExists(long BillNumberID, int BillType)
        {
            int re = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intBillNumberID", BillNumberID);
                dbparams.Add("@intBillType", BillType);
                // The procedure's return value is passed to the caller unchanged, so its meaning
                // is set entirely by Web_IfBillExists.
                re = dbContext.ExecuteReturnValueProcedure("Web_IfBillExists", dbparams);
            }
            return re;
        }

        /// <summary>
        /// 判断是否有未读消息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public int HasUnReadMessage()
        {
            int re = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intOPID", SessionManager.EID);
                // The check is scoped to the operator in the current session, and the procedure's
                // return value is returned as is.
                re = dbContext.ExecuteReturnValueProcedure("Web_HasUnReadMessage", dbparams);
            }

            return re;
        }

        /// <summary>
        /// 批量删除消息
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string doBatDelMessage(List<IDStr> IDList)
        {
            int re = 0;
            // The IDs go into a one-column table of longs that is sent as the table parameter
            // @IDStr. An empty list sends an empty table.
            var DataTable = new System.Data.DataTable();
            DataTable.Columns.Add("id", typeof(long));
            foreach (IDStr Item in IDList)
            {
                var BillConfirmCheck = DataTable.NewRow();
                BillConfirmCheck["id"] = Item.id;
                DataTable.Rows.Add(BillConfirmCheck);
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@IDStr", DataTable);
                // The procedure's return value is reported to the user as the number of messages
                // deleted.
                re = dbContext.ExecuteReturnValueProcedure("GP_Message_Del", dbparams);
                return "本次操作共删除了" + re + "条消息！";
            }
        }

        /// <summary>
        /// 获取单据查看链接
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 批量标记为已读
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string doBatReadMessage(List<IDStr> IDList)
        {
            int re = 0;
            // This builds the same one-column ID table as batch delete, and here it is handed to
            // GP_Message_Read.
            var DataTable = new System.Data.DataTable();
            DataTable.Columns.Add("id", typeof(long));
            foreach (IDStr Item in IDList)
            {
                var BillConfirmCheck = DataTable.NewRow();
                BillConfirmCheck["id"] = Item.id;
                DataTable.Rows.Add(BillConfirmCheck);
            }
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@IDStr", DataTable);
                re = dbContext.ExecuteReturnValueProcedure("GP_Message_Read", dbparams);
                // The procedure's return value is reported as the number of messages processed.
                return "本次操作共处理了" + re + "条消息！";
            }
        }

        /// <summary>
        /// 标记为已读 单个
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        [WebMethod]
        public int doReadOneMessage(int ID)
        {
            // The single-message path takes an int ID, while the batch paths carry long IDs.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dbparams = new SqlDbParameters();
                dbparams.Add("@intID", ID);
                int returnValue = dbContext.ExecuteReturnValueProcedure("GP_Message_ReadOne", dbparams);
                return returnValue;
            }
        }


        #endregion  // EC接口 扩展
    }

    [Serializable]
    public class MessageListDataProvider : SpDataProviderBase<MessageListParams>
    {
        public MessageListDataProvider(MessageListParams param)
            : base(ConnectionUtils.GetSessionConnectionString, param, true)
        {
        }

        public override void SetQueryParams(MessageListParams argument)
        {
            // The replaced filters take effect on the next call to Query.
            base.queryParams = argument;
        }

        /// <summary>
        /// first is the zero-based offset of the first row wanted and count is the page size. These
        /// are turned into the procedure's one-based page number.
        /// </summary>
        override protected System.Data.DataTable Query(int first, int count)
        {
            var dbparams = new SqlDbParameters();
            dbparams.Add("@intOPID", SessionManager.EID);
            dbparams.Add("@datBeginDate", queryParams.StartDate.AsEmptyIfNull());
            dbparams.Add("@datEndDate", queryParams.EndDate.AsEmptyIfNull());
            dbparams.Add("@intMessageType", queryParams.MessageType);
            dbparams.Add("@intIfRead", queryParams.IfRead);
            dbparams.Add("@strSenderList", queryParams.Sender.AsEmptyIfNull());
            dbparams.Add("@strMessage", queryParams.Message.AsEmptyIfNull());
            dbparams.Add("@strOrder", "");
            // A count of zero is raised to 1 so that the page-number division below cannot divide
            // by zero.
            if (count == 0) count = 1;
            // The page number is ceil((first + 1) / count), worked out in decimal. For example,
            // first 0 and count 20 give 0.05, which becomes page 1. First 20 gives 1.05, which
            // becomes page 2. First 40 gives 2.05, which becomes page 3.
            dbparams.Add("@intPageNo", Math.Ceiling((decimal)((first + 1) / (decimal)count)));
            dbparams.Add("@intPageSize", count);
            dbparams.Add("@intRowCount", 0, DbType.Int32, ParameterDirection.Output);
            dbparams.Add("@intPageCount", 0, DbType.Int32, ParameterDirection.Output);

            System.Data.DataTable dtHead = new System.Data.DataTable();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                dtHead = dbContext.QueryDataTable("Web_Message_List", dbparams);
            }

            // Summary data is cleared on every query so that a count from an earlier page or
            // filter cannot linger. RowCount is added only when the page has rows.
            this.sumData.Clear();
            if (dtHead.Rows.Count > 0)
            {
                this.sumData.Add("RowCount", dbparams.Get<int>("@intRowCount"));
            }
            // The total row count is read from the output parameter after the context is disposed,
            // and the value is taken from dbparams. The pager uses this count to size itself.
            SetItemCount(dbparams.Get<int>("@intRowCount"));
            return dtHead;
        }
    }

    [Serializable]
    public class MessageListParams : PageBaseParams
    {
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string MessageType { get; set; }
        public int IfRead { get; set; }
        public string Sender { get; set; }
        public string Message { get; set; }
    }
}
