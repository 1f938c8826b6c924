/*
 * Backs the page that edits one Bas_Stock record. Initialize loads the record through the private
 * GetStockEntry, then writes it and display flags into Context. The WebMethod overload of
 * GetStockEntry returns the same record to the browser as one hash, with navigation data added.
 * Both paths choose the source row by Type: when it is 2 the row named by CopyEid is read by KID,
 * otherwise the row is read by typeid with the stype full name joined in. Both then find the
 * current Id in the list or line pager's result table and turn the first, previous, next and last
 * KIDs into enabled or "gobtn-disabled" button values.
 */
using Galbenia.Common;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.BasicConfigModules.Base.Common;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.BasicConfigModules.Base.Stock.DataSources;
using TelriDor.Web.BasicConfigModules.Base.Stock.Dtos;
using TelriDor.Web.BasicConfigModules.Base.Stock.PageRefrences;
using TelriDor.Web.BaseModules;
using TelriDor.Web.Config;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.FrameWorks;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Web;
using BaseUtil = TelriDor.Web.BaseModules.Utils;

namespace TelriDor.Web.BasicConfigModules.Base.Stock
{
    using TelriDor.Web.OpManage;

    /// <summary>
    /// The class is generic over StockEditPageParams, so the inherited pageParams used throughout
    /// is of that type.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(StockLimitValidator), StockPagePowerItem.SeePage)]
    public class StockEdit : StockPage<StockEditPageParams>
    {
        public override void Initialize()
        {
            base.Initialize();
            // The record is loaded before Id is zeroed for Type 2 below. Loading also writes
            // isokenabled into Context.
            var stock = GetStockEntry();
            Context["Stock"] = stock;

            Context["IsT9Version"] = VersionInfo.IsS9Version();
            Context["STypeDisabled"] = true;
            Context["customControls"] = CustomDesignHelper.GetCustomControls("7");

            Context["PhysicalsStockNegativeStock"] = UserConfigSetting.PhysicalsStockNegativeStock;

            // Costing is shown for every Costing setting except 1 and 3; for example, 2 gives
            // true.
            Context["costingVisible"] = UserConfigSetting.Costing != 1 && UserConfigSetting.Costing!=3;

            // With Type 2, zeroing Id means kid is written as 0, the title suffix is not added,
            // and the pager lookup searches for KID 0.
            if (pageParams.Type == 2)
            {
                pageParams.Id = 0;
            }
            Context["kid"] = pageParams.Id;
            // -1 stands for "no such row". If FromPage is neither "list" nor "line", or Id is not
            // in the pager table, all four stay -1 and every navigation button below ends up
            // disabled.
            int CanGoPreKid = -1, CanGoNextKid = -1, firstKid = -1, lastKid = -1;
            Context["title"] = "";

            if (pageParams.Id > 0)
            {
                Context["title"] = "--" + "修改";
            }
            switch (pageParams.FromPage)
            {
                case "list":
                    var pager = GetPagerDataSource(pageParams.PageId) as StockListPagerDataSource;

                    // DefaultView.ToTable copies rows in the view's sort and filter order, so the
                    // index found here and the neighbour IDs follow the order the list shows.
                    var table = pager.GetQuery(false).DefaultView.ToTable();
                    var rows = table.Select("KID='" + pageParams.Id + "'");
                    if (rows.Length > 0)
                    {
                        // Only the first matching row's position is used if several rows share the
                        // KID.
                        int index = table.Rows.IndexOf(rows[0]);

                        // The pager helpers take the row collection and the found index; their
                        // results are treated as KIDs.
                        CanGoPreKid = pager.GetPreID(table.Rows, index);
                        CanGoNextKid = pager.GetNextID(table.Rows, index);
                        firstKid = pager.GetFirstID(table.Rows);
                        lastKid = pager.GetLastID(table.Rows);
                    }
                    break;
                case "line":
                    // Same lookup as "list", but against the StockLinePagerDataSource registered
                    // under PageId.
                    var linePager = GetPagerDataSource(pageParams.PageId) as StockLinePagerDataSource;

                    var linetable = linePager.GetQuery(false).DefaultView.ToTable();
                    var linerows = linetable.Select("KID='" + pageParams.Id + "'");
                    if (linerows.Length > 0)
                    {
                        int index = linetable.Rows.IndexOf(linerows[0]);

                        CanGoPreKid = linePager.GetPreID(linetable.Rows, index);
                        CanGoNextKid = linePager.GetNextID(linetable.Rows, index);
                        firstKid = linePager.GetFirstID(linetable.Rows);
                        lastKid = linePager.GetLastID(linetable.Rows);
                    }
                    break;


            }
            Context["prekid"] = CanGoPreKid;
            Context["nextkid"] = CanGoNextKid;
            Context["firstkid"] = firstKid;
            Context["lastkid"] = lastKid;
            // A button is enabled ("") only when its target exists and differs from the current
            // row. Example: Id 7 with firstKid 7 disables Pre and First even if prekid is 5.
            Context["CanGoPre"] = (CanGoPreKid > 0 && pageParams.Id != firstKid) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = (CanGoNextKid > 0 && pageParams.Id != lastKid) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = (firstKid > 0 && pageParams.Id != firstKid) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = (lastKid > 0 && pageParams.Id != lastKid) ? "" : "gobtn-disabled";
        }

        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return StringUtils.GetPinyinCode(v, true);
        }

        private IHashObject GetStockEntry()
        {
            IHashObject entryRow = new HashObject();
            
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // typeid is filled from the record's KID only when the request did not supply one
                // and kid is positive.
                if (string.IsNullOrEmpty(pageParams.typeid) && pageParams.kid > 0)
                {
                    pageParams.typeid = Getktypeid(pageParams.kid)["typeid"].ToString();
                }
                var param = new SqlDbParameters();
                if (pageParams.Type == 2)
                {
                    param.Add("@Kid", pageParams.CopyEid);
                    // Address is aliased to add, so the record exposes it under that key.
                    entryRow = db.SelectFirstRow(@"SELECT KID,typeId,parid,[Level],sonnum,soncount,FullName,Name,UserCode,Comment,deleted,[Address] as [add],Tel,LinkMan,PyCode,[SID],AllowNegativeStock,AllowRealNegativeStock,WdSyncFlag,DataVersion
,Mobile,ProvinceName,CityName,ExpAreaName,PostCode FROM Bas_Stock where kid = @kid", param);

                    BaseUtil.ApplicationUtil.CheckError(entryRow == null, "仓库已被删除,请刷新后重试！");

                    // kid is set to -1 so the returned row no longer carries the source record's
                    // KID.
                    entryRow["kid"] = -1;
                    if (pageParams.CopyType == 1)
                    {
                        entryRow["parid"] = pageParams.ParentTypeId;
                    }
                }
                else
                {
                    param.Add("@typeid", pageParams.typeid);
                    // The left join keeps the stock row when no stype matches; sfullname is then
                    // null.
                    entryRow = db.SelectFirstRow(@"select a.KID,a.typeId,a.parid,a.[Level],a.sonnum,a.soncount,a.FullName,a.Name,a.UserCode,a.Comment,
a.deleted,a.[Address] as [add],a.Tel,a.LinkMan,a.PyCode,a.[SID],a.AllowNegativeStock,a.AllowRealNegativeStock,a.WdSyncFlag,a.DataVersion,
b.FullName as sfullname,Mobile,ProvinceName,CityName,ExpAreaName,a.PostCode from bas_Stock a
                                                    left JOIN bas_stype b ON a.[SID] = B.[SID]
                                                    WHERE a.typeid = @typeid", param
                                                    );

                    // The error is raised only when Id is not -1 and no row exists. With Id -1 a
                    // missing row falls through to an empty HashObject further down.
                    BaseUtil.ApplicationUtil.CheckError((pageParams.Id != -1) && (entryRow == null), "该仓库已被删除，请刷新后重新查询！");

                }
                if (pageParams.Ifdelete == 1)
                {
                    Context["isokenabled"] = false;
                }
                else
                {
                    Context["isokenabled"] = true;
                }
                // This check runs after the Ifdelete check, so Type 4 disables OK even when
                // Ifdelete is not 1.
                if (pageParams.Type == 4)
                {
                    Context["isokenabled"] = false;
                }
                if (entryRow == null)
                {
                    entryRow = new HashObject();
                }
                else
                {
                    // FullName and Name are URL-decoded before use; only a found row is decoded.
                    entryRow["fullname"] = HttpUtility.UrlDecode(entryRow["fullname"].ToString());
                    entryRow["name"] = HttpUtility.UrlDecode(entryRow["name"].ToString());
                }

                // These three fields are overwritten from the request on every path, so an empty
                // or copied row still carries the caller's usercode, typeid and parid.
                entryRow["usercode"] = pageParams.UserCode;
                entryRow["typeid"] = pageParams.typeid;
                entryRow["parid"] = pageParams.ParentTypeId;
            }
            return entryRow;
        }
        /// <summary>
        /// 获取电话区号或者邮编
        /// </summary>
        /// <param name="codeTypeID"></param>
        /// <returns>CodeValueID 不能唯一标识一个电话区号或邮编，需要联合CodeTypeID</returns>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var param = new SqlDbParameters();
                param.Add("@codeTypeID", codeTypeID);
                // Deleted entries are excluded and the rest come back in ShowOrder order.
                return db.QueryDataTable("select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", param);
            }
        }

        /// <summary>
        /// 判断编号是否存在
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string ExistsUserCode(StockModifyDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A null TypeId is passed to BaseUtils as an empty string.
                return BaseUtils.ExistsUserCode(db, BaseTypeOfDeleteBaseInfo.Stock,
                    dto.TypeId != null ? dto.TypeId.ToString() : "", dto.UserCode);
            }

        }

        /// <summary>
        /// 判断全名是否存在
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public string ExistsFullName(StockModifyDto dto)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Same null-TypeId handling as ExistsUserCode, applied to FullName.
                return BaseUtils.ExistsFullName(db, BaseTypeOfDeleteBaseInfo.Stock,
                dto.TypeId != null ? dto.TypeId.ToString() : "", dto.FullName);
            }

        }

        /// <summary>
        /// Returns the row holding only typeid, or null when no Bas_Stock row has that KID.
        /// </summary>
        public IHashObject Getktypeid(int Kid)
        {
            IHashObject entryRow = null;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@Kid", Kid);
                entryRow = db.SelectFirstRow("select typeid from Bas_Stock where KID = @Kid", param);
            }
            return entryRow;
        }

        [WebMethod]
        public IHashObject GetStockEntry(StockEditPageParams pageParams)
        {
            IHashObject entryRow = new HashObject();
            // The incoming parameters are turned into a map of their non-null public properties
            // and handed to SetPageParams before any loading.
            SetPageParams(ObjectToMap(pageParams));
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                // Unlike the private overload, typeid is re-read whenever kid is positive,
                // replacing any typeid the caller sent.
                if (pageParams.kid > 0)
                {
                    pageParams.typeid = Getktypeid(pageParams.kid)["typeid"].ToString();
                }
                var param = new SqlDbParameters();
                if (pageParams.Type == 2)
                {
                    param.Add("@Kid", pageParams.CopyEid);
                    entryRow = db.SelectFirstRow(@"SELECT KID,typeId,parid,[Level],sonnum,soncount,ProvinceName,CityName,ExpAreaName,PostCode,FullName,Mobile,Name,UserCode,Comment,deleted,[Address] as [add],Tel,LinkMan,PyCode,[SID],AllowNegativeStock,AllowRealNegativeStock,WdSyncFlag,DataVersion FROM Bas_Stock where kid = @kid", param);

                    BaseUtil.ApplicationUtil.CheckError(entryRow == null, "仓库已被删除,请刷新后重试！");

                    // This -1 is replaced by pageParams.kid before the hash is returned.
                    entryRow["kid"] = -1;
                }
                else
                {
                    param.Add("@typeid", pageParams.typeid);
                    // This is the same record query as in the private overload, with the columns
                    // listed in a different order.
                    entryRow = db.SelectFirstRow(@"select a.KID,a.typeId,a.parid,a.[Level],a.sonnum,a.ProvinceName,a.CityName,a.ExpAreaName,a.PostCode,a.Mobile,a.soncount,a.FullName,a.Name,a.UserCode,a.Comment,a.deleted,a.[Address] as [add],a.Tel,a.LinkMan,a.PyCode,a.[SID],a.AllowNegativeStock,a.AllowRealNegativeStock,a.WdSyncFlag,a.DataVersion,b.FullName as sfullname from bas_Stock a
                                                    left JOIN bas_stype b ON a.[SID] = B.[SID]
                                                    WHERE a.typeid = @typeid", param
                                                    );

                    BaseUtil.ApplicationUtil.CheckError((pageParams.Id != -1) && entryRow == null, "该仓库已被删除！");

                }
                if (entryRow == null)
                {
                    entryRow = new HashObject();
                }
                else
                {
                    entryRow["fullname"] = HttpUtility.UrlDecode(entryRow["fullname"].ToString());
                    entryRow["name"] = HttpUtility.UrlDecode(entryRow["name"].ToString());
                }
                // The OK-enabled flag goes into the returned hash here instead of Context. Type 4
                // again overrides Ifdelete.
                if (pageParams.Ifdelete == 1)
                {
                    entryRow["isokenabled"] = false;
                }
                else
                {
                    entryRow["isokenabled"] = true;
                }
                if (pageParams.Type == 4)
                {
                    entryRow["isokenabled"] = false;
                }

                int CanGoPreKid = -1, CanGoNextKid = -1, firstKid = -1, lastKid = -1;
                // Same navigation as Initialize, but Id is not zeroed for Type 2 here, so the
                // lookup uses the Id as sent.
                switch (pageParams.FromPage)
                {
                    case "list":
                        var pager = GetPagerDataSource(pageParams.PageId) as StockListPagerDataSource;

                        var table = pager.GetQuery(false).DefaultView.ToTable();
                        var rows = table.Select("KID='" + pageParams.Id + "'");
                        if (rows.Length > 0)
                        {
                            int index = table.Rows.IndexOf(rows[0]);

                            CanGoPreKid = pager.GetPreID(table.Rows, index);
                            CanGoNextKid = pager.GetNextID(table.Rows, index);
                            firstKid = pager.GetFirstID(table.Rows);
                            lastKid = pager.GetLastID(table.Rows);
                        }
                        break;
                    case "line":
                        var linePager = GetPagerDataSource(pageParams.PageId) as StockLinePagerDataSource;

                        var linetable = linePager.GetQuery(false).DefaultView.ToTable();
                        var linerows = linetable.Select("KID='" + pageParams.Id + "'");
                        if (linerows.Length > 0)
                        {
                            int index = linetable.Rows.IndexOf(linerows[0]);

                            CanGoPreKid = linePager.GetPreID(linetable.Rows, index);
                            CanGoNextKid = linePager.GetNextID(linetable.Rows, index);
                            firstKid = linePager.GetFirstID(linetable.Rows);
                            lastKid = linePager.GetLastID(linetable.Rows);
                        }
                        break;


                }

                // kid and all navigation values travel in the same hash as the record fields.
                entryRow["kid"] = pageParams.kid;
                entryRow["prekid"] = CanGoPreKid;
                entryRow["nextkid"] = CanGoNextKid;
                entryRow["firstkid"] = firstKid;
                entryRow["lastkid"] = lastKid;
                entryRow["CanGoPre"] = (CanGoPreKid > 0 && pageParams.Id != firstKid) ? "" : "gobtn-disabled";
                entryRow["CanGoNext"] = (CanGoNextKid > 0 && pageParams.Id != lastKid) ? "" : "gobtn-disabled";
                entryRow["CanGoFirst"] = (firstKid > 0 && pageParams.Id != firstKid) ? "" : "gobtn-disabled";
                entryRow["CanGoLast"] = (lastKid > 0 && pageParams.Id != lastKid) ? "" : "gobtn-disabled";
            }
            return entryRow;
        }

        /// <summary>
        /// Reads each public instance property through its public getter and keeps only non-null
        /// values. For example, {Id = 5, FromPage = null} yields just "Id" -&gt; 5; value-type
        /// properties are always kept.
        /// </summary>
        public static IDictionary<string, object> ObjectToMap(object obj)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            foreach (PropertyInfo item in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                MethodInfo info = item.GetGetMethod();
                // The getter is invoked twice per property: once for the null test and once for
                // the stored value.
                if (info != null && info.IsPublic && info.Invoke(obj, null) != null)
                {
                    map.Add(item.Name, info.Invoke(obj, null));
                }
            }
            return map;
        }

    }


}
