/*
 * Builds the department edit form and the data behind it. Initialize loads the record through
 * GetEditData. When the page was opened from the department list or line view, it also finds the
 * record's position in that view's current rows and turns the neighbouring department ids into
 * enabled or disabled first, previous, next and last buttons. GetDeptEntry repeats the loading and
 * navigation work for parameters sent by the client and returns everything as one object instead
 * of writing page context. The other members serve lookups: pinyin codes, the values of a code
 * type, and checks for a duplicate code or full name.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Department.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Department;
using TelriDor.Web.BasicConfigModules.Base.Department.Dtos;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.Department.DataSources;
using System.Collections.Generic;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Department
{
    [AuthorityProvider(typeof(DepartmentLimitValidator), DepartmentPagePowerItem.SeePage)]
    [NeedLogin]
    public class DeptEdit : DepartmentPage<DepartmentEditPageParams>
    {

        /// <summary>
        /// 页面初始化
        /// </summary>

        public override void Initialize()
        {

            base.Initialize();

            // GetEditData also writes Context["isokenabled"], so this single call fills two
            // context entries.
            this.Context["obj"] = this.GetEditData();

            this.Context["customControls"] = CustomDesignHelper.GetCustomControls("5"); //自定义控件数据


            // These defaults describe a new record. A copy (Type 2) keeps them even when Id is
            // positive, which matches GetEditData marking copied data with did -1.
            this.Context["title"] = "";
            this.Context["did"] = 0;
            if (this.pageParams.Id > 0 && this.pageParams.Type != 2)
            {
                this.Context["title"] = "--修改";
                this.Context["did"] = this.pageParams.Id;
            }
            // -1 means there is no neighbour. These stay -1 when FromPage is neither "list" nor
            // "line", or when the current id is not among the view's rows, and then every
            // navigation button is disabled.
            int preDID = -1;
            int nextDID = -1;
            int firstDID = -1;
            int lastDID = -1;
            if (pageParams.FromPage == "list")
            {
                // The pager data source is looked up by PageId and cast to the list view's source
                // type. Its GetQuery(false) rows are copied through DefaultView.ToTable, so the
                // row order follows the view's sort and filter.
                var dataSource = this.GetPagerDataSource(pageParams.PageId) as DepartmentListPagerDataSource;
                var dt = dataSource.GetQuery(false).DefaultView.ToTable();
                // Only the first matching row is used. Its index in the copied table is what
                // GetPreID and GetNextID receive, while the first and last ids are taken from the
                // whole row set.
                DataRow[] drs = dt.Select("DID='" + this.pageParams.Id + "'");
                if (drs.Length > 0)
                {
                    int index = dt.Rows.IndexOf(drs[0]);
                    preDID = dataSource.GetPreID(dt.Rows, index);
                    nextDID = dataSource.GetNextID(dt.Rows, index);
                    firstDID = dataSource.GetFirstID(dt.Rows);
                    lastDID = dataSource.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                // This is the same lookup as the list branch, made against the line view's data
                // source.
                var dataSource = this.GetPagerDataSource(pageParams.PageId) as DeparmentLinePageDataSourceProvider;
                var dt = dataSource.GetQuery(false).DefaultView.ToTable();
                DataRow[] drs = dt.Select("DID='" + this.pageParams.Id + "'");
                if (drs.Length > 0)
                {
                    int index = dt.Rows.IndexOf(drs[0]);
                    preDID = dataSource.GetPreID(dt.Rows, index);
                    nextDID = dataSource.GetNextID(dt.Rows, index);
                    firstDID = dataSource.GetFirstID(dt.Rows);
                    lastDID = dataSource.GetLastID(dt.Rows);
                }
            }
            this.Context["predid"] = preDID;
            this.Context["nextdid"] = nextDID;
            this.Context["firstdid"] = firstDID;
            this.Context["lastdid"] = lastDID;

            // A button is enabled (empty class) only when its target id is positive and differs
            // from the current record. Example: Id 15, preDID 12 and firstDID 10 give "" for
            // previous and first; if Id were 10, both would get gobtn-disabled.
            this.Context["CanGoPre"] = (preDID > 0 && this.pageParams.Id != firstDID) ? "" : "gobtn-disabled";
            this.Context["CanGoNext"] = (nextDID > 0 && this.pageParams.Id != lastDID) ? "" : "gobtn-disabled";
            this.Context["CanGoFirst"] = (firstDID > 0 && this.pageParams.Id != firstDID) ? "" : "gobtn-disabled";
            this.Context["CanGoLast"] = (lastDID > 0 && this.pageParams.Id != lastDID) ? "" : "gobtn-disabled";



        }

        [WebMethod]
        public string GetPinyinCode(string v)
        {
            // Delegates to the shared pinyin helper with its second argument set to true.
            return Galbenia.Common.StringUtils.GetPinyinCode(v, true);
        }

        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pm = new SqlDbParameters();
                pm.Add("@codeTypeID", codeTypeID);
                // Returns the values of one code type with only their id, type id and value
                // columns, skipping rows flagged Deleted and ordered by ShowOrder.
                var sql = @"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder";
                return dbContext.QueryDataTable(sql, pm);
            }
        }


        /// <summary>
        /// 数据查询
        /// </summary>
        /// <returns></returns>
        public IHashObject GetEditData()
        {
            // The parent id is read up front because it is written into the result as parid in
            // every branch, copies included.
            string parentId = this.pageParams.ParentTypeId;
            // Starts as an empty object so the Type 5 branch, which reads no department row, still
            // returns a value.
            IHashObject value = new HashObject();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pm = new SqlDbParameters();
                //如果type ==2 表示为复制数据
                if (pageParams.Type == 2)
                {
                    // Copy: the source department is read by CopyEid.
                    pm.Add("@did", pageParams.CopyEid);

                    value = dbContext.SelectFirstRow(@"SELECT DID,typeid,parid,[Level],sonnum,soncount,usercode,FullName,Name,
                                              Comment,deleted,Tel,LinkMan,Fax,PyCode,WdSyncFlag,DataVersion FROM Bas_Department where did = @did", pm);

                    // A missing source row is the error case here. After the check, the copied
                    // row's did is set to -1 so the form does not carry the source's id.
                    ApplicationUtil.CheckError(value == null, "部门已被删除，请刷新后重试！");
                    (value as IDictionary<string, object>)["did"] = -1;


                    // CopyType 1 places the copy under the parent from the page parameters; the
                    // final parid assignment below writes that same value for every copy type.
                    if (pageParams.CopyType == 1)
                    {
                        (value as IDictionary<string, object>)["parid"] = pageParams.ParentTypeId;
                    }
                }
                else if (pageParams.Type == 5)
                {
                    // Type 5 loads no department data. It only reads employees whose DID equals
                    // CopyEid and treats any returned row as the error case.
                    pm.Add("@did", pageParams.CopyEid);


                    var items = new DataTable();

                    var DT1 = dbContext.QueryDataTable(@"SELECT EID,Typeid,Parid,[Level],soncount,sonnum,FullName,Name,UserCode,DID,[SID],PyCode,Deleted,IsDownLoad,WdSyncFlag,WithPic,IsSys,DataVersion FROM Bas_Employee where DID=@did", pm);

                    //如果是新增以及复制新增都需要检测该类是否已经关联职员
                    ApplicationUtil.CheckError(DT1.Rows.Count > 0, "该部门已经关联职员，不能新增下级!");

                }
                else
                {
                    // Edit or new: the department is looked up by typeid, not by did.
                    pm.Add("@typeid", pageParams.typeid);

                    value = dbContext.SelectFirstRow(@"SELECT DID,typeid,parid,[Level],sonnum,soncount,usercode,FullName,Name,
                                              Comment,deleted,Tel,LinkMan,Fax,PyCode,WdSyncFlag,DataVersion FROM Bas_Department where typeid = @typeid", pm);

                    // Id -1 with no row is the new-record case and passes; any other id with no
                    // row is the error case.
                    ApplicationUtil.CheckError((pageParams.Id != -1 && value == null), "部门已被删除，请刷新后重新查询！");
                }
                // Ifdelete 1 turns off the OK button flag in page context; any other value leaves
                // it on.
                if (pageParams.Ifdelete == 1)
                {
                    Context["isokenabled"] = false;
                }
                else
                {
                    Context["isokenabled"] = true;
                }

                // A null from SelectFirstRow (no row found) is replaced so the assignments below
                // always have an object. After that, usercode, typeid and parid always come from
                // the page parameters, overriding any loaded or copied values.
                if (value == null)
                {
                    value = new HashObject();

                }
                (value as IDictionary<string, object>)["usercode"] = pageParams.UserCode;
                (value as IDictionary<string, object>)["typeid"] = pageParams.typeid;
                (value as IDictionary<string, object>)["parid"] = parentId;

                return value;
            }


        }

        /// <summary>
        /// 是否已经有该编码 
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string ExistsUserCode(DepartmentModifyDto dto)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return BaseUtils.ExistsUserCode(dbContext, BaseTypeOfDeleteBaseInfo.Department, dto.Typeid == null ? "" : dto.Typeid.ToString(), dto.Usercode);
            }
        }


        /// <summary>
        /// 是否已经有该名称
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string ExistsFullName(DepartmentModifyDto dto)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return BaseUtils.ExistsFullName(dbContext, BaseTypeOfDeleteBaseInfo.Department, dto.Typeid == null ? "" : dto.Typeid.ToString(), dto.FullName);
            }
        }

        /// <summary>
        /// Client-callable counterpart of GetEditData for the parameters it receives. Unlike
        /// GetEditData, it looks edits up by did, does not overwrite usercode, typeid or parid, and
        /// returns the OK flag and navigation values inside the result instead of in page context.
        /// </summary>
        [WebMethod]
        public IHashObject GetDeptEntry(DepartmentEditPageParams pageParams)
        {
            string parentId = pageParams.ParentTypeId;
            IHashObject value = new HashObject();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var pm = new SqlDbParameters();
                //如果type ==2 表示为复制数据
                if (pageParams.Type == 2)
                {
                    pm.Add("@did", pageParams.CopyEid);

                    value = dbContext.SelectFirstRow(@"SELECT DID,typeid,parid,[Level],sonnum,soncount,usercode,FullName,Name,
                                              Comment,deleted,Tel,LinkMan,Fax,PyCode,WdSyncFlag,DataVersion FROM Bas_Department where did = @did", pm);

                    ApplicationUtil.CheckError(value == null, "部门已被删除，请刷新后重试！");
                    (value as IDictionary<string, object>)["did"] = -1;
                }
                else if (pageParams.Type == 5)
                {
                    pm.Add("@did", pageParams.CopyEid);
                    var items = new DataTable();
                    var DT1 = dbContext.QueryDataTable(@"SELECT EID,Typeid,Parid,[Level],soncount,sonnum,FullName,Name,UserCode,DID,[SID],PyCode,Deleted,IsDownLoad,WdSyncFlag,WithPic,IsSys,DataVersion FROM Bas_Employee where DID=@did", pm);

                    //如果是新增以及复制新增都需要检测该类是否已经关联职员
                    ApplicationUtil.CheckError(DT1.Rows.Count > 0, "该部门已经关联职员，不能新增下级!");

                }
                else
                {
                    // Edit or new: the department is looked up by did. Id -1 with no row passes as
                    // a new record.
                    pm.Add("@did", pageParams.Id);

                    value = dbContext.SelectFirstRow(@"SELECT DID,typeid,parid,[Level],sonnum,soncount,usercode,FullName,Name,
                                              Comment,deleted,Tel,LinkMan,Fax,PyCode,WdSyncFlag,DataVersion FROM Bas_Department where did = @did", pm);

                    ApplicationUtil.CheckError((pageParams.Id != -1 && value == null), "部门已被删除！");
                }
                if (value == null)
                {
                    value = new HashObject();

                }
                // isokenabled is placed in the returned object so the client receives it together
                // with the record.
                if (pageParams.Ifdelete == 1)
                {
                    (value as IDictionary<string, object>)["isokenabled"] = false;
                }
                else
                {
                    (value as IDictionary<string, object>)["isokenabled"] = true;
                }

                // Non-copy results report the requested Id as did, even when no row was found;
                // copies keep -1.
                if (pageParams.Type != 2)
                {
                    (value as IDictionary<string, object>)["did"] = pageParams.Id;
                }

                // Navigation ids are computed exactly as in Initialize, using the pager source
                // named by the caller's PageId.
                int preDID = -1;
                int nextDID = -1;
                int firstDID = -1;
                int lastDID = -1;
                if (pageParams.FromPage == "list")
                {
                    var dataSource = this.GetPagerDataSource(pageParams.PageId) as DepartmentListPagerDataSource;
                    var dt = dataSource.GetQuery(false).DefaultView.ToTable();
                    DataRow[] drs = dt.Select("DID='" + pageParams.Id + "'");
                    if (drs.Length > 0)
                    {
                        int index = dt.Rows.IndexOf(drs[0]);
                        preDID = dataSource.GetPreID(dt.Rows, index);
                        nextDID = dataSource.GetNextID(dt.Rows, index);
                        firstDID = dataSource.GetFirstID(dt.Rows);
                        lastDID = dataSource.GetLastID(dt.Rows);
                    }
                }
                else if (pageParams.FromPage == "line")
                {
                    var dataSource = this.GetPagerDataSource(pageParams.PageId) as DeparmentLinePageDataSourceProvider;
                    var dt = dataSource.GetQuery(false).DefaultView.ToTable();
                    DataRow[] drs = dt.Select("DID='" + pageParams.Id + "'");
                    if (drs.Length > 0)
                    {
                        int index = dt.Rows.IndexOf(drs[0]);
                        preDID = dataSource.GetPreID(dt.Rows, index);
                        nextDID = dataSource.GetNextID(dt.Rows, index);
                        firstDID = dataSource.GetFirstID(dt.Rows);
                        lastDID = dataSource.GetLastID(dt.Rows);
                    }
                }
                (value as IDictionary<string, object>)["predid"] = preDID;
                (value as IDictionary<string, object>)["nextdid"] = nextDID;
                (value as IDictionary<string, object>)["firstdid"] = firstDID;
                (value as IDictionary<string, object>)["lastdid"] = lastDID;

                (value as IDictionary<string, object>)["CanGoPre"] = (preDID > 0 && pageParams.Id != firstDID) ? "" : "gobtn-disabled";
                (value as IDictionary<string, object>)["CanGoNext"] = (nextDID > 0 && pageParams.Id != lastDID) ? "" : "gobtn-disabled";
                (value as IDictionary<string, object>)["CanGoFirst"] = (firstDID > 0 && pageParams.Id != firstDID) ? "" : "gobtn-disabled";
                (value as IDictionary<string, object>)["CanGoLast"] = (lastDID > 0 && pageParams.Id != lastDID) ? "" : "gobtn-disabled";
                // The returned object holds the record fields plus isokenabled, did, the four
                // neighbour ids and the four button classes.
                return value;
            }
        }

        /// <summary>
        /// Default dependency provider, assigned to each page instance and reachable from derived
        /// classes.
        /// </summary>
        protected IDependencyProvider Dependecies = BasicConfigModuleDependencyProvider.Default;

    }
}
