/*
 * Backs the promotion-rule query page and the batch actions it offers on selected rules.
 * Initialize fills Context with a PromoRuleDataProvider for the grid, the default dates, and the
 * permission flags for print, export, audit, delete, stop-use and copy. The web methods receive
 * the selected rules as ID and PromotionType pairs and open one database context per call. They
 * then either run parameterized UPDATE statements rule by rule or pass the whole list to the
 * DeleteAllInvaildPromoRule procedure as a table parameter. Every batch method catches any
 * exception, logs it and returns a fixed failure message, so the caller always gets back a status
 * string.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CoreModules;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using TelriDor;
using TelriDor.DbConnection;
using JalviTec.ORM;

namespace TelriDor.Web.ReportModules.Sale.PromoRule
{
    /// <summary>
    /// 促销策略查询
    /// </summary>
    public class PromoRule : ReportBaseController<PromoRulePageParam>
    {
        /// <summary>
        /// 初始化加载数据
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Context["IsSTypeVisible"] = false;
            Context["DataSource"] = new PromoRuleDataProvider(pageParams);
            Context["StartDate"] = UserConfigSetting.MothFirstDay;
            Context["EndDate"] = UserConfigSetting.CruDate;
            // Each permission flag is copied into Context under its own key, one per output option
            // or batch action.
            Context["isPrint"] = LimitSetting.LIMIT_PRICE_PROMOTIONALRULESEARCH_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_PRICE_PROMOTIONALRULESEARCH_EXPORT;
            Context["IsAudit"] = LimitSetting.LIMIT_PRICE_PROMOTION_RULE_BATCH_AUDIT;
            Context["IsDelete"] = LimitSetting.LIMIT_PRICE_PROMOTION_RULE_BATCH_DELETE;
            Context["IsInvalid"] = LimitSetting.LIMIT_PRICE_PROMOTION_RULE_BATCH_STOPUSED;
            Context["IsCopy"] =LimitSetting.LIMIT_PRICE_PROMOTION_RULE_COPY;
        }
        /// <summary>
        /// Identifies one selected rule by both its Id and its PromotionType, because the batch
        /// statements search three index tables and need the pair to find the row.
        /// </summary>
        public class PromotionDto
        {
            public int PromotionType { get; set; }
            public int Id { get; set; }
        }
        /// <summary>
        /// Defaults to NullLogger.Instance, so the catch blocks can log without a null check even
        /// when no logger has been assigned.
        /// </summary>
        public ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// 批量审核
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string AllAudit(List<PromotionDto> IDList)
        {
            // An empty IDList runs no statement and still returns the success message; a null list
            // throws inside the try and returns the failure message.
            try
            {
                // One context serves the whole batch, and each rule is its own Execute call with
                // no transaction in this method, so an exception part-way leaves the earlier rules
                // already audited.
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    foreach (var item in IDList)
                    {
                        // The three statements run as one batch against the BargainPrice, Discount
                        // and CutOff index tables. Each touches only rows matching both @ID and
                        // @PromotionType, so a pair such as (15, 2) changes whichever table holds
                        // that pair, setting BillStatus to 1 and stamping the audit time and user.
                        string strSql = "UPDATE dbo.Bas_PromotionIndex_BargainPrice SET BillStatus = 1,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_Discount SET BillStatus = 1,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_CutOff SET BillStatus = 1,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType;";
                        var para = new SqlDbParameters();
                        // The auditor recorded is the session's EID, not a value sent by the
                        // client.
                        para.Add("@EID", SessionManager.EID);
                        para.Add("@ID", item.Id);
                        para.Add("@PromotionType", item.PromotionType);
                        conn.Execute(strSql, para);
                    }
                }
                return "审核成功！";
            }
            catch (Exception ex)
            {
                Logger.Error("审核数据失败：", ex);
                return "审核数据失败";
            }
        }

        /// <summary>
        /// 批量删除
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string AllDelete(List<PromotionDto> IDList)
        {
            try
            {
                // The rules go to the procedure as a two-column table (ID, PromotionType) with one
                // row per selected rule, so the whole batch is a single database call.
                DataTable dt = new DataTable();
                dt.Columns.Add("ID", typeof(int));
                dt.Columns.Add("PromotionType", typeof(int));
                foreach (var item in IDList)
                {
                    DataRow row = dt.NewRow();
                    row["ID"] = item.Id;
                    row["PromotionType"] = item.PromotionType;
                    dt.Rows.Add(row);
                }

                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var para = new SqlDbParameters();
                    para.Add("@DelData", dt);
                    para.Add("@OperateEID", SessionManager.EID);
                    // This is the same procedure DeleteAllInvaild calls; it gets the table as
                    // @DelData and the session EID as @OperateEID. Its return value is not read,
                    // so only an exception changes the result to the failure message.
                    conn.ExecuteReturnValueProcedure("DeleteAllInvaildPromoRule", para);
                }
                return "删除成功！";
            }
            catch (Exception ex)
            {
                Logger.Error("删除数据失败：", ex);
                return "删除数据失败！";
            }
        }

        /// <summary>
        /// 批量作废
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string AllInvaild(List<PromotionDto> IDList)
        {
            try
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    foreach (var item in IDList)
                    {
                        // Same shape as AllAudit, but sets BillStatus to 3 and stamps InvalidDate
                        // and InvalidMan instead of the audit fields. A failure mid-list keeps the
                        // changes already made to earlier rules.
                        string strSql = "UPDATE dbo.Bas_PromotionIndex_BargainPrice SET BillStatus = 3,InvalidDate = getdate(),InvalidMan= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_Discount SET BillStatus = 3,InvalidDate = getdate(),InvalidMan= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_CutOff SET BillStatus = 3,InvalidDate = getdate(),InvalidMan= @EID  WHERE ID = @ID AND PromotionType = @PromotionType;";
                        var para = new SqlDbParameters();
                        para.Add("@EID", SessionManager.EID);
                        para.Add("@ID", item.Id);
                        para.Add("@PromotionType", item.PromotionType);
                        conn.Execute(strSql, para);
                    }
                }
                return "作废成功！";
            }
            catch (Exception ex)
            {
                Logger.Error("作废数据失败：", ex);
                return "作废数据失败！";
            }
        }

        /// <summary>
        /// 批量反审核
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string AllReturnAudit(List<PromotionDto> IDList)
        {
            try
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    foreach (var item in IDList)
                    {
                        // Mirrors AllAudit with BillStatus set to 0; AuditDate and Auditor are
                        // overwritten with the current time and the session EID rather than
                        // cleared.
                        string strSql = "UPDATE dbo.Bas_PromotionIndex_BargainPrice SET BillStatus = 0,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_Discount SET BillStatus = 0,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType; " +
                                        "UPDATE dbo.Bas_PromotionIndex_CutOff SET BillStatus = 0,AuditDate = getdate(),Auditor= @EID  WHERE ID = @ID AND PromotionType = @PromotionType;";
                        var para = new SqlDbParameters();
                        para.Add("@EID", SessionManager.EID);
                        para.Add("@ID", item.Id);
                        para.Add("@PromotionType", item.PromotionType);
                        conn.Execute(strSql, para);
                    }
                }
                return "反审核成功！";
            }
            catch (Exception ex)
            {
                Logger.Error("反审核数据失败：", ex);
                return "反审核数据失败！";
            }
        }

        /// <summary>
        /// 删除作废
        /// </summary>
        /// <param name="IDList"></param>
        /// <returns></returns>
        [WebMethod]
        public string DeleteAllInvaild(List<int> IDList)
        {
            try
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Takes bare IDs rather than PromotionDto pairs. Each row fills only the ID
                    // column, while the PromotionType column is still declared, so the procedure
                    // gets the same two-column table shape that AllDelete sends.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("ID", typeof(int));
                    dt.Columns.Add("PromotionType", typeof(int));
                    foreach (var id in IDList)
                    {
                        DataRow row = dt.NewRow();
                        row["ID"] = id;
                        dt.Rows.Add(row);
                    }
                    var para = new SqlDbParameters();
                    para.Add("@DelData", dt);
                    para.Add("@OperateEID", SessionManager.EID);
                    conn.ExecuteReturnValueProcedure("DeleteAllInvaildPromoRule", para);
                }
                return "清除作废成功！";
            }
            catch (Exception ex)
            {
                Logger.Error("清除作废失败：", ex);
                return "清除作废失败！";
            }
        }

        /// <summary>
        /// Returns a new ReportPageInfo on each call, with a fixed page ID and title.
        /// </summary>
        public override ReportPageInfo GetPageInfo()
        {
            return new ReportPageInfo { PageID = "LIMIT_PRICE_PROMOTIONALRULESEARCH", PageTitle = "促销策略查询" };
        }
    }
}
