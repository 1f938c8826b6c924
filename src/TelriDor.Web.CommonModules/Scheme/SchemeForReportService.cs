/*
 * Stores and reads per-user query plans for reports. A plan row in Sys_QueryPlan_index is keyed by
 * EID and ReportName, its filter values go in Sys_QueryPlan_Detail, and its sort settings go in
 * Sys_QueryPlan_order. Saving maps the DTO to the index model and checks the name. Then, in one
 * transaction, it removes any earlier default plans of that report, inserts the index row, and
 * uses the new identity for the detail and order rows. Reading returns either the plan list for a
 * dropdown or one plan's field-to-value pairs plus its sort list. The read methods open their own
 * database context, while the insert helpers and DelDefaultScheme run on the context and
 * transaction passed in.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace TelriDor.Web.CommonModules.Scheme
{
    /// <summary>
    /// 界面方案service
    /// </summary>
    public class SchemeForReportService
    {
        /// <summary>
        /// 添加界面方案
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static SchemeResult AddScheme(SchemeDto dto)
        {
            // EID is overwritten from the session after mapping, so the index row belongs to the
            // logged-in user. QueryDefaultScheme below still reads dto.EID, which SchemeService
            // sets from the same session value.
            Sys_QueryPlan_Index_Model _params = IocManager.Instance.Resolve<ICreateMapper>().Map<Sys_QueryPlan_Index_Model>(dto);
            _params.EID = SessionManager.EID;

            // A default plan skips the duplicate-name check because IsRepeat returns false for it;
            // the old default is replaced instead.
            if (IsRepeat(_params))
            {
                return SchemeResult.Fail("查询方案重名，请更换查询方案名称");
            }
            string defaultquerplanid = "";//当前转行的查询方案

            // Ids of the current default plans are read before the transaction opens, on a
            // separate context. An empty string means there is none.
            if (dto.IsDefault)
            {
                defaultquerplanid = QueryDefaultScheme(dto);
            }
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Deleting the old default and inserting the new plan share one transaction, so a
                // failure in any step rolls back all of them and the earlier default stays in
                // place.
                dbcontext.BeginTransaction();
                try
                {
                    //delDefalut

                    if (!string.IsNullOrWhiteSpace(defaultquerplanid))
                    {
                        DelDefaultScheme(defaultquerplanid, dbcontext);
                    };
                    // The identity returned here keys the detail and order rows; InsertScheme
                    // yields 0 when no identity is produced.
                    int schemeID = InsertScheme(_params, dbcontext);
                    InsertDetails(schemeID, dto.DataSource, dbcontext);
                    InsertGridSchemeDetails(schemeID, dto.DataSource, dbcontext);
                    dbcontext.Commit();
                }
                catch (Exception ex)
                {
                    // The exception message goes back to the caller as a FAIL result instead of
                    // being rethrown.
                    dbcontext.Rollback();
                    return SchemeResult.Fail(ex.Message);
                }
            }
            return SchemeResult.Success("查询方案保存成功");
        }
        /// <summary>
        /// judge Query id exists.
        /// <param name="planID"></param>
        /// </summary>
        private static bool IsExistsPlan(int planID)
        {
            // TOP 1 caps the result at one row, so the method returns true exactly when the plan
            // id is present.
            string qrySql = @"SELECT TOP 1 1 FROM Sys_QueryPlan_index WHERE QueryPlanID = @QueryPlanID";

            DataTable queryDT = new DataTable();
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@QueryPlanID", planID);
                queryDT = dbcontext.QueryDataTable(qrySql, param);
            }

            return queryDT.Rows.Count == 1;
        }

        /// <summary>
        /// judge the Repeat Query Plan .
        /// </summary>
        private static bool IsRepeat(Sys_QueryPlan_Index_Model _params)
        {
            // Default plans are never reported as duplicates, even when another plan of the report
            // has the same name.
            if (_params.IsDefault)
            {
                return false;
            }

            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sqlSyntax = " SELECT 1 as isexists FROM sys_QueryPlan_Index WHERE ReportName = @ReportName AND EID = @EID AND QueryPlanName=@QueryPlanName ";
                var param = new SqlDbParameters();
                param.Add("@EID", _params.EID);
                param.Add("@ReportName", _params.ReportName);
                param.Add("@QueryPlanName", _params.QueryPlanName);
                // No matching row yields null and therefore false; a found row returns true
                // through its constant 1 column.
                var result = dbcontext.SelectFirstRow(sqlSyntax, param);
                if (result == null)
                {
                    return false;
                }
                return result.GetValue<int>("isexists", 0) == 1;
            }
        }
        /// <summary>
        /// 插入查询方案
        /// </summary>
        /// <param name="_params"></param>
        /// <param name="dbcontext"></param>
        private static int InsertScheme(Sys_QueryPlan_Index_Model _params, IDbContext dbcontext)
        {
            // The insert and the identity lookup run as one batch in the caller's transaction.
            // SCOPE_IDENTITY returns the id generated in this batch, and ISNULL turns a missing
            // value into 0.
            string sqlSyntax = @"
                                    INSERT INTO sys_QueryPlan_Index(EID,ReportName,QueryPlanName,IsDefault)
                                     VALUES(@eid,@ReportName,@QueryPlanName,@IsDefault);
                                    SELECT ISNULL(SCOPE_IDENTITY(),0) as sid";

            SqlDbParameters param = new SqlDbParameters();
            param.Add("@eid", _params.EID);
            param.Add("@ReportName", _params.ReportName);
            param.Add("@QueryPlanName", _params.QueryPlanName);
            param.Add("@IsDefault", _params.IsDefault);

            int result = dbcontext.ExecuteScalar<int>(sqlSyntax, param, dbcontext.Transaction);
           
            return result;
        }
        /// <summary>
        /// 插入查询方案明细
        /// </summary>
        /// <param name="schemeID"></param>
        /// <param name="details"></param>
        private static bool InsertDetails(int schemeID, IHashObject details, IDbContext dbcontext)
        {

            // Builds a single INSERT ... SELECT over a VALUES table named SchemeTemp, with one
            // parenthesized tuple per kept key, so all filter values are written in one statement.
            StringBuilder sb = new StringBuilder();
            string basicType = "";
            sb.AppendLine(" INSERT INTO Sys_QueryPlan_Detail(QueryPlanID,DataField,DataValue,BaseType)");
            sb.AppendLine(" SELECT QueryPlanID,DataField,DataValue,BaseType FROM( ");
            sb.AppendLine(" VALUES");
            int i = 0;
            // paramIndex advances only for keys that are actually written, so parameter suffixes
            // stay consecutive when keys are skipped; i stays 0 throughout.
            int paramIndex = 0;
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@QueryPlanID", schemeID);
            var strValue = new StringBuilder();
            foreach (string key in details.Keys)
            {
                string valueStr = string.Empty;

                // SchemeID and SchemeName are matched case-insensitively and never stored as
                // filter values.
                if (key.Trim().ToLower() == "SchemeID".Trim().ToLower() || key.Trim().ToLower() == "SchemeName".Trim().ToLower())
                {
                    continue;
                }
                //负责人字段
                if (key == "eid" || key == "buyhander" || key == "etypeid" || key == "Etypeid" || key == "maker" || key == "auditor" || key == "invalidman" || key == "audit")
                {
                    basicType = "Bas_Employee";
                }
                else if (key == "kid" || key == "kinid" || key == "koutid" || key == "ktypeid")
                {//仓库
                    basicType = "Bas_Stock";
                }
                else if (key == "bid" || key == "dealbid" || key == "btypeid" || key == "dealbtypeid")
                {//客户
                    basicType = "Bas_Btype";
                }
                else if (key == "pid" || key == "ptypeid")
                {//品种
                    basicType = "Bas_Ptype";
                }
                else if (key == "did" || key == "dtypeid")
                {//部门
                    basicType = "Bas_Department";
                }
                else if (key == "cid")
                {//币种
                    basicType = "Ac_Currency";
                }
                else if (key == "sid" || key == "stypeid")
                {//渠道
                    basicType = "Bas_Stype";
                }
                else if (key == "pcid")
                {//品种分类
                    basicType = "Bas_PTypeCategory";
                }
                else if (key == "aid" || key == "atypeid" || key == "feeaid")
                {//科目
                    basicType = "Ac_Items";
                }
                else if (key == "areaid")
                {//区域地区
                    basicType = "Bas_AreaType";
                }
                else if (key == "ptypeunitsid")
                {//单位
                    basicType = "Bas_PType_Unit";
                }
                else if (key == "brandid")
                {//品牌
                    basicType = "Bas_Brand";
                }
                else if (key == "vipcardtypeid" || key == "cardtype")
                {//vip卡类型
                    basicType = "Bas_VipCardType";
                }
                else if (key.Trim().ToLower() == "wid")
                {//车间
                    basicType = "Bas_WorkShop";
                }
                else
                {
                    basicType = null;
                }

                string qrySql = string.Empty;
                // Array values are joined with commas, e.g. [3, 7] becomes "3,7". An empty array
                // gives an empty string, and that key is skipped below.
                if (details.GetValue<object>(key) is System.Array)
                {
                    var arr = details.GetValue<System.Array>(key);
                    for (int j = 0; j < arr.Length; j++)
                    {
                        valueStr += arr.GetValue(j).ToString() + ",";
                    }

                    valueStr = valueStr.Length == 0 ? "" : valueStr.Substring(0, (valueStr.Length - 1));
                }
                else if (key.IndexOf("efullname") > -1 || key.IndexOf("revisername") > -1 || key.IndexOf("postername") > -1 || //负责人
                        key.IndexOf("bfullname") > -1 || key.IndexOf("dealfullname") > -1 || // 客户
                        key.IndexOf("dfullname") > -1 ||//部门
                        key.IndexOf("kfullname") > -1 || key.IndexOf("kinidfullname") > -1 || key.IndexOf("koutfullname") > -1 || // 仓库
                        key.IndexOf("pfullname") > -1 ||//品种
                        key.IndexOf("pcfullname") > -1 || key.IndexOf("ptypecategoryfullname") > -1 || key.IndexOf("itemfullname") > -1 || key.IndexOf("arfullname") > -1 || key.IndexOf("afullname") > -1 ||
                        key.IndexOf("vipcardfullname") > -1 || key.IndexOf("ptypeunitsname") > -1 || key.IndexOf("brandfullname") > -1 || key.IndexOf("vipcardtypename") > -1 ||
                        key.IndexOf("makername") > -1 || key.IndexOf("auditorname") > -1 || key.IndexOf("invalidmanname") > -1 || key.IndexOf("typename") > -1 || key.IndexOf("vipcardtypename") > -1 || key.IndexOf("buyefullname") > -1

                        )
                {
                    valueStr = "    ";
                }
                else
                {
                    valueStr = details.GetValue<string>(key);
                }

                // Null or empty values are dropped. Booleans sent as text are stored as 1 or 0,
                // compared case-insensitively.
                if (valueStr == null || valueStr == "")
                {
                    continue;
                }
                else if (valueStr.ToLower() == "true")
                {
                    valueStr = "1";
                }
                else if (valueStr.ToLower() == "false")
                {
                    valueStr = "0";
                }
                // Because i never changes and the loop runs only when details has keys, each tuple
                // gets a trailing comma; the last one is removed after the loop.
                string sqlStr = string.Format(@"(@QueryPlanID,@DataField{0},@DataValue{0},@BaseType{0}){1}", paramIndex
                                            , i < details.Count ? "," : "");
                // Each tuple uses its own numbered parameters, e.g. the third written key gets
                // @DataField2, @DataValue2 and @BaseType2, while @QueryPlanID is shared by all.
                param.Add("@DataField" + paramIndex, key);
                param.Add("@DataValue" + paramIndex, valueStr);
                // Keys without a base table store an empty string, not NULL.
                param.Add("@BaseType" + paramIndex, basicType ?? "");
                paramIndex++;
                strValue.Append(sqlStr);
            }

            var str = strValue.ToString().Trim();
            // Trim leaves the trailing comma as the last character, and that comma is then cut so
            // the VALUES list is valid.
            if (str.LastIndexOf(",") >= 0 && str.Length > 0)
            {
                str = str.Substring(0, str.Length - 1);
            }
            sb.Append(str);
            sb.AppendLine(")SchemeTemp( QueryPlanID,DataField,DataValue,BaseType)");
            // With no kept keys the statement would have an empty VALUES list, so nothing is
            // executed and the method reports success.
            if (string.IsNullOrEmpty(str))
            {
                return true;
            }
            else
            {
                // Returns whether at least one row was inserted; AddScheme does not use this
                // value.
                return dbcontext.Execute(sb.ToString(), param, dbcontext.Transaction) > 0;
            }

        }

        /// <summary>
        ///  插入表格显示方案
        /// </summary>
        /// <param name="schemeID"></param>
        /// <param name="details"></param>
        private static void InsertGridSchemeDetails(int schemeID, IHashObject details, IDbContext dbcontext)
        {
            // Sort settings come from the orderfieldlist entry and are used only when it is an
            // object[]. Any other type yields null, and nothing is written.
            object[] orderList = details.ContainsKey("orderfieldlist") ? (details["orderfieldlist"] as object[]) : null;

            if (orderList == null || orderList.Length == 0)
            { return; };
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(" INSERT INTO Sys_QueryPlan_order(QueryPlanID,OrderField,OrderBy,OrderShowOrder)");
            SqlDbParameters param = new SqlDbParameters();
            param.Add("@QueryPlanID", schemeID);
            IHashObject hashObj;
            // Each entry becomes one SELECT of parameters, chained with UNION, so identical
            // entries collapse into a single inserted row.
            for (int i = 0; i < orderList.Length; i++)
            {
                hashObj = orderList[i] as IHashObject;
                if (i > 0)
                {
                    sb.Append("UNION ");
                }
                sb.Append(string.Format(@" SELECT @QueryPlanID,@OrderField{0},@OrderBy{0},@OrderId{0} ", i));
                param.Add("@OrderField" + i, hashObj.GetValue<string>("orderfield") ?? "");
                param.Add("@OrderBy" + i, hashObj.GetValue<string>("orderby") ?? "");
                // orderid is passed as read, with no empty-string fallback, unlike the other two
                // columns.
                param.Add("@OrderId" + i, hashObj.GetValue<string>("orderid"));

            }
            dbcontext.Execute(sb.ToString(), param, dbcontext.Transaction);
        }

        /// <summary>
        /// 获取查询方案中的默认方案ID
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private static string QueryDefaultScheme(SchemeDto dto)
        {
            // All default plans of the report are returned, joined as e.g. "12,15", so
            // DelDefaultScheme can remove them together.
            string sqlSyntax = @"SELECT queryplanid  FROM Sys_QueryPlan_index where eid=@eid AND IsDefault=1 AND ReportName=@ReportName";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@eid", dto.EID);
                param.Add("@ReportName", dto.ReportName);
                var result = dbcontext.Query<int>(sqlSyntax, param).ToList();
                return string.Join(",", result);
            }
        }
        public static void DelDefaultScheme(string defaultIDs, IDbContext db)
        {
            StringBuilder strSql = new StringBuilder();
            // The comma-joined id list is split in SQL by DBO.F_Split and blank pieces are
            // dropped. The plan, its details and its sort rows are then deleted in the caller's
            // transaction.
            strSql.Append(" DELETE FROM Sys_QueryPlan_index WHERE   QueryPlanID in (SELECT * FROM DBO.F_Split('' + @QueryPlanID + '',',') WHERE ISNULL(A,'') <> '') ");
            strSql.Append(" DELETE FROM Sys_QueryPlan_Detail WHERE   QueryPlanID in (SELECT * FROM DBO.F_Split('' + @QueryPlanID + '',',') WHERE ISNULL(A,'') <> '') ");
            strSql.Append(" DELETE FROM Sys_QueryPlan_Order WHERE  QueryPlanID in (SELECT * FROM DBO.F_Split('' + @QueryPlanID + '',',') WHERE ISNULL(A,'') <> '') ");

            var sqlParam = new SqlDbParameters();
            sqlParam.Add("@QueryPlanID", defaultIDs);
            db.Execute(strSql.ToString(), sqlParam, db.Transaction);
        }
        public static SchemeResult DelScheme(SchemeDto dto)
        {
            // A plan id of zero or below means no plan was chosen.
            if (dto.QueryPlanID <= 0)
            {
                return SchemeResult.Fail("请选择需要删除的查询方案");
            }
            StringBuilder strSql = new StringBuilder();
            // Detail and order rows are removed first, each only while the index row still exists
            // for this EID. Deleting the index row last keeps that ownership check working.
            strSql.Append(" DELETE FROM Sys_QueryPlan_Detail WHERE QueryPlanID =@QueryPlanID AND EXISTS (SELECT 1 FROM Sys_QueryPlan_index WHERE QueryPlanID =@QueryPlanID AND EID =@EID)");
            strSql.Append(" DELETE FROM Sys_QueryPlan_Order WHERE QueryPlanID =@QueryPlanID AND EXISTS (SELECT 1 FROM Sys_QueryPlan_index WHERE QueryPlanID =@QueryPlanID AND EID =@EID)");
            strSql.Append(" DELETE FROM Sys_QueryPlan_index WHERE QueryPlanID =@QueryPlanID AND EID =@EID");

            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    var sqlParam = new SqlDbParameters();
                    sqlParam.Add("@QueryPlanID", dto.QueryPlanID);
                    sqlParam.Add("@EID", dto.EID);
                    // All three deletes run as one batch in one transaction. A failure rolls back
                    // and returns FAIL with the error message appended.
                    db.BeginTransaction();
                    db.Execute(strSql.ToString(), sqlParam, db.Transaction);
                    db.Commit();
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    return SchemeResult.Fail(string.Format("{0}，错误原因：{1}", "查询方案删除失败", ex.Message));
                }
            }
            return SchemeResult.Success("查询方案删除成功");
        }
        /// <summary>
        /// 获取默认查询方案ID
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static string GetQueryDefaultScheme(SchemeDto dto)
        {
            // Same lookup as QueryDefaultScheme: every default plan id for the report and EID,
            // joined with commas, or an empty string when there is none.
            List<int> list = new List<int>();
            string sqlSyntax = @"
                            SELECT queryplanid
                            FROM Sys_QueryPlan_index
                            WHERE ReportName = @ReportName AND EID = @EID AND ISDefault=1
                            ";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", dto.EID);
                param.Add("@ReportName", dto.ReportName);
                list = dbcontext.Query<int>(sqlSyntax, param).ToList();
            }

            return string.Join(",", list);
        }
        /// <summary>
        /// 获取方案下拉框数据
        /// </summary>
        /// <returns></returns>
        public static DataTable GetQueryScheme(SchemeDto dto)
        {
            DataTable dt = new DataTable();
            // UNION ALL lists default plans before the others, so a default, when present, is the
            // first row.
            string sqlSyntax = @"
                            SELECT queryplanid, queryplanname, isdefault
                            FROM Sys_QueryPlan_index
                            WHERE ReportName = @ReportName AND EID = @EID AND ISDefault=1
                            UNION ALL
                            SELECT queryplanid, queryplanname, isdefault
                            FROM Sys_QueryPlan_index
                            WHERE ReportName = @ReportName AND EID = @EID AND ISDefault=0";
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@EID", dto.EID);
                param.Add("@ReportName", dto.ReportName);
                dt = dbcontext.QueryDataTable(sqlSyntax, param);
            }
            // When the first row is not a default, or there are no rows, a prompt entry with id -1
            // is put at the top instead of a plan.
            bool exists = false;
            if (dt.Rows.Count > 0)
            {
                exists = Convert.ToBoolean(dt.Rows[0]["isdefault"]);
            }

            if (!exists)
            {
                var dr = dt.NewRow();
                dr["queryplanid"] = -1;
                dr["queryplanname"] = "请选择查询方案";
                dr["isdefault"] = 0;
                dt.Rows.InsertAt(dr, 0);
            }
            return dt;
        }
        /// <summary>
        /// 获取查询方案查询明细
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static IHashObject GetQuerySchemeDetail(SchemeDto dto)
        {
            string sqlSyntax = "SELECT d.datafield, d.datavalue FROM Sys_QueryPlan_Detail d INNER JOIN Sys_QueryPlan_index i ON i.QueryPlanID=d.QueryPlanID WHERE d.QueryPlanID = @QueryPlanID AND i.EID=@EID";
            // For a default request the plan id is ignored and the default plan of this EID and
            // report is read; otherwise the plan must belong to this EID.
            if (dto.IsDefault)
            {
                sqlSyntax = @"    SELECT d.datafield, d.datavalue
                                    FROM Sys_QueryPlan_Detail  d INNER JOIN Sys_QueryPlan_index i ON i.QueryPlanID=d.QueryPlanID
                                    WHERE  i.Isdefault=1 AND i.EID=@EID  AND i.ReportName=@ReportName";
            }
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@QueryPlanID", dto.QueryPlanID);
                param.Add("@EID", dto.EID);
                param.Add("@ReportName", dto.ReportName);
                var dtList = dbcontext.Select(sqlSyntax, param);
                IHashObject dtSchemes = new HashObject();
                // Rows with a blank field name are skipped; a field repeated across rows keeps the
                // last value read.
                foreach (IHashObject item in dtList)
                {
                    string field = item.GetValue<string>("datafield", "");
                    string value = item.GetValue<string>("datavalue", "");
                    if (!field.IsNullOrWhiteSpace())
                    {
                        dtSchemes[field] = value; ;
                    }
                }
                // Sort rows use the same plan selection and are attached only when there are any.
                var orderList = QueryOrderFiledSchemeDetail(dto);
                if (orderList != null && orderList.Count > 0)
                {
                    dtSchemes["orderfilelist"] = orderList;
                }
                return dtSchemes;
            }
        }
        public static IHashObjectList QueryOrderFiledSchemeDetail(SchemeDto dto)
        {
            // ordershoworder is aliased to orderid, so the rows carry the same keys that
            // InsertGridSchemeDetails reads when saving.
            string sqlSyntax = @"   SELECT d.queryplanid,d.orderfield,d.orderby,d.ordershoworder as orderid FROM Sys_QueryPlan_order d INNER JOIN Sys_QueryPlan_index i ON i.QueryPlanID=d.QueryPlanID WHERE d.QueryPlanID = @QueryPlanID AND i.EID=@EID   ORDER BY d.[OrderBy]";
            if (dto.IsDefault)
            {
                sqlSyntax = @"    SELECT   d.queryplanid
                                                ,d.orderfield
                                                ,d.orderby
                                                ,d.ordershoworder as orderid
                                    FROM Sys_QueryPlan_order  d INNER JOIN Sys_QueryPlan_index i ON i.QueryPlanID=d.QueryPlanID
                                    WHERE  i.Isdefault=1 AND i.EID=@EID AND i.ReportName=@ReportName ";
            }
            using (IDbContext dbcontext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@QueryPlanID", dto.QueryPlanID);
                param.Add("@EID", dto.EID);
                param.Add("@ReportName", dto.ReportName);
                var dtList = dbcontext.Select(sqlSyntax, param);
                return dtList;
            }
        }
    }





    /// <summary>
    /// 界面方案返回实体
    /// </summary>
    public class SchemeResult
    {
        /// <summary>
        /// Payload for the client, such as the refreshed plan list or plan details. The factories
        /// below leave it null.
        /// </summary>
        public object DataBind { get; set; }

        /// <summary>
        /// Status text: SUCCESS or FAIL from the factories below, or NO_COUNT set directly by
        /// SchemeService.
        /// </summary>
        public string Code { get; set; }

        public string Message { get; set; }

        public static SchemeResult Success(string msg = "查询方案保存成功")
        {
            return new SchemeResult()
            {
                Code = "SUCCESS",
                Message = msg
            };
        }

        public static SchemeResult Fail(string msg)
        {
            return new SchemeResult()
            {
                Code = "FAIL",
                Message = msg
            };
        }
    }
}
