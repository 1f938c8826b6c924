/*
 * Builds read-only custom grid column definitions for reports, bills and basic data from the
 * column configuration tables. ColumnsInfo first resolves a bill type. For reports it uses
 * GetBilltype, which caches the Sys_ReportName row per account and report name; for other kinds it
 * takes the name itself. It then picks one SQL builder by extendType and type; the builder appends
 * text to a shared StringBuilder and adds parameters. ColumnsInfo runs the query and maps each
 * ReportColumnDto row to an ExtensionColumnEntity. GetIsUseDefine reuses the same bill-type
 * resolution to read header and detail flags.
 */
using Galbenia.Dependency;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;
using Galbenia.Web.Caches;
using JalviTec.ORM;
using Galbenia.Web.Caches.Configuration;

namespace TelriDor.Web.Core.UserDefine
{
    public class DefaultReportUserDefine : IReportUserDefine, ITransientDependency
    {
        /// <summary>
        /// Appended to the account id to name the cache GetBilltype uses, so each account keeps its
        /// own report-to-bill-type entries.
        /// </summary>
        public const string Key = "report_billtype";

        public IMemoryCacheManager memoryCacheManager { get; set; }

        public DefaultReportUserDefine(IMemoryCacheManager cacheManager)
        {
            this.memoryCacheManager = cacheManager;
        }
        /// <summary>
        /// extendType selects the query and caption rules: "report", "bill", "selfbill", "basics"
        /// or "shareddetail". For the bill query, type picks the detail-part filter, and type 5
        /// switches to the material query. An empty or unresolved bill type returns an empty list
        /// without querying.
        /// </summary>
        public IList<ExtensionColumnEntity> ColumnsInfo(string reportName, string extendType = "report", int type = 0)
        {
            using (var dbcxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string billtype = "";
                int ReportType = 0;
                int Isheader = 0;
                int Isdetaile = 0;
                int IsVariety = 0;

                // Only reports go through Sys_ReportName, which also supplies the report type and
                // header/detail flags used to filter and caption columns; every other extendType
                // passes the bill type list in reportName itself.
                if (extendType == "report")
                {
                    var modle = GetBilltype(reportName);
                    if (modle != null)
                    {
                        billtype = modle.BillType;
                        ReportType = modle.ReportType;
                        Isheader = modle.IsHeader;
                        Isdetaile = modle.IsDetail;
                    }
                }
                else
                {
                    billtype = reportName;
                }


                if (string.IsNullOrEmpty(billtype))
                    return new List<ExtensionColumnEntity>();
                var sb = new StringBuilder();

                SqlDbParameters Spar = new SqlDbParameters();
                // Every builder shares this parameter set. The basics query compares @BillTypes to
                // ConfigModuleID, and the shared-detail query never reads it. The others split it
                // on commas, so "34,16" matches two bill types.
                Spar.Add("@BillTypes", billtype);

                if (extendType == "basics")
                    GetbasicsDefineStr(sb);
                else if (extendType == "shareddetail")
                    GetSharedDetailsDefineStr(sb);
                else
                {
                    // Types 0 to 4, and any lower value, go to the bill query; 5 goes to the
                    // material query.
                    if (type < 5)
                    {
                        GetDefineStr(type, Isheader, Isdetaile, extendType, ReportType, sb, Spar);
                    }
                    //物料自定义字段
                    if (type == 5)
                    {
                        GetVarietyDefineStr(extendType, ReportType, sb, Spar);
                    }
                }

                // The SQL text and parameters built above run as one query; rows arrive ordered by
                // DetailPart, or by ColumnID for shared details.
                var columnData = dbcxt.Query<ReportColumnDto>(sb.ToString(), Spar).ToList();

                List<ExtensionColumnEntity> dataList = new List<ExtensionColumnEntity>();
                foreach (var item in columnData)
                {
                    ExtensionColumnEntity tmp = new ExtensionColumnEntity();
                    string detailpart = "";
                    // Report captions get a part prefix except for report types 102001, 201001 and
                    // 312001. DetailPart 0 gives "表头.", DetailPart 2 under type 5 gives "物料.", and
                    // anything else gives "明细.". For example, a DetailPart 2 row under type 3 is
                    // prefixed "明细.".
                    if (extendType == "report" && ReportType != 102001 && ReportType != 201001 && ReportType != 312001)
                    {
                        detailpart = item.DetailPart == 0 ? "表头." : (type == 5 &&item.DetailPart == 2)?"物料.":"明细.";
                    }

                    string AssistProperty = "";
                    if (extendType == "bill" || extendType == "shareddetail")
                    {
                        // Bill-side names prefer the bill display name and fall back to the
                        // default name when it is blank.
                        AssistProperty = string.IsNullOrWhiteSpace(item.BillDisplayName) ? item.Defaultname : item.BillDisplayName;
                    }
                    if (extendType == "selfbill")
                    {
                        // Self bills replace any prefix: DetailPart 1 rows get "产成品." and all
                        // others get none.
                        detailpart = item.DetailPart == 1 ? "产成品." : "";
                        AssistProperty = string.IsNullOrWhiteSpace(item.BillDisplayName) ? item.Defaultname : item.BillDisplayName;
                    }

                    if (extendType == "report" || extendType == "basics")
                    {
                        // Reports and basic data prefer the report display name. An extendType
                        // outside the listed ones leaves the name empty, so the caption is only
                        // the prefix.
                        AssistProperty = string.IsNullOrWhiteSpace(item.ReportDisplayName) ? item.Defaultname : item.ReportDisplayName;
                    }
                    tmp.Caption = detailpart + AssistProperty;
                    tmp.DataField = item.datafield;
                    tmp.ColumnType = ColumnType(item.DataTypeID);
                    IHashObject configuration = new HashObject();
                    // Every generated column is read-only; the settings below only shape how
                    // values display.
                    configuration["readOnly"] = true;

                    if (tmp.ColumnType == GridExtensionColumnType.Text)
                    {
                        // Text covers DataTypeID 2 and every unmapped type, each capped at 1000
                        // characters.
                        configuration["maxLength"] = 1000;
                    }
                    if (item.DataTypeID == 3)
                    {
                        // Only DataTypeID 3, mapped to Decimal, carries its configured number of
                        // decimal places.
                        configuration["decimalScale"] = item.DecimalDigit;
                    }
                    tmp.Properties = configuration;
                    dataList.Add(tmp);
                }
                return dataList;
            }
        }

        /// <summary>
        /// 单据元数据
        /// </summary>
        private void GetDefineStr(int type, int IsHeader, int IsDetail, string extendType, int reportType, StringBuilder sb, SqlDbParameters sqldbapar)
        {
            // The inner union takes one row per column for the requested bill types and the detail
            // parts in @DetailPart, keeping the highest detail part. It adds every header
            // (DetailPart 0) column regardless of @DetailPart. The data field joins head, detail
            // (parts 1 and 2) or foot with "_billdiy_" and the lowercased column name. For
            // example, a detail column "Col1" becomes "detail_billdiy_col1".
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN (su.DetailPart = 1 or su.DetailPart = 2) THEN 'detail' ELSE 'foot' END)+'_billdiy_' + lower(cn.UserDefineColumnName)) as datafield
                                   from (
                                     select  ColumnID,DefaultName,MAX(DisplayName) DisplayName,DataTypeID,max(cc.DetailPart) DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                        from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                        inner join   dbo.f_split(@BillTypes,',')BT on BT.a=cc.BillType 
                                        inner join   dbo.f_split(@DetailPart,',')DP on DP.a=cc.DetailPart
                                        group by ColumnID,DefaultName,DataTypeID,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                union all 
                                    select  ColumnID,DefaultName,DisplayName,DataTypeID,0 DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                     from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                     inner join   dbo.f_split(@BillTypes,',')BT on BT.a=cc.BillType where cc.DetailPart =0
                                  )su INNER JOIN  Sys_Column_UserDefineDisplayName cn ON su.ColumnID = cn.ColumnID 
                                   left join  SYS_userdefine_reportConfig sur on su.ColumnID =sur.ColumnID  and su.detailpart =sur.detailpart 
                                        ");
            if (extendType == "report")
            {
                // Appended before WHERE, this condition becomes part of the LEFT JOIN's ON clause.
                // Columns without report config for this report type still return, with a null
                // report display name, so their caption uses the default name.
                sb.Append(" and sur.reporttype = @reporttype ");
                sqldbapar.Add("@reporttype", reportType);
            }
            // After this base filter comes the detail-part filter. Type 1 or a header-only report
            // keeps part 0, and type 2 or a detail-only report keeps part 1. With neither flag set
            // and type above 0, parts above 1 are kept; otherwise there is no filter. For example,
            // type 0 on a report with both flags set returns every part.
            sb.Append(" where su.IsDisplay = 1 and (su.FromColumnID=0  OR su.selectorgroup>0) ");
            //类型:1在表头展示2在明细展示/都不展示 前端用详细的四种来区分
            if (type == 1 || (IsHeader == 1 && IsDetail == 0)) { sb.Append(" and su.DetailPart = 0 "); }//表头
            else if (type == 2 || (IsDetail == 1 && IsHeader == 0)) { sb.Append(" and su.DetailPart = 1 "); }//明细
            else if (IsHeader == 0 && IsDetail == 0 && type > 0) { sb.Append(" and su.DetailPart >1"); }//表尾
                                                                                                        //分组后排列
            sb.Append(" GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName order by su.DetailPart asc");
            // @DetailPart feeds the inner split: types 0 to 2 pass "1", type 3 passes "2", and
            // other types pass the number itself, so type 4 gives 4.
            if (type == 0)
            {
                sqldbapar.Add("@DetailPart", "1");
            }
            else if (type == 1 || type == 2)
            {
                sqldbapar.Add("@DetailPart", "1");
            }
            else if (type == 3)
            {
                sqldbapar.Add("@DetailPart", ("2"));
            }
            else
            {
                sqldbapar.Add("@DetailPart", type);
            }
        }

        /// <summary>
        /// 物料元数据
        /// </summary>
        private void GetVarietyDefineStr(string extendType, int reportType, StringBuilder sb, SqlDbParameters sqldbapar)
        {
            // Same layout as the bill query, but the first branch returns distinct rows without
            // merging detail parts, and part 2 maps to a "material" data field. @DetailPart is
            // fixed to "1,2", so detail and material columns come back alongside the header
            // branch.
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN su.DetailPart = 1 THEN 'detail' when su.DetailPart = 2 then 'material' ELSE 'foot' END)+'_billdiy_' + lower(cn.UserDefineColumnName)) as datafield
                                   from (
                                     select distinct  ColumnID,DefaultName,DisplayName,DataTypeID,cc.DetailPart DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                        from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                        inner join   dbo.f_split(@BillTypes,',')BT on BT.a=cc.BillType 
                                        inner join   dbo.f_split(@DetailPart,',')DP on DP.a=cc.DetailPart
                                union all 
                                    select  ColumnID,DefaultName,DisplayName,DataTypeID,0 DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                     from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                     inner join   dbo.f_split(@BillTypes,',')BT on BT.a=cc.BillType where cc.DetailPart =0
                                  )su INNER JOIN  Sys_Column_UserDefineDisplayName cn ON su.ColumnID = cn.ColumnID 
                                   left join  SYS_userdefine_reportConfig sur on su.ColumnID =sur.ColumnID  and su.detailpart =sur.detailpart 
                                        ");
            if (extendType == "report")
            {
                // As in the bill query, this lands in the LEFT JOIN's ON clause and does not drop
                // rows.
                sb.Append(" and sur.reporttype = @reporttype ");
                sqldbapar.Add("@reporttype", reportType);
            }
            sb.Append(" where su.IsDisplay = 1 and (su.FromColumnID=0  OR su.selectorgroup > 0) ");
            //类型:1在表头展示2在明细展示/都不展示 前端用详细的四种来区分
            sqldbapar.Add("@DetailPart", "1,2");
            //分组后排列
            sb.Append(" GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName order by su.DetailPart asc");
        }

        /// <summary>
        /// 基础资料元数据
        /// </summary>
        private void GetbasicsDefineStr(StringBuilder sb)
        {
            // Basic data matches @BillTypes directly against ConfigModuleID and keeps columns
            // flagged isused. It returns the lowercased column name as the data field, with no
            // part prefix, and selects the display name under the ReportDisplayName alias.
            sb.AppendFormat(@"select ColumnID,lower(su.UserDefineColumnName) as datafield, DefaultName, MAX(DisplayName)ReportDisplayName, DataTypeID, FromColumnID, DecimalDigit, isused, su.selectorgroup
             from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID
             where cc.ConfigModuleID = @BillTypes and su.isused = 1 and(su.FromColumnID = 0  OR su.selectorgroup > 0)
             group by ColumnID, DefaultName, DataTypeID, FromColumnID, DecimalDigit, isused, su.selectorgroup,su.UserDefineColumnName");
        }

        /// <summary>
        /// 234/235业务类型查询赠品定义的自定义字段只取当前单头/单身的
        /// </summary>
        /// <param name="sb"></param>
        private void GetSharedDetailsDefineStr(StringBuilder sb)
        {
            // Bill types are fixed here: detail part 1 of bill type 34 and detail part 2 of bill
            // type 16. Both map to the "detail" data-field prefix and are ordered by ColumnID.
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN (su.DetailPart = 1 or su.DetailPart = 2) THEN 'detail' ELSE 'foot' END)+'_billdiy_' + lower(cn.UserDefineColumnName)) as datafield
                                   from (
                                     select  ColumnID,DefaultName,MAX(DisplayName) DisplayName,DataTypeID,max(cc.DetailPart) DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                        from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                        inner join   dbo.f_split('34,16',',')BT on BT.a=cc.BillType 
										where (cc.DetailPart = 1 and cc.BillType in(34)) or (cc.DetailPart = 2 and cc.BillType in(16))
                                        group by ColumnID,DefaultName,DataTypeID,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
              
                                  )su INNER JOIN  Sys_Column_UserDefineDisplayName cn ON su.ColumnID = cn.ColumnID 
                                   left join  SYS_userdefine_reportConfig sur on su.ColumnID =sur.ColumnID  and su.detailpart =sur.detailpart 
								   where su.IsDisplay = 1 and (su.FromColumnID=0  OR su.selectorgroup>0)				
								   GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName order by su.ColumnID asc");
        }

        /// <summary>
        /// 获取报表名称查询此表名对应单据的表头或者表身自定义配置
        /// </summary>
        private ReportInfo GetBilltype(string ReportName)
        {
            // The cache is named by account id plus Key and keyed by report name; on a miss the
            // loader reads the report's type, bill type and header/detail flags from
            // Sys_ReportName.
            var data = memoryCacheManager.GetCache(SessionManager.AccountId().ToString() + Key, "").Get(ReportName, (rn) =>
            {
                using (var dbcxt = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    SqlDbParameters paramaters = new SqlDbParameters();
                    paramaters.Add("@reportName", rn);
                    string sql = "select ReportType,BillType,IsHeader,IsDetail from Sys_ReportName where ReportName =@reportName";
                    return dbcxt.QueryFirstOrDefault<ReportInfo>(sql, paramaters);
                }
            });
            if (data != null)
            {
                return (ReportInfo)data;
            }
            else
            {
                // A missing entry yields a blank ReportInfo, so callers can read its fields
                // without a null check.
                return new ReportInfo();
            }
        }

        /// <summary>
        /// 根据值判断类型
        /// </summary>
        public GridExtensionColumnType ColumnType(int number)
        {
            // DataTypeID mapping: 2 gives text, 3 decimal and 10 date; any other value falls back
            // to text.
            switch (number)
            {
                case 2:
                    return GridExtensionColumnType.Text;
                case 3:
                    return GridExtensionColumnType.Decimal;
                case 10:
                    return GridExtensionColumnType.Date;
                default:
                    return GridExtensionColumnType.Text;
            }
        }

        /// <summary>
        /// 判断是否启用自定义
        /// </summary>
        public ReportInfo GetIsUseDefine(string reportName, string extendType = "report")
        {
            // Returned as is, with both flags 0, when no bill type can be resolved.
            var IsUserDefineDTO = new ReportInfo();
            using (var dbcxt = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string billtype = "";
                IsUserDefineDTO.IsHeader = 0;
                IsUserDefineDTO.IsDetail = 0;
                if (extendType == "report")
                {
                    var modle = GetBilltype(reportName);
                    if (modle != null)
                    {
                        billtype = modle.BillType;
                    }
                }
                else
                {
                    billtype = reportName;
                }
                if (string.IsNullOrEmpty(billtype))
                    return IsUserDefineDTO;

                SqlDbParameters Spar = new SqlDbParameters();
                Spar.Add("@BillTypes", billtype);
                // The table function receives the same comma-separated bill types; only the first
                // row's isheader and isdetail are read.
                var sql = "SELECT isheader,isdetail FROM dbo.F_QueryBillOnUserDefine(@BillTypes)";
                return dbcxt.QueryFirstOrDefault<ReportInfo>(sql, Spar);
            }
        }

        /// <summary>
        /// Holds one row of the column queries; property names follow the SQL aliases such as
        /// datafield, BillDisplayName, ReportDisplayName and issummary.
        /// </summary>
        public class ReportColumnDto
        {
            public int ColumnID { get; set; }
            public int DataTypeID { get; set; }
            public int DetailPart { get; set; }
            public decimal issummary { get; set; }
            public string Defaultname { get; set; }
            public string BillDisplayName { get; set; }
            public string ReportDisplayName { get; set; }
            public string datafield { get; set; }
            public int DecimalDigit { get; set; }
        }
    }
}
