/*
 * Drives the employee edit page. Initialize loads the record through GetEditData and puts custom
 * columns, branch, rounding and button settings into Context. When the page was opened from the
 * list or line pager, it also works out the previous, next, first and last employee ids from that
 * pager's rows. GetETypeEntry repeats this for the pager buttons: it resets the page parameters
 * through SetPageParams, reruns GetEditData, and returns everything in the record instead of
 * Context. The other web methods handle employee pictures, code value lists, pinyin codes and
 * duplicate checks, and each opens its own database context.
 */
using System;

using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using System.Collections;
using System.Collections.Generic;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Config;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Employee.DataSources;
using System.Data;
using JalviTec.ORM;
using System.Linq;
using TelriDor.Web.BasicConfigModules.Base.Employee.PageRefrences;


namespace TelriDor.Web.BasicConfigModules.Base.Employee
{
    /// <summary>
    /// Marked for login and for the SeePage power item, which EmployeeLimitValidator checks.
    /// </summary>
    [NeedLogin()]
    [AuthorityProviderAttribute(typeof(EmployeeLimitValidator), EmployeePagePowerItem.SeePage)]
    public class EmployeeEdit : ETypePage<ETypeEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // GetEditData can also write pageParams.typeid when only an eid was given, so later
            // steps see the resolved type id.
            Context["obj"] = GetEditData();
            // Module id "6" is the id that the CustomDesignHelper summary lists for employees.
            // Only enabled columns come back, ordered for display.
            var customControls = BasicConfigModules.Base.CustomDesign.CustomDesignHelper.GetCustomControls("6");
            Context["customControls"] = customControls;
            #region 分店
            bool BranchOpen = UserConfigSetting.Setting.GetValue<bool>("basinfoopenbranch", false);
            bool BranchDataLimit = UserConfigSetting.Setting.GetValue<bool>("basinfobranchdatalimit", false);

                // The branch box is shown only when both basinfoopenbranch and
                // basinfobranchdatalimit are on; otherwise it gets the inline style display: none.
                Context["Branchbox"] = BranchOpen && BranchDataLimit ? "" : "display: none";
                Context["tabswidth"] = BranchOpen && BranchDataLimit ? "tabs_horizontal" : "tabs_horizontal";
            #endregion
            // The rounding digits for discounts and totals reach the page as Ddiscount and Dtotal.
            int Ddiscount = DigitConfigSetting.GetRountDigit(DigitType.Discount);//折扣
            int Dtotal = DigitConfigSetting.GetRountDigit(DigitType.Total);
            Context["Ddiscount"] = Ddiscount;
            Context["Dtotal"] = Dtotal;
            Context["title"] = "";
            // The edit suffix appears only for an existing record that is not being copied; Type 2
            // is the copy path in GetEditData.
            if (pageParams.Id > 0 && pageParams.Type != 2)
            {
                Context["title"] = "--修改";
            }

            Context["isokenabled"] = true;
            // Type 4 opens the page with the OK button disabled.
            if (pageParams.Type == 4) {
                Context["isokenabled"] = false;
            }
            Context["ifstype"]=UserConfigSetting.IfSType;

            // All navigation ids start at -1. They stay -1 unless the page came from the list or
            // line pager and the current Id is found among its rows.
            int preid = -1, nextid = -1, firstid = -1, lastid = -1, totalnum = -1;
            if (pageParams.FromPage == "list")
            {
                // The pager source is looked up by PageId and cast with as. Its query result is
                // copied through DefaultView, so the view's current sort and filter decide the row
                // order used for navigation.
                var pageDs = GetPagerDataSource(pageParams.PageId) as ETypeListPagerDataSource;
                var data = pageDs.GetQuery(false).DefaultView.ToTable();
                // The current record is found by matching the EID column against pageParams.Id.
                // Its row index is what GetPreID and GetNextID work from.
                var rows = data.Select("EID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    var index = data.Rows.IndexOf(rows[0]);
                    preid = pageDs.GetPreID(data.Rows, index);
                    nextid = pageDs.GetNextID(data.Rows, index);
                    firstid = pageDs.GetFirstID(data.Rows);
                    lastid = pageDs.GetLastID(data.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                // Same steps as the list branch, using the line pager's data source.
                var pageDs = GetPagerDataSource(pageParams.PageId) as EmployeeLinePageDataSourceProvider;
                var data = pageDs.GetQuery(false).DefaultView.ToTable();
                var rows = data.Select("EID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    var index = data.Rows.IndexOf(rows[0]);
                    preid = pageDs.GetPreID(data.Rows, index);
                    nextid = pageDs.GetNextID(data.Rows, index);
                    firstid = pageDs.GetFirstID(data.Rows);
                    lastid = pageDs.GetLastID(data.Rows);
                }
            }
            Context["preeid"] = preid;
            Context["nexteid"] = nextid;
            Context["firsteid"] = firstid;
            Context["lasteid"] = lastid;
            Context["totalnum"] = totalnum;
            // Each button gets the gobtn-disabled class unless its target id is positive and
            // differs from the current record. For example, with no matching row all ids stay -1
            // and all four buttons are disabled; on the first record, CanGoPre and CanGoFirst are
            // disabled.
            Context["CanGoPre"] = preid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
        }

        /// <summary>
        /// Builds the record the form edits. For Type 2 it is a copy of another employee; otherwise
        /// it is the employee with pageParams.typeid, or a blank record with defaults when nothing
        /// is found. Afterwards typeid, parid, the operator and some settings from the page
        /// parameters and session are written over whatever the query returned.
        /// </summary>
        public IHashObject GetEditData()
        {
            string parid = pageParams.ParentTypeId;
            IHashObject obj = new HashObject();
            var random = new Random();
            random.Next(1, 10000);
            //判断是否修改，若是修改ID，主键不为0，传入类型ID主键的到类型ID
            if (string.IsNullOrEmpty(pageParams.typeid) && pageParams.eid > 0)
            {
                pageParams.typeid = GetEtypeid(pageParams.eid)["typeid"].ToString();
            }

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                // Type 2 copies the row of CopyEid with eid forced to 0 and typeId empty. A
                // missing source row raises the error.
                if (pageParams.Type == 2)
                {
                    param.Add("@eid", pageParams.CopyEid);//修改时的职员ID
                    // In both queries, Birthday and JobTime equal to the fixed date in the CASE
                    // come back as null, a MaxPre of -1 comes back as null, and BonusRate is
                    // returned as tichengrate.
                    obj = db.SelectFirstRow(@"select 0 as eid,'' as typeId,e.Parid,e.level,e.soncount,e.sonnum,e.FullName,e.[Name],e.UserCode,dfullname=(select top 1 fullname from bas_department d where d.did=e.did),EA.Tel,EA.Address,EA.Comment,EA.Sex,EA.Nation,EA.Knowledge,EA.Blood,EA.Health,EA.IDcard,
                        sfullname=(select fullname from bas_stype s where s.sid=e.sid),e.sid,e.deleted,
						case when EA.Birthday='2050-01-01' then null else EA.Birthday end as Birthday,EA.Marriage,EA.Job,EA.Job2,
						case when EA.JobTime='2050-01-01' then null else EA.JobTime end as JobTime,EA.Tel2,EA.Mob,EA.Mail,EA.political,EA.nat_place,EA.college,EA.for_language,EA.reg_place,EA.com_level,EA.weight,EA.stature,EA.fam_status,EA.informer,EA.speciality,EA.for_lan_level,EA.PostCode,
						e.DID,e.PyCode,case when EA.MaxPre =-1 then null else EA.maxpre end as maxpre,EA.qq,EA.msn,EA.blog,EA.mblog,EA.BuyerMinvalue as buyerminvalue,EA.SaleMinvalue as saleminvalue,EA.BonusRate as tichengrate from bas_Employee e
                        inner join Bas_Employee_Assist EA on e.eid=EA.eid where e.eid = @eid", param);
                    ApplicationUtil.CheckError(obj == null, "职员已被删除，请刷新后重试！");
                    if (pageParams.CopyType == 1)
                    {
                        obj["parid"] = pageParams.ParentTypeId;
                    }
                }
                else
                {
                    param.Add("@typeid", pageParams.typeid);
                    param.Add("@manageEid", SessionManager.EID);
                    // The row must also be among the type ids that F_BaseGetManETypeAll returns
                    // for the session EID, so an employee outside that set reads as not found.
                    obj = db.SelectFirstRow(@"select e.eid,e.typeId,e.Parid,e.level,e.soncount,e.sonnum,e.FullName,e.[Name],e.UserCode,dfullname=(select top 1 fullname from bas_department d where d.did=e.did),EA.Tel,EA.Address,EA.Comment,EA.Sex,EA.Nation,EA.Knowledge,EA.Blood,EA.Health,EA.IDcard,
                       sfullname=(select fullname from bas_stype s where s.sid=e.sid),e.sid,e.deleted,
						case when EA.Birthday='2050-01-01' then null else EA.Birthday end as Birthday,EA.Marriage,EA.Job,EA.Job2,
						case when EA.JobTime='2050-01-01' then null else EA.JobTime end as JobTime,EA.Tel2,EA.Mob,EA.Mail,EA.political,EA.nat_place,EA.college,EA.for_language,EA.reg_place,EA.com_level,EA.weight,EA.stature,EA.fam_status,EA.informer,EA.speciality,EA.for_lan_level,EA.PostCode,
						e.DID,e.PyCode,case when EA.MaxPre =-1 then null else EA.maxpre end as maxpre,EA.qq,EA.msn,EA.blog,EA.mblog ,EA.BuyerMinvalue as buyerminvalue,EA.SaleMinvalue as saleminvalue,EA.BonusRate as tichengrate from bas_Employee e inner join Bas_Employee_Assist EA on e.eid=EA.eid where e.typeid= @typeid
                        and e.typeid in (select typeid from  F_BaseGetManETypeAll(@manageEid))", param);
                    // A missing row raises the error only for an existing record. For a new one,
                    // obj stays null and the defaults below apply.
                    ApplicationUtil.CheckError(pageParams.Id != -1 && obj == null, "职员不在管辖的权限范围内！");//Id==-1 表示新增
                }
                // A new record defaults to sex 1 and marriage 0, and gets the branch that
                // Bas_Stype holds under the literal full name.
                if (obj == null)
                {
                    obj = new HashObject();
                    obj["sex"] = 1;
                    obj["marriage"] = 0;

                    //绑定默认的分支机构：按名称取默认分支机构的记录
                    var noParamObj = db.SelectFirstRow("SELECT sid,fullname FROM Bas_Stype WHERE Fullname = '默认分支机构'");
                    obj["sid"] = noParamObj.GetValue<int>("sid");
                    obj["sfullname"] = noParamObj.GetValue<string>("fullname");
                }

                // These values from the page parameters and session always overwrite the query
                // result, parid included.
                obj["typeid"] = pageParams.typeid;
                // For Types 1, 2 and 5, the user code comes from the page parameters instead of
                // the stored record.
                if (pageParams.Type == 2 || pageParams.Type == 1 || pageParams.Type == 5)
                {
                    obj["usercode"] = pageParams.UserCode;
                }

                obj["parid"] = parid;
                obj["operaterid"] = UserInfoSetting.UserTypeID;
                obj["inicanmodify"] = UserConfigSetting.IniCanModify;

                obj["viewFlag"] = "0";

                return obj;
            }

        }

        #region 职员图片管理
        [WebMethod]
        public object GetERPUserInfo(int EID)
        {
            // Reads the employee joined to its sys_loginuser row and adds the image url from
            // GetImageUrlE. An employee without a login row gives no row here.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                BillPublicService.UIServices.BillUISearchUtil util = new BillPublicService.UIServices.BillUISearchUtil();

                SqlDbParameters param = new SqlDbParameters();
                param.Add("@EID", EID);
                param.Add("@accountid", SessionManager.AccountId());
                string sql = "SELECT TOP 1 * FROM Bas_Employee a inner join sys_loginuser b on a.eid = b.eid Where a.EID = @EID ";
                var obj = db.SelectFirstRow(sql, param);
                obj["url"] = util.GetImageUrlE(EID);

                return obj;
            }
        }
        [WebMethod]
        /// <summary>
        /// 获取职员服务器图片渲染节点
        /// </summary>
        /// <returns>职员内容管理字段</returns>
        public string GetBtypePicMin()
        {
            // Builds a negative picture id from the session EID followed by the next free suffix.
            // The query takes negative EIDs whose digits begin with the session EID plus at least
            // one more character, strips that prefix, and adds 1 to the largest suffix (0 + 1 when
            // none exist). For session EID 12 with stored -121 and -125, the suffixes are 1 and 5,
            // so the result is "-126"; with none stored it is "-121".
            string MinPicId = "SELECT ISNULL(MAX(CAST(SUBSTRING(CAST(-CAST(EID AS bigint) AS varchar(20)), LEN(@eid)+1, 20) AS bigint)),0)+1 FROM dbo.Bas_EType_Picture WHERE EID<0 AND CAST(-CAST(EID AS bigint) AS varchar(20)) LIKE @eid + '_%'";
            string first = SessionManager.EID.ToString();
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@eid", first);
                first += dbContext.ExecuteScalar<long>(MinPicId, param).ToString();
            }
            return "-" + first;
        }

        /// <summary>
        /// 获取职员图片列表
        /// </summary>
        /// <param name="eid">职员ID</param>
        /// <returns>图片列表</returns>
        [WebMethod]
        [NeedSyncProxy]
        public DataTable GetImgList(int eid)
        {
            var data = new DataTable();
            // Pictures are listed through the picture manager with the etype kind, replacing the
            // empty table created above.
            data = IocInstance.Resolve<IPictureManager>().GetImgList(eid, "etype");
            return data;
        }

        [WebMethod]
        public string UpImageDefualt(int eid, int _id, int checkValue)
        {
            try
            {
                using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // A non-zero checkValue makes _id the only default picture of the employee, by
                    // setting its flag and clearing all others in one batch. checkValue 0 only
                    // clears the flag on _id. SUCESS is returned when rows were affected, ERROR
                    // otherwise.
                    string sql = @"UPDATE Bas_EType_Picture SET IsDefault=1 WHERE EID=@EID AND _ID=@_ID
                        UPDATE Bas_EType_Picture SET IsDefault = 0 WHERE EID = @EID AND _ID<> @_ID";
                    if (checkValue == 0)
                    {
                        sql = "UPDATE Bas_EType_Picture SET IsDefault = 0 WHERE EID = @EID AND _ID = @_ID";
                    }

                    SqlDbParameters parasms = new SqlDbParameters();
                    parasms.Add("@EID", eid);
                    parasms.Add("@_ID", _id);

                    int result = dbContext.Execute(sql, parasms);
                    if (result > 0)
                    {
                        return "SUCESS";
                    }
                    else
                    {
                        return "ERROR";
                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        [WebMethod]
        public IHashObject getPicInfo(int id, int eid)
        {
            IHashObject row = null;
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // Returns the PicID and the storage type of one employee picture, or whatever
                    // SelectFirstRow gives when the id pair matches nothing.
                    string sql = @"SELECT A.PicID,B.StorageType FROM Bas_EType_Picture A
                                   INNER JOIN Bas_Picture B ON A.PicID = B.PicID WHERE A.EID=@EID AND  A._ID=@ID";
                    SqlDbParameters parasms = new SqlDbParameters();
                    parasms.Add("@EID", eid);
                    parasms.Add("@ID", id);
                    row = db.SelectFirstRow(sql, parasms);
                }
                return row;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        [WebMethod]
        public int CheckPicRelative(int picID)
        {
            // Counts the employee picture rows that still point at picID.
            string sql = "SELECT COUNT(*) FROM Bas_EType_Picture WHERE PicID=@PicID";
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@PicID", picID);
                return db.ExecuteScalar<int>(sql, param);
            }
        }

        #endregion

        /// <summary>
        /// 检查职员档案编号是否存在
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string ExistsUserCode(Dtos.EmployeeModifyDto obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // An empty TypeID is passed as an empty string. The check and its returned text
                // both come from BaseUtils, and ExistsFullName below follows the same pattern for
                // the name.
                return BasicConfigModules.Base.Common.BaseUtils.ExistsUserCode(db,
                 BasicConfigModules.Base.Common.BaseTypeOfDeleteBaseInfo.Employee,
                 obj.TypeID != null ? obj.TypeID.ToString() : "",
                 obj.UserCode);
            }
        }
        /// <summary>
        /// 检查职员名称是否存在
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public string ExistsFullName(Dtos.EmployeeModifyDto obj)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return BasicConfigModules.Base.Common.BaseUtils.ExistsFullName(db,
                 BasicConfigModules.Base.Common.BaseTypeOfDeleteBaseInfo.Employee,
                 obj.TypeID != null ? obj.TypeID.ToString() : "",
                 obj.FullName);
            }
        }

        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return Galbenia.Common.StringUtils.GetPinyinCode(v, true);
        }

        [WebMethod]
        public ResultOutput DeletePicture(string picid, string folderid, int StoreType, int baseID)
        {
            var result = new ResultOutput();

            // Deletion is delegated to the picture manager, together with the
            // DeletePictureRelation user setting.
            return IocInstance.Resolve<IPictureManager>().DeletePicture(picid, folderid, StoreType, baseID, UserConfigSetting.DeletePictureRelation);
        }

        [WebMethod]
        public HashObject DelImg(int id, int eid)
        {
            // The result holds re 0 with a success message, or re -1 when no row with that eid and
            // _id was deleted.
            var ret = new HashObject();
            ret["re"] = 0;
            ret["msg"] = "职员照片删除成功！";
            int result = 0;
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var ps = new SqlDbParameters();
                ps.Add("@EID", eid);
                // With session EID 0, WithPic is cleared whether or not other pictures remain,
                // then only the picture row is deleted, and no other picture is made default.
                if (SessionManager.EID == 0)
                {
                    dbContext.Execute("UPDATE dbo.Bas_Employee SET WithPic=0 WHERE EID=@EID", ps);
                    ps.Add("@ID", id);
                    result = dbContext.Execute("delete from Bas_EType_Picture where eid=@EID and  _id =@ID", ps);
                }
                else
                {
                    // Otherwise, after the delete, the lowest _ID left becomes the default when no
                    // default remains, and WithPic is cleared only once no picture is left. The
                    // same parameter set, which also carries @ID, is reused for the count and
                    // update statements.
                    ps.Add("@ID", id);
                    result = dbContext.Execute("delete from Bas_EType_Picture where eid=@EID and  _id =@ID", ps);
                    //获取一下是否还有默认图片，如果没有，默认第一个
                    string ischeck = "SELECT  COUNT(*) FROM Bas_EType_Picture WHERE EID =@EID AND IsDefault = 1";
                    // The first column of the first row holds the COUNT(*) value; it is read as
                    // text and converted.
                    int rows = Convert.ToInt32(dbContext.ExecuteFirstRowSQL(ischeck, ps)[0].ToString());
                    if (rows == 0)
                    {
                        string update = "UPDATE Bas_EType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_EType_Picture WHERE EID =@EID ORDER BY _ID)";
                        dbContext.Execute(update, ps);
                    }

                    // WithPic 更改
                    string sql_Count = @"SELECT COUNT(*) FROM dbo.Bas_EType_Picture WHERE EID=@EID";
                    int rows1 = Convert.ToInt32(dbContext.ExecuteFirstRowSQL(sql_Count, ps)[0].ToString());
                    if (rows1 == 0)
                    {
                        string sql = "UPDATE dbo.Bas_Employee SET WithPic=0 WHERE EID=@EID";
                        dbContext.Execute(sql, ps);
                    }
                }




                if (result == 0)
                {
                    ret["re"] = -1;
                    ret["msg"] = "无照片信息！";
                }
                return ret;
            }
        }

        /// <summary>
        /// 获取职员下拉框数据
        /// </summary>
        /// <param name="codeTypeID">分类编号：如30性别选项、74民族(职员)、75学历(职员)、76婚姻(职员)、78血型(职员)、77健康(职员)、67信仰(职员) </param>
        /// <returns></returns>
        [WebMethod]
        public System.Data.DataTable GetCodeValue(int codeTypeID) {
            // Same query as CustomDesignHelper.GetCodeValue: the undeleted values of one code
            // type, in ShowOrder.
            using (Galbenia.Web.Script.DbHelper db = Galbenia.Web.Script.DbHelper.GetContextDbHelper()) 
            {
                db.AddParameter("@codeTypeID",codeTypeID);
                return db.ExecuteSQL("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder"); 
            }
        }

        /// <summary>
        /// 根据职员ID获取职员typeid
        /// </summary>
        public IHashObject GetEtypeid(int eid){
            IHashObject obj=null;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@eid", eid);
                // The row holds only the typeid column; GetEditData and GetETypeEntry read
                // obj["typeid"] from it.
                obj = db.SelectFirstRow("select typeid from Bas_Employee where EID = @eid",param);
            }
            return obj;
        }

        /// <summary>
        /// 点击上一条，下一条，首条，尾条时，获取后面表单需要的信息
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObject GetETypeEntry(ETypeEditPageParams pageParams)
        {
            //判断是否修改，若是修改ID，主键不为0，传入类型ID主键的到类型ID
            pageParams.typeid = GetEtypeid(pageParams.eid)["typeid"].ToString();
            // The typeid is always reloaded from eid here. The parameters are then handed to
            // SetPageParams as a property map before GetEditData runs.
            this.SetPageParams(ObjectToMap(pageParams));
            var obj = GetEditData();

            // Same navigation lookup as Initialize, but the results go into the returned record.
            // Rows are matched on pageParams.Id, while the button states compare against
            // pageParams.eid.
            int preid = -1, nextid = -1, firstid = -1, lastid = -1, totalnum = -1;
            if (pageParams.FromPage == "list")
            {
                var pageDs = GetPagerDataSource(pageParams.PageId) as ETypeListPagerDataSource;
                var data = pageDs.GetQuery(false).DefaultView.ToTable();
                var rows = data.Select("EID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    var index = data.Rows.IndexOf(rows[0]);
                    preid = pageDs.GetPreID(data.Rows, index);
                    nextid = pageDs.GetNextID(data.Rows, index);
                    firstid = pageDs.GetFirstID(data.Rows);
                    lastid = pageDs.GetLastID(data.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                var pageDs = GetPagerDataSource(pageParams.PageId) as EmployeeLinePageDataSourceProvider;
                var data = pageDs.GetQuery(false).DefaultView.ToTable();
                var rows = data.Select("EID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    var index = data.Rows.IndexOf(rows[0]);
                    preid = pageDs.GetPreID(data.Rows, index);
                    nextid = pageDs.GetNextID(data.Rows, index);
                    firstid = pageDs.GetFirstID(data.Rows);
                    lastid = pageDs.GetLastID(data.Rows);
                }
            }

            obj["preeid"] = preid;
            obj["nexteid"] = nextid;
            obj["firsteid"] = firstid;
            obj["lasteid"] = lastid;
            obj["totalnum"] = totalnum;
            obj["CanGoPre"] = preid > 0 && pageParams.eid != firstid ? "" : "gobtn-disabled";
            obj["CanGoNext"] = nextid > 0 && pageParams.eid != lastid ? "" : "gobtn-disabled";
            obj["CanGoFirst"] = firstid > 0 && pageParams.eid != firstid ? "" : "gobtn-disabled";
            obj["CanGoLast"] = lastid > 0 && pageParams.eid != lastid ? "" : "gobtn-disabled";
            return obj;
        }

        /// <summary>
        /// 对象转换成字典
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static IDictionary<string, object> ObjectToMap(object obj)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();

            foreach (var pi in obj.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                System.Reflection.MethodInfo mi = pi.GetGetMethod();

                // Null values are skipped, so the map carries only properties that have a value.
                // The getter runs twice for each kept property: once for the test and once for the
                // stored value.
                if (mi != null && mi.IsPublic && mi.Invoke(obj, new object[] { }) != null)
                {
                    ret.Add(pi.Name, mi.Invoke(obj, new object[] { }));
                }
            }
            return ret;
        }
    }
}
