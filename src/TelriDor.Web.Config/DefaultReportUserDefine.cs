/*
 * Builds the grid column definitions for user-defined fields on report, bill, basic-data and
 * shared-detail pages. ColumnsInfo first resolves a bill type. For extendType "report" it looks
 * the report name up in a per-account cache; for any other extendType it uses the argument as the
 * bill type. It then picks one SQL builder, which appends a query to a shared StringBuilder and
 * may add parameters. ColumnsInfo runs that query and turns each row into an ExtensionColumnEntity
 * with a caption, a column type and read-only grid properties. GetIsUseDefine uses the same
 * bill-type resolution to ask the database whether header or detail user fields exist.
 */
using Galbenia.Dependency;
using Galbenia.Web.Caches;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Columns;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.UserDefine;
using TelriDor.Web.FrameWorks;using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelriDor.Web.Config
{
    
    /// <summary>
    /// The only instance state is the cache manager passed to the constructor; database contexts
    /// are created per call and disposed.
    /// </summary>
    public class DefaultReportUserDefine : IReportUserDefine, ITransientDependency
    {
        public IMemoryCacheManager memoryCacheManager { get; set; }
        /// <summary>
        /// The current account id is prepended to this key, so each account gets its own
        /// report-name-to-bill-type cache.
        /// </summary>
        public const string Key = "report_billtype";
        public DefaultReportUserDefine(IMemoryCacheManager cacheManager)
        {
            this.memoryCacheManager = cacheManager;
        }
        //页面中自定义字段和获取字段值调用的方法
        public IList<ExtensionColumnEntity> ColumnsInfo(string reportName, string extendType = "report",int type = 0)
        {
            // This context serves only the column query; GetBilltype opens its own context when
            // the cache misses.
            using (var dbcontext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                string billtype = "";
                int reportType = 0;
                int isHeader = 0;
                int isDetail = 0;
                // For "report", reportName is a report name to look up in Sys_ReportName. For
                // every other extendType the argument is already the bill-type string, which the
                // report and bill queries split on commas.
                if (extendType == "report")
                {
                    var viewBilltype = GetBilltype(reportName);
                    if (viewBilltype != null)
                    {
                        billtype = viewBilltype.BillType;
                        reportType = viewBilltype.ReportType;
                        isHeader = viewBilltype.IsHeader;
                        isDetail = viewBilltype.IsDetail;
                    }
                }
                else
                {
                    billtype = reportName;
                }
                // When no bill type resolves, for example an unknown report name, an empty list is
                // returned and no column query runs.
                if (string.IsNullOrEmpty(billtype))
                {
                    return new List<ExtensionColumnEntity>();
                }

                StringBuilder sb = new StringBuilder();
                var sqldbapar = new TelriDor.DbConnection.SqlDbParameters();
                // This parameter is added before any builder runs. The report and bill builders
                // split it on commas, the basics query compares it with ConfigModuleID, and the
                // shared-detail query does not use it.
                sqldbapar.Add("@BillTypes", billtype);

                // "basics" and "shareddetail" have fixed queries. Every other extendType
                // ("report", "bill", "selfbill" and so on) goes by type: 0 to 4 use GetDefineStr
                // and 5 uses GetVarietyDefineStr.
                if (extendType == "basics")
                {
                    GetbasicsDefineStr(sb);
                }
                else if (extendType == "shareddetail")
                {
                    GetSharedDetailsDefineStr(sb);
                }
                else
                {
                    if (type < 5)
                    {
                        GetDefineStr(type, isHeader, isDetail, extendType, reportType, sb, sqldbapar);
                    }

                    if (type == 5)
                    {
                        GetVarietyDefineStr(extendType, reportType, sb, sqldbapar);
                    }
                }
                string sqlStr = sb.ToString();

                // Rows map onto ReportColumnDto by column name, so the SQL aliases
                // (BillDisplayName, ReportDisplayName, datafield and the rest) must keep matching
                // the DTO property names.
                var columns = dbcontext.Query<ReportColumnDto>(sqlStr, sqldbapar).ToList();
                var response = new List<ExtensionColumnEntity>();
                foreach (var column in columns)
                {
                    ExtensionColumnEntity entity = new ExtensionColumnEntity();
                    string caption = "";
                    // A part prefix is added only for reports outside the three listed report
                    // types. Header rows get "表头.", part-2 rows get "物料." when type is 5, and all
                    // other rows get "明细.". Example: report type 0 with DetailPart 1 gives "明细."
                    // plus the display name.
                    if (extendType == "report" && reportType != 102001 && reportType != 201001 && reportType != 312001)
                    {
                        caption = column.DetailPart == 0 ? "表头." : ((type == 5 && column.DetailPart == 2) ? "物料." : "明细.");
                    }
                    string showname = "";
                    // The display name falls back to Defaultname when the configured name is
                    // blank. Bill-style pages use BillDisplayName and reports/basics use
                    // ReportDisplayName. Any other extendType leaves the name empty, so the
                    // caption is only the prefix.
                    if (extendType == "bill" || extendType == "shareddetail")
                    {
                        showname = string.IsNullOrWhiteSpace(column.BillDisplayName) ? column.Defaultname : column.BillDisplayName;
                    }
                    if (extendType == "selfbill")
                    {
                        // For "selfbill" the caption is replaced outright: "产成品." for DetailPart 1
                        // and no prefix otherwise.
                        caption = column.DetailPart == 1 ? "产成品." : "";
                        showname = string.IsNullOrWhiteSpace(column.BillDisplayName) ? column.Defaultname : column.BillDisplayName;
                    }
                    if (extendType == "report" || extendType == "basics")
                    {
                        showname = string.IsNullOrWhiteSpace(column.ReportDisplayName) ? column.Defaultname : column.ReportDisplayName;
                    }

                    entity.Caption = caption + showname;
                    entity.DataField = column.datafield;
                    entity.ColumnType = ColumnType(column.DataTypeID);
                    // Every generated column is read-only. Text columns are capped at 1000
                    // characters, and DataTypeID 3 (number in ColumnType) gets its decimal scale
                    // from DecimalDigit.
                    IHashObject hash = new HashObject();
                    hash["readOnly"] = true;
                    if (entity.ColumnType == GridExtensionColumnType.text)
                    {
                        hash["maxLength"] = 1000;
                    }
                    if (column.DataTypeID == 3)
                    {
                        hash["decimalScale"] = column.DecimalDigit;
                    }
                    // Data types 4, 5, 6, 7, 8 and 13 get a replaceText: empty when the matching
                    // LimitSetting view flag is true, "****" otherwise. Type 6 needs both
                    // business-unit flags. All other types get no replaceText.
                    switch (column.DataTypeID)
                    {
                        case 4: hash["replaceText"] = LimitSetting.LIMITCOLUMN_ETYPE_NAME_VIEV ? "" : "****"; break;
                        case 5: hash["replaceText"] = LimitSetting.LIMITCOLUMN_PTYPE_NAME_VIEV ? "" : "****"; break;
                        case 6: hash["replaceText"] = (LimitSetting.LIMIT_BTYPE_NAME_VIEV && LimitSetting.LIMITCOLUMN_BTYPE_NAME_VIEV) ? "" : "****"; break;
                        case 7: hash["replaceText"] = LimitSetting.LIMITCOLUMN_DTYPE_NAME_VIEV ? "" : "****"; break;
                        case 8: hash["replaceText"] = LimitSetting.LIMITCOLUMN_KTYPE_NAME_VIEV ? "" : "****"; break;
                        case 13: hash["replaceText"] = LimitSetting.LIMITCOLUMN_WTYPE_NAME_VIEV ? "" : "****"; break;
                    }
                    entity.Properties = hash;
                    response.Add(entity);
                }
                return response;
            }
        }


        //根据单据类型(type)显示表头,表体,或表头表体的自定义字段
        private void GetDefineStr(int type, int IsHeader, int IsDetail, string extendType, int reportType, StringBuilder sb, TelriDor.DbConnection.SqlDbParameters sqldbapar)
        {
            // The inner union has two halves. The first takes the bill types' columns in the parts
            // listed in @DetailPart, collapsed to one row per column with the highest part. The
            // second adds every header column (part 0) of those bill types. The datafield is built
            // as head, detail or foot, then "_billdiy_", then the lowercased column name; parts 1
            // and 2 both become "detail". The text ends inside the LEFT JOIN's ON clause so the
            // next append can extend it.
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN (su.DetailPart = 1 or su.DetailPart = 2) THEN 'detail' ELSE 'foot' END)+'_billdiy_' + isnull(lower(cn.UserDefineColumnName),'')) as datafield
                                    ,cn.ShowOrder,cn.DataLen 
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
                                    left join  SYS_userdefine_reportConfig sur 
                                   on su.ColumnID =sur.ColumnID  
                                  and sur.detailpart = CASE WHEN su.DetailPart = 0 THEN 0 WHEN su.DetailPart IN(1,2) THEN 1 ELSE su.DetailPart END
                                        ");
            // This condition is appended before the WHERE, so the report-type filter narrows the
            // LEFT JOIN. A column with no config for this report still appears, only with a null
            // ReportDisplayName.
            if (extendType == "report")
            {
                sb.Append(" and sur.reporttype = @reporttype ");
                sqldbapar.Add("@reporttype", reportType);
            }
            sb.Append(" where su.IsDisplay = 1 and cn.visible=1 and (su.FromColumnID=0  OR su.selectorgroup>0) and cn.FiledType in (2,3,4,6,7,8,9,10,11,12) ");
            // Part filter: type 1 or a header-only report keeps part 0, and type 2 or a
            // detail-only report keeps part 1. When both flags are 0 and type is above 0, parts
            // above 1 are kept. Otherwise there is no filter, e.g. type 0 with IsHeader 1 and
            // IsDetail 1 returns header and detail columns.
            if (type == 1 || (IsHeader == 1 && IsDetail == 0))
            {
                sb.Append(" and su.DetailPart = 0 ");
            }
            else if (type == 2 || (IsDetail == 1 && IsHeader == 0))
            {
                sb.Append(" and su.DetailPart = 1 ");
            }
            else if (IsHeader == 0 && IsDetail == 0 && type > 0)
            {
                sb.Append(" and su.DetailPart >1");
            }
            sb.Append(" GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName ,cn.ShowOrder ,cn.DataLen order by su.DetailPart asc,cn.showorder ");

            // @DetailPart picks the non-header parts that feed the first half of the union. The
            // three listed report types take 1,2,3; types 0, 1 and 2 take 1; type 3 takes 2; type
            // 4 passes the number 4 itself. Parameters bind by name, so adding them after the SQL
            // text is fine.
            if (reportType == 702001 || reportType == 400002 || reportType == 307001)
            {
                sqldbapar.Add("@DetailPart", "1,2,3");
            }
            else if (type == 0)
            {
                sqldbapar.Add("@DetailPart", "1");
            }
            else if (type == 1 || type == 2)
            {
                sqldbapar.Add("@DetailPart", "1");
            }
            else if (type == 3)
            {
                sqldbapar.Add("@DetailPart", "2");
            }
            else
            {
                sqldbapar.Add("@DetailPart", type);
            }
        }


        //获取组装件单据的部件表体自定义字段
        private void GetVarietyDefineStr(string extendType, int reportType, StringBuilder sb, TelriDor.DbConnection.SqlDbParameters sqldbapar)
        {
            // This query mirrors GetDefineStr but keeps part 2 separate. Its datafield prefix is
            // "material", it keeps one distinct row per part instead of the highest part, and the
            // report-config join matches the exact detail part.
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN su.DetailPart = 1 THEN 'detail' when su.DetailPart = 2 then 'material' ELSE 'foot' END)+'_billdiy_' + isnull(lower(cn.UserDefineColumnName),'')) as datafield
                                    ,cn.ShowOrder,cn.DataLen  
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
            // As in GetDefineStr, the report-type filter sits inside the LEFT JOIN condition
            // rather than in the WHERE.
            if (extendType == "report")
            {
                sb.Append(" and sur.reporttype = @reporttype ");
                sqldbapar.Add("@reporttype", reportType);
            }

            sb.Append(" where su.IsDisplay = 1 and cn.visible=1 and (su.FromColumnID=0  OR su.selectorgroup > 0) and cn.FiledType in (2,3,4,6,7,8,9,10,11,12) ");
            // Parts 1 and 2 are always both requested here, so component and material columns come
            // back together.
            sqldbapar.Add("@DetailPart", "1,2");

            sb.Append(" GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName ,cn.ShowOrder,cn.DataLen order by su.DetailPart asc,cn.showorder ");
        }

        //获取基础资料单据的自定义字段
        private void GetbasicsDefineStr(StringBuilder sb)
        {
            // Basic-data fields compare @BillTypes with ConfigModuleID, keep only columns with
            // isused = 1, and use the bare lowercased column name as datafield with no head/detail
            // prefix.
            sb.AppendFormat(@"select su.ColumnID,lower(su.UserDefineColumnName) as datafield, su.DefaultName, MAX(su.DisplayName)ReportDisplayName
            , su.DataTypeID, FromColumnID, su.DecimalDigit, isused, su.selectorgroup,su.ShowOrder
             from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID
             INNER JOIN  Sys_Column_UserDefineDisplayName cn ON su.ColumnID = cn.ColumnID 
             where cc.ConfigModuleID = @BillTypes and cn.visible=1 and su.isused = 1 and(su.FromColumnID = 0  OR su.selectorgroup > 0)
             group by su.ColumnID, su.DefaultName, su.DataTypeID, FromColumnID, su.DecimalDigit, isused, su.selectorgroup,su.UserDefineColumnName,su.ShowOrder 
            order by su.ShowOrder");
        }
        
        /// <summary>
        /// The bill types and parts are fixed inside the SQL: part 1 of bill type 34 and part 2 of
        /// bill type 16, with no report-type filter on the config join.
        /// </summary>
        private void GetSharedDetailsDefineStr(StringBuilder sb)
        {
            // Both parts map to a "detail" datafield prefix, and the report-config join maps parts
            // 1 and 2 to config part 1.
            sb.AppendFormat(@"SELECT su.ColumnID, su.DataTypeID ,su.DecimalDigit , su.DetailPart, MAX((CASE WHEN cn.DataTypeID = 3 THEN 1 ELSE 0 END)) as issummary, MAX(su.DefaultName) as DefaultName,MAX(su.DisplayName) as BillDisplayName
                                    ,MAX(sur.DisplayName) as ReportDisplayName, ((CASE WHEN  su.DetailPart = 0 THEN 'head' WHEN (su.DetailPart = 1 or su.DetailPart = 2) THEN 'detail' ELSE 'foot' END)+'_billdiy_' + isnull(lower(cn.UserDefineColumnName),'')) as datafield
                                    ,cn.ShowOrder 
                                   from (
                                     select  ColumnID,DefaultName,MAX(DisplayName) DisplayName,DataTypeID,max(cc.DetailPart) DetailPart,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
                                        from Sys_Column_ConfigMoudle cc INNER JOIN Sys_Column_UserDefine  su ON cc.ConfigModuleID = su.ConfigModuleID 
                                        inner join   dbo.f_split('34,16',',')BT on BT.a=cc.BillType 
										where (cc.DetailPart = 1 and cc.BillType in(34)) or (cc.DetailPart = 2 and cc.BillType in(16))
                                        group by ColumnID,DefaultName,DataTypeID,FromColumnID,DecimalDigit,IsDisplay,su.selectorgroup
              
                                  )su INNER JOIN  Sys_Column_UserDefineDisplayName cn ON su.ColumnID = cn.ColumnID 
                                   left join  SYS_userdefine_reportConfig sur 
                                   on su.ColumnID =sur.ColumnID  
                                  and sur.detailpart = CASE WHEN su.DetailPart = 0 THEN 0 WHEN su.DetailPart IN(1,2) THEN 1 ELSE su.DetailPart END
								   where su.IsDisplay = 1 and cn.visible=1 and (su.FromColumnID=0  OR su.selectorgroup>0)				
								   GROUP BY su.ColumnID, su.DataTypeID, su.DecimalDigit, su.DetailPart, cn.UserDefineColumnName,cn.ShowOrder order by cn.ShowOrder ");

        }

        //获取单据关联的报表
        private ReportInfo GetBilltype(string ReportName)
        {
            // The lookup is cached per account and keyed by report name. The factory queries
            // Sys_ReportName only when the cache has no entry for that name.
            object billtype = memoryCacheManager.GetCache(SessionManager.AccountId().ToString() + Key).Get(
                ReportName, (rn) =>
                {
                    using (var dbcontext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
                    {
                        TelriDor.DbConnection.SqlDbParameters sqldbapar = new TelriDor.DbConnection.SqlDbParameters();
                        sqldbapar.Add("@reportName", rn);
                        var sql = @"select ReportType,BillType,IsHeader,IsDetail from Sys_ReportName where ReportName =@reportName";
                        return dbcontext.QueryFirstOrDefault<ReportInfo>(sql, sqldbapar);
                    }
                });
            // A null result becomes an empty ReportInfo, so callers get an object whose BillType
            // is checked for emptiness.
            return billtype != null ? (ReportInfo)billtype : new ReportInfo();
        }

        //获取字段类型
        public GridExtensionColumnType ColumnType(int number)
        {
            // DataTypeID 2 maps to text, 3 to number and 10 to datetime. Every other id, including
            // the masked types 4 to 8 and 13, falls back to text and so receives the
            // 1000-character limit in ColumnsInfo.
            switch (number)
            {
                case 2:
                    {
                        return GridExtensionColumnType.text;
                    }

                case 3:
                    {
                        return GridExtensionColumnType.number;
                    }

                case 10:
                    {
                        return GridExtensionColumnType.datetime;
                    }

            }
            return GridExtensionColumnType.text;
        }

        /// <summary>
        /// Resolves the bill type exactly as ColumnsInfo does. When none is found it returns a
        /// ReportInfo with IsHeader and IsDetail set to 0; otherwise it returns the first row from
        /// F_QueryBillOnUserDefine.
        /// </summary>
        public ReportInfo GetIsUseDefine(string reportName, string extendType = "report")
        {
            var info = new ReportInfo();
            using (var dbcontext = IocInstance.Resolve<TelriDor.DbConnection.IDbContextFactory>().Create())
            {
                string billtype = "";
                info.IsHeader = 0;
                info.IsDetail = 0;
                if (extendType == "report")
                {
                    var viewBilltype = GetBilltype(reportName);
                    if (viewBilltype != null)
                    {
                        billtype = viewBilltype.BillType;
                    }
                }
                else
                {
                    billtype = reportName;
                }
                if (string.IsNullOrEmpty(billtype))
                {
                    return info;
                }

                var sqldbapar = new TelriDor.DbConnection.SqlDbParameters();
                sqldbapar.Add("@BillTypes", billtype);

                var sqlStr = @"SELECT isheader,isdetail FROM dbo.F_QueryBillOnUserDefine(@BillTypes)";
                return dbcontext.QueryFirstOrDefault<ReportInfo>(sqlStr, sqldbapar);
            }
        }

        /// <summary>
        /// Row shape for the column queries. The basics query returns no DetailPart or
        /// BillDisplayName, so those properties keep their defaults for basic-data rows.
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
