/*
 * Backs the page where operators set up bill numbering for each bill type. Initialize turns on
 * every bill category section and picks the stock category title from the version.
 * GetBillTypesByCategory returns the numbering rows for the bill types of one category, with each
 * prefix built in code. The other three web methods copy one type's setup through a stored
 * procedure, clear one type, or clear every type. Each method opens and disposes its own database
 * context, and the three write methods catch, log and report any failure as false instead of
 * throwing.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Core.Operator.Power;
using System.Linq.Expressions;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.Logger;

namespace TelriDor.Web.BasicConfigModules.SysManage.BillConfigurations.BillCodes
{
    /// <summary>
    /// Page limit for the numbering page: it gives no limit items and no owners and answers true to
    /// both menu checks, so it adds no per-item permissions.
    /// </summary>
    public class BillNumberCustomDefinePageAction : IPageLimit
    {
        public bool IsMenu
        {
            get
            {
                return true;
            }
        }

        public List<LimitItem> GetLimitItem()
        {
            return new List<LimitItem>();
        }

        /// <summary>
        /// penum is ignored; the same empty list comes back for any owner enum.
        /// </summary>
        public List<Enum> GetPageOwner(Enum penum)
        {
            return new List<Enum>();
        }

        public bool ShowMenu()
        {
            return true;
        }
    }

    /// <summary>
    /// 按单据的单号编号
    /// </summary>
    public class BillNumberCustomDefine : ParamsPagerController
    {
        public override void Initialize()
        {
            base.Initialize();
            // All seven category flags are set to true here, so no category section is hidden on
            // this page.
            Context["ShowSaleCategory"] = true;
            Context["ShowBuyCategory"] = true;
            Context["ShowStockCategory"] = true;
            Context["ShowArapCategory"] = true;
            Context["ShowCostCategory"] = true;
            Context["ShowFixedCategory"] = true;
            Context["ShowRepairCategory"] = true;
            // Both the title and the IsT3Version flag depend on IsS1OrS3Version.
            Context["StockCategoryTitle"] = VersionInfo.IsS1OrS3Version() ? "仓储类" : "仓储运输类";
            Context["IsT3Version"] = VersionInfo.IsS1OrS3Version() ? 1 : 0;
        }

        /// <summary>
        /// Runs Gp_SetCode with the session's EID as the operator id and the raw category string.
        /// It then rewrites the prebillcode column in place before returning the table: for a
        /// prefix P and a stored value 001, the client receives P-001.
        /// </summary>
        [WebMethod]
        public DataTable GetBillTypesByCategory(string category)
        {
            var args = new SqlDbParameters();
            args.Add("@chvoperatorid", SessionManager.EID);
            args.Add("@strbilltypes", category);
            using (var provider = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var table = provider.QueryDataTable("Gp_SetCode", args, null, null, CommandType.StoredProcedure);
                // The row count is read once; the loop only edits cells and adds no rows, so the
                // count stays correct.
                for (int i = 0, length = table.Rows.Count; i < length; i++)
                {
                    // Each prebillcode gets a prefix from CheckBillInfo for its bill type,
                    // followed by a "-".
                    table.Rows[i]["prebillcode"] = ApplicationUtil.CheckBillInfo(Convert.ToInt32(table.Rows[i]["billtype"]), 2, 1) + "-" + table.Rows[i]["prebillcode"];
                }
                return table;
            }
        }

        /// <summary>
        /// Empties Sys_CodeConfig for every bill type at once. Returns false and logs the error
        /// when it fails.
        /// </summary>
        [WebMethod]
        public bool ClearConfigOfBills()
        {
            try
            {
                using (var wrapper = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    wrapper.Execute("TRUNCATE TABLE Sys_CodeConfig");
                }
                // True only means the statement finished without an exception, which includes a
                // table that was already empty.
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Which bill types receive the copy is decided inside GP_ApplyToBillCode; only the source
        /// type and the two flags are passed. The method returns true when the procedure runs
        /// without an exception, and false after logging otherwise.
        /// </summary>
        [WebMethod]
        public bool CopyConfigToBills(int fromBillType, bool ifUsedKType, bool ifUsedDType)
        {
            var dbParams = new SqlDbParameters();
            dbParams.Add("@intBilltype", fromBillType);
            dbParams.Add("@intIfKType", ifUsedKType ? 1 : 0);
            dbParams.Add("@intIfDType", ifUsedDType ? 1 : 0);
            try
            {
                using (var provider = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The source bill type and the two usage flags are sent to the procedure as 1
                    // or 0.
                    provider.Execute("GP_ApplyToBillCode", dbParams, commandType: CommandType.StoredProcedure);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                return false;
            }
        }

        /// <summary>
        /// Removes the numbering setup for one bill type only, using a parameterized DELETE.
        /// </summary>
        [WebMethod]
        public bool ClearConfig(int billType)
        {
            var dbParams = new SqlDbParameters();
            dbParams.Add("@Billtype", billType);
            try
            {
                using (var provider = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // A bill type with no rows deletes nothing and still returns true, since
                    // success is only the absence of an exception.
                    provider.Execute("DELETE FROM dbo.Sys_CodeConfig WHERE Billtype = @Billtype", dbParams);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogWrite.Exception(ex);
                return false;
            }
        }
    }
}
