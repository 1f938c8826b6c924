/*
 * Builds the area edit form. Initialize loads either an area row or a copy template into the page
 * context. It also finds the first, previous, next and last ARIDs in the pager result the user
 * came from, so the form can step between records. The web-method overload of GetAreaEntry repeats
 * the same loading and navigation work, but it takes its parameters from the client and returns
 * everything in one hash. GetCodeValue and GetPinyinCode answer form lookups. ExistsUserCode and
 * ExistsFullName hand duplicate checks on Bas_AreaType to BaseUtils. Every database call opens its
 * own context from the IoC container and disposes it when the using block ends.
 */
using Galbenia;
using Galbenia.Common;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.Area.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Area.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Area.PageRefrences;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using System;
using System.Data;

namespace TelriDor.Web.BasicConfigModules.Base.Area
{
    /// <summary>
    /// Requires a logged-in session and the SeePage power, which AreaLimitValidator checks.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(AreaLimitValidator), AreaPagePowerItem.SeePage)]
    public class AreaEdit : AreaPage<AreaEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The private GetAreaEntry also writes Context["isokenabled"] as a side effect, so it
            // must run inside Initialize.
            var dataEntry = GetAreaEntry();
            Context["data"] = dataEntry;
            Context["customControls"] = CustomDesignHelper.GetCustomControls(CustomDesignHelper.AreaTable);
            Context["title"] = "";
            Context["arid"] = pageParams.Id;
            // -1 means there is no neighbour. All four values stay -1 in two cases: FromPage is
            // neither List nor Line, or the current ARID is not in the pager's rows.
            int preid = -1; 
            int nextid = -1;
            int firstid = -1;
            int lastid = -1;
            // Only an existing record (Id > 0) that is not a copy (Type 2) gets the edit title
            // suffix. A new area or a copy keeps the empty title.
            if (pageParams.Id > 0 && pageParams.Type != 2)
            {
                Context["title"] = "--修改";
            }
            
            if (pageParams.FromPage == AreaEditPageParams.FROMPAGEDEFINE.List)
            {
                // Looks up the pager the user came from by PageId and runs its query again.
                // DefaultView.ToTable() copies the rows in the view's current order, so the row
                // indexes match the order the user saw.
                var arealistpager = GetPagerDataSource(pageParams.PageId) as AreaListPagerDataSource;
                var dt = arealistpager.GetQuery(false).DefaultView.ToTable();
                // ARID is compared as a quoted literal. The position of the first match in dt.Rows
                // is the index the pager's neighbour helpers receive.
                var rows = dt.Select("ARID='" + pageParams.Id + "'");
                if( rows.Length != 0)
                {
                    var index = dt.Rows.IndexOf(rows[0]);
                    preid = arealistpager.GetPreID(dt.Rows, index);
                    nextid = arealistpager.GetNextID(dt.Rows, index);
                    firstid = arealistpager.GetFirstID(dt.Rows);
                    lastid = arealistpager.GetLastID(dt.Rows);
                }
            }
            else if(pageParams.FromPage == AreaEditPageParams.FROMPAGEDEFINE.Line)
            {
                // Same neighbour lookup as the List branch, but against an
                // AreaLinePagerDataSource.
                var arealistpager = GetPagerDataSource(pageParams.PageId) as AreaLinePagerDataSource;
                var dt = arealistpager.GetQuery(false).DefaultView.ToTable();
                var rows = dt.Select("ARID='" + pageParams.Id + "'");
                if (rows.Length != 0)
                {
                    var index = dt.Rows.IndexOf(rows[0]);
                    preid = arealistpager.GetPreID(dt.Rows, index);
                    nextid = arealistpager.GetNextID(dt.Rows, index);
                    firstid = arealistpager.GetFirstID(dt.Rows);
                    lastid = arealistpager.GetLastID(dt.Rows);
                }
            }
            Context["prearid"] = preid;
            Context["nextarid"] = nextid;
            Context["firstarid"] = firstid;
            Context["lastarid"] = lastid;
            // An empty class enables a navigation button and "gobtn-disabled" disables it. Because
            // && binds tighter than ?:, the whole condition picks the class. Example: Id 7 with
            // firstid 7 and preid -1 disables both Pre and First. On the last record, Next and
            // Last are disabled the same way.
            Context["CanGoPre"] = preid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
        }
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            // The second argument, false, is passed through to StringUtils unchanged.
            return StringUtils.GetPinyinCode(v, false);
        }

        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            // Returns the non-deleted values of one code type, in ShowOrder order. codeTypeID is
            // bound as a parameter.
            using (var db=IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var paras = new SqlDbParameters();
                paras.Add("@codeTypeID", codeTypeID);
                return db.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", paras);
            }
        }
        /// <summary>
        /// Picks the source row by pageParams.Type. Type 2 copies the row with CopyARID. Type 5
        /// only checks that CopyARID has no rows in Bas_BType_Assist and otherwise leaves the entry
        /// empty. Any other type loads the row by typeid.
        /// </summary>
        private IHashObject GetAreaEntry()
        {
            IHashObject dataEntry = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                if (pageParams.Type == 2)
                {
                    parameters.Add("@ARID", pageParams.CopyARID);
                    dataEntry = db.SelectFirstRow("SELECT ARID,TypeID,parid, [Level],sonnum,soncount,FullName,Name,UserCode,Comment,TEL,LinkMan,sysflag,deleted,PyCode,ifCanEdit,ifCanClass,ifCanDel,DataVersion FROM Bas_AreaType where ARID = @ARID", parameters);
                    
                    // CheckError is given the condition under which the copied area is treated as
                    // gone, together with the message to report.
                    ApplicationUtil.CheckError(dataEntry == null, "地区已被删除，请刷新后重试！");
                    // ARID -1 marks the copy as a record that does not exist yet.
                    dataEntry["ARID"] = -1;
                    if (pageParams.CopyType == 1)
                    {
                        dataEntry["parid"] = pageParams.ParentTypeId;
                    }
                }
                else if (pageParams.Type == 5)
                {
                    parameters.Add("@ARID", pageParams.CopyARID);
                    DataTable dt = new DataTable();
                    dt = db.QueryDataTable("SELECT * from Bas_BType_Assist where ArID=@ARID", parameters);
                    // The condition is true when any Bas_BType_Assist row references this ARID, so
                    // a referenced area blocks this branch.
                    ApplicationUtil.CheckError(dt.Rows.Count > 0, "该地区已经关联往来单位，不能新增下级!");
                }
                else
                {
                    parameters.Add("@typeid", pageParams.typeid);
                    dataEntry = db.SelectFirstRow("SELECT ARID,TypeID,parid, [Level],sonnum,soncount,FullName,Name,UserCode,Comment,TEL,LinkMan,sysflag,deleted,PyCode,ifCanEdit,ifCanClass,ifCanDel,DataVersion FROM Bas_AreaType where typeid = @typeid", parameters);
                    // The not-found check applies only when a typeid was given. An empty typeid,
                    // as for a new area, allows a null row.
                    ApplicationUtil.CheckError(pageParams.typeid != "" && dataEntry == null, "该地区已被删除，请刷新列表后重新查看！", parameters);
                }
                // Ifdelete 1 sets isokenabled to false in the context; any other value sets it to
                // true.
                if (pageParams.Ifdelete == 1)
                {
                    Context["isokenabled"] = false;
                }
                else
                {
                    Context["isokenabled"] = true;
                }
                if (dataEntry == null)
                    dataEntry = new HashObject();//解决类型修改的时候，下级没有任何数据导致page.为null
                // These values from pageParams overwrite whatever the row held. On the copy path
                // this also replaces the parid set from CopyType.
                dataEntry["usercode"] = pageParams.UserCode;
                dataEntry["typeid"] = pageParams.typeid;
                dataEntry["parid"] = pageParams.ParentTypeId;
                dataEntry["Type"] = pageParams.Type;//新增为0 copy为2
                dataEntry["comment"] = pageParams.comment;
                dataEntry["tel"] = pageParams.tel;
                return dataEntry;
            }
        }
        public string ExistsUserCode(AreaModifyDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A null TypeId is sent as an empty string. The returned string is whatever
                // BaseUtils reports.
                return BaseUtils.ExistsUserCode(db, BaseTypeOfDeleteBaseInfo.Bas_AreaType, dto.TypeId != null ? dto.TypeId.ToString() : "", dto.UserCode);
            }
        }

        public string ExistsFullName(AreaModifyDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return BaseUtils.ExistsFullName(db, BaseTypeOfDeleteBaseInfo.Bas_AreaType, dto.TypeId != null ? dto.TypeId.ToString() : "", dto.FullName);
            }
        }

        private string GetActionType(int i)
        {
            if (i == 1)
            {
                return "FirstArid";
            }
            if (i == 2)
            {
                return "PreArid";
            }
            if (i == 3)
            {
                  return "NextArid";
            }
            if (i == 4)
            {
                return "LastArid";
            }
            return "";
          
        }

        /// <summary>
        /// 获取地区实体
        /// </summary>
        /// <param name="pageParams">页面参数</param>
        /// <returns>地区实例</returns>
        [WebMethod]
        public IHashObject GetAreaEntry(AreaEditPageParams pageParams)
        {
            // Differs from the private overload in four ways. The default branch looks the row up
            // by pageParams.Id. Values from pageParams are not written over the row. isokenabled
            // and the navigation values go into the returned hash instead of Context. The copy
            // branch does not touch parid.
            IHashObject dataEntry = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var parameters = new SqlDbParameters();
                if (pageParams.Type == 2)
                {
                    parameters.Add("@ARID", pageParams.CopyARID);
                    dataEntry = db.SelectFirstRow("SELECT ARID,TypeID,parid, [Level],sonnum,soncount,FullName,Name,UserCode,Comment,TEL,LinkMan,sysflag,deleted,PyCode,ifCanEdit,ifCanClass,ifCanDel,DataVersion FROM Bas_AreaType where ARID = @ARID", parameters);
                    ApplicationUtil.CheckError(dataEntry == null, "地区已被删除，请刷新后重试！");
                    dataEntry["ARID"] = -1;
                }
                else if (pageParams.Type == 5)
                {
                    parameters.Add("@ARID", pageParams.CopyARID);
                    DataTable dt = new DataTable();
                    dt = db.QueryDataTable("SELECT * from Bas_BType_Assist where ArID=@ARID", parameters);
                    ApplicationUtil.CheckError(dt.Rows.Count > 0, "该地区已经关联往来单位，不能新增下级!");
                }
                else
                {
                    parameters.Add("@arid", pageParams.Id);
                    dataEntry = db.SelectFirstRow("SELECT ARID,TypeID,parid, [Level],sonnum,soncount,FullName,Name,UserCode,Comment,TEL,LinkMan,sysflag,deleted,PyCode,ifCanEdit,ifCanClass,ifCanDel,DataVersion FROM Bas_AreaType where arid = @arid", parameters);
                    ApplicationUtil.CheckError(pageParams.typeid != "" && dataEntry == null, "该地区已被删除，请刷新列表后重新查看！", parameters);
                }
                if (dataEntry == null)
                    dataEntry = new HashObject();//解决类型修改的时候，下级没有任何数据导致page.为null
                if (pageParams.Ifdelete == 1 )
                {
                    dataEntry["isokenabled"] = false;
                }
                else
                {
                    dataEntry["isokenabled"] = true;
                }
                // The ARID is echoed back under "arid" even when the copy branch has just set
                // "ARID" to -1.
                dataEntry["arid"] = pageParams.Id;
                 int preid = -1;
                int nextid = -1;
                int firstid = -1;
                int lastid = -1;
                // FromPage is matched against the literals "list" and "line" here. Any other value
                // leaves all four IDs at -1.
                if (pageParams.FromPage == "list")
                {
                    var arealistpager = GetPagerDataSource(pageParams.PageId) as AreaListPagerDataSource;
                    var dt = arealistpager.GetQuery(false).DefaultView.ToTable();
                    var rows = dt.Select("ARID='" + pageParams.Id + "'");
                    if (rows.Length != 0)
                    {
                        var index = dt.Rows.IndexOf(rows[0]);
                        preid = arealistpager.GetPreID(dt.Rows, index);
                        nextid = arealistpager.GetNextID(dt.Rows, index);
                        firstid = arealistpager.GetFirstID(dt.Rows);
                        lastid = arealistpager.GetLastID(dt.Rows);
                    }
                }
                else if (pageParams.FromPage == "line")
                {
                    var arealistpager = GetPagerDataSource(pageParams.PageId) as AreaLinePagerDataSource;
                    var dt = arealistpager.GetQuery(false).DefaultView.ToTable();
                    var rows = dt.Select("ARID='" + pageParams.Id + "'");
                    if (rows.Length != 0)
                    {
                        var index = dt.Rows.IndexOf(rows[0]);
                        preid = arealistpager.GetPreID(dt.Rows, index);
                        nextid = arealistpager.GetNextID(dt.Rows, index);
                        firstid = arealistpager.GetFirstID(dt.Rows);
                        lastid = arealistpager.GetLastID(dt.Rows);
                    }
                }
                dataEntry["prearid"] = preid;
                dataEntry["nextarid"] = nextid;
                dataEntry["firstarid"] = firstid;
                dataEntry["lastarid"] = lastid;
                // Same enable rules as in Initialize, with the class strings returned to the
                // caller.
                dataEntry["CanGoPre"] = preid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
                dataEntry["CanGoNext"] = nextid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
                dataEntry["CanGoFirst"] = firstid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
                dataEntry["CanGoLast"] = lastid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";

                return dataEntry;
            }
        }

    }
}
