/*
 * Serves the quality-check item edit page and the web methods it calls. Initialize loads the
 * record, a copy of another record or a blank template, and writes it to Context. It also finds
 * the first, previous, next and last item ids relative to the page it was opened from: the list or
 * line pager data source, or rows posted from a bill. The public GetPqItemEntry web method repeats
 * the load and navigation for a page moving to another record, but returns everything in one
 * object. The remaining methods produce pinyin codes, manage attachments through BaseUpFile, and
 * manage pictures through IPictureManager and the Bas_PQ_Picture table.
 */
using System;
using System.Data;
using Galbenia.Web.Script;
using TelriDor.Web.BasicConfigModules.Base.QcItem.DataSources;
using System.Linq;
using System.Web;
using Galbenia.Web.Ajax;
using Galbenia.Common;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia;
using TelriDor.Web.BaseModules.Utils;
using Galbenia.Logging;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.Base.QcItem.PageRefrences;
using TelriDor.Web.CommonModules.BaseInfoFiles;
using TelriDor.Web.CommonModules.BaseExcelInfoConfig;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;

namespace TelriDor.Web.BasicConfigModules.Base.QcItem
{
    /// <summary>
    /// Requests need a logged-in user and pass the QcItemLimitValidator check for the SeePage
    /// power.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(QcItemLimitValidator), QcItemPagePowerItem.SeePage)]
    public class QcItemEdit : QcItemPage<QcItemEditPageParams>
    {
        /// <summary>
        /// Every navigation id starts at -1, meaning "none", and stays -1 when the current item is
        /// not found in the source.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Besides returning the record, this call sets Context["isokenabled"] from the
            // Ifdelete flag.
            IHashObject entry = GetPqItemEntry();
            Context["data"] = entry;
            Context["customControls"] = CustomDesignHelper.GetCustomControls("100");
            Context["title"] = "";
            // This is -1 for a new item or a copy, because GetPqItemEntry sets pqid to -1 in both
            // cases.
            Context["pqid"] = entry.GetValue<int>("pqid");
            int preid = -1;
            int nextid = -1;
            int firstid = -1;
            int lastid = -1;
            // The "modify" suffix is shown only for an existing id that is not a copy request
            // (Type 2 loads from CopyPQID instead).
            if (pageParams.Id > 0 && pageParams.Type != 2)
            {
                Context["title"] = "--修改";
            }

            if (pageParams.FromPage == "list")
            {
                // Re-runs the query of the pager data source stored for PageId.
                // DefaultView.ToTable yields the rows in the view's current sort and filter, so
                // navigation follows the order the list showed.
                QcItemListPagerDataSource pagerdatasource = GetPagerDataSource(pageParams.PageId) as QcItemListPagerDataSource;
                DataTable dt = pagerdatasource.GetQuery(false).DefaultView.ToTable();
                // The filter compares PQID with the id as a quoted literal, and only the first
                // match sets the position.
                DataRow[] rows = dt.Select("PQID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    preid = pagerdatasource.GetPreID(dt.Rows, index);
                    nextid = pagerdatasource.GetNextID(dt.Rows, index);
                    firstid = pagerdatasource.GetFirstID(dt.Rows);
                    lastid = pagerdatasource.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                QcItemLinePagerDataSource pagerdatasource = GetPagerDataSource(pageParams.PageId) as QcItemLinePagerDataSource;
                DataTable dt = pagerdatasource.GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("PQID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    int index = dt.Rows.IndexOf(rows[0]);
                    preid = pagerdatasource.GetPreID(dt.Rows, index);
                    nextid = pagerdatasource.GetNextID(dt.Rows, index);
                    firstid = pagerdatasource.GetFirstID(dt.Rows);
                    lastid = pagerdatasource.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "bill")
            {
                if (pageParams.rows != null && pageParams.rows.Count > 0)
                {
                    var curr = pageParams.rows.Find(t => t.PQId == pageParams.Id && t.__rowIndex == pageParams.__rowIndex);
                    if (curr != null)
                    {
                        int index = pageParams.rows.IndexOf(curr);
                        // At the first position there is no previous id, and at the last there is
                        // no next id. For rows [5,7,9] with the current line at index 0, preid
                        // stays -1 and nextid becomes 7.
                        if (index > 0)
                        {
                            preid = pageParams.rows[index - 1].PQId;
                        }
                        if (index < pageParams.rows.Count - 1)
                        {
                            nextid = pageParams.rows[index + 1].PQId;
                        }
                        firstid = pageParams.rows[0].PQId;
                        lastid = pageParams.rows[pageParams.rows.Count - 1].PQId;
                    }
                }
            }

            Context["LIMIT_ANNEX_UPLOAD"] = Config.LimitSetting.LIMIT_ANNEX_UPLOAD;
            Context["LIMIT_ANNEX_DOWNLOAD"] = Config.LimitSetting.LIMIT_ANNEX_DOWNLOAD;
            Context["LIMIT_ANNEX_DELETE"] = Config.LimitSetting.LIMIT_ANNEX_DELETE;
            Context["ProdcutClassify"] = Config.SysDataSetting.ProdcutClassify == "1" || Config.SysDataSetting.ProdcutClassify == "999";
            Context["fileuplimit"] = TelriDor.Web.Core.Config.AppConfig.Current.MaxResponseFileMB;
            Context["prepqid"] = preid;
            Context["nextpqid"] = nextid;
            Context["firstpqid"] = firstid;
            Context["lastpqid"] = lastid;
            // Each CanGo value is "" to enable a button or the class "gobtn-disabled". Previous is
            // enabled when a previous id exists and either the item is not the first id, or, for a
            // bill, the line is not row 0. For example, with bill rows [5,7,5] and the current
            // item 5 at __rowIndex 2, preid is 7 and Id equals firstid, yet the button stays
            // enabled. pageParams.rows is read only when FromPage is "bill", because && and ||
            // short-circuit.
            Context["CanGoPre"] = preid > 0 && (pageParams.Id != firstid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextid > 0 && (pageParams.Id != lastid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstid > 0 && (pageParams.Id != firstid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastid > 0 && (pageParams.Id != lastid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
        }

        /// <summary>
        /// Exposed to the page script. It returns the pinyin code computed by StringUtils for the
        /// given text.
        /// </summary>
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return StringUtils.GetPinyinCode(v);
        }

        /// <summary>
        /// Loads the record shown on first render, the source of a copy, or a blank template, and
        /// adds the attachment list.
        /// </summary>
        private IHashObject GetPqItemEntry()
        {
            IHashObject entry = new HashObject();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                // Type 2 is a copy: the source row is read by CopyPQID and an error is raised if
                // it no longer exists.
                if (pageParams.Type == 2)
                {
                    sqlDbParameters.Add("@PQID", pageParams.CopyPQID);
                    entry = conn.SelectFirstRow(@"SELECT a.PQID,a.showorder,a.TypeID,a.parid, a.[Level],a.sonnum,a.soncount,a.FullName,a.Name
                    ,a.UserCode,a.Comment,a.isbuy,a.isselfmade,a.issubcontract,a.eid,b.usercode eusercode,b.fullname efullname
                    ,a.PyCode,a.pqnorm 
                    FROM bas_pqitems a 
                    left join Bas_Employee b on a.eid = b.EID  where a.PQID = @PQID", sqlDbParameters);
                    ApplicationUtil.CheckError(entry == null, "质检项目已被删除，请刷新后重试！");
                    // Setting pqid to -1 makes the copy a new item. It takes the user code passed
                    // in rather than the source's code.
                    entry["pqid"] = -1;
                    entry["usercode"] = pageParams.UserCode;
                    // For CopyType 1 the copy is placed under ParentTypeId with showorder -1.
                    if (pageParams.CopyType == 1)
                    {
                        entry["parid"] = pageParams.ParentTypeId;
                        entry["showorder"] = -1;
                    }
                }
                else
                {
                    sqlDbParameters.Add("@PQID", pageParams.PQId);
                    entry = conn.SelectFirstRow(@"SELECT a.PQID,a.showorder,a.TypeID,a.parid, a.[Level],a.sonnum,a.soncount,a.FullName,a.Name
                    ,a.UserCode,a.Comment,a.isbuy,a.isselfmade,a.issubcontract,a.eid,b.usercode eusercode,b.fullname efullname
                    ,a.PyCode,a.pqnorm FROM bas_pqitems a 
                    left join Bas_Employee b on a.eid = b.EID where a.PQID = @PQID", sqlDbParameters);
                    // A missing row is an error only when a positive PQId was requested. An id of
                    // 0 or less falls through to the blank template below.
                    ApplicationUtil.CheckError(pageParams.PQId > 0 && entry == null, "该质检项目已被删除，请刷新列表后重新查看！",sqlDbParameters);
                }

                // An Ifdelete value of 1 disables the page's OK button through Context.
                if (pageParams.Ifdelete == 1)
                    Context["isokenabled"] = false;
                else
                    Context["isokenabled"] = true;

                // A new item gets pqid -1 and its user code, purchase, self-made and subcontract
                // flags, type and parent from the page parameters.
                if (entry == null)
                {
                    entry = new HashObject();
                    entry["usercode"] = pageParams.UserCode;
                    entry["pqid"] = -1;
                    entry["isbuy"] = pageParams.isbuy;
                    entry["isselfmade"] = pageParams.isselfmade;
                    entry["issubcontract"] = pageParams.issubcontract;
                    entry["typeid"] = pageParams.typeid;
                    entry["parid"] = pageParams.ParentTypeId;
                }
                entry["Type"] = pageParams.Type;

                // Attachments are looked up by pqid as a string with an empty guid. For a new item
                // the id is "-1".
                entry["details"] = GetBaseAttachFiles(entry.GetValue<string>("pqid"), (int)BaseExcelInfoType.QcItem, "").GetValue<HashObjectList>("details");
                entry["baseid"] = entry.GetValue<int>("pqid");
                return entry;
            }
        }

        /// <summary>
        /// Called by the page when moving to another record: it loads the item by Id, including its
        /// deleted flag, and returns the record, the OK-button flag, the navigation ids, the CanGo
        /// classes and the attachments in one object. Unlike Initialize, the result is not written
        /// to Context.
        /// </summary>
        [WebMethod]
        public IHashObject GetPqItemEntry(QcItemEditPageParams pageParams)
        {
            IHashObject entry = new HashObject();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters sqlDbParameters = new SqlDbParameters();
                sqlDbParameters.Add("@PQID", pageParams.Id);
                entry = conn.SelectFirstRow(@"SELECT a.PQID,a.showorder,a.TypeID,a.parid, a.[Level],a.sonnum,a.soncount,a.FullName,a.Name
                    ,a.UserCode,a.Comment,a.isbuy,a.isselfmade,a.issubcontract,a.eid,b.usercode eusercode,b.fullname efullname
                    ,a.PyCode,a.pqnorm,a.deleted 
                    FROM bas_pqitems a 
                    left join Bas_Employee b on a.eid = b.EID  where a.PQID = @PQID", sqlDbParameters);
                ApplicationUtil.CheckError(entry == null, "质检项目已被删除，请刷新后重试！");

                if (pageParams.Ifdelete == 1)
                    entry["isokenabled"] = false;
                else
                    entry["isokenabled"] = true;

                if (entry == null)
                    entry = new HashObject();
                // pqid is overwritten with the requested Id.
                entry["pqid"] = pageParams.Id;
                int preid = -1;
                int nextid = -1;
                int firstid = -1;
                int lastid = -1;
                if (pageParams.FromPage == "list")
                {
                    QcItemListPagerDataSource pagerdatasource = GetPagerDataSource(pageParams.PageId) as QcItemListPagerDataSource;
                    DataTable dt = pagerdatasource.GetQuery(false).DefaultView.ToTable();
                    DataRow[] rows = dt.Select("PQID='" + pageParams.Id + "'");
                    if (rows.Length > 0)
                    {
                        int index = dt.Rows.IndexOf(rows[0]);
                        preid = pagerdatasource.GetPreID(dt.Rows, index);
                        nextid = pagerdatasource.GetNextID(dt.Rows, index);
                        firstid = pagerdatasource.GetFirstID(dt.Rows);
                        lastid = pagerdatasource.GetLastID(dt.Rows);
                    }
                }
                else if (pageParams.FromPage == "line")
                {
                    QcItemLinePagerDataSource pagerdatasource = GetPagerDataSource(pageParams.PageId) as QcItemLinePagerDataSource;
                    DataTable dt = pagerdatasource.GetQuery(false).DefaultView.ToTable();
                    DataRow[] rows = dt.Select("PQID='" + pageParams.Id + "'");
                    if (rows.Length > 0)
                    {
                        int index = dt.Rows.IndexOf(rows[0]);
                        preid = pagerdatasource.GetPreID(dt.Rows, index);
                        nextid = pagerdatasource.GetNextID(dt.Rows, index);
                        firstid = pagerdatasource.GetFirstID(dt.Rows);
                        lastid = pagerdatasource.GetLastID(dt.Rows);
                    }
                }
                else
                {
                    if (pageParams.FromPage == "bill")
                    {
                        if (pageParams.rows != null && pageParams.rows.Count > 0)
                        {
                            // Here the current bill line is matched by __rowIndex alone.
                            // Initialize also matches PQId.
                            var curr = pageParams.rows.Find(t => t.__rowIndex == pageParams.__rowIndex);
                            if (curr != null)
                            {
                                int index = pageParams.rows.IndexOf(curr);
                                if (index > 0)
                                {
                                    preid = pageParams.rows[index - 1].PQId;
                                }
                                if (index < pageParams.rows.Count - 1)
                                {
                                    nextid = pageParams.rows[index + 1].PQId;
                                }
                                firstid = pageParams.rows[0].PQId;
                                lastid = pageParams.rows[pageParams.rows.Count - 1].PQId;
                            }
                        }
                    }
                }
                entry["prepqid"] = preid;
                entry["nextpqid"] = nextid;
                entry["firstpqid"] = firstid;
                entry["lastpqid"] = lastid;
                // These are the same enable rules as in Initialize, computed from this request's
                // parameters.
                entry["CanGoPre"] = preid > 0 && (pageParams.Id != firstid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
                entry["CanGoNext"] = nextid > 0 && (pageParams.Id != lastid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
                entry["CanGoFirst"] = firstid > 0 && (pageParams.Id != firstid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
                entry["CanGoLast"] = lastid > 0 && (pageParams.Id != lastid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
                entry["details"] = GetBaseAttachFiles(entry.GetValue<string>("pqid"), (int)BaseExcelInfoType.QcItem, "").GetValue<HashObjectList>("details");
                entry["baseid"] = entry.GetValue<int>("pqid");
                return entry;
            }
        }
        /// <summary>
        /// Maps 1 to 4 to the names for the first, previous, next and last actions, and returns ""
        /// for any other value.
        /// </summary>
        private string GetActionType(int i)
        {
            if (i == 1)
                return "FirstPqid";
            else if (i == 2)
                return "PrePqid";
            else if (i == 3)
                return "NextPqid";
            else if (i == 4)
                return "LastPqid";
            return "";
        }

        #region 附件
        /// <summary>
        /// The attachment is always filed under the quality-check item type, whatever BaseType the
        /// client sent.
        /// </summary>
        [WebMethod]
        public Galbenia.Web.Script.HashObject UpLoadSaveData(CommonModules.BaseInfoFiles.FileInfo fileInfo)
        {
            BaseUpFile action = new BaseUpFile();
            fileInfo.BaseType = (int)BaseExcelInfoType.QcItem;
            return action.UpLoadSaveData(fileInfo);
        }

        [WebMethod]
        public int DeleteRowData(IHashObject row)
        {
            BaseUpFile action = new BaseUpFile();
            return action.DeleteRowData(row);
        }

        /// <summary>
        /// Both entry loaders call this and read its "details" list.
        /// </summary>
        public IHashObject GetBaseAttachFiles(string baseid, int basetype, string baseguid)
        {
            BaseUpFile action = new BaseUpFile();
            return action.GetBaseAttachFiles(baseid, basetype, baseguid);
        }
        #endregion
        #region 图片
        /// <summary>
        /// 获取记录的图片
        /// </summary>
        /// <param name="id"></param>
        [WebMethod, NeedSyncProxy]
        public System.Data.DataTable GetImgList(int id)
        {
            DataTable dt = new DataTable();
            dt = IocInstance.Resolve<IPictureManager>().GetImgList(id, "qcitem");
            return dt;
        }
        /// <summary>
        /// 设置图片是否为默认图片
        /// </summary>
        /// <param name="pqid">pqid</param>
        /// <param name="_id">id</param>
        [WebMethod]
        public string UpImageDefualt(int pqid, int _id, int checkValue)
        {
            try
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string updateSon = @"UPDATE Bas_PQ_Picture SET IsDefault=1 WHERE PQID=@pqid AND _ID=@_ID
                        UPDATE Bas_PQ_Picture SET IsDefault = 0 WHERE PQID = @pqid AND _ID<> @_ID";
                    if (checkValue == 0)
                    {
                        updateSon = @"UPDATE Bas_PQ_Picture SET IsDefault = 0 WHERE pqid = @pqid AND _ID = @_ID";
                    }
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pqid", pqid);
                    parameters.Add("@_ID", _id);
                    int result = conn.Execute(updateSon, parameters);
                    // The result is "SUCCESS" when Execute reports a positive count and "ERROR"
                    // otherwise.
                    if (result > 0)
                        return "SUCCESS";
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
        public string GetBtypePicMin()
        {
            // Yields one above the largest sequence already used after this employee id among the
            // negative pqids, or 1 if none exists, so every new value is negative and unused: a
            // stored "-<eid><n>" is among those read, so n is below the new sequence.
            string sqlMax = @"SELECT ISNULL(MAX(CAST(SUBSTRING(CAST(-CAST(pqid AS bigint) AS varchar(20)), LEN(@eid)+1, 20) AS bigint)),0)+1 FROM dbo.Bas_PQ_Picture WHERE pqid<0 AND CAST(-CAST(pqid AS bigint) AS varchar(20)) LIKE @eid + '_%'";
            // The session employee id is both the prefix searched for in the query and the start
            // of the returned value.
            string eid = SessionManager.EID.ToString();
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@eid", eid);
                // Appends the sequence to the employee id, e.g. EID 12 with sequence 6 gives
                // "-126".
                eid += conn.ExecuteScalar<long>(sqlMax, parameters).ToString();
            }
            return "-" + eid;
        }
        [WebMethod]
        public IHashObject getPicInfo(int id, int pqid)
        {
            IHashObject param = null;
            try
            {
                using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    string sql = @"SELECT A.PicID,B.StorageType FROM Bas_PQ_Picture A
                                   INNER JOIN Bas_Picture B ON A.PicID = B.PicID WHERE A.pqid=@pqid AND  A._ID=@ID";
                    SqlDbParameters parameters = new SqlDbParameters();
                    parameters.Add("@pqid", pqid);
                    parameters.Add("@ID", id);
                    var items = conn.SelectFirstRow(sql, parameters);
                    param = items;
                }
                return param;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        [WebMethod]
        public ResultOutput DeletePicture(string picid, string folderid, int StoreType, int baseID)
        {
            ResultOutput result = new ResultOutput();
            IPictureManager pictureApi = IocInstance.Resolve<IPictureManager>();
            // Whether the picture relation is also deleted follows the user's
            // DeletePictureRelation setting.
            result = pictureApi.DeletePicture(picid, folderid, StoreType, baseID, Config.UserConfigSetting.DeletePictureRelation);
            return result;
        }
        [WebMethod]
        public int CheckPicRelative(int picID)
        {
            string sql = @"SELECT COUNT(*) FROM Bas_PQ_Picture WHERE PicID=@PicID";
            using (var conn = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters parameters = new SqlDbParameters();
                parameters.Add("@PicID", picID);
                int i = conn.ExecuteScalar<int>(sql, parameters);
                return i;
            }
        }
        #endregion
    }
}
