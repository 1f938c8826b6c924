/*
 * Loads the column display settings for one bill type and detail part with an inline SQL query. It
 * joins column properties, display names, module config, the shared user plan and the current
 * login's own plan. Per-login values override the shared plan's IsDisplay, IsModifiable and
 * ShowOrder when present, and user-defined columns take IsDisplay from Sys_Column_UserDefine.
 * Query fills defaults into the stored parameters before running, and the EID copied in by
 * SetQueryParams is replaced there by the session value.
 */
using System;
using Galbenia.Web.Script;
using DbParameterSet = TelriDor.DbConnection.SqlDbParameters;
using System.Data;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.DbConnection;
using TelriDor.Web.Core.DataProviderQuery;
using JalviTec.ORM;


namespace TelriDor.Web.CommonModules.Selectors.DataProviders
{
    /// <summary>
    /// 业务单据显示列数据查询
    /// </summary>
    [Serializable]
    public class LoginUserPlanSettingDataProvider : MemoryDataProviderBase<LoginUserPlanSettingPageParams>
    {
        /// <summary>
        /// 初始化数据查询提供者
        /// </summary>
        /// <param name="queryParams">分页查询</param>
        public LoginUserPlanSettingDataProvider(LoginUserPlanSettingPageParams queryParams) :
            base(TelriDor.DbConnection.ConnectionUtils.GetSessionConnectionString, queryParams, true) { }

        /// <summary>
        /// 查询所有业务单据显示列数据
        /// </summary>
        protected override DataTable Query()
        {
            // With no bill type there is nothing to filter on, so an empty table with no columns
            // is returned and no query runs.
            if (queryParams.BillType == null) return new DataTable();
            // A missing part defaults to 0 and is written back into the stored parameters, so
            // later calls also see 0.
            if (queryParams.BillPart == null) queryParams.BillPart = 0;
            // EID is overwritten with the session operator on every query, so the SQL always reads
            // the plan of whoever is logged in.
            queryParams.EID = SessionManager.EID;


            string strSql = string.Empty;

             // For a user-defined column IsDisplay comes from scu; otherwise a login-plan value
             // wins over the shared plan, e.g. sp.IsDisplay 0 with up.IsDisplay 1 gives 0.
             // PIsDisplay and PIsModifiable keep the shared plan's values beside the merged ones.
             // The WHERE drops user-defined columns marked hidden, while columns with no scu row
             // pass as NULL. The login plan is pre-filtered by @userid inside the derived table,
             // so the LEFT JOIN keeps columns that user has not customised.
             strSql = @"
                        SELECT 
                             cd.DefaultName,--预设列名
                             cd.DisplayName,--显示列名
                             cp.IsExpression,--是否计算
                             cp.DataType,      --控件类型
                             
                             cm.DetailPart,--属于哪部份
                             cd.IsUserDefined, --是否自定义
                            
                             up.ConfigModuleID,--模块ID
                             up.ColumnID,      --列ID
                             CASE WHEN cd.IsUserDefined=1 THEN scu.IsDisplay ELSE 
                             (CASE WHEN sp.IsDisplay IS NULL then up.IsDisplay ELSE sp.IsDisplay END) END AS IsDisplay, --是否显示
                             (CASE WHEN sp.IsModifiable IS NULL then up.IsModifiable ELSE sp.IsModifiable END) AS IsModifiable,--是否编辑
                             up.IsMustInput,   --是否必填
                             (CASE WHEN sp.ShowOrder IS NULL then up.ShowOrder ELSE sp.ShowOrder END) AS ShowOrder, --是否排序
                             up.IsSummary,     --是否汇总
                             up.IsMemory,      --是否记忆
                             up.Expression,    --定义公式
                             up.Width,         --列宽
 
                             up.IsDisplay AS PIsDisplay,        --是否显示
                             up.IsModifiable AS PIsModifiable,  --是否编辑
                           
                             sp.EID,                          -- 操作员ID
                             dtype.DataTypeName --数据类型
                            
                            FROM  Sys_Column_Property  cp 
                             LEFT JOIN dbo.Sys_Column_UserDefine scu ON cp.ColumnID = scu.ColumnID AND cp.ConfigModuleID = scu.ConfigModuleID
                             INNER JOIN dbo.Sys_Column_ConfigMoudle cm ON cm.ConfigModuleID=cp.ConfigModuleID
                             INNER JOIN Sys_Column_DisplayName cd ON  cp.ColumnID=cd.ColumnID
                             INNER JOIN Sys_Column_User_Plan up ON up.ColumnID=cp.ColumnID AND cp.ConfigModuleID=up.ConfigModuleID
                             LEFT  JOIN (SELECT * FROM Sys_Column_LoginUser_Plan WHERE eid=@userid) as sp ON sp.ColumnID=cp.ColumnID AND cp.ConfigModuleID=sp.ConfigModuleID
                             LEFT  JOIN dbo.Sys_Column_UserDefine_DataType dtype ON dtype.DataTypeID=cp.DataType
                             WHERE cm.BillType=@type AND cm.DetailPart=@part AND (scu.IsDisplay IS NULL OR scu.IsDisplay=1)
                             ORDER BY showorder ASC";

            // This empty table is replaced by the query result below.
            DataTable dt = new DataTable();

            using (IDbContext db = this.DbContextFactory.Create())
            {
                // This local is named queryParams and shadows the field, so the page parameters
                // have to be read through this. inside the block.
                var queryParams = new DbParameterSet
                    {
                        { "@type",  this.queryParams.BillType },
                        { "@part",  this.queryParams.BillPart },
                        { "@userid",  this.queryParams.EID }
                    };

                dt = db.QueryDataTable(strSql,
                                       queryParams,
                                       commandType: CommandType.Text);
            }

            return dt;
        }

        /// <summary>
        /// The argument also shadows the field here, so this. picks the stored parameters that
        /// Query later reads.
        /// </summary>
        public override void SetQueryParams(LoginUserPlanSettingPageParams queryParams)
        {
            this.queryParams.EID = queryParams.EID;
            this.queryParams.BillType = queryParams.BillType;
            this.queryParams.BillPart = queryParams.BillPart;

        }

    }
}
