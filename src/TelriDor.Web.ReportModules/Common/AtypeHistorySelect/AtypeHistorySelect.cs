/*
 * Prepares a page showing one account type's history by period: Initialize puts the stypeid page
 * parameter, a radio-option list for it and a version flag into Context, and GetRadioDataSource,
 * also a web method, builds that list from a stored procedure.
 */
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Data;
using System;
using System.Linq;

namespace TelriDor.Web.ReportModules.Common.AtypeHistorySelect
{
    /// <summary>
    /// 帐类历史查询
    /// </summary>
    public class AtypeHistorySelect : Page
    {
        public override void Initialize()
        {
            base.Initialize();
            IHashObject paramData = new HashObject();
            paramData["stypeid"] = pageParams["stypeid"];
            Context["data"] = paramData;
            // When the procedure returns no rows, the page gets null here rather than an empty
            // list.
            Context["commonRadios"] = GetRadioDataSource(pageParams.GetValue<string>("stypeid"));
            Context["IsT9Version"] = VersionInfo.IsS9Version();
        }

        /// <summary>
        /// 获取单选按钮数据源
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetRadioDataSource(string sid)
        {
            IHashObjectList dataSource = new HashObjectList();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters plist = new SqlDbParameters();
                plist.Add("@OperatorID", SessionManager.EID);
                plist.Add("@stypeid", sid);
                // Runs for the session operator and the given stypeid; the rows must have period
                // and datatexts columns.
                DataTable data = db.QueryDataTable("GP_GetStypeMonthProc", plist, commandType: CommandType.StoredProcedure);

                foreach (DataRow row in data.Rows)
                {
                    IHashObject item = new HashObject();
                    // Period becomes the option value as a string, while datatexts keeps its raw
                    // cell value.
                    item["datafields"] = row["period"].ToString();
                    item["datatexts"] = row["datatexts"];
                    dataSource.Add(item);
                }
            }
            // An empty result is returned as null instead of an empty list.
            if (dataSource.Count <= 0)
            {
                dataSource = null;
            }
            return dataSource;
        }
    }
}
