/*
 * Builds the lookup tables that selector lists show for employees, products, departments, business
 * units, brands, stock items and accounting items. Each public method returns a DataTable aimed at
 * one column set: id, typeid, parid, usercode, fullname, sonnum, level. Most methods build a
 * SqlSugar filter from BaseInfoSelecterParams in one of three ways: a text search over leaf rows,
 * browsing one tree level under a parent, or a flat list of leaves. They then inner-join a rights
 * function called with LoginUserInfo.UserID, so that only rows visible to the current user come
 * back. GetDealData and GetAcItemData instead call stored procedures and reshape the tables those
 * return.
 */
using Flee.InternalTypes;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using Ac.IBusiness.Report.Selecter.Simple;
using static Ac.IBusiness.Report.Selecter.Simple.ISimpleSelecterService;
using Ac.Model.BaseInfo.LimitsScope;
namespace Tallenex.Business.TypeS.Report.Selecter.Simple
{
    /// <summary>
    /// Holds no state of its own; every call reads the shared DbManger connection and
    /// LoginUserInfo, so results depend on the logged-in user at call time.
    /// </summary>
    public class SimpleSelecterService : ISimpleSelecterService
    {
        /// <summary>
        /// 获取员工数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetEmployeeData(BaseInfoSelecterParams par)
        {
            // Expressionable composes conditions in call order, so the three Or terms are merged
            // first and each later And narrows that whole match.
            Expressionable<S3_Bas_Employee_Db> where = new Expressionable<S3_Bas_Employee_Db>();

            // Text search wins over tree browsing: when Text is set, Parid and IsTree are ignored
            // for filtering, though IsTree still picks the rights function below.
            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                // Depth follows from the parent code length at five characters per level. Parid
                // "00001" gives 5/5+1 = 2 and a ten-character Parid gives 3. An empty Parid starts
                // at level 2 here, while the other types start at 1.
                var level = string.IsNullOrEmpty(par.Parid) ? 2 : par.Parid.Length / 5 + 1;//员工档案默认是从第二级开始
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(par.IsTree && !par.Parid.IsNullOrWhiteSpace(), p => p.parid == par.Parid);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);
            //1、存储过程，2、存储过程更换之前权限
            string storedProcedureName = par.IsTree ? "F_GetManDetailAllEType" : "F_GetManDetailEType";
            // Only the query is built here; nothing runs until ToDataTable at the end, and the
            // join below is folded into the same SQL.
            var qut = DbManger.Queryable<S3_Bas_Employee_Db>().Where(where.ToExpression());

            //过滤权限数
            var qutDic = DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  EID AS id  FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})");
            // The inner join drops every employee whose eid the function does not return, so a
            // user with no rights gets an empty table with columns.
            var qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.eid == p2.id);

            // The key column is renamed to id so that all selector methods expose the same column
            // names, and rows are sorted by usercode.
            return qutJoin.Select((p1, p2) => new { id = p1.eid, p1.typeid, p1.parid, p1.usercode, p1.fullname, p1.sonnum, p1.level })
                .OrderBy(p1 => p1.usercode)
                .ToDataTable();
        }
        /// <summary>
        /// 获取产品数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetProducteData(BaseInfoSelecterParams par)
        {

            // Same filter scheme as the employee query, except that browsing an empty Parid starts
            // at level 1.
            Expressionable<S3_Bas_PType_Db> where = new Expressionable<S3_Bas_PType_Db>();
            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                // Example: Parid null gives level 1, the top categories; a five-character Parid
                // gives level 2, the children of that category.
                var level = string.IsNullOrEmpty(par.Parid) ? 1 : par.Parid.Length / 5 + 1;
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(par.IsTree && !par.Parid.IsNullOrWhiteSpace(), p => p.parid == par.Parid);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);
            //1、存储过程，2、存储过程更换之前权限
            string storedProcedureName = par.IsTree ? "F_TreeP" : "F_GetManDetailPType";
            var qut = DbManger.Queryable<S3_Bas_PType_Db>().Where(where.ToExpression());

            //过滤权限数
            var qutDic = DbManger.SqlQueryable<BaseInfoLimitsScope_Db>(par.IsTree ? $"SELECT TypeId  FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})" : $"SELECT pid as id  FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})");
            ISugarQueryable<S3_Bas_PType_Db, BaseInfoLimitsScope_Db> qutJoin;
            // The join key has to agree with the column chosen in the SQL above; switching one
            // without the other joins against an unset property.
            if (!par.IsTree)
            {
                qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.pid == p2.id);
            }
            else
            {
                // In tree mode, rights are matched by category code, so a category row appears
                // when its typeid is listed by F_TreeP.
                qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.typeid == p2.typeid);
            }
            // Unlike the employee and brand queries, no OrderBy is applied, so row order is
            // whatever the database returns.
            return qutJoin.Select((p1, p2) => new { id = p1.pid, p1.typeid, p1.parid, p1.usercode, p1.fullname, p1.sonnum, p1.level })
                       .ToDataTable();
        }
        /// <summary>
        /// 获取部门数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetDepartmentData(BaseInfoSelecterParams par)
        {
            // Same three-way filter as the other types, with departments starting at level 1.
            Expressionable<S3_Bas_Department_Db> where = new Expressionable<S3_Bas_Department_Db>();

            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                // Uses the IsNullOrEmpty extension instead of string.IsNullOrEmpty; both treat
                // null and "" as the top level.
                var level = par.Parid.IsNullOrEmpty() ? 1 : par.Parid.Length / 5 + 1;
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(par.IsTree && !par.Parid.IsNullOrWhiteSpace(), p => p.parid == par.Parid);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);
            //1、存储过程，2、存储过程更换之前权限
            string storedProcedureName = par.IsTree ? "AcFun_GetManDetailAllDType" : "F_GetManDetailDType";
            // The department rights function returns did, aliased to id for the join below.
            var qut = DbManger.Queryable<S3_Bas_Department_Db>().Where(where.ToExpression());

            //过滤权限数
            var qutDic = DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  did as id FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})");
            var qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.did == p2.id);

            return qutJoin.Select((p1, p2) => new { id = p1.did, p1.typeid, p1.parid, p1.usercode, p1.fullname, p1.sonnum, p1.level })
                .ToDataTable();
        }
        /// <summary>
        /// 获取往来单位数据，老版本
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        [Obsolete("请使用新版本")]
        private DataTable GetDealDataOld(BaseInfoSelecterParams par)
        {
            // Kept only as the body of GetBtypeData; GetDealData now serves business units through
            // a stored procedure.
            Expressionable<S3_Bas_BType_Db> where = new Expressionable<S3_Bas_BType_Db>();
            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                // Unlike the other tree queries, tree mode here filters by level only and adds no
                // parid condition, so every node at that depth comes back.
                var level = string.IsNullOrEmpty(par.Parid) ? 1 : par.Parid.Length / 5 + 1;
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);
            //1、存储过程，2、存储过程更换之前权限
            string storedProcedureName = par.IsTree ? "F_GetManDetailAllBType" : "F_GetManDetailBType";
            var qut = DbManger.Queryable<S3_Bas_BType_Db>().Where(where.ToExpression());

            // Like the product query, tree mode selects TypeId and list mode selects bid as id,
            // and the join below must use the matching key.
            var qutDic = DbManger.SqlQueryable<BaseInfoLimitsScope_Db>(par.IsTree ? $"SELECT TypeId  FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})" : $"SELECT bid as id  FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})");
            ISugarQueryable<S3_Bas_BType_Db, BaseInfoLimitsScope_Db> qutJoin;
            if (!par.IsTree)
            {
                qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.bid == p2.id);
            }
            else
            {
                qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.typeid == p2.typeid);
            }
            return qutJoin.Select((p1, p2) => new { id = p1.bid, p1.typeid, p1.parid, p1.usercode, p1.fullname, p1.sonnum, p1.level })
                .ToDataTable();
        }
        /// <summary>
        /// 获取往来单位数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetDealData(BaseInfoSelecterParams par)
        {
            // The stored procedure does the filtering and the rights check itself, using the
            // operator id; sid 2 asks for suppliers according to the parameter note.
            var table = DbManger.Ado
                .UseStoredProcedure()
                .GetDataTable("Ac_SearchBtype", new List<SugarParameter>
                {
                new SugarParameter("@parid",par.Parid??string.Empty) ,//上级类型
                new SugarParameter("@filter",!par.Text.IsNullOrEmpty()? par.Text.Trim():string.Empty) ,//过滤条件(对于参照模式下,传入的是按钮内的文本)
                new SugarParameter("@mode",!par.Text.IsNullOrEmpty()? "FullNameOrUserCode" :string.Empty) ,//过滤方式(FullName:名称,UserCode:编码,拼音:Alpha,FullNameOrUserCode:名称或编码,BarCode:条码,PackCode:包装条码,NumberID:单号)
                new SugarParameter("@OperatorID",LoginUserInfo.UserID) ,//操作员ID
                new SugarParameter("@ACODE",""),//会计编码代码(为空表示非会计科目)
                new SugarParameter("@sid",2),//库存项目(1:客户,2:供应商,22:现金流量编码)
                new SugarParameter("@ShowAllChild",0)//显示所有后代节点类型
                });
            // "ID" must be removed before BID is renamed, because DataTable column names clash
            // without regard to case, and renaming to "id" while "ID" exists throws a
            // duplicate-name exception.
            table.Columns.Remove("ID");
            table.Columns["BID"].ColumnName = "id";
            table.Columns["userCode"].ColumnName = "usercode";
            table.Columns["fullName"].ColumnName = "fullname";
            table.Columns["sonNum"].ColumnName = "sonnum";

            // The array comparison is case-sensitive, so only columns whose names exactly match
            // these lowercase names survive; this is why the renames above are needed.
            var fiterColumn = new[] { "id", "typeid", "parid", "usercode", "fullname", "sonnum", "level" };
            //遍列
            foreach (var col in table.Columns.Cast<DataColumn>().ToArray())
            {
                //不包括代表要删除了
                if (!fiterColumn.Contains(col.ColumnName))
                {
                    // The loop walks a ToArray copy of the columns, so removing columns does not
                    // change the collection being enumerated.
                    table.Columns.Remove(col.ColumnName);
                }
            }
            return table;
        }

        /// <summary>
        /// 获取往来单位(BType)数据: the units read straight from Bas_BType, within the user's
        /// rights (the query of GetDealDataOld).
        /// </summary>
        public DataTable GetBtypeData(BaseInfoSelecterParams par)
        {
#pragma warning disable CS0618
            return GetDealDataOld(par);
#pragma warning restore CS0618
        }

        /// <summary>
        /// 获取品牌数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetroducteBrandData(BaseInfoSelecterParams par)
        {

            // Same filter scheme as the others, with brands starting at level 1.
            Expressionable<S3_Bas_Brand_Db> where = new Expressionable<S3_Bas_Brand_Db>();
            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                var level = string.IsNullOrEmpty(par.Parid) ? 1 : par.Parid.Length / 5 + 1;
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(par.IsTree && !par.Parid.IsNullOrWhiteSpace(), p => p.parid == par.Parid);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);

            // Rows are ordered by usercode and the key brandid is exposed as id.
            return DbManger.Queryable<S3_Bas_Brand_Db>()//品牌没有参照权限
                              .Where(where.ToExpression())
                              .Select((p) => new { id = p.brandid, p.typeid, p.parid, p.usercode, p.fullname, p.sonnum, p.level })
                              .OrderBy(p1 => p1.usercode)
                              .ToDataTable();
        }
        /// <summary>
        /// 获取库存项目数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetKetypData(BaseInfoSelecterParams par)
        {
            //1、存储过程，2、存储过程更换之前权限

            Expressionable<S3_Bas_Stock_Db> where = new Expressionable<S3_Bas_Stock_Db>();
            // Text search again overrides tree browsing; the Sid condition added after it applies
            // in every mode.
            if (!par.Text.IsNullOrEmpty())//当查询文本（简拼，全名，编码模糊查询是）
            {
                where.Or(p => p.fullname.Contains(par.Text));
                where.Or(p => p.usercode.Contains(par.Text));
                where.Or(p => p.pycode.Contains(par.Text));
                where.And(p => p.sonnum == 0);//当查询文本时，查询明细
            }
            else
            {
                // Example: Parid "00001" gives level 2, so tree mode lists the children of that
                // stock category.
                var level = string.IsNullOrEmpty(par.Parid) ? 1 : par.Parid.Length / 5 + 1;
                where.AndIF(par.IsTree, p => p.level == level);
                where.AndIF(par.IsTree && !par.Parid.IsNullOrWhiteSpace(), p => p.parid == par.Parid);
                where.AndIF(!par.IsTree, p => p.sonnum == 0);
            }
            where.And(p => p.deleted == false);
            where.AndIF(par.Sid > 0, p => p.sid == par.Sid);
            // The stock rights functions return KID, which is joined to kid below.
            string storedProcedureName = par.IsTree ? "F_GetManDetailAllKType" : "F_GetManDetailKType";

            // A Sid of 0 or less adds no condition, so stock items of every sid are returned.
            var qut = DbManger.Queryable<S3_Bas_Stock_Db>().Where(where.ToExpression());

            //过滤权限数
            var qutDic = DbManger.SqlQueryable<BaseInfoLimitsScope_Db>($"SELECT  KID as id FROM dbo.{storedProcedureName}({LoginUserInfo.UserID})");
            var qutJoin = qut.InnerJoin(qutDic, (p1, p2) => p1.kid == p2.id);

            return qutJoin.Select((p1, p2) => new { id = p1.kid, p1.typeid, p1.parid, p1.usercode, p1.fullname, p1.sonnum, p1.level })
             .ToDataTable();
        }
        /// <summary>
        /// 获取会计编码/会计项目，类型数据
        /// </summary>
        /// <param name="par"></param>
        /// <returns></returns>
        public DataTable GetAcItemData(BaseInfoSelecterParams par)
        {
            // The anonymous object's properties are passed to the stored procedure as named
            // parameters. BillType 4 sends "ar", and any other value, including 0, sends "ap".
            var dataModel = new
            {
                tablename = "bank",
                arap = par.BillType == 4 ? "ar" : "ap",//应收/应付
                billtype = par.BillType,//单据类型
                parid = par.Parid ?? string.Empty,//上级类型
                filter = !par.Text.IsNullOrEmpty() ? par.Text.Trim() : string.Empty,//过滤条件
                pageindex = 1,//页码
                pagesize = 300,// 每页最大记录数：当表很大时，请把大于500行，不然卡！
                OperatorID = LoginUserInfo.UserID,
                sid = LoginUserInfo.Sid,
                mode = "",//过滤方式(FullName:名称,UserCode:编码,拼音:Alpha,FullNameOrUserCode:名称或编码,BarCode:条码,PackCode:包装条码,NumberID:单号)
                showtype = 1,
                ShowAllChild = 0,//是否显示所有会计编码，不能即显示会计编码，也不能显示为杂项项目！杂项的编码ACODE是空串或NULL。非会计编码的，ACODE是非空码文本。
                ACODE = ""
            };

            // Only page 1 with a page size of 300 is requested, so the result is limited to
            // whatever the procedure returns for that page.
            var table = DbManger.Ado
                .UseStoredProcedure()
                .GetDataTable("Ac_SearchAcItem", dataModel);
            // A null or empty result becomes a new DataTable with no columns, not one with the
            // usual column set.
            if (table == null || table.Rows.Count == 0) return new DataTable();
            // Field<int> throws if aid or SonNum is DBNull, so both must be filled. A null
            // UserCode passes the exclusion test and the row is kept. level is fixed at 0 for
            // every row.
            table =
                table.AsEnumerable()
                .Where(p => p.Field<string>("UserCode") != "2181")//预收账款排除
                .Select(p => new
                { id = p.Field<int>("aid"), typeid = p.Field<string>("TypeID"), parid = p.Field<string>("Parid"), usercode = p.Field<string>("UserCode"), fullname = p.Field<string>("FullName"), sonnum = p.Field<int>("SonNum"), level = 0 })
                .ToDataTable();
            // Returns the rebuilt table; the stored procedure's original columns are not carried
            // over.
            return table;
        }
    }
}
