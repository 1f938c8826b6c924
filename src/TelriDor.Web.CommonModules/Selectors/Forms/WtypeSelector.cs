/*
 * Backs the workshop picker. Initialize puts the pager source, selection and grid flags, and the
 * add permission into the context, sends the parent id to the client, then loads captions for
 * user-defined columns. One web method returns the highest UserCode under a parent. Another passes
 * parent, type name, type and operator to a stored procedure that checks whether a category may be
 * added or copied.
 */
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor.Web.Core.DataProviderQuery;
using Galbenia.Web.Ajax;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Caches;
using TelriDor.DbConnection;
using System.ComponentModel;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Selectors.Forms
{
    public class WtypeSelector : ParamsPagerController<WTypeSelecotrPageParam>
    {
        public override void Initialize()
        {
            base.Initialize();
            this.Context["PagerDataSource"] = new WTypeSelectorDataProvider(pageParams);
            base.AddClientContext("parid", this.pageParams.ParId, true);
            this.Context["PagerNumericButtonCount"] = 5;
            this.Context["IsMult"] = pageParams.IsMult;
            this.Context["IsGrid"] = pageParams.IsGrid;
            // Float quantities are shown only in grid mode with double units enabled.
            this.Context["IsShowFloatQty"] = pageParams.IsGrid && UserConfigSetting.DoubleUnit;
            this.Context["CanAddKType"] = LimitSetting.LIMIT_WORKSHOP_BASE_ADD;
            dealUdCaption();
        }


        //自定义列
        private void dealUdCaption()
        {
            using (var cxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var dt = cxt.Select(@"select ColumnID,DisplayName,IsUsed from Sys_Column_UserDefine where ConfigModuleID = '410'");
                if (dt == null || dt.Count == 0)
                {
                    // When the module has no column rows, captions come from the display-name
                    // table for ColumnIDs 1000 to 1049, all marked unused.
                    dt = cxt.Select(" SELECT t1.ColumnID,t1.DisplayName,0 IsUsed\r\nFROM Sys_Column_UserDefineDisplayName t1\r\n\r\n     where ColumnID >= 1000 AND ColumnID <= 1049");
                }
                foreach (var row in dt)
                {
                    var ud = row.GetValue<string>("columnid", "");
                    if (!string.IsNullOrEmpty(ud))
                    {
                        // Each column adds two context keys; for example, ColumnID 1003 gives
                        // "ud1003" for its caption and "ud1003Config" for its used flag.
                        this.Context["ud" + ud] = row.GetValue<string>("displayname", "");
                        this.Context["ud" + ud + "Config"] = row.GetValue<bool>("isused", false);
                    }
                }
            }
        }

        [WebMethod]
        public string GetMaxUsercode(string partypeId)
        {
            // UserCode is sorted as text, so "9" ranks above "10". No row returns an empty string.
            var sql = "select top 1 UserCode from Bas_WorkShop where ParId=@partypeId order by UserCode desc";
            var args = new SqlDbParameters();
            args.Add("@partypeId", partypeId);
            var iCode = "";
            using (var cxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                iCode = cxt.ExecuteScalar<string>(sql, args);
            }
            if (iCode != null)
            {
                return iCode;
            }
            return "";
        }
        /// <summary>
        /// 检查是否可以新建/复制类别
        /// </summary>
        [WebMethod]
        public void CheckLimitAddCopyCategory(string parid, string typeName, int type)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var args = new SqlDbParameters();
                args.Add("@parid", parid);
                args.Add("@baseType", typeName);
                args.Add("@Type", type);
                // The operator comes from the current session, not from the client.
                args.Add("@OperatorID", SessionManager.EID);
                db.ExecuteNonQueryProcedure("Web_CheckLimitAddCopyCategory", args);
            }
        }
    }
}
