/*
 * Drives the work group edit page. It loads or prepares the record shown, works out first,
 * previous, next and last navigation for it within the listing query, and answers client calls for
 * saving, custom fields, and employee and dictionary lookups. The constructor resolves
 * IWorkGroupService, which Initialize, Save, GetWorkGroupUserDefine and GetWorkGroupEntry use.
 * Navigation needs the listing's pager data source, found by PageId; GetWorkGroupEntry first
 * stores its incoming parameters through SetPageParams, via ObjectToMap, before looking that
 * source up. The navigation flags are CSS class names: empty enables a button and gobtn-disabled
 * greys it out.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Core.Operator.Power;
using System.Collections.Generic;
using System.Data;
using TelriDor.Web.Manufacture.Core.Domain.Base.WorkGroup;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;
using System.Reflection;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.Config;

namespace TelriDor.Web.Manufacture.Base.WorkGroup
{
    [AuthorityProvider(typeof(WorkGroupLimitValidator), WorkGroupPowerLimit.SeePage)]
    public class WorkGroupEdit : ParamsPagerController<WorkGroupPageParam>
    {
        public IWorkGroupService Service { get; }

        public override void Initialize()
        {
            base.Initialize();
            // Types 2, 3, 5 and 6 load the stored work group; other types start from an empty
            // HashObject. Types 1, 4 and 6 then set parid from the page parameters, so type 6
            // loads an item and still overrides its parent.
            var source = pageParams.Type == 2 || pageParams.Type == 3 || pageParams.Type == 5 || pageParams.Type == 6 ? Service.GetWorkGroupItem(pageParams.WorkGroupId) : new HashObject();
            if (pageParams.Type == 6 || pageParams.Type == 4 || pageParams.Type == 1)
            {
                source["parid"] = pageParams.ParID;
            }
            Context["CustomItems"] = CustomDesignHelper.GetCustomControls("523");
            Context["Source"] = source;
            Context["type"] = pageParams.Type;
            Context["parid"] = pageParams.ParID;
            Context["isPrint"] = LimitSetting.LIMIT_WORKGROUP_BASE_PRINT;
            Context["isExport"] = LimitSetting.LIMIT_WORKGROUP_BASE_EXPORT;
            Context["title"] = "";
            if (pageParams.Type == 3 || pageParams.Type == 5) Context["title"] = "--修改";
            // -1 marks an unknown position; since every flag below needs an id greater than 0, all
            // four buttons stay disabled when PageId is empty or the current id is not in the
            // query result.
            int firstId = -1, lastId = -1, nextId = -1, prewId = -1;
            if (!string.IsNullOrEmpty(pageParams.PageId))
            {
                var dataProvider = GetPagerDataSource(pageParams.PageId) as WorkGroupDataProvider;
                var retData = dataProvider.GetQuery().DefaultView.ToTable();
                // Looks up the current row in the table built from the query's DefaultView, so
                // neighbours are taken in that view's row order.
                var ary = retData.Select($"WorkGroupId='{pageParams.WorkGroupId}'");
                if (ary.Length > 0)
                {
                    var index = retData.Rows.IndexOf(ary[0]);
                    prewId = dataProvider.GetPreID(retData.Rows, index);
                    nextId = dataProvider.GetNextID(retData.Rows, index);
                    firstId = dataProvider.GetFirstID(retData.Rows);
                    lastId = dataProvider.GetLastID(retData.Rows);
                }
            }
            Context["prewid"] = prewId;
            Context["nextwid"] = nextId;
            Context["firstwid"] = firstId;
            Context["lastwid"] = lastId;
            // For example, with WorkGroupId 8, firstId 5 and prewId 5, CanGoPre is empty and the
            // button is enabled; on the first row itself WorkGroupId equals firstId and the button
            // gets gobtn-disabled.
            Context["CanGoPre"] = prewId > 0 && pageParams.WorkGroupId != firstId ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextId > 0 && pageParams.WorkGroupId != lastId ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstId > 0 && pageParams.WorkGroupId != firstId ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastId > 0 && pageParams.WorkGroupId != lastId ? "" : "gobtn-disabled";
        }

        public WorkGroupEdit()
        {
            Service = Resolve<IWorkGroupService>();
        }

        /// <summary>
        /// 判断某职员是否在权限范围内
        /// </summary>
        [WebMethod]
        public bool HasEmpLimit(int eid)
        {
            // Admins, and the case where PublicManEtyM equals PublicManEty, skip the range check.
            if (SessionManager.IsAdmin || UserInfoSetting.PublicManEtyM == UserInfoSetting.PublicManEty)
            {
                return true;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@eid", eid);
                p.Add("@operatorid", SessionManager.EID);
                // F_EType_Line lists the employees in the operator's range with their type ids, so
                // the employee is in range when a listed type id starts with the employee's own.
                string strSql = @"select * from F_EType_Line(@operatorid) fe inner join Bas_Employee e on fe.TypeID like e.Typeid+'%' where e.EID=@eid";
                var parr = db.Select(strSql, p);

                // Any matching row, however many, puts the employee in range.
                return parr.Count > 0;
            }
        }

        /// <summary>
        /// 获取人员信息：包括电话，部门名称，职员编号
        /// </summary>
        [WebMethod]
        public IHashObject GetEmployeeInfo(int eid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@eid", eid);
                // The inner joins mean the query finds a row only when the employee has an assist
                // record, an employee row and a department.
                return db.SelectFirstRow(@"select ea.Tel,d.FullName as dfullname,e.eid,e.typeid,e.usercode from Bas_Employee_Assist ea inner join Bas_Employee e on ea.EID=e.EID inner join Bas_Department d on e.DID=d.DID 
where ea.EID=@eid", p);
            }
        }

        /// <summary>
        /// 取得某字典项目内容
        /// </summary>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var p = new SqlDbParameters();
                p.Add("@codeTypeID", codeTypeID);
                // Only entries with Deleted = 0 are returned, ordered by ShowOrder.
                return db.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", p);
            }
        }
        
        [WebMethod]
        public string Save(WorkGroupDto dto)
        {
            return Service.SaveWorkGroup(dto);
        }

        [WebMethod]
        public IHashObject GetWorkGroupUserDefine(int workgroupid)
        {
            return Service.GetWorkGroupUserDefine(workgroupid);
        }

        [WebMethod]
        public HashObject GetWorkGroupEntry(WorkGroupPageParam pageParams)
        {
            HashObject linedata = Service.GetWorkGroupItem(pageParams.WorkGroupId) as HashObject;
            int firstId = -1, lastId = -1, nextId = -1, prewId = -1;
            // Stores the incoming parameters as the page's parameters before the pager data source
            // is looked up by their PageId.
            SetPageParams(ObjectToMap(pageParams));
            {
                var dataProvider = GetPagerDataSource(pageParams.PageId) as WorkGroupDataProvider;
                var retData = dataProvider.GetQuery().DefaultView.ToTable();
                var ary = retData.Select($"WorkGroupId='{pageParams.WorkGroupId}'");
                if (ary.Length > 0)
                {
                    var index = retData.Rows.IndexOf(ary[0]);
                    prewId = dataProvider.GetPreID(retData.Rows, index);
                    nextId = dataProvider.GetNextID(retData.Rows, index);
                    firstId = dataProvider.GetFirstID(retData.Rows);
                    lastId = dataProvider.GetLastID(retData.Rows);
                }
                else
                {
                    // Unlike Initialize, a work group missing from the listing query is an error
                    // here, so the client gets the exception instead of disabled buttons.
                    throw new Exception("该工作组不存在或已被删除，请刷新后重试！");
                }
            }
            // The navigation values are added to the loaded item itself, so one object carries
            // both record data and button state.
            linedata["prewid"] = prewId;
            linedata["nextwid"] = nextId;
            linedata["firstwid"] = firstId;
            linedata["lastwid"] = lastId;
            linedata["CanGoPre"] = prewId > 0 && pageParams.WorkGroupId != firstId ? "" : "gobtn-disabled";
            linedata["CanGoNext"] = nextId > 0 && pageParams.WorkGroupId != lastId ? "" : "gobtn-disabled";
            linedata["CanGoFirst"] = firstId > 0 && pageParams.WorkGroupId != firstId  ? "" : "gobtn-disabled";
            linedata["CanGoLast"] = lastId > 0 && pageParams.WorkGroupId != lastId ? "" : "gobtn-disabled";
            return linedata;
        }

        public static IDictionary<string, object> ObjectToMap(object obj)
        {
            var map = new Dictionary<string, object>();
            // Each public instance property with a public getter and a non-null value becomes an
            // entry keyed by the property name, and null-valued properties are left out; for
            // PageId set and ParID null, the map holds only PageId. The getter is invoked twice,
            // once for the check and once for the stored value.
            var fields = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var fieldName in fields)
            {
                var method = fieldName.GetGetMethod();
                if (method != null && method.IsPublic && null != method.Invoke(obj, new object[] { })) map.Add(fieldName.Name, method.Invoke(obj, new object[] { }));
            }
            
            return map;
        }
    }
}
