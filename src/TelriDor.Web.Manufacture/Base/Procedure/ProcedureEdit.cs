/*
 * Prepares the procedure edit page and its AJAX calls. Initialize chooses between loading an
 * existing procedure and starting a blank one based on pageParams.Type, then fills the page
 * context with the record, permission flags and navigation ids. The navigation ids come from the
 * pager data source named by PageId: the current procedure is located in that list, and its
 * previous, next, first and last neighbours are read. GetProcedureEntry repeats the navigation
 * step for a single record, so the client can switch records without reloading the page. The other
 * web methods pass straight through to IProcedureService or run one lookup query.
 */
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.Procedure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Galbenia.Web.Ajax;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.Procedure
{
    public class ProcedureEdit : ParamsPagerController<ProcedurePageParam>
    {
        /// <summary>
        /// Resolved once in the constructor and shared by Initialize and every web method on this
        /// page.
        /// </summary>
        protected IProcedureService Service { get; set; }

        public ProcedureEdit() {
            Service = Resolve<IProcedureService>();
        }

        public override void Initialize()
        {
            base.Initialize();
            base.Initialize();           
            HashObject dr;
            // For types 2, 3, 5 and 6 an existing record is loaded, so ProcedureId must have a
            // value; .Value throws when it is null. Every other type starts from a dictionary
            // whose numeric fields are zero.
            if (this.pageParams.Type == 2 || this.pageParams.Type == 3 || this.pageParams.Type == 5 || this.pageParams.Type == 6)
            {
                // 修改
                dr = Service.GetProcedureItem(this.pageParams.ProcedureId.Value) as HashObject;
            }
            else
            {
                // 新增
                dr = new HashObject()
                {
                    { "preparehours", 0 },
                    { "standardhours", 0 },
                    { "salary", 0 },
                    { "salaryhor", 0 },
                    { "pricingtype", 0 }
                };
            }
            var Source = dr;
            // Types 6, 4 and 1 take their parent from ParID. For type 6 this replaces the parid of
            // the loaded record.
            if (this.pageParams.Type == 6 ||
                this.pageParams.Type == 4 ||
                this.pageParams.Type == 1)
            {
                Source["parid"] = this.pageParams.ParID;
            }
            this.Context["CustomItems"] = CustomDesignHelper.GetCustomControls("524");
            this.Context["Source"] = Source;
            this.Context["type"] = this.pageParams.Type;
            this.Context["parid"] = this.pageParams.ParID;
            this.Context["isPrint"] = LimitSetting.LIMIT_PROCEDURE_BASE_PRINT;
            this.Context["isExport"] = LimitSetting.LIMIT_PROCEDURE_BASE_EXPORT;

            this.Context["title"] = "";
            // An empty string shows salary figures; "****" masks them when the salary permission
            // is missing.
            this.Context["salaryprice"] = LimitSetting.LIMIT_CHECKPROCEDURESALARY ? "" : "****";
            // Only types 3 and 5 add a title suffix. Every other type keeps the empty title set
            // just above.
            if (this.pageParams.Type == 3 || this.pageParams.Type == 5)
            {
                this.Context["title"] = "--修改";
            }
            //上一条或下一条
            int PreTypeID = -1, NextTypeID = -1, FirstTypeID = -1, LastTypeID = -1;
            if (!string.IsNullOrEmpty(this.pageParams.PageId))
            {
                // The pager source must be a ProcedureDataProvider; otherwise the cast yields null
                // and the next line fails.
                var dtSource = (GetPagerDataSource(this.pageParams.PageId) as ProcedureDataProvider);
                // Copying the default view gives the rows in the list's current order, so row
                // indexes match the order the user sees.
                var dtTable = dtSource.GetQuery(false).DefaultView.ToTable();
                var drs = dtTable.Select("ProcedureId='" + this.pageParams.ProcedureId + "'");
                if (drs.Length > 0)
                {
                    // The first matching row sets the position that previous and next are measured
                    // from.
                    var curIndex = dtTable.Rows.IndexOf(drs[0]);
                    PreTypeID = dtSource.GetPreID(dtTable.Rows, curIndex);
                    NextTypeID = dtSource.GetNextID(dtTable.Rows, curIndex);
                    FirstTypeID = dtSource.GetFirstID(dtTable.Rows);
                    LastTypeID = dtSource.GetLastID(dtTable.Rows);
                }
            }
            this.Context["preprid"] = PreTypeID;
            this.Context["nextprid"] = NextTypeID;
            this.Context["firstprid"] = FirstTypeID;
            this.Context["lastprid"] = LastTypeID;
            // Each button is enabled ("") only when its target id is positive and the current
            // record is not already at that end. Example: current 15, previous 12, first 10
            // enables Previous; current 10, first 10 disables it.
            this.Context["CanGoPre"] = (PreTypeID > 0 && (this.pageParams.ProcedureId != FirstTypeID as int?)) ? "" : "gobtn-disabled";
            this.Context["CanGoNext"] = (NextTypeID > 0 && (this.pageParams.ProcedureId != LastTypeID as int?)) ? "" : "gobtn-disabled";
            this.Context["CanGoFirst"] = (FirstTypeID > 0 && (this.pageParams.ProcedureId != FirstTypeID as int?)) ? "" : "gobtn-disabled";
            this.Context["CanGoLast"] = (LastTypeID > 0 && (this.pageParams.ProcedureId != LastTypeID as int?)) ? "" : "gobtn-disabled";
        }
        /// <summary>
        /// 读取工序档案用户定义
        /// </summary>
        /// <param name="procedureid"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetProcedureUserDefine(int procedureid)
        {
            return Service.GetProcedureUserDefine(procedureid);
        }
        /// <summary>
        /// 获取下拉框内容         
        /// </summary>
        /// <param name="codeTypeID"></param>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // A new context is created per call and disposed on return. Only rows with Deleted=0
            // for the given code type are returned, in ShowOrder order.
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@codeTypeID", codeTypeID);
                var sql = @"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder";
                return dbContext.QueryDataTable(sql, param);
            }
        }

        /// <summary>
        /// 保存编辑窗口
        /// </summary>
        /// <param name="dto">工序数据</param>
        /// <returns>保存成功返回保存的记录Id，失败返回“保存失败”信息</returns>
        [WebMethod]
        public string Save(ProcedureDto dto)
        {
            // The service's result string is returned to the client unchanged.
            return Service.EditProcedure(dto);
        }
        [WebMethod]
        public HashObject GetProcedureEntry(ProcedurePageParam pageParams)
        {
            // Unlike Initialize, this always treats the request as an existing record, so
            // ProcedureId must be set.
            var dr = Service.GetProcedureItem(pageParams.ProcedureId.Value) as HashObject;

            //上一条下一条
            int preTypeId = -1, nextTypeId = -1, firstTypeId = -1, lastTypeId = -1;
            // The controller's page parameters are replaced with the request's non-null properties
            // before the pager data source is fetched.
            this.SetPageParams(ObjectToMap(pageParams));

            var dtSource = (GetPagerDataSource(pageParams.PageId) as ProcedureDataProvider);
            var dtTable = dtSource.GetQuery(false).DefaultView.ToTable();
            var drs = dtTable.Select("ProcedureId='" + pageParams.ProcedureId + "'");
            if (drs.Length > 0)
            {
                var curIndex = dtTable.Rows.IndexOf(drs[0]);
                preTypeId = dtSource.GetPreID(dtTable.Rows, curIndex);
                nextTypeId = dtSource.GetNextID(dtTable.Rows, curIndex);
                firstTypeId = dtSource.GetFirstID(dtTable.Rows);
                lastTypeId = dtSource.GetLastID(dtTable.Rows);
            }
            else
            {
                // A procedure missing from the current list, for example one deleted in the
                // meantime, ends the call with this message instead of returning -1 ids.
                throw new Exception("该工序不存在或已被删除，请刷新后重试！");
            }
            // The navigation fields are added to the record dictionary itself, so the client
            // receives one object.
            dr["preprid"] = preTypeId;
            dr["nextprid"] = nextTypeId;
            dr["firstprid"] = firstTypeId;
            dr["lastprid"] = lastTypeId;
            dr["CanGoPre"] = (preTypeId > 0 && (pageParams.ProcedureId != firstTypeId)) ? "" : "gobtn-disabled";
            dr["CanGoNext"] = (nextTypeId > 0 && (pageParams.ProcedureId != lastTypeId)) ? "" : "gobtn-disabled";
            dr["CanGoFirst"] = (firstTypeId > 0 && (pageParams.ProcedureId != firstTypeId)) ? "" : "gobtn-disabled";
            dr["CanGoLast"] = (lastTypeId > 0 && (pageParams.ProcedureId != lastTypeId)) ? "" : "gobtn-disabled";
            return dr;
        }

        /// <summary>
        /// Reads every public instance property that has a public getter into a name/value
        /// dictionary. Properties whose value is null are left out, so a null ProcedureId produces
        /// no key at all.
        /// </summary>
        public static IDictionary<string, Object> ObjectToMap(Object obj)
        {
            var ret = new Dictionary<string, Object>();
            PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var item in properties)
            {
                MethodInfo get = item.GetGetMethod();
                if (get != null && get.IsPublic)
                {
                    var value = get.Invoke(obj, new Object[] { });
                    if (value != null)
                    {
                        ret.Add(item.Name, get.Invoke(obj, new Object[] { }));
                    }
                }
            }
            return ret;
        }
    }
}
