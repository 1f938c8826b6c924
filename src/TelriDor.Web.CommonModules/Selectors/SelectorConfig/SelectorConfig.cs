/*
 * Supplies the selector-configuration page with its data and saves the operator's changes to it.
 * Initialize places a SelectorConfigDataProvider in Context["DataSource"], built from the page's
 * SelectorConfigPageParam. When that provider queries, it runs Web_SearchSelectorConfig for the
 * session operator with the page's IsReport, BaseInfoType and BillType values. SaveConfig goes the
 * other way: it sends the selected and empty id lists to Web_SaveSelectorConfig as comma-joined
 * strings. Both paths take the operator from SessionManager.EID, so nothing is scoped by a
 * client-supplied operator.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;
using System.Collections.Generic;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Data;
using TelriDor.Web.Core.DataProviderQuery;

namespace TelriDor.Web.CommonModules.Selectors.SelectorConfig
{
    /// <summary>
    /// SelectorConfig 的摘要说明
    /// </summary>
    public class SelectorConfig : ParamsPagerController<SelectorConfigPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();

            // The provider keeps the pageParams instance it is given here, and its Query reads
            // IsReport, BaseInfoType and BillType from that instance.
            Context["DataSource"] = new SelectorConfigDataProvider(pageParams);
        }

        [WebMethod]
        public string SaveConfig(List<int> selectedlist, List<int> emptylist)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    SqlDbParameters param = new SqlDbParameters();
                    param.Add("@OperatorID", SessionManager.EID);
                    // Each list becomes one comma-separated string, so [3, 7, 12] goes over as
                    // "3,7,12" and an empty list as an empty string. A null list makes string.Join
                    // throw, which lands in the catch below.
                    param.Add("@selectedstr", string.Join(",", selectedlist));
                    param.Add("@emptystr", string.Join(",", emptylist));

                    db.ExecuteNonQueryProcedure("Web_SaveSelectorConfig", param);
                }
                // An empty string means success; any failure returns the non-empty message from
                // the catch instead.
                return "";
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller only ever sees the fixed
                // message, never the exception.
                this.Log.Log(TelriDor.LogLevel.Error, ex.Message, ex);
                return "保存异常！";
            }
        }
    }

    [Serializable]
    public class SelectorConfigDataProvider : MemoryDataProviderBase<SelectorConfigPageParam>
    {
        public SelectorConfigDataProvider(SelectorConfigPageParam queryParams) : base(ConnectionUtils.GetSessionConnectionString, queryParams, false)
        {

        }

        protected override DataTable Query()
        {
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@OperatorID", SessionManager.EID);
            param.Add("@IsReport", this.queryParams.IsReport);
            param.Add("@BaseInfoType", this.queryParams.BaseInfoType);
            param.Add("@BillType", this.queryParams.BillType);
            param.Add("@isgetcolunm", 0);

            using (var db = DbContextFactory.Create())
            {
                return db.QueryDataTable("Web_SearchSelectorConfig", param, commandType: System.Data.CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// The body is empty, so calling this leaves the constructor's queryParams in place.
        /// </summary>
        public override void SetQueryParams(SelectorConfigPageParam queryParams)
        {

        }
    }

    [Serializable]
    public class SelectorConfigPageParam : PageBaseParams
    {
        public int IsReport { get; set; }

        public int BaseInfoType { get; set; }

        public int BillType { get; set; }
    }

}
