/*
 * Serves the brand edit page. Initialize loads one brand record into Context, along with the
 * first, previous, next and last neighbour ids taken from the list or line pager the user came
 * from, and CSS classes that switch the navigation buttons on or off. The web method
 * GetPtypeBrandEntry(pageParams) repeats that load but returns everything in one hash, and it
 * finds the record by Id instead of Typeid. The other web methods read code values and list, flag,
 * inspect, count and delete brand pictures, each in its own database context. GetBtypePicMin hands
 * out negative keys for pictures attached before a brand exists.
 */
using System;
using System.Data;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BaseModules.PageGe.Const;
using TelriDor.Web.BaseModules.Utils;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.DataSources;
using TelriDor.Web.BasicConfigModules.Base.PtypeBrand.PageRefrences;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.BasicConfigModules.Base.PtypeBrand
{
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeBrandPageLimitValidator), PtypeBrandPagePowerItem.SeePage)]
    public class PtypeBrandEdit : PtypeBrandPage<PtypeBrandEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The entry is loaded first because GetPtypeBrandEntry also writes isokenabled into
            // Context, which the page needs alongside the record.
            IHashObject ptypeBrand = GetPtypeBrandEntry();
            Context["PtypeBrand"] = ptypeBrand;
            // Custom controls are fetched for design group "3"; the value is passed through as a
            // string key.
            Context["customControls"] = CustomDesignHelper.GetCustomControls("3");
            //小数位
            Context["Ddiscount"] = DigitConfigSetting.GetRountDigit(DigitType.Discount);//小数位
            Context["title"] = "";
            // All neighbour ids start at -1, meaning "none". If FromPage is neither "list" nor
            // "line", or the brand is not in the pager result, they stay -1 and every navigation
            // button below ends up disabled.
            int preid = -1;
            int nextid = -1;
            int firstid = -1;
            int lastid = -1;
            int totalnum = -1;
            if (pageParams.FromPage == "list")
            {
                // The pager data source is looked up by PageId and cast to the type that matches
                // the calling page; the "line" branch expects a PtypeBrandLinePagerDataSource, the
                // kind that PtypeBrandLine creates.
                PtypeBrandListPagerDataSource ds = GetPagerDataSource(pageParams.PageId) as PtypeBrandListPagerDataSource;
                // ToTable on the DefaultView copies the rows in the view's current sort and filter
                // order, so row positions match the order the user saw in the list.
                DataTable dt = (ds as PtypeBrandListPagerDataSource).GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("BRANDID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    // Only the first row whose BRANDID matches is used, and its position in the
                    // table is the anchor for finding the previous and next ids.
                    int curow = dt.Rows.IndexOf(rows[0]);
                    preid = ds.GetPreID(dt.Rows, curow);
                    nextid = ds.GetNextID(dt.Rows, curow);
                    firstid = ds.GetFirstID(dt.Rows);
                    lastid = ds.GetLastID(dt.Rows);
                }
            }
            else if (pageParams.FromPage == "line")
            {
                PtypeBrandLinePagerDataSource ds = GetPagerDataSource(pageParams.PageId) as PtypeBrandLinePagerDataSource;
                DataTable dt = (ds as PtypeBrandLinePagerDataSource).GetQuery(false).DefaultView.ToTable();
                DataRow[] rows = dt.Select("BRANDID='" + pageParams.Id + "'");
                if (rows.Length > 0)
                {
                    int curow = dt.Rows.IndexOf(rows[0]);
                    preid = ds.GetPreID(dt.Rows, curow);
                    nextid = ds.GetNextID(dt.Rows, curow);
                    firstid = ds.GetFirstID(dt.Rows);
                    lastid = ds.GetLastID(dt.Rows);
                }
            }
            // A positive Id that is not being copied means an existing brand is being changed, so
            // the title gets the modify suffix.
            if (pageParams.Id > 0 && (pageParams.Type != OpenType.Copy))
            {
                Context["title"] = "--" + "修改";
            }
            Context["prebrandid"] = preid;
            Context["nextbrandid"] = nextid;
            Context["firstbrandid"] = firstid;
            Context["lastbrandid"] = lastid;
            Context["totalnum"] = totalnum;
            // A button is enabled (empty class) only when its target id is positive and the
            // current brand is not already at that end. For example, when Id equals firstid, both
            // CanGoPre and CanGoFirst get gobtn-disabled.
            Context["CanGoPre"] = preid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
        }

        /// <summary>
        /// Builds the record for Initialize. Copy modes read the source brand by CopyBrandID; all
        /// other modes read by Typeid. Page parameters then override usercode, typeid and parid,
        /// and isokenabled is set in Context.
        /// </summary>
        private IHashObject GetPtypeBrandEntry()
        {
            IHashObject ptypeBrand = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                // When only BrandID is known, its typeid is looked up first, so the typeid query
                // below has a key. This lookup expects a row to exist for BrandID.
                if (string.IsNullOrEmpty(pageParams.Typeid) && pageParams.BrandID > 0)
                {
                    pageParams.Typeid = GetBrandTypeid(pageParams.BrandID)["typeid"].ToString();
                }
                SqlDbParameters sqlParams = new SqlDbParameters();
                if (pageParams.Type == OpenType.Copy || pageParams.Type == OpenType.CopyPosition)
                {
                    sqlParams.Add("@BrandID", pageParams.CopyBrandID);
                    ptypeBrand = db.SelectFirstRow("SELECT BrandID,typeId,parid,[Level],sonnum,soncount,FullName,Name,UserCode,PyCode,Comment,deleted,SaleDiscount,DataVersion FROM Bas_Brand where BrandID = @BrandID", sqlParams);

                    ApplicationUtil.CheckError(ptypeBrand == null, "品牌已被删除，请刷新后重试！");
                    // The copied record is given brandid -1, so it no longer carries the id of the
                    // brand it was copied from.
                    ptypeBrand["brandid"] = -1;
                    if (pageParams.Type == OpenType.CopyPosition)
                    {
                        // 复制为同级位置
                        ptypeBrand["parid"] = ptypeBrand["typeid"];
                    }
                }
                else
                {
                    sqlParams.Add("@typeid", pageParams.Typeid);
                    ptypeBrand = db.SelectFirstRow("SELECT BrandID,typeId,parid,[Level],sonnum,soncount,FullName,Name,UserCode,PyCode,Comment,deleted,SaleDiscount,DataVersion FROM Bas_Brand where Typeid = @typeid", sqlParams);

                    // The error is raised only when Id is not -1. A new entry (Id -1) with no
                    // matching row continues with an empty record.
                    ApplicationUtil.CheckError(pageParams.Id != -1 && ptypeBrand == null, "该品牌已被删除！");
                }
                if (pageParams.IfDelete == 1)
                {
                    Context["isokenabled"] = false;
                }
                else
                {
                    Context["isokenabled"] = true;
                }
                // This check comes after the IfDelete branch, so Auxiliary mode disables OK even
                // when IfDelete is not 1.
                if (pageParams.Type == OpenType.Auxiliary)
                {
                    Context["isokenabled"] = false;
                }
                // Replaces a missing row with an empty hash so the assignments below always have
                // an object to write to.
                if (ptypeBrand == null)
                {
                    ptypeBrand = new HashObject();
                }
                // These three values come from the page parameters in every mode, whatever the
                // query returned.
                ptypeBrand["usercode"] = pageParams.UserCode;
                ptypeBrand["typeid"] = pageParams.Typeid;
                ptypeBrand["parid"] = pageParams.Parid;
                return ptypeBrand;
            }
        }


        /// <summary>
        /// The web-method form of the entry load. It takes its own pageParams, which shadows the
        /// page field. It queries by brandid = Id instead of Typeid, and it writes isokenabled and
        /// all navigation values into the returned hash rather than into Context.
        /// </summary>
        [WebMethod]
        public IHashObject GetPtypeBrandEntry(PtypeBrandEditPageParams pageParams)
        {
            IHashObject ptypeBrand = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                if (string.IsNullOrEmpty(pageParams.Typeid) && pageParams.BrandID > 0)
                {
                    pageParams.Typeid = GetBrandTypeid(pageParams.BrandID)["typeid"].ToString();
                }
                SqlDbParameters sqlParams = new SqlDbParameters();
                if (pageParams.Type == OpenType.Copy || pageParams.Type == OpenType.CopyPosition)
                {
                    sqlParams.Add("@BrandID", pageParams.CopyBrandID);
                    ptypeBrand = db.SelectFirstRow("SELECT BrandID,typeId,parid,[Level],sonnum,soncount,FullName,Name,UserCode,PyCode,Comment,deleted,SaleDiscount,DataVersion FROM Bas_Brand where BrandID = @BrandID", sqlParams);

                    ApplicationUtil.CheckError(ptypeBrand == null, "品牌已被删除，请刷新后重试！");
                    ptypeBrand["brandid"] = -1;
                }
                else
                {
                    sqlParams.Add("@brandid", pageParams.Id);
                    ptypeBrand = db.SelectFirstRow("SELECT BrandID,typeId,parid,[Level],sonnum,soncount,FullName,Name,UserCode,PyCode,Comment,deleted,SaleDiscount,DataVersion FROM Bas_Brand where brandid = @brandid", sqlParams);

                    ApplicationUtil.CheckError(pageParams.Id != -1 && ptypeBrand == null, "该品牌已被删除！");
                }
                // The null check happens before the isokenabled writes here, so those writes
                // cannot hit a null record.
                if (ptypeBrand == null)
                {
                    ptypeBrand = new HashObject();
                }
                if (pageParams.IfDelete == 1)
                {
                    ptypeBrand["isokenabled"] = false;
                }
                else
                {
                    ptypeBrand["isokenabled"] = true;
                }
                if (pageParams.Type == OpenType.Auxiliary)
                {
                    ptypeBrand["isokenabled"] = false;
                }
                int preid = -1;
                int nextid = -1;
                int firstid = -1;
                int lastid = -1;
                int totalnum = -1;
                if (pageParams.FromPage == "list")
                {
                    PtypeBrandListPagerDataSource ds = GetPagerDataSource(pageParams.PageId) as PtypeBrandListPagerDataSource;
                    DataTable dt = (ds as PtypeBrandListPagerDataSource).GetQuery(false).DefaultView.ToTable();
                    DataRow[] rows = dt.Select("BRANDID='" + pageParams.Id + "'");
                    if (rows.Length > 0)
                    {
                        int curow = dt.Rows.IndexOf(rows[0]);
                        preid = ds.GetPreID(dt.Rows, curow);
                        nextid = ds.GetNextID(dt.Rows, curow);
                        firstid = ds.GetFirstID(dt.Rows);
                        lastid = ds.GetLastID(dt.Rows);
                    }
                }
                else if (pageParams.FromPage == "line")
                {
                    PtypeBrandLinePagerDataSource ds = GetPagerDataSource(pageParams.PageId) as PtypeBrandLinePagerDataSource;
                    DataTable dt = (ds as PtypeBrandLinePagerDataSource).GetQuery(false).DefaultView.ToTable();
                    DataRow[] rows = dt.Select("BRANDID='" + pageParams.Id + "'");
                    if (rows.Length > 0)
                    {
                        int curow = dt.Rows.IndexOf(rows[0]);
                        preid = ds.GetPreID(dt.Rows, curow);
                        nextid = ds.GetNextID(dt.Rows, curow);
                        firstid = ds.GetFirstID(dt.Rows);
                        lastid = ds.GetLastID(dt.Rows);
                    }
                }
                ptypeBrand["prebrandid"] = preid;
                ptypeBrand["nextbrandid"] = nextid;
                ptypeBrand["firstbrandid"] = firstid;
                ptypeBrand["lastbrandid"] = lastid;
                ptypeBrand["totalnum"] = totalnum;
                ptypeBrand["CanGoPre"] = preid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
                ptypeBrand["CanGoNext"] = nextid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
                ptypeBrand["CanGoFirst"] = firstid > 0 && pageParams.Id != firstid ? "" : "gobtn-disabled";
                ptypeBrand["CanGoLast"] = lastid > 0 && pageParams.Id != lastid ? "" : "gobtn-disabled";
                return ptypeBrand;
            }
        }
        /// <summary>
        /// Returns the non-deleted values of one code type, ordered by ShowOrder; the result is
        /// empty when the type has none.
        /// </summary>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@codeTypeID", codeTypeID);
                return db.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", sqlParams);
            }
        }
        /// <summary>
        /// Returns a hash with the brand's typeid, or whatever SelectFirstRow yields when no brand
        /// has that id. Callers index ["typeid"] on the result directly.
        /// </summary>
        public IHashObject GetBrandTypeid(int BrandID)
        {
            IHashObject brand = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@BrandID", BrandID);
                brand = db.SelectFirstRow("select typeid from Bas_Brand where BrandID = @BrandID", sqlParams);
            }
            return brand;
        }

        /// <summary>
        /// 增加自动切换同步开关
        /// </summary>
        [WebMethod]
        [NeedSyncProxy] 
        public DataTable GetImgList(int baseID)
        {
            new DataTable();
            // Picture listing is delegated to the picture manager under the "brandtype" category,
            // keyed by baseID.
            return IocInstance.Resolve<IPictureManager>("").GetImgList(baseID, "brandtype");
        }

        /// <summary>
        /// A nonzero checkValue runs two updates in one batch: this picture becomes the default and
        /// every other picture of the brand is cleared. A checkValue of 0 clears only this picture.
        /// The method returns "SUCCESS" when Execute reports affected rows and "ERROR" otherwise.
        /// </summary>
        [WebMethod]
        public string UpImageDefualt(int brandid, int _id, int checkValue)
        {
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    String _sql = @"UPDATE Bas_Brand_RelativePicture SET IsDefault=1 WHERE BrandID=@BrandID AND _ID=@_ID
                        UPDATE Bas_Brand_RelativePicture SET IsDefault = 0 WHERE BrandID = @BrandID AND _ID<> @_ID";
                    if (checkValue == 0)
                    {
                        _sql = "UPDATE Bas_Brand_RelativePicture SET IsDefault = 0 WHERE BrandID = @BrandID AND _ID = @_ID";
                    }
                    SqlDbParameters sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BrandID", brandid);
                    sqlParams.Add("@_ID", _id);
                    if (db.Execute(_sql, sqlParams) > 0)
                        return "SUCCESS";
                    else
                        return "ERROR";
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        [WebMethod]
        public IHashObject getPicInfo(int id, int brandid)
        {
            IHashObject hash = null;
            try
            {
                using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
                {
                    // Joins the brand-picture link with Bas_Picture to get the picture id and its
                    // storage type, both matched by brand and link _ID. The result is null when no
                    // link matches.
                    String _sql = @"SELECT A.PicID,B.StorageType FROM Bas_Brand_RelativePicture A
                                   INNER JOIN Bas_Picture B ON A.PicID = B.PicID WHERE A.BrandID=@BrandID AND  A._ID=@ID";
                    SqlDbParameters sqlParams = new SqlDbParameters();
                    sqlParams.Add("@BrandID", brandid);
                    sqlParams.Add("@ID", id);
                    hash = db.SelectFirstRow(_sql, sqlParams);
                }
                return hash;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }
        [WebMethod]
        public ResultOutput DeletePicture(string picid, string folderid, int StoreType, int baseID)
        {
            ResultOutput re = new ResultOutput();
            // Deletion is left to the picture manager. The user setting DeletePictureRelation is
            // passed with the request.
            return IocInstance.Resolve<IPictureManager>("").DeletePicture(picid, folderid, StoreType, baseID, UserConfigSetting.DeletePictureRelation);
        }
        [WebMethod]
        public int CheckPicRelative(int picID)
        {
            // Counts how many brand links point at the picture; 0 means no brand refers to it.
            string PicSQLCheck = @"SELECT COUNT(*) FROM Bas_Brand_RelativePicture WHERE PicID=@PicID";
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlparams = new SqlDbParameters();
                sqlparams.Add("@PicID", picID);
                return db.ExecuteScalar<int>(PicSQLCheck, sqlparams);
            }
        }

        /// <summary>
        /// Builds a temporary negative key for pictures of a brand that has not been saved yet: "-"
        /// followed by EID and one above the largest sequence already stored after that EID. For
        /// example, EID 12 with -125 stored gives "-126".
        /// </summary>
        [WebMethod]
        public string GetBtypePicMin()
        {
            //基础数据表里品牌id从1开始 负数 不用担心与已有自增量冲突
            string sql = @"SELECT ISNULL(MAX(CAST(SUBSTRING(CAST(-CAST(BrandID AS bigint) AS varchar(20)), LEN(@eid)+1, 20) AS bigint)),0)+1 FROM dbo.Bas_Brand_RelativePicture WHERE BrandID<0 AND CAST(-CAST(BrandID AS bigint) AS varchar(20)) LIKE @eid + '_%'";
            // EID is used both as the LIKE prefix and as the start of the returned key. The '_%'
            // pattern requires at least one digit after the prefix, and SUBSTRING from LEN(@eid)+1
            // removes that prefix before MAX. When nothing is stored, ISNULL gives 0+1, so EID 12
            // yields "-121".
            string EID = SessionManager.EID.ToString();
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                SqlDbParameters sqlParams = new SqlDbParameters();
                sqlParams.Add("@eid", EID);
                // The scalar is appended as text, not added numerically: "12" followed by 126
                // becomes "12126".
                EID += db.ExecuteScalar<long>(sql, sqlParams).ToString();
            }

            return "-" + EID;
        }
    }
}
