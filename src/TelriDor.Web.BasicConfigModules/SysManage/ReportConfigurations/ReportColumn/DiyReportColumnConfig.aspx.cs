/*
 * Drives the report content configuration page, which edits a report's custom columns in three
 * grids. Initialize fills GridIndex and GridDetail by calling BindData for report 100001 with
 * parts 0 and 1, and leaves GridDetailOut null. BindData also serves later grid loads through the
 * stored procedure Web_GetDiyReportDataConfig. SaveData flattens the grids into one DataTable
 * tagged with detail part 0, 1 or 2 via GenerateTable and passes it to
 * Web_SaveReportDiyColumnsConfig. It then removes duplicate config rows and commits or rolls back
 * as one transaction.
 */
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.ReportColumn;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.DataValidate.SysManage.ReportConfigurations;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using JalviTec.ORM;

namespace TelriDor.Web.BasicConfigModules.SysManage.ReportConfigurations.ReportColumn
{
    /// <summary>
    /// 【报表内容配置】落地页控制器
    /// </summary>
    public class DiyReportColumnConfig : OperatorPage<DiyReportColumnConfigPageAction>
    {
        /// <summary>
        /// 页面初始化入口方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Both grids start from report type 100001; ifindex 0 yields the main grid and ifindex
            // 1 the detail grid.
            Context["GridIndex"] = BindData(100001, 0);
            Context["GridDetail"] = BindData(100001, 1);
            Context["GridDetailOut"] = null;

        }



        /// <summary>
        /// 获取网格信息
        /// </summary>
        [WebMethod]
        public DataTable BindData(int ReportType, int ifindex)
        {
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                DataTable dt = new DataTable();//有效
                parms.Add("@ReportType", ReportType);
                parms.Add("@ifindex", ifindex);
                // The booleans are sent as 1 or 0; for example, IfSType true gives @ifstype = 1
                // and UsedThirdPartyPay false gives @isUsedThirdPartyPay = 0.
                parms.Add("@ifstype", UserConfigSetting.IfSType ? 1 : 0);
                parms.Add("@isUsedThirdPartyPay", UserConfigSetting.UsedThirdPartyPay ? 1 : 0);
                return dbcontext.QueryDataTable("Web_GetDiyReportDataConfig", parms, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// 保存方法
        /// </summary>
        /// <param name="entity">实体数据</param>
        [WebMethod]
        public void SaveData(DiyReportColumnConfigEntity entity)
        {
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parms = new SqlDbParameters();
                var dt = new DataTable();

                // The whole table is sent as @details, so these six columns define the shape that
                // the save procedure receives.
                dt.Columns.Add("ReportType", typeof(int));
                dt.Columns.Add("CustomColumnId", typeof(int));
                dt.Columns.Add("SysDiyname", typeof(string));
                dt.Columns.Add("Label", typeof(string));
                dt.Columns.Add("ShowOrder", typeof(int));
                dt.Columns.Add("DetailPart", typeof(int));

                //主表
                if (entity.GridIndex != null && entity.GridIndex.Count > 0)
                {
                    // Null or empty grids add no rows. For example, 3 main entries and 2 detail
                    // entries give 5 rows, with DetailPart values 0,0,0,1,1.
                    GenerateTable(dt, entity.GridIndex, entity.ReportType, 0);
                }
                //明细表
                if (entity.GridDetail != null && entity.GridDetail.Count > 0)
                {
                    GenerateTable(dt, entity.GridDetail, entity.ReportType, 1);
                }
                //明细外币表
                if (entity.GridDetailOut != null && entity.GridDetailOut.Count > 0)
                {
                    GenerateTable(dt, entity.GridDetailOut, entity.ReportType, 2);
                }
                try
                {
                    // The save procedure and the duplicate cleanup share this transaction, so a
                    // failure in either rolls back both in the catch block.
                    var tran = dbcontext.BeginTransaction();
                    parms.Add("@details", dt);
                    dbcontext.ExecuteNonQueryProcedure("Web_SaveReportDiyColumnsConfig", parms, tran);
                    //清理数据。
                    dbcontext.Execute(@"delete result from (
                        select ROW_NUMBER () over(partition by ReportType,columnid,showorder,defaultName,detailpart 
                        order by ReportType,columnid,showorder,defaultName,detailpart) r
                        , * from Sys_UserDefine_ReportConfig  t ) result where result.r!=1 ;", null, tran);
                    if (dbcontext.HasBeginTransaction())
                    {
                        dbcontext.Commit();
                    }
                }
                catch (Exception ex)
                {
                    if (dbcontext.HasBeginTransaction())
                    {
                        dbcontext.Rollback();
                    }
                    // The exception is logged and then rethrown, so the calling page still
                    // receives the failure.
                    LogWrite.Exception(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// 生成表
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="detail"></param>
        private void GenerateTable(DataTable dt, List<DiyReportColumnDetail> detail, int reportType, int detailpart)
        {
            // Adds one row per entry. ReportType and DetailPart come from the arguments rather
            // than the entries, so all rows from one call share them.
            foreach (DiyReportColumnDetail detailResult in detail)
            {
                DataRow dr = dt.NewRow();

                dr["ReportType"] = reportType;
                dr["CustomColumnId"] = detailResult.CustomColumnId;
                dr["DetailPart"] = detailpart;

                dr["SysDiyname"] = detailResult.SysDiyname;
                dr["Label"] = detailResult.Label;
                dr["ShowOrder"] = detailResult.ShowOrder;

                dt.Rows.Add(dr);
            }
        }
    }
}
