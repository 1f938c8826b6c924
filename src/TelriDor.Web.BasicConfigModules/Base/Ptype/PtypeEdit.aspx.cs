/*
 * Serves a product edit page and the endpoints its script calls. Initialize builds one product
 * entry through GetPTypeEntry: a blank entry when adding or moving, or a row read from Bas_Ptype
 * when editing or copying. It then attaches units, default stocks, assistant units, preset profit
 * rates, attachments and entry codes, and publishes them with many permission and configuration
 * flags into Context for the page template. Previous, next, first and last navigation comes either
 * from a pager data source or from the bill rows passed in the page parameters. The [WebMethod]
 * members handle later checks on codes, names, units, costing method and where the product is used
 * in bills and stock tables, and they manage pictures, price names and attachments.
 * GetPTypeEntry(PTypeEditPageParams) redoes most of Initialize for a reload and stores the results
 * on the entry instead of in Context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DbType = System.Data.DbType;
using System.Linq;
using System.IO;
using System.Reflection;

using Galbenia;
using Galbenia.Common;
using Galbenia.Language;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Logging;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ptype;
using Newtonsoft.Json;
using TelriDor.Web.Core.PictureManager;
using TelriDor.Web.Core.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core;
using TelriDor.Web.Core.DataProviderQuery;

using TelriDor.Web.Config;
using TelriDor.Web.Config.BaseInfoCache;
using TelriDor.Web.Logger;
using TelriDor.Web.OpManage.Core;
using TelriDor.Web.Core.Operator;
using TelriDor.Web.BasicConfigModules.Base.Ptype.PageRefrences;
using TelriDor.Web.BasicConfigModules.Application.Dto.Ptype;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.BasicConfigModules.Base.CustomDesign;
using TelriDor.Web.CommonModules.BaseInfoFiles;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BasicConfigModules.Base.Ptype;

namespace TelriDor.Web.BasicConfigModules.Base.Ptype
{
    [NeedLogin]
    [AuthorityProvider(typeof(PtypeLimitValidator), PtypePagePowerItem.SeePage)]
    public partial class PtypeEdit : PTypePage<PTypeEditPageParams>
    {
        /// <summary>
        /// Fills Context for the first render. The entry is built first because nearly every later
        /// value (stock defaults, isservice, attachments, usage check) is read from it or written
        /// into it. Permission flags from LimitSetting and switches from UserConfigSetting are
        /// copied as they are. The navigation block at the end depends only on pageParams, not on
        /// the entry.
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first; everything after it reads this.pageParams.
            base.Initialize();

            // GetPTypeEntry branches on pageParams.Type. When editing, it throws if the product
            // row is missing or lies outside the operator's F_TreeP range, so Initialize never
            // goes on with a null entry.
            Galbenia.Web.Script.IHashObject entry = this.GetPTypeEntry();
            // Web_DefaultStock is asked with "getstype" when adding a top-level product and
            // "getstock" otherwise, so the rows can differ in content between the two modes.
            var stocks = GetDefaultStocks();
            entry["stocks"] = stocks;
            entry["units"] = GetPTypeUnits();
            // Outside the S9 version, the first default-stock row supplies the stock and cargo.
            // Missing keys fall back to -1 for ids and an empty string for names, so the page
            // always gets the four keys when at least one row exists.
            if (!VersionInfo.IsS9Version() && stocks.Any())
            {
                entry["kid"] = stocks[0].GetValue<int>("kid", -1);
                entry["kfullname"] = stocks[0].GetValue<string>("kfullname", string.Empty);
                entry["cargoid"] = stocks[0].GetValue<int>("cargoid", -1);
                entry["cargofullname"] = stocks[0].GetValue<string>("cargofullname", string.Empty);
            }
            // The blank add/move entry has no isservice key, so it is inherited from the parent
            // type through IsServiceVaule. That method answers true when the parent row is not
            // found.
            if (!entry.ContainsKey("isservice"))
            {
                entry["isservice"] = IsServiceVaule(this.pageParams);
            }
            // stopbuy is read as an int, so a missing key yields the GetValue default rather than
            // an exception.
            this.Context["stopbuy"] = entry.GetValue<int>("stopbuy");//停用往来客商
            this.Context["FreeItemEnabled"] = UserConfigSetting.IsFreeItem;

            // IsServiceOld encodes the service flag the product had on load: 1 for service, 2 for
            // non-service, and 0 only when adding under parent type id "00000". The page can
            // compare against it later to detect a change.
            if (this.pageParams.Type == (int)FBaseInfoType.AddFans || this.pageParams.Type == (int)FBaseInfoType.AddBrothers)
            {
                if ("00000".Equals(this.pageParams.ParentTypeId))
                {
                    this.Context["PTypeIsUsed"] = false;
                    this.Context["IsServiceOld"] = 0;
                }
                else
                {
                    this.Context["IsServiceOld"] = entry.GetValue<bool>("isservice") ? 1 : 2;
                }
            }
            else
            {
                this.Context["IsServiceOld"] = entry.GetValue<bool>("isservice") ? 1 : 2;
            }
            // entry["id"] is -1 for new and copied entries, so the usage procedure is asked about
            // -1 in those cases. CheckIsExistDraftAndOrderM returns false when the procedure
            // throws.
            bool PTypeIsUsed = CheckIsExistDraftAndOrderM(int.Parse(entry["id"].ToString()));
            this.Context["PTypeIsUsed"] = PTypeIsUsed;
            // Attachments are looked up by the entry id and the PTypeInfo base type with an empty
            // guid. Only the "details" list from the returned object is kept.
            entry["details"] = this.GetBaseAttachFiles(entry.GetValue<string>("id"), (int)TelriDor.Web.CommonModules.BaseExcelInfoConfig.BaseExcelInfoType.PTypeInfo, "").GetValue<HashObjectList>("details");
            // baseid repeats id as an int for the attachment upload code on the page.
            entry["baseid"] = entry.GetValue<int>("id");

            Context["Entry"] = entry;
            Context["IsNotV8Version"] = !VersionInfo.IsS9Version();
            Context["IsNotV8VersionAndUsedCargo"] = UserConfigSetting.mngcargospace && !VersionInfo.IsS9Version();
            Context["UsedSerial"] = UserConfigSetting.mngSerial;
            Context["UsedValidDays"] = true;
            Context["Iamges"] = null;
            Context["IniCanModify"] = UserConfigSetting.IniCanModify;
            Context["UsedServiceProduct"] = UserConfigSetting.useserviceproduct == 1;
            Context["UsedScaleWeight"] = UserConfigSetting.UseRelectronWeigh;
            Context["UsedATypeFrom"] = UserConfigSetting.UseAtypeFrom;
            Context["UsedCargo"] = UserConfigSetting.mngcargospace;
            Context["UsedDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Double-unit mode shows three unit rows by default, and single-unit mode shows one.
            Context["defaultunitrow"] = UserConfigSetting.DoubleUnit ? 3 : 1;
            Context["UsedCombinationProduct"] = UserConfigSetting.CombinAtionProduct;
            Context["UsedGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber;
            Context["UsedTransport"] = UserConfigSetting.UseTransport;
            Context["CodeRepeatTip"] = UserConfigSetting.CodeRepeatTip;//商品多条码相同多单位是否允许重复
            Context["EuqalProName"] = UserConfigSetting.EqualProName;//商品名称与商品简称相同
            Context["SID"] = UserInfoSetting.SID;
            // "******" is the text SetDefaultStock's SQL writes into kfullname for a stock outside
            // the operator's F_GetManKTypeAll set. Both the stock and cargo pickers are disabled
            // by that same kfullname check.
            Context["DefaultStockEnabled"] = entry.GetValue<string>("kfullname") != "******";
            Context["DefaultCargoEnabled"] = entry.GetValue<string>("kfullname") != "******";
            // Other entry codes are only loaded when editing; for add, copy and move the page
            // receives null.
            Context["AllEntryCodes"] = (this.pageParams.Type == (int)FBaseInfoType.EditFans || this.pageParams.Type == (int)FBaseInfoType.EditBrothers) ? GetEntryCodes() : null;//其他多条码
            Context["PermitedToModify"] = LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            //自定义项
            Context["customControls"] = CustomDesignHelper.GetCustomControls("1");
            // Only a Costing setting equal to 4 turns this flag on.
            Context["costing"] = UserConfigSetting.Costing == 4;
            Context["EqualEntryCode"] = UserConfigSetting.EqualEntryCode;
            Context["UsedPtypeBrand"] = UserConfigSetting.UserPtypeBrand;
            Context["Ischeckcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE;//true表示查看成本隐藏   
            // An empty string lets the fixed cost show; "****" is the replacement text when the
            // cost-price permission is off.
            Context["fixedcostprice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";//true表示查看成本隐藏 false表示查看成本不隐藏

            Context["title"] = "";
            // Both "1" and "999" count as classified; any other value, including null, gives
            // false.
            Context["ProdcutClassify"] = "1".Equals(SysDataSetting.ProdcutClassify) || "999".Equals(SysDataSetting.ProdcutClassify);
            // Quality control is offered when any one of the three QC sources (buy, self-made,
            // subcontract) is allowed.
            Context["AllowQC"] = UserConfigSetting.AllowBuyQC || UserConfigSetting.AllowSelfMadeQC || UserConfigSetting.AllowSubcontractQC;
            // BASE_MODIFY depends on the menu the page was opened from. A Type outside the five
            // listed values leaves it false, so the page treats it as read-only.
            bool BASE_MODIFY = false;
            // 1. 新增菜单
            if (this.pageParams.Type == (int)FBaseInfoType.AddFans || this.pageParams.Type == (int)FBaseInfoType.AddBrothers)
            {
                BASE_MODIFY = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_BASE_ADD;
            }
            // 2. 编辑菜单
            else if (this.pageParams.Type == (int)FBaseInfoType.EditFans || this.pageParams.Type == (int)FBaseInfoType.EditBrothers)
            {
                BASE_MODIFY = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_BASE_MODIFY;
            }
            // 3. 归类菜单
            else if (this.pageParams.Type == (int)FBaseInfoType.MovePType)
            {
                BASE_MODIFY = TelriDor.Web.Config.LimitSetting.LIMIT_PTYPE_BASE_CLASSIFY;
            }
            // The title suffix is added for an existing product, except when copying from a
            // sibling, which also carries a positive Id but creates a new product.
            if (this.pageParams.Id > 0 && this.pageParams.Type != (int)FBaseInfoType.AddBrothers)
            {
                Context["title"] = "--修改";
            }
            Context["stocklist"] = GetStockList();
            Context["isfreeitem"] = UserConfigSetting.IsFreeItem; //清仓加载
            Context["user"] = SessionManager.EID;
            Context["BASE_MODIFY"] = BASE_MODIFY;//商品修改
            Context["isPrint"] = LimitSetting.LIMIT_PTYPE_BASE_PRINT;//商品打印
            Context["isImport"] = LimitSetting.LIMIT_PTYPE_BASE_IMPORT;//商品导入
            Context["isExport"] = LimitSetting.LIMIT_PTYPE_BASE_EXPORT;//商品导出
            Context["ifserialt"] = UserConfigSetting.mngSerial && UserConfigSetting.SerialNumberFunction;
            Context["fileuplimit"] = AppConfig.Current.MaxResponseFileMB;
            // Adds the price masking texts, enable flags and display names, and opens its own
            // database context to read Bas_PriceNameSet.
            InitializePrePriceContext();
            //录单权限
            Context["LIMIT_ANNEX_UPLOAD"] = LimitSetting.LIMIT_ANNEX_UPLOAD;
            Context["LIMIT_ANNEX_DOWNLOAD"] = LimitSetting.LIMIT_ANNEX_DOWNLOAD;
            Context["LIMIT_ANNEX_DELETE"] = LimitSetting.LIMIT_ANNEX_DELETE;
            //计价方式，0为移动加权，1为先进先出，2为全月平均
            Context["costlist"] = GetCostList();
            int prepid;
            int nextpid;
            int firstpid;
            int lastpid;
            string scorepid;
            // totalnum is never changed here and is published as -1.
            int totalnum = -1;
            // -1 means "no such neighbour" in every slot. The score string keeps the five-slot
            // shape first, previous, current, next, last, so the page can always split it into
            // five parts.
            prepid = nextpid = firstpid = lastpid = -1;
            scorepid = "-1,-1,-1,-1,-1";
            // List and line pages navigate through the server-side pager that produced the list,
            // found by PageId.
            if (this.pageParams.FromPage == "line" || this.pageParams.FromPage == "list")
            {
                // The cast yields null when the pager does not support range lookup, and then all
                // navigation stays at -1.
                var ds = this.GetPagerDataSource(this.pageParams.PageId) as IPagerDataSourceRange;
                if (ds != null)
                {
                    int score = -1;
                    // Score arrives as five comma-separated values, and only the middle one is the
                    // current score. For "10,20,30,40,50", score becomes 30. Any other count of
                    // parts leaves -1.
                    var ss = this.pageParams.Score.Split(',');
                    if (ss.Length == 5)
                    {
                        score = ss[2].ParseToInt();
                    }
                    // The range around the current row gives four neighbour rows. Their ids are
                    // read through the pager's primary key name, and a missing row or key falls
                    // back to -1.
                    var r = ds.GetRange(score, this.pageParams.Id);
                    var pk = ds.PrimaryKey();
                    prepid = r.PreviousRow.GetValue<int>(pk, -1);
                    nextpid = r.NextRow.GetValue<int>(pk, -1);

                    firstpid = r.FirstRow.GetValue<int>(pk, -1);
                    lastpid = r.LastRow.GetValue<int>(pk, -1);

                    // The score string is rebuilt in the same five-slot order from the neighbour
                    // rows, so the next navigation from the page can again read slot 2 as the
                    // current score.
                    var scoreName = ds.ScoreName();
                    IList<string> _scorepid = new List<string>();
                    _scorepid.Add(r.FirstRow.GetValue<string>(scoreName, "-1"));
                    _scorepid.Add(r.PreviousRow.GetValue<string>(scoreName, "-1"));
                    _scorepid.Add(score.ToString());
                    _scorepid.Add(r.NextRow.GetValue<string>(scoreName, "-1"));
                    _scorepid.Add(r.LastRow.GetValue<string>(scoreName, "-1"));
                    scorepid = String.Join<string>(",", _scorepid);
                }
            }
            else if (this.pageParams.FromPage == "bill")
            {
                // In bill mode the page sends its detail rows. A product can appear on several
                // rows, so the current row is matched on both Pid and __rowIndex.
                if (this.pageParams.rows != null && this.pageParams.rows.Count > 0)
                {
                    var x = this.pageParams.rows.Find(t => t.Pid == this.pageParams.Id && t.__rowIndex == this.pageParams.__rowIndex);
                    if (x != null)
                    {
                        // Neighbours are taken by list position. For rows with Pids [7, 9, 7] and
                        // the current row at position 1, prepid is 7, nextpid is 7, firstpid is 7
                        // and lastpid is 7.
                        int posi = this.pageParams.rows.IndexOf(x);
                        if (posi > 0)
                        {
                            prepid = this.pageParams.rows[posi - 1].Pid;
                        }
                        if (posi < this.pageParams.rows.Count - 1)
                        {
                            nextpid = this.pageParams.rows[posi + 1].Pid;
                        }
                        firstpid = this.pageParams.rows[0].Pid;
                        lastpid = this.pageParams.rows[this.pageParams.rows.Count - 1].Pid;
                    }
                }
            }
            Context["prepid"] = prepid;
            Context["nextpid"] = nextpid;
            Context["firstpid"] = firstpid;
            Context["lastpid"] = lastpid;
            Context["score"] = scorepid;
            Context["totalnum"] = totalnum;
            // Each button gets an empty class when enabled or "gobtn-disabled". The bill branch
            // lets a repeated product still move. With rows [7, 9, 7] and the current row at index
            // 2 (Id 7), Id equals firstpid, but __rowIndex is 2, not 0, so Previous stays enabled.
            // Outside bill mode the && stops before rows is read.
            Context["CanGoPre"] = prepid > 0 && (this.pageParams.Id != firstpid || (this.pageParams.FromPage == "bill" && this.pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoNext"] = nextpid > 0 && (this.pageParams.Id != lastpid || (this.pageParams.FromPage == "bill" && this.pageParams.__rowIndex != this.pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
            Context["CanGoFirst"] = firstpid > 0 && (this.pageParams.Id != firstpid || (this.pageParams.FromPage == "bill" && this.pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
            Context["CanGoLast"] = lastpid > 0 && (this.pageParams.Id != lastpid || (this.pageParams.FromPage == "bill" && this.pageParams.__rowIndex != this.pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
        }

        /// <summary>
        /// 计价方式
        /// </summary>
        /// <returns></returns>
        public List<HashObject> GetCostList()
        {
            //新建时的计价方式不同
            List<HashObject> list = new List<HashObject>() { 
                new HashObject(new Dictionary<string,object>(){{"costingmethod",0},{"text","移动加权"}}),
                new HashObject(new Dictionary<string,object>(){{"costingmethod",2},{"text","全月平均"}}),
            };
            //当S系列版本时，添加先进先出、手动指定成本
            if (SysDataSetting.ProdcutClassify == "0")
            {
                list.Add(new HashObject(new Dictionary<string, object>() { { "costingmethod", 1 }, { "text", "先进先出" } }));
                list.Add(new HashObject(new Dictionary<string, object>() { { "costingmethod", 3 }, { "text", "手工指定" } }));
            }
            return list;
        }

        /// <summary>
        /// 仓库基础资料列表
        /// </summary>
        /// <returns></returns>
        public IHashObjectList GetStockList()
        {
            // Returns every product stock type, renaming id and fullname to stocktypeid and
            // stocktypename for the page's picker.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var sql = @"select pst.id as stocktypeid,pst.fullname as stocktypename,pst.type from Bas_ptypestocktype pst ";
                return db.Select(sql, null);
            }
        }

        /// <summary>
        /// Returns the product row with its base unit's name as Unit. Because of the inner join, a
        /// product whose base unit id has no unit row gives no result.
        /// </summary>
        [WebMethod]
        public object GetPtype(int PID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PID", PID);
                string sql = @"SELECT B.FullName As Unit,A.*
                               FROM Bas_Ptype A
                               INNER JOIN Bas_PType_Unit B ON A.BaseUnitId = B.UId
                               Where A.PID = @PID ";
                return db.SelectFirstRow(sql, q);
            }
        }

        /// <summary>
        /// Returns the two account items with user codes 0333 and 0455, sorted by user code, which
        /// gives a fixed order.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetDefaultItem()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                return db.Select("select * from Ac_Items where UserCode in ('0333','0455') order by UserCode");
            }
        }

        /// <summary>
        /// 商品属性
        /// </summary>
        /// <param name="data"></param>
        public bool IsServiceVaule(PTypeEditPageParams data)
        {
            // Reads isservice from the parent type row whose typeid equals ParentTypeId. With no
            // such row the product is treated as a service (true); otherwise the first column is
            // converted to bool.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@ParId", data.ParentTypeId);
                var row = db.ExecuteFirstRowSQL("select isservice From Bas_PType where typeid =@ParId", q);
                if (row == null)
                {
                    return true;
                }
                return Convert.ToBoolean(row[0]);
            }
        }

        [WebMethod]
        public bool CheckIsExistDraftAndOrderM(int pid)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var q = new SqlDbParameters();
                    q.Add("@ptypeid", pid);
                    q.Add("@flag", (int)0);
                    q.Add("@result", 0, DbType.Int32, ParameterDirection.Output);
                    var result = db.ExecuteReturnValueProcedure(@"Gp_PtypeUsed", q);
                    if (q.Get<int>("@result") != 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return false;
            }
        }

        [WebMethod]
        public int CheckIsUse(int pid)
        {
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var q = new SqlDbParameters();
                    q.Add("@ptypeid", pid);
                    q.Add("@flag", 1);
                    q.Add("@status", (int)1);
                    q.Add("@result", 0, DbType.Int32, ParameterDirection.Output);
                    var result = db.ExecuteReturnValueProcedure(@"Gp_PtypeUsed", q);
                    return q.Get<int>("@result");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Decides whether the service flag may be changed. In EditFans mode a product with child
        /// rows (sonnum &gt; 0) is locked first. Otherwise it is changeable only when the parent
        /// type id is "00000".
        /// </summary>
        public bool IsServiceEnable(PTypeEditPageParams data)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string typeid = data.ParentTypeId;
                int pid = data.Id;
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (data.Type == (int)FBaseInfoType.EditFans)
                {
                    string ss = @"SELECT sonnum, typeid FROM dbo.Bas_PType WHERE PID=@pid";
                    if (db.SelectFirstRow(ss, q).GetValue<int>("sonnum", 0) > 0)
                    {
                        return false;//修改时如果有下级则不可修改商品属性
                    }
                }
                //parTypeId="00000"可修改
                if (typeid == "00000")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Publishes two values per price column: a replacement text ("" when the permission allows
        /// viewing, "****" otherwise) and a boolean enabled flag taken from the same permission.
        /// The buy group has five preset prices plus a top price. The sale group has ten preset
        /// prices plus retail, top and low.
        /// </summary>
        protected void InitializePrePriceContext()
        {
            Context["PreBuyPrice1ReplaceText"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1 ? "" : "****";
            Context["PreBuyPrice2ReplaceText"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2 ? "" : "****";
            Context["PreBuyPrice3ReplaceText"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3 ? "" : "****";
            Context["PreBuyPrice4ReplaceText"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4 ? "" : "****";
            Context["PreBuyPrice5ReplaceText"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5 ? "" : "****";
            Context["TopBuyPriceReplaceText"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE ? "" : "****";

            Context["PreSalePrice1ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1 ? "" : "****";
            Context["PreSalePrice2ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2 ? "" : "****";
            Context["PreSalePrice3ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3 ? "" : "****";
            Context["PreSalePrice4ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4 ? "" : "****";
            Context["PreSalePrice5ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5 ? "" : "****";
            Context["PreSalePrice6ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6 ? "" : "****";
            Context["PreSalePrice7ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7 ? "" : "****";
            Context["PreSalePrice8ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8 ? "" : "****";
            Context["PreSalePrice9ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9 ? "" : "****";
            Context["PreSalePrice10ReplaceText"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10 ? "" : "****";
            Context["RetailPriceReplaceText"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE ? "" : "****";
            Context["TopSalePriceReplaceText"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE ? "" : "****";
            Context["LowSalePriceReplaceText"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE ? "" : "****";

            Context["PreBuyPrice1Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE1;
            Context["PreBuyPrice2Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE2;
            Context["PreBuyPrice3Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE3;
            Context["PreBuyPrice4Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE4;
            Context["PreBuyPrice5Enabled"] = LimitSetting.LIMIT_DEFAULT_BUYPRICE5;
            Context["TopBuyPriceEnabled"] = LimitSetting.LIMIT_DEFAULT_TOPBUYPRICE;

            Context["PreSalePrice1Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE1;
            Context["PreSalePrice2Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE2;
            Context["PreSalePrice3Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE3;
            Context["PreSalePrice4Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE4;
            Context["PreSalePrice5Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE5;
            Context["PreSalePrice6Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE6;
            Context["PreSalePrice7Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE7;
            Context["PreSalePrice8Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE8;
            Context["PreSalePrice9Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE9;
            Context["PreSalePrice10Enabled"] = LimitSetting.LIMIT_DEFAULT_SALEPRICE10;
            Context["RetailPriceEnabled"] = LimitSetting.LIMIT_DEFAULT_RETAILPRICE;
            Context["TopSalePriceEnabled"] = LimitSetting.LIMIT_DEFAULT_TOPSALEPRICE;
            Context["LowSalePriceEnabled"] = LimitSetting.LIMIT_DEFAULT_LOWSALEPRICE;
            Context["ReferCostPriceEnabled"] = LimitSetting.LIMIT_REFERENCE_COSTPRICE;
            // Each Bas_PriceNameSet row adds two keys built from its filedname. "<filedname>name"
            // holds the custom setname, or the defaultname when setname is null or empty.
            // "<filedname>tagname" always holds the defaultname.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                foreach (var item in db.Select("SELECT *FROM Bas_PriceNameSet"))
                {
                    Context[$"{item.GetValue<string>("filedname")}name"] = string.IsNullOrEmpty(item.GetValue<string>("setname")) ? item.GetValue<string>("defaultname") : item.GetValue<string>("setname");
                    Context[$"{item.GetValue<string>("filedname")}tagname"] = item.GetValue<string>("defaultname");
                }
            }
        }
        /// <summary>
        /// 实施修改价格名称（带权限判断）
        /// </summary>
        /// <param name="filedName"></param>
        /// <param name="value"></param>
        [WebMethod]
        public int UpdatePriceName(string filedName, string value)
        {
            try
            {
                if (!LimitSetting.LIMIT_ALLOW_MODIFYPRICENAME)//权限控制
                {
                    return 4;
                }

                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    // The duplicate check and the update share one transaction, so both see the
                    // same state. Commit is only reached on the update path; the duplicate return
                    // leaves without it.
                    var tran = db.BeginTransaction();
                    var q = new SqlDbParameters();
                    q.Add("@filedName", filedName);
                    q.Add("@value", value);
                    // The duplicate check excludes the field being renamed, so saving the same
                    // name on the same field passes.
                    var row = db.SelectFirstRow("select TOP 1 1 from Bas_PriceNameSet where SetName=@value and FiledName!=@filedName;", q, tran);
                    if (row != null && row.Any())
                    {
                        return 2;
                    }
                    // Exactly one updated row triggers propagation. With result 0 (unknown field
                    // name) the transaction is still committed and 0 is returned.
                    var result = db.Execute("update Bas_PriceNameSet set SetName=@value where FiledName=@filedName;", q, tran);//填写相同的名称
                    if (result == 1)
                    {
                        // The changed field is passed under a lower-cased key. Renaming
                        // "PreSalePrice1" to "VIP" sends {"presaleprice1": "VIP"} to
                        // PriceChangeDisplayNameHandle inside the same transaction.
                        var util = this.Resolve<PriceNameSetUtils>();
                        var fileds = new Dictionary<string, string>
                        {
                            [filedName.ToLower()] = value,
                        };
                        util.PriceChangeDisplayNameHandle(db, fileds, 0);
                    }
                    db.Commit();
                    // The language resources are reloaded for "CN" after the commit, so later
                    // pages show the new column name.
                    AppLanguage.InitLang("CN");//重新强制加载语言文件
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                return 3;
            }
        }

        /// <summary>
        /// Builds the entry the edit page shows. AddFans and MovePType get a new HashObject filled
        /// with defaults. Every other Type reads the product from the database and adjusts it for
        /// edit or copy. Both paths finish with imgrandom and presetpriceTable, and the edit path
        /// also fills assistant units.
        /// </summary>
        protected IHashObject GetPTypeEntry()
        {
            IHashObject entry = null;
            Random rd = new Random();
            // Next(1, 10000) yields 1 to 9999. New entries store its negative, from -1 to -9999,
            // as imgrandom.
            int iRandom = rd.Next(1, 10000);
            if (this.pageParams.Type == (int)FBaseInfoType.AddFans || this.pageParams.Type == (int)FBaseInfoType.MovePType)
            {
                //添加
                entry = new HashObject();
                // id -1 marks the entry as unsaved. It flows into CheckIsExistDraftAndOrderM, the
                // attachment lookup and baseid in Initialize.
                entry["id"] = -1;
                entry["parid"] = this.pageParams.ParentTypeId;
                entry["sonnum"] = 0;
                entry["usercode"] = this.pageParams.UserCode;
                entry["validdays"] = 0;
                entry["showorder"] = this.pageParams.ShowOrder;
                entry["turnoverdays"] = 0;
                entry["pqtype"] = 0;

                // Moving takes the inventory type from the parent type row and puts the product at
                // showorder -1. When the parent has no inventory type row, the fallback below is
                // used.
                if (this.pageParams.Type == (int)FBaseInfoType.MovePType)
                {
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        entry["showorder"] = -1;
                        var q = new SqlDbParameters();
                        q.Add("@ParId", this.pageParams.ParentTypeId);
                        var row = db.SelectFirstRow(@"select T1.ITID,T1.fullname  from Bas_InventoryType  T1 INNER JOIN Bas_PType T2 ON T1.ITID=T2.ITID where T2.TypeID=@ParId", q);
                        if (row != null)
                        {
                            entry["itid"] = row.GetValue<int>("itid");
                            entry["itypefullname"] = row.GetValue<string>("fullname");
                        }
                    }
                }
                // Without an inventory type, id "2" is stored as a string with that type's name.
                // The built-in name "库存商品" is used when Bas_InventoryType has no row 2.
                if (!entry.ContainsKey("itid"))
                {
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        entry["itid"] = "2";
                        entry["itypefullname"] = db.SelectFirstRow(@"select fullname  from Bas_InventoryType where itid = 2")?.GetValue<string>("fullname") ?? "库存商品";
                    }

                }
                entry["imgrandom"] = -iRandom;
                // The profit table does not depend on the database row, only on pageParams, so it
                // is built for new entries too.
                entry["presetpriceTable"] = GetPresetProfit(this.pageParams);
                return entry;
            }

            //修改
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //可否修改的条件，格式：允许修改的条件组合
                var q = new SqlDbParameters();
                // @EID feeds F_TreeP in the WHERE clause, which limits the lookup to types the
                // current operator may see.
                q.Add("@PID", this.pageParams.Id);
                q.Add("@EID", SessionManager.EID);
                // IfUseGoodsNum is selected only for AddBrothers, EditFans and EditBrothers. For
                // any other type the entry has no such key.
                var ifUseGoodsNumSql = "";//加载时不兼容以前的，仅修改，复制增加时不加载
                if (this.pageParams.Type == (int)FBaseInfoType.AddBrothers || this.pageParams.Type == (int)FBaseInfoType.EditFans || this.pageParams.Type == (int)FBaseInfoType.EditBrothers)
                {
                    ifUseGoodsNumSql = "a.IfUseGoodsNum,";
                }

                // One row per product. Prices come from the price row of the base unit only. Unit
                // names, category, inventory type, units, brand, workshop, work unit, stock type
                // and account item names are joined in as readable names. LEFT JOINs keep the
                // product even when a related row is missing.
                entry = db.SelectFirstRow(@"SELECT
                                                 a.PID as ID,a.showorder,a.typeId,a.ParId,a.bid,a.brandid,
                                                 a.itemtypeid,T3.FullName as itemname,
                                                 a.IsOutBuy,a.IsSelfMade,a.IsSubcontract,a.BuyPeriod,a.ProductionPeriod,
                                                 a.SubcontractPeriod,a.SubcontractTax,a.WorkBID,a.SubContractPrice, a.FixedCostPrice,a.WID,
		                                         a.sonnum,a.soncount,a.UserCode,
		                                         a.FullName,a.Name,a.Standard,
		                                         a.Type,a.UsefulLifeDay,a.deleted,
		                                         a.EntryCode, a.IfSerial,a.SerialCount,a.PyCode,a.TurnoverDays,
		                                         a.ValidDays,a.BuyTax,a.SaleTax,
		                                         a.PCID,a.ITID,
                                                 a.PQType,a.PQRatio,
		                                         a.floatuid,a.SaleUnitId, a.BuyUnitId,a.StockUnitId,a.BaseUnitId,
		                                         a.IfUseEntryCode, " + ifUseGoodsNumSql + @"a.StopBuy,
		                                         a.IsService, a.Iscombinationproduct,a.IsScaleWeight,
		                                         a.ScaleWeightType,a.WithPic,a.CostingMethod, assit.weight, assit.volume,
                                                 assit.ProducingArea,assit.Comment,assit.Integral,
                                                 pp.PreBuyPrice1,pp.PreBuyPrice2,pp.PreBuyPrice3,pp.PreBuyPrice4,pp.PreBuyPrice5,pp.TopBuyPrice,
                                                 pp.PreSalePrice1,pp.PreSalePrice2,pp.PreSalePrice3,pp.PreSalePrice4,pp.PreSalePrice5,
                                                 pp.PreSalePrice6,pp.PreSalePrice7,pp.PreSalePrice8,pp.PreSalePrice9,pp.PreSalePrice10,
                                                 pp.RetailPrice,pp.TopSalePrice,pp.LowSalePrice,
                                                 basefullname = (select FullName from Bas_PType_Unit where Uid = a.baseUnitId),
                                                 aufullname = (select FullName from Bas_PType_Unit where Uid = a.FloatUID),
                                                 salefullname = (select FullName from Bas_PType_Unit where Uid = a.SaleUnitId),
                                                 buyfullname = (select FullName from Bas_PType_Unit where Uid = a.BuyUnitId),
                                                 stockfullname = (select FullName from Bas_PType_Unit where Uid = a.StockUnitId),
                                                 pc.FullName as ptypecategoryfullname,
                                                 bi.FullName as ITypefullname,
                                                 b.fullname as bfullname,
                                                 BB.FullName AS brandfullname,
                                                 BT.FullName AS workfullname,
                                                 BWS.FullName AS wfullname,a.stocktypeid,pst.fullname as stocktypename,a.gainitemid,a.costitemid,gain.fullname as gainitemname,cost.fullname as costitemname
                                        From Bas_Ptype a
                                        left join Bas_ptypestocktype pst on a.stocktypeid=pst.id
                                        left join ac_items gain on a.gainitemid=gain.aid
                                        left join ac_items cost on a.costitemid=cost.aid
                                        LEFT JOIN Bas_PType_Price pp ON a.PID = pp.PID and a.BaseUnitId=pp.Uid
                                        LEFT JOIN Bas_PType_ItemType T3 ON A.ItemTypeID=T3.ItemTypeID
                                        LEFT JOIN Bas_BType B ON B.BID=A.BID
                                        LEFT JOIN dbo.Bas_PType_Assist assit ON assit.pid=a.PID
                                        LEFT JOIN dbo.Bas_PTypeCategory pc ON a.PCID=pc.PCID
                                        LEFT JOIN dbo.Bas_InventoryType bi on bi.ITID=a.ITID
                                        LEFT JOIN Bas_Brand BB ON BB.BrandID=a.BrandID
                                        LEFT JOIN Bas_BType BT ON BT.BID=A.WorkBID
                                        LEFT JOIN Bas_WorkShop BWS ON BWS.WID=A.WID
                                        WHERE A.PID=@PID AND A.TypeID IN (SELECT TypeID FROM dbo.F_TreeP(@EID))", q);
                // A null row means the product was deleted or lies outside the operator's tree,
                // and the exception text tells the user to refresh.
                if (entry == null)
                {
                    throw new Exception("商品已被删除或不在管辖范围内，请刷新后重新查询！");
                }
                if (this.pageParams.Type == (int)FBaseInfoType.EditFans || this.pageParams.Type == (int)FBaseInfoType.EditBrothers)
                {
                    // The base unit on load is kept as oldbasunitid so the page can tell whether
                    // the base unit was changed.
                    entry["oldbasunitid"] = entry.GetValue<int>("baseunitid");
                }
                else if (this.pageParams.Type == (int)FBaseInfoType.AddBrothers)
                {
                    // Copying from a sibling keeps the descriptive fields but resets identity and
                    // per-item flags. id becomes -1, usercode comes from the page parameters, and
                    // the entry code, serial, combination, scale, picture and deleted flags are
                    // cleared.
                    entry["id"] = -1;
                    entry["usercode"] = this.pageParams.UserCode;//重复时加载最大
                    entry["entrycode"] = "";
                    entry["ifuseentrycode"] = 0;                    
                    entry["iscombinationproduct"] = 0;
                    entry["isscaleweight"] = 0;
                    entry["ifserial"] = 0;
                    entry["serialcount"] = null;                   
                    entry["withpic"] = 0;
                    entry["deleted"] = 0;
                }

                // In double-unit mode a copied product starts with no base-unit prices, so all buy
                // and sale price fields are nulled.
                if (this.pageParams.Type == (int)FBaseInfoType.AddBrothers && UserConfigSetting.DoubleUnit)
                {
                    entry["topbuyprice"] = null;
                    entry["prebuyprice1"] = null;
                    entry["prebuyprice2"] = null;
                    entry["prebuyprice3"] = null;
                    entry["prebuyprice4"] = null;
                    entry["prebuyprice5"] = null;
                    entry["topbuyprice"] = null;
                    entry["presaleprice1"] = null;
                    entry["presaleprice2"] = null;
                    entry["presaleprice3"] = null;
                    entry["presaleprice4"] = null;
                    entry["presaleprice5"] = null;
                    entry["presaleprice6"] = null;
                    entry["presaleprice7"] = null;
                    entry["presaleprice8"] = null;
                    entry["presaleprice9"] = null;
                    entry["presaleprice10"] = null;
                    entry["retailprice"] = null;
                    entry["topsaleprice"] = null;
                    entry["lowsaleprice"] = null;
                }

                //商品复制时，复制true保持原类别，false为未知类别
                if (this.pageParams.CopyType == 1)
                {
                    entry["parid"] = this.pageParams.ParentTypeId;
                    entry["showorder"] = -1;//复制时显示在商品资料最后
                }
                // A sibling copy gets a negative random imgrandom. Every other edit-path entry
                // reuses its own id, so pictures are keyed by the real product.
                entry["imgrandom"] = this.pageParams.Type == (int)FBaseInfoType.AddBrothers ? -iRandom : entry["id"];

                this.SetAssistUnit(entry);
                entry["presetpriceTable"] = GetPresetProfit(this.pageParams);
            }

            return entry;
        }



        /// <summary>
        /// 组织商品的辅助单位
        /// </summary>
        /// <param name="entry"></param>
        protected void SetAssistUnit(IHashObject entry)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PID", this.pageParams.Id);
                var units = db.Select(@"
                                            SELECT TOP 3  a.pid ,  a.uid ,
                                                    a.unitrate ,
                                                    ( SELECT    FullName
                                                      FROM      dbo.Bas_PType_Unit
                                                      WHERE     UId = a.uid
                                                    ) AS fullname,
                                                    ( SELECT    UserCode
                                                      FROM      Bas_PType_Unit
                                                      WHERE     UId = a.uid
                                                    ) AS usercode ,
                                                    pa.IsUse
                                            FROM    Bas_PType_AuxiliaryUnits a
                                            INNER JOIN Bas_PType_Unit_Assist pa ON a.pid = pa.pid AND a.uid = pa.uid
                                            WHERE   a.pid = @PID ORDER BY  a.id ASC", q);
                //已经存在一条或者多条
                if (units != null)
                {
                    entry["saleauxiliaryunitid"] = String.Join<int>(",", units.Select(item => item.GetValue<int>("Uid")));
                    entry["saleauxiliaryunitfullname"] = String.Join(",", units.Select(item => item.GetValue<string>("fullname")));
                }
                else
                {
                    //加载列表中的第一项 
                    units = db.Select(@"SELECT  top 1 UserCode ,
                                                    FullName,
                                                    0 AS RateType,
                                                    1 AS unitrate,
                                                    1 AS isbaseunit,
                                                    Uid
                                                    FROM    Bas_PType_Unit
                                                    order by UId ");
                }
                entry["assistunits"] = units;
            }
        }

        /// <summary>
        /// Returns the unit rows for the unit grid. Every row carries oldunitid equal to its Uid
        /// and an isuse value, which is forced to 1 for the base unit. Only edit modes also get
        /// EntryCode. Prices pass through F_DecimalDisplay with 'qty' or 'price'. Rows are ordered
        /// base unit first, then by assist row order.
        /// </summary>
        protected IHashObjectList GetPTypeUnits()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                //1. 新增菜单
                if (this.pageParams.Type != (int)FBaseInfoType.AddFans)
                {
                    string model = null;
                    if (this.pageParams.Type == (int)FBaseInfoType.EditFans || this.pageParams.Type == (int)FBaseInfoType.EditBrothers)
                    {
                        model = "pp.EntryCode,";
                    }
                    q.Add("@PID", this.pageParams.Id);
                    var units = db.Select(@"SELECT
                                            pp.Uid,PP.Uid as oldunitid,
                                            pp.IsBaseUnitID,u.UserCode,
                                            u.FullName, pp.RateType,
                                            pua.UnitRate,pp.IsBaseUnitID,
                                            CASE WHEN pp.IsBaseUnitID = 1 THEN 1 ELSE  pua.isuse END as isuse,
                                            " + model + @"dbo.F_DecimalDisplay(pp.MinBuyQty,'qty') AS MinBuyQty,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice1,'price') AS PreBuyPrice1,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice2,'price') AS PreBuyPrice2,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice3,'price') AS PreBuyPrice3,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice4,'price') AS PreBuyPrice4,
                                            dbo.F_DecimalDisplay(pp.PreBuyPrice5,'price') AS PreBuyPrice5,
                                            dbo.F_DecimalDisplay(pp.TopBuyPrice,'price') AS TopBuyPrice,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice1,'price') AS PreSalePrice1,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice2,'price') AS PreSalePrice2,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice3,'price') AS PreSalePrice3,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice4,'price') AS PreSalePrice4,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice5,'price') AS PreSalePrice5,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice6,'price') AS PreSalePrice6,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice7,'price') AS PreSalePrice7,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice8,'price') AS PreSalePrice8,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice9,'price') AS PreSalePrice9,
                                            dbo.F_DecimalDisplay(pp.PreSalePrice10,'price') AS PreSalePrice10,
                                            dbo.F_DecimalDisplay(pp.LowSalePrice,'price') AS LowSalePrice,
                                            dbo.F_DecimalDisplay(pp.ReferCostPrice,'price') AS ReferCostPrice,
                                            dbo.F_DecimalDisplay(pp.TopSalePrice,'price') AS TopSalePrice,
                                            dbo.F_DecimalDisplay(pp.RetailPrice,'price') AS RetailPrice,
                                            pua.IsUse
                                            FROM Bas_PType_Unit as u
                                            INNER JOIN Bas_PType_Price pp on  pp.Uid = u.Uid
                                            INNER JOIN dbo.Bas_PType_Unit_Assist pua ON pua.PID = pp.PID AND pua.UId = pp.UID
                                            WHERE pp.PID = @PID ORDER BY pp.IsBaseUnitID desc,pua._ID ASC", q);

                    // With no priced unit rows, a placeholder list is built in which every row is
                    // a base unit with rate 1 and type 0. For a saved product (Id > 0) there is
                    // one row per assist unit; otherwise the single unit with the lowest UId is
                    // used.
                    if (units != null && units.Count == 0)//清楚并重新加载
                    {
                        q.Add("@PID", this.pageParams.Id);
                        //重建单位
                        if (this.pageParams.Id > 0)//修改里面出现但是没有保存时
                        {
                            return db.Select(@"select pu.UserCode,pu.FullName, 0 as RateType, 1 as unitrate,1 as isbaseunitid, pu.Uid,pu.Uid as oldunitid,1 as isuse
                                     FROM Bas_PType_Unit pu JOIN dbo.Bas_PType_Unit_Assist pua ON pua.UId = pu.UId WHERE pua.PID =@PID", q);
                        }
                        else
                        {
                            return db.Select("select top 1 UserCode,FullName, 0 as RateType, 1 as unitrate,1 as isbaseunitid, Uid,Uid as oldunitid,1 as isuse from Bas_PType_Unit order by UId  ", q);
                        }
                    }
                    else
                    {
                        return units;
                    }
                }
                else
                {
                    // AddFans never reads price rows and always uses the same placeholder rules as
                    // the empty-result case.
                    q.Add("@PID", this.pageParams.Id);
                    //重建单位
                    if (this.pageParams.Id > 0)//修改里面出现但是没有保存时
                    {
                        return db.Select(@"select pu.UserCode,pu.FullName, 0 as RateType, 1 as unitrate,1 as isbaseunitid, pu.Uid,pu.Uid as oldunitid,1 as isuse
                                     FROM Bas_PType_Unit pu JOIN dbo.Bas_PType_Unit_Assist pua ON pua.UId = pu.UId WHERE pua.PID =@PID", q);
                    }
                    else
                    {
                        return db.Select("select top 1 UserCode,FullName, 0 as RateType, 1 as unitrate,1 as isbaseunitid, Uid,Uid as oldunitid,1 as isuse from Bas_PType_Unit order by UId  ", q);
                    }
                }
            }
        }

        /// <summary>
        /// 3.获得预设上下限毛利率
        /// </summary>
        /// <param name="pageParams"></param>
        /// <returns></returns>
        protected IHashObjectList GetPresetProfit(PTypeEditPageParams pageParams)
        {
            var data = this.Resolve<PriceNameSetUtils>().GetSalePriceTypeList(0);
            /*1. 新建。2. 修改<包括修改、修改兄弟菜单，修改加工类型，修改套裁项目，修改定制项目>
             *3. 复制<包括复制和复制服务菜单>
            */
            if (pageParams.Type == (int)FBaseInfoType.EditFans || pageParams.Type == (int)FBaseInfoType.EditBrothers || pageParams.Type == (int)FBaseInfoType.AddBrothers)
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var q = new SqlDbParameters();
                    q.Add("@pid", pageParams.Id);
                    var temp = db.Select("select * from Bas_PType_GrossProfitRate where pid=@pid", q);
                    if (temp != null && temp.Count > 0)
                    {
                        foreach (var rate in data)
                        {
                            string key = rate["field"].ToString();

                            foreach (var info in temp)
                            {
                                if (info.Keys.Contains(key))
                                {
                                    int uid = Convert.ToInt32(info["uid"]);
                                    rate[$"{uid}profit"] = info[key];
                                }
                            }
                        }
                    }
                }

            }
            return data;
        }

        /// <summary>
        /// Calls the Web_DefaultStock procedure with the product id, operator and an operation
        /// string chosen by Type; its rows become entry["stocks"].
        /// </summary>
        protected IHashObjectList GetDefaultStocks()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@ID", this.pageParams.Id);
                q.Add("@OperatorId", SessionManager.EID);
                q.Add("@OperateType", this.pageParams.Type == (int)FBaseInfoType.AddFans ? "getstype" : "getstock");
                return db.Select("Web_DefaultStock", q, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Overwrites the entry's default stock and cargo from Bas_PType_DefaultStock. It does
        /// nothing for AddFans or the S9 version. The temporary table lets the batch mask stock
        /// names outside F_GetManKTypeAll with "******" before returning them, and only the first
        /// row is used.
        /// </summary>
        protected void SetDefaultStock(IHashObject entry)
        {
            if (this.pageParams.Type == (int)FBaseInfoType.AddFans || VersionInfo.IsS9Version())
            {
                return;
            }
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@EID", SessionManager.EID);
                q.Add("@PID", this.pageParams.Id);

                var defaultStock = db.SelectFirstRow(@"SELECT a.KID ,b.fullname as kfullname,a.CargoID,cargo.FullName AS cargofullname INTO #T6Stock
                                      FROM Bas_PType_DefaultStock a
                                      INNER JOIN Bas_Stock b ON a.KID = b.KID
                                      INNER JOIN Bas_CargoType Cargo ON A.cargoid = cargo.cargoid
                                      WHERE a.PID = @PID

                                      UPDATE #T6Stock SET Kfullname='******' WHERE KID NOT IN ( SELECT KID FROM F_GetManKTypeAll(@EID))
                                      SELECT * FROM #T6Stock", q);
                //库存中找不到的属于没有篮子
                if (defaultStock != null)
                {
                    entry["kid"] = defaultStock.GetValue<int>("kid");
                    entry["kfullname"] = defaultStock.GetValue<string>("kfullname");
                    entry["cargoid"] = defaultStock.GetValue<int>("cargoid");
                    entry["cargofullname"] = defaultStock.GetValue<string>("cargofullname");
                }
            }
        }

        /// <summary>
        /// Groups the product's entry codes by unit id into MultCodeDto values keyed by the uid
        /// string. Codes are listed with the default first because of the ORDER BY. Each group's
        /// DefaultCode comes from a separate lookup of its default row and is "" when none exists.
        /// Rows for uid 0 with codes A and B, and uid 4 with C, give keys "0" and "4". With no
        /// codes the method returns null.
        /// </summary>
        protected IHashObject GetEntryCodes()
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PID", this.pageParams.Id);
                var codes = db.Select(@" SELECT uid,EntryCode,IsDefaultEntryCode FROM  Bas_PType_EntryCode AS t WHERE T.PID=@PID ORDER BY t.IsDefaultEntryCode DESC", q);

                if (codes != null && codes.Count != 0)
                {
                    var qq = new SqlDbParameters();
                    HashObject result = new HashObject();
                    var list = codes.GroupBy(item => item.GetValue<int>("uid")).ToList();
                    foreach (var item in list)
                    {
                        MultCodeDto entry = new MultCodeDto();
                        entry.Codes = item.Select(n => n.GetValue<string>("entrycode")).ToList();

                        qq.Add("@PID", this.pageParams.Id);
                        qq.Add("@uid", item.FirstOrDefault().GetValue<string>("uid"));

                        var row = db.SelectFirstRow(@" SELECT uid,EntryCode,IsDefaultEntryCode FROM  Bas_PType_EntryCode AS t WHERE T.PID=@PID AND t.IsDefaultEntryCode = 1 AND  t.UId = @uid ", qq);
                        entry.DefaultCode = row?.GetValue<string>("entrycode", "") ?? "";
                        entry.UId = item.FirstOrDefault().GetValue<int>("uid");
                        result[item.FirstOrDefault().GetValue<string>("uid")] = entry;
                    }

                    return result;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the pinyin code for the given text from StringUtils.GetPinyinCode, passing true
        /// as its second argument.
        /// </summary>
        [WebMethod]
        public string GetPinyinCode(string v)
        {
            return StringUtils.GetPinyinCode(v, true);
        }

        /// <summary>
        /// Returns "1" when the product appears as a detail line of any combination product,
        /// otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckPTypeHasUsedByCombinationTemplate(int id)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PID", id);
                int ishas = db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Mo_CombinProductDetail where PID=@PID)
                                                           SELECT 1
                                                           ELSE
                                                           SELECT 2", q);
                if (ishas == 2)
                {
                    return "0";
                }
                return "1";
            }
        }

        /// <summary>
        /// Same query and answers as CheckPTypeHasUsedByCombinationTemplate, "1" when used in a
        /// combination detail, "0" when not.
        /// </summary>
        [WebMethod]
        public string CheckCombinePTypeHasTemplate(int id)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", id);
                int ishas = db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Mo_CombinProductDetail where PID=@PID)
                                                           SELECT 1
                                                           ELSE
                                                           SELECT 2", q);
                if (ishas == 2)
                {
                    return "0";
                }
                return "1";
            }
        }

        [WebMethod]
        public bool CheckIsPass(int id)
        {
            return false;
        }

        [WebMethod]
        public object CheckSerial(int id)
        {
            return new { result = -2, oldSerialInfo = string.Empty };
        }

        [WebMethod]
        public bool IsUsedUnitId(int id, int Uid)
        {
            return false;
        }


        /// <summary>
        /// True when another product already has this full name. The product's own row is excluded,
        /// so a new product passes -1 to compare against all rows.
        /// </summary>
        [WebMethod]
        public bool CheckFullNameExists(int id, string fullName)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PID", id);
                q.Add("@FullName", fullName);
                return db.SelectFirstRow(@"SELECT TOP 1 1 FROM dbo.Bas_PType WHERE PID<>@PID AND FullName=@FullName", q) != null;
            }
        }

        [WebMethod]
        public bool IsUsedUnitsidByTables(int id, int Uid, decimal Unitrate)
        {
            return false;
        }

        /// <summary>
        /// Checks one entry code against other products. It returns "" when no other product has
        /// it. With a match, "1" means equal codes are allowed with a prompt, "2" means equal codes
        /// are allowed without a prompt, and "3" means equal codes are not allowed by
        /// EqualEntryCode.
        /// </summary>
        [WebMethod]

        public string CheckWarnEntryCodesRepated(int pid, string EntryCodes)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                string strSql = @"SELECT TOP 1 B.FullName,A.UId FROM dbo.Bas_PType_EntryCode A INNER JOIN dbo.Bas_PType B ON A.PID=B.PID WHERE A.EntryCode=@entrycode AND A.PID <> @PID ";
                q.Add("@entrycode", EntryCodes);
                q.Add("@PID", pid);

                var d = db.SelectFirstRow(strSql, q);
                if (d != null)
                {
                    if (UserConfigSetting.EqualEntryCode && UserConfigSetting.CodeRepeatTip)
                    {
                        return "1";
                    }
                    else if (UserConfigSetting.EqualEntryCode && !UserConfigSetting.CodeRepeatTip)
                    {
                        return "2";
                    }
                    else
                    {
                        return "3";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Checks every code of every unit, skipping units whose value or code list is null or
        /// empty, and returns a prompt for the first code found on another product. The prompt adds
        /// "多单位处的" when the match sits on a unit (UnitId other than -1). An empty string means no
        /// duplicates.
        /// </summary>
        [WebMethod]
        public string CheckEntryCodesRepeated(int pid, Dictionary<string, MultCodeEntity> entryCodes)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string strSql = @"SELECT TOP 1 B.FullName as pfullname,A.UId as UnitId FROM dbo.Bas_PType_EntryCode A
                                         INNER JOIN dbo.Bas_PType B ON A.PID=B.PID WHERE A.EntryCode=@entrycode AND A.PID <>@PID";
                var trimedEntryCodes = entryCodes.Where(item => item.Value != null && item.Value.Codes != null && item.Value.Codes.Count > 0);
                //允许所有不允许重复
                foreach (var item in trimedEntryCodes)
                {
                    foreach (var it in item.Value.Codes)
                    {
                        var q = new SqlDbParameters();
                        q.Add("@entrycode", it);
                        q.Add("@PID", pid);

                        var d = db.Query<PTypeEntryCodeEntity>(strSql, q, db.Transaction).FirstOrDefault();
                        if (d != null)
                        {
                            return $"您所录入的多条码【{it}】与商品【{d.PfullName}】{(d.UnitId != -1 ? "多单位处的" : "")}多条码重复，\n\n点击确定继续保存, 点击取消不保存！";

                        }
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the non-deleted values of one code type, ordered by ShowOrder.
        /// </summary>
        [WebMethod]
        public DataTable GetCodeValue(int codeTypeID)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@codeTypeID", codeTypeID);
                return db.QueryDataTable(@"select CodeValueID,CodeTypeID,CodeValue from Bas_CodeValue where CodeTypeID=@codeTypeID and Deleted=0 order by ShowOrder", q);

            }
        }

        /// <summary>
        /// True when the costing method may not change because the product has bill lines. Keeping
        /// the same method, or switching between 0 and 2, answers 0 at once. For example, current 0
        /// and new 2 returns false without counting, while current 0 and new 1 counts bill lines.
        /// Only count &gt; 0 matters, so a table listed twice does not change the answer.
        /// </summary>
        [WebMethod]
        public bool CheckUpdateCost(int pid, int costmethod)
        {
            //该商品计价方式单据被使用过（已保存未删除）无法修改，   
            //其中移动加权与全月平均不能相互影响，其他情况可修改
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {

                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                q.Add("@costmethod", costmethod);
                var sql = @"if exists(select * from bas_ptype where pid=@pid  and (CostingMethod=@costmethod or CostingMethod in(0,2) and @costmethod in (0,2)))
                                    select 0
                                else
                                select count(*) from(SELECT pid  FROM   Bill_AdPriceBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_AllotRequestBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyGoodsExchangeBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_PacketBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_Invoice_PType WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_LoseBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MoveBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MovebjBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OtherInOutBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OverFlowBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleGoodsExchangeBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_StockCheck WHERE PID = @pid
                                            UNION ALL
                                            SELECT PID FROM Bill_VipPointExchangeBill WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Bill_LoseBill WHERE PID=@pid
                                             UNION ALL
                                            SELECT PID FROM Bill_OverFlowBill WHERE PID=@pid)t";
                return db.ExecuteScalar<int>(sql, q) > 0;
            }
        }

        /// <summary>
        /// True when any bill line, initial serial, initial quantity or stock draft references the
        /// product.
        /// </summary>
        [WebMethod]
        public bool CheckIsExistDraftAndOrder(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                var sql = @"select count(*) from(SELECT pid  FROM   Bill_AdPriceBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyGoodsExchangeBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_PacketBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_LoseBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MoveBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MovebjBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OtherInOutBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OverFlowBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleGoodsExchangeBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT PID FROM Bill_VipPointExchangeBill WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_InitPtypeSerial WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Ini_Main_GoodsStocks_Qty WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_GoodsStocks_Draft WHERE PID=@pid
                                            )t
                                                    ";
                return db.ExecuteScalar<int>(sql, q) >= 1;
            }
        }

        /// <summary>
        /// Returns true only when no posted price adjustment (redword 0, draft 0, AdjustType 1 or
        /// 2) lists the product, so true means "no such adjustment".
        /// </summary>
        [WebMethod]
        public bool CheckExistsAdjustPriceBill(int pid)
        {
            //允许修改，禁止删除    
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                var sql = @"select count(*) from Bill_AdjustPriceIndex ap inner join Bill_AdPriceBill pb on ap.BillNumberId=pb.BillNumberID and ap.BillType=pb.BillType
where (AdjustType =1 or AdjustType =2 ) and ap.redword=0 and ap.draft=0 and pb.PID=@pid";
                return db.ExecuteScalar<int>(sql, q) <= 0;
            }
        }

        /// <summary>
        /// True when the product has any row in the initial, current, subcontract or workshop stock
        /// and quantity tables, or in the stock draft table.
        /// </summary>
        [WebMethod]
        public bool GetGoodsStocksData(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                var sql = @"IF EXISTS(SELECT PID FROM Ini_Main_GoodsStocks_Qty WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_GoodsStocks WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_GoodsStocks_Qty WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_GoodsStocks_Draft WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Ini_Main_GoodsStocks_Qty_Subcontract WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Ini_Main_GoodsStocks_Subcontract WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Ini_Main_GoodsStocks_Qty_WorkShop WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Ini_Main_GoodsStocks_WorkShop WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Main_GoodsStocks_Subcontract WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Main_GoodsStocks_Qty_Subcontract WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Main_GoodsStocks_WorkShop WHERE PID=@pid
                                            UNION ALL 
                                            SELECT PID FROM dbo.Main_GoodsStocks_Qty_WorkShop WHERE PID=@pid)
                                            SELECT 1
                                            ELSE
                                            SELECT 0";
                if (db.ExecuteScalar<int>(sql, q) == 1)
                {
                    return true;//允许修改，禁止删除@
                }
                return false;//允许修改，禁止删除
            }
        }

        /// <summary>
        /// True when the opening stock has a negative cost total or the opening quantity table has
        /// a negative quantity. Each query is a TOP 1 1 probe compared with 1.
        /// </summary>
        [WebMethod]
        public bool GetGoodsStocksTotal(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"SELECT TOP 1 1 FROM Ini_Main_GoodsStocks WHERE PID=@pid AND CostTotal<0", q) == 1)
                {
                    return true;
                }

                if (db.ExecuteScalar<int>(@"SELECT TOP 1 1 FROM Ini_Main_GoodsStocks_Qty WHERE PID=@pid AND Qty<0", q) == 1)
                {
                    return true;
                }
                return false;//允许修改，禁止删除@
            }
        }

        /// <summary>
        /// Deletes one product picture link by its Bas_PType_Picture _id and returns re 0 with a
        /// success message, or re -1 with "无图片信息！" when nothing was deleted. For a non-zero EID it
        /// also repairs state. If no default is left, the lowest _ID becomes default. If no picture
        /// is left, WithPic is cleared. For EID 0 only the delete runs.
        /// </summary>
        [WebMethod]
        public HashObject DelImg(int id, int pid)//进度条删除
        {
            //id为Picture表的_id
            HashObject _retRe = new HashObject();
            _retRe["re"] = 0;
            _retRe["msg"] = "商品图片删除成功！";//删除图片成功，如果为尾张图片继续提示原图片不存在
            int result = 0;
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@id", id);
                q.Add("@pid", pid);
                if (SessionManager.EID == 0)//时超级管理员时
                {
                    result = db.Execute(@"delete from Bas_PType_Picture where pid=@pid and  _id =@id", q);
                }
                else
                {
                    result = db.Execute(@"delete from Bas_PType_Picture where pid=@pid and  _id = @id", q);

                    //重置默认图片
                    if (Convert.ToInt32(db.ExecuteFirstRowSQL(@"SELECT  COUNT(*) FROM Bas_PType_Picture WHERE PID =@pid AND IsDefault = 1", q)[0].ToString()) == 0)
                    {
                        db.Execute(@"UPDATE Bas_PType_Picture SET IsDefault=1 WHERE _ID IN( SELECT  TOP 1 _ID FROM Bas_PType_Picture WHERE PID =@pid ORDER BY _ID)", q);

                    }

                    //重置有图片状态
                    if (Convert.ToInt32(db.ExecuteFirstRowSQL(@"SELECT COUNT(*) FROM dbo.Bas_PType_Picture WHERE PID=@pid", q)[0].ToString()) == 0)
                    {
                        db.Execute("UPDATE dbo.Bas_PType SET WithPic=0 WHERE PID=@pid", q);
                    }
                }
                if (result == 0)
                {
                    _retRe["re"] = -1;
                    _retRe["msg"] = "无图片信息！";
                }

                // The cache entry for the product is refreshed only when the success message
                // survived, which means at least one row was deleted.
                if (_retRe["msg"].ToString().Equals("商品图片删除成功！"))
                {
                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", pid.ToString());
                }
            }
            return _retRe;
        }

        /// <summary>
        /// Delegates to the picture manager with the "ptype" category and returns its table.
        /// </summary>
        [WebMethodAttribute]
        [NeedSyncProxy]
        public System.Data.DataTable GetImgList(int pid)
        {
            DataTable dt = new DataTable();
            return IocInstance.Resolve<IPictureManager>().GetImgList(pid, "ptype");
        }

        /// <summary>
        /// Returns PicID and storage type for one product picture link, or the null from
        /// SelectFirstRow when the pair does not match.
        /// </summary>
        [WebMethodAttribute]
        public IHashObject getPicInfo(int id, int pid)
        {
            IHashObject result = null;

            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var sql = @"SELECT A.PicID,B.StorageType FROM Bas_PType_Picture A
                                   INNER JOIN Bas_Picture B ON A.PicID = B.PicID WHERE A.PID=@PID AND  A._ID=@ID";
                    var q = new SqlDbParameters();
                    q.Add("@PID", pid);
                    q.Add("@ID", id);
                    result = db.SelectFirstRow(sql, q);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Counts how many product picture links point at this picture, so the page can see whether
        /// it is shared.
        /// </summary>
        [WebMethodAttribute]
        public int CheckPicRelative(int picID)
        {
            string strSql = @"SELECT COUNT(*) FROM Bas_PType_Picture WHERE PicID=@PicID";

            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@PicID", picID);
                return db.ExecuteScalar<int>(strSql, q);
            }
        }

        /// <summary>
        /// Before deleting, reads every product that uses this picture as its default. Those rows
        /// may no longer exist after the picture manager runs. The DeletePictureRelation setting is
        /// passed through to the picture manager.
        /// </summary>
        [WebMethodAttribute]
        public ResultOutput DeletePicture(string picid, string folderid, int StoreType, int baseID)
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string sql = @"SELECT PID FROM Bas_PType_Picture WHERE IsDefault=1 AND PicID=@PicID";
                var q = new SqlDbParameters();
                q.Add("@PicID", picid);
                dt = db.QueryDataTable(sql, q);
            }

            ResultOutput re = new ResultOutput();
            re = IocInstance.Resolve<IPictureManager>().DeletePicture(picid, folderid, StoreType, baseID, UserConfigSetting.DeletePictureRelation);
            //只记录商品基础资料相关图片的修改
            if (re.Code == "SUCCESS" && dt != null)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", dt.Rows[i]["PID"].ToString());
                }
            }
            return re;
        }

        /// <summary>
        /// Returns "1" when the product with this user code also has an entry code equal to that
        /// user code, otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckExitsCode(string userCode)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@usercode", userCode);
                var result = db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM Bas_PType_EntryCode where PID = (select pid from bas_ptype where UserCode=@usercode) and EntryCode=@usercode)
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q);
                if (result == 2)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
        }

        /// <summary>
        /// Clears the default flag on all entry codes of the product with this user code. It
        /// returns "success" when any row changed, and "error" also when the product has no entry
        /// codes.
        /// </summary>
        [WebMethod]
        public string updatedefaultcodestate(string usercode)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@usercode", usercode);
                var result = db.Execute(@"update bas_ptype_entrycode set isdefaultentrycode=0 where _id in (select _id from bas_ptype_entrycode where pid = (select pid from bas_ptype where usercode=@usercode)) ", q);
                if (result > 0)
                {

                    return "success";
                }
                else
                {
                    return "error";
                }
            }
        }

        [WebMethod]
        public int CheckPtypeIsUsed(string pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                int intIfUsed = 0;
                var q = new SqlDbParameters();
                q.Add("@strPTypeId", pid);
                q.Add("@intIfUsed", intIfUsed, DbType.Int32, ParameterDirection.Output);
                db.ExecuteNonQueryProcedure("Gp_IsUsedProduct", q);
                return q.Get<int>("@intIfUsed");
            }
        }

        /// <summary>
        /// Returns "1" when a stock with this KID exists, otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckStock(string kid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@kid", kid);
                var result = db.ExecuteScalar<int>(@"IF EXISTS(SELECT KID FROM dbo.Bas_Stock WHERE KID=@kid)
                                                   SELECT 1
                                                   ELSE
                                                   SELECT 2", q);
                if (result == 2)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
        }

        /// <summary>
        /// Returns "1" when a cargo type with this id exists, otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckCargo(string cargoid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@cargoid", cargoid);
                var result = db.ExecuteScalar<int>(@"IF EXISTS(SELECT CargoID FROM dbo.Bas_CargoType WHERE CargoID = @cargoid)
                                                      SELECT 1
                                                      ELSE
                                                      SELECT 2", q);
                if (result == 2)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
        }

        /// <summary>
        /// Returns the unit as a single placeholder base-unit row (rate 1, type 0, isuse 1), shaped
        /// like the rows GetPTypeUnits builds, so the grid can take it directly.
        /// </summary>
        [WebMethod]
        public IHashObjectList Updateunit(int pid, int uid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                q.Add("@uid", uid);
                var q1 = new SqlDbParameters();
                q1.Add("@uid", uid);
                return db.Select(@"select UserCode,FullName, 0 as RateType, 1 as unitrate,1 as isbaseunitid, Uid,Uid as oldunitid,1 as isuse from Bas_PType_Unit where Uid = @uid", q1);
            }
        }

        /// <summary>
        /// Finds product categories whose user code or full name equals the given text, returning
        /// typeid and FullName.
        /// </summary>
        [WebMethod]
        public System.Data.DataTable AutoPtypeCategory(string pcid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                System.Data.DataTable dt = new System.Data.DataTable();
                q.Add("@text", pcid);
                return db.QueryDataTable("SELECT typeid,FullName FROM dbo.Bas_PTypeCategory WHERE UserCode =@text or FullName=@text", q);
            }
        }

        /// <summary>
        /// Runs GP_UnitIsUsed. "0" means the procedure completed; any exception's message is
        /// returned as text instead, so the page shows it.
        /// </summary>
        [WebMethod]
        public string Check(int pid, int uid)
        {

            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    var q = new SqlDbParameters();
                    q.Add("@PID", pid);
                    q.Add("@UID", uid);
                    db.ExecuteReturnValueProcedure("GP_UnitIsUsed", q);
                    return "0";
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Returns "1" when opening serial numbers exist for the product, otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckPtypeQiChuSerial(int pid)
        {
            //与老框架的判断是否已存在序列号保持一致
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Main_InitPtypeSerial WHERE PID = @pid)
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q) == 1)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Returns "1" when the product has an opening stock row in Ini_Main_GoodsStocks, otherwise
        /// "0".
        /// </summary>
        [WebMethod]
        public string CheckPtypeQiChuCount(int pid)
        {
            //与老框架的判断是否已存在数量保持一致
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Ini_Main_GoodsStocks WHERE PID = @pid)
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q) == 1)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Deletes the product's opening and current serial rows in one batch. It returns "1" when
        /// Execute reports affected rows and "0" when nothing was deleted.
        /// </summary>
        [WebMethod]
        public string ClearQiChuSerial(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.Execute(@"DELETE FROM dbo.Main_InitPtypeSerial WHERE PID= @pid;
                                                      DELETE FROM dbo.Main_CruPtypeSerial WHERE PID=@pid", q) > 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Returns "1" when the product appears in a price detail whose price bill has IsFreePrice
        /// 'True', otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckIsExistHighPriceByFreePrice(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT pid FROM dbo.Bas_PriceDetail WHERE pid =@pid AND PriceBillIndexID IN (SELECT ID FROM dbo.Bas_PriceBillIndex WHERE IsFreePrice='True'))
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q) == 1)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Returns "1" when the product is itself a combination product (CombinPID), otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckIsExistCombinProduct(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT CombinPID FROM dbo.Mo_CombinProduct WHERE CombinPID =@pid)
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q) == 1)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        /// <summary>
        /// Returns "1" when the product has stock quantity, opening quantity, a draft, an order, a
        /// stock check or a combination detail line, otherwise "0".
        /// </summary>
        [WebMethod]
        public string CheckIsExistCombinProductDetail(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(select PID from Main_GoodsStocks_Qty WHERE PID=@pid
                                                    UNION
                                                    select PID from Ini_Main_GoodsStocks_Qty WHERE PID=@pid
                                                    UNION
                                                    select PID from Main_GoodsStocks_Draft WHERE PID=@pid
                                                    UNION
                                                    select PID FROM Main_GoodsStocks_Order WHERE PID=@pid
                                                    UNION
                                                    select PID from Bill_StockCheck WHERE PID=@pid
                                                    UNION
                                                    select Pid from Mo_CombinProductDetail WHERE PID=@pid)
                                                    SELECT 1
                                                    ELSE
                                                    SELECT 2", q) == 1)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
        }

        [WebMethod]
        public string CancelCombinationPtype(int pid)
        {
            return "0";
        }

        /// <summary>
        /// True when opening serial numbers exist for the product, the bool twin of
        /// CheckPtypeQiChuSerial.
        /// </summary>
        [WebMethod]
        public bool GetInitPtypeSerial(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Main_InitPtypeSerial WHERE PID = @pid)
                                                  SELECT 1
                                                  ELSE
                                                  SELECT 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when the product has any row in the main, subcontract or workshop stock tables,
        /// whatever the quantity.
        /// </summary>
        [WebMethod]
        public bool GetGoodsStocks(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Main_GoodsStocks WHERE PID = @pid) OR EXISTS(SELECT PID FROM dbo.Main_GoodsStocks_Subcontract WHERE PID = @pid) OR EXISTS(SELECT PID FROM dbo.Main_GoodsStocks_WorkShop WHERE PID = @pid)
                                                 SELECT 1
                                                 ELSE
                                                 SELECT 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Counts non-zero quantity rows in the three stock tables and returns true when any count
        /// is above zero.
        /// </summary>
        [WebMethod]
        public bool GetGoodsStocksQty(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                int qty = db.ExecuteScalar<int>(@"SELECT COUNT(*) AS qty FROM dbo.Main_GoodsStocks WHERE PID = @pid AND Qty <> 0", q);
                int qty1 = db.ExecuteScalar<int>(@"SELECT COUNT(*) AS qty FROM dbo.Main_GoodsStocks_Subcontract WHERE PID = @pid AND Qty <> 0", q);
                int qty2 = db.ExecuteScalar<int>(@"SELECT COUNT(*) AS qty FROM dbo.Main_GoodsStocks_WorkShop WHERE PID = @pid AND Qty <> 0", q);
                if (qty == 0 && qty1 == 0 && qty2 == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True when any of the three in/out stock tables has a non-red-word (RedWord 0) row for
        /// the product.
        /// </summary>
        [WebMethod]
        public bool GetInOutStockTable(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Main_InOutStockTable WHERE PID = @pid AND RedWord =0) OR EXISTS(SELECT PID FROM dbo.Main_InOutStockTable_Subcontract WHERE PID = @pid AND RedWord =0) OR EXISTS(SELECT PID FROM dbo.Main_InOutStockTable_WorkShop WHERE PID = @pid AND RedWord =0)
                                                 SELECT 1
                                                 ELSE
                                                 SELECT 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when current serial rows exist with IniFlag 0.
        /// </summary>
        [WebMethod]
        public bool GetCruPtypeSerial(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT PID FROM dbo.Main_CruPtypeSerial WHERE PID = @pid AND IniFlag=0)
                                                 SELECT 1
                                                 ELSE
                                                 SELECT 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same table set as CheckIsExistDraftAndOrder, tested with EXISTS instead of a count; true
        /// when any row matches.
        /// </summary>
        [WebMethod]
        public bool CheckCostingMethod(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(SELECT pid  FROM   Bill_AdPriceBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_BuyGoodsExchangeBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_PacketBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_LoseBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MoveBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_MovebjBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OtherInOutBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_OverFlowBill WHERE PID = @pid
                                           
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_RetailBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBackBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT pid  FROM   Bill_SaleGoodsExchangeBill WHERE PID = @pid
                                            UNION ALL
                                            SELECT PID FROM Bill_VipPointExchangeBill WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_InitPtypeSerial WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Ini_Main_GoodsStocks_Qty WHERE PID=@pid
                                            UNION ALL
                                            SELECT PID FROM Main_GoodsStocks_Draft WHERE PID=@pid)
                                                  select 1
                                                  ELSE
                                                  select 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns how many auxiliary unit rows the product has.
        /// </summary>
        [WebMethod]
        public int Bas_PType_AuxiliaryUnits(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                return db.ExecuteScalar<int>(@"SELECT COUNT(*) FROM Bas_PType_AuxiliaryUnits WHERE PID=@pid", q);
            }
        }

        /// <summary>
        /// True when stock, opening stock, draft, order, stock check, combination header or detail,
        /// serial, or self-made and subcontract check rows reference the product.
        /// </summary>
        [WebMethod]
        public bool ChooseOrCancelGoodsNum(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS(select PID from Main_GoodsStocks_Qty WHERE PID=@pid
                                                    UNION
                                                    select PID from Ini_Main_GoodsStocks_Qty WHERE PID=@pid
                                                    UNION
                                                    select PID from Main_GoodsStocks_Draft WHERE PID=@pid
                                                    UNION
                                                    select PID from Main_GoodsStocks_Order WHERE PID=@pid
                                                    UNION
                                                    select PID from Bill_StockCheck WHERE PID=@pid
                                                    UNION
                                                    select CombinPID from Mo_CombinProduct WHERE CombinPID=@pid
                                                    UNION
                                                    select Pid from Mo_CombinProductDetail WHERE PID=@pid
                                                    UNION
                                                    select PID from Main_InitPtypeSerial WHERE PID=@pid
                                                    UNION
                                                    select pid from dbo.Main_InoutPtypeSerial WHERE PID=@pid
                                                    UNION
                                                    select pid from Bill_SelfMadeStockCheckBill WHERE PID=@pid
                                                    UNION
                                                    select pid from Bill_SubcontractStockCheckBill WHERE PID=@pid)
                                                    select 1
                                                    else
                                                    select 2", q) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Looks up a unit whose user code or full name equals the given text and returns the
        /// ExecuteScalar result of that query.
        /// </summary>
        [WebMethod]
        public int GetUnitID(string pname)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pname", pname);
                return db.ExecuteScalar<int>(@"SELECT * FROM dbo.Bas_PType_Unit WHERE UserCode = @pname  OR FullName = @pname", q);
            }
        }

        [WebMethod]
        public bool IsUsedByPtypePrice(int pid)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                q.Add("@pid", pid);
                if (db.ExecuteScalar<int>(@"IF EXISTS()
                                                    select 1
                                                    else
                                                    select 2", q) == 1)
                {
                    return true;//允许修改，禁止删除
                }
                else
                {
                    return false;//允许修改，禁止删除
                }
            }
        }

        //个别项目在使用
        [WebMethod]
        public string UpImageDefualt(int pid, int _id, int checkValue)
        {
            //一个商品只能有一张默认图片， 在对应图片上勾选
            try
            {
                using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                {
                    //如果为选中的则把其他设置为默认
                    string sql = @"UPDATE Bas_PType_Picture SET IsDefault=1 WHERE PID=@PID AND _ID=@_ID
                        UPDATE Bas_PType_Picture SET IsDefault = 0 WHERE PID = @PID AND _ID<> @_ID";
                    if (checkValue == 0)
                    {
                        sql = @"UPDATE Bas_PType_Picture SET IsDefault = 0 WHERE PID = @PID AND _ID = @_ID";
                    }
                    var q = new SqlDbParameters();
                    q.Add("@PID", pid);
                    q.Add("@_ID", _id);
                    if (db.Execute(sql, q) > 0)
                    {
                        BaseInfoCacheSetting.SetCacheBaseInfo("bas_ptype", pid.ToString());
                        return "SUCESS";
                    }
                    return "ERROR";

                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stamps LastUseDate with the server's local time on the rate-change row for this product
        /// and unit.
        /// </summary>
        public void UpdataonMunitRateChagned(int PID, int UID)//如果成功会自动记录进入，如果更新失败系统不会记录，最大的集体影响是一个月换多次兑换率的情况
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                var q = new SqlDbParameters();
                string strSql = "UPDATE Bas_PType_ChangeRate SET LastUseDate = @LastUseDate WHERE PID = @Pid AND UId =@Uid ";
                q.Add("@LastUseDate", DateTime.Now);//更新时间
                q.Add("@Pid", PID);
                q.Add("@Uid", UID);

                db.ExecuteFirstRowSQL(strSql, q);
            }
        }

        #region -----上传资料附件-----

        /// <summary>
        /// 保存行数据
        /// </summary>
        /// <param name="fileInfo">客户端行数据</param>
        [WebMethod]
        public HashObject UpLoadSaveData(TelriDor.Web.CommonModules.BaseInfoFiles.FileInfo fileInfo)
        {
            // BaseType is overwritten with PTypeInfo before delegating, so whatever the client
            // sent, the file is filed under product base info.
            TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile m = new TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile();
            fileInfo.BaseType = (int)TelriDor.Web.CommonModules.BaseExcelInfoConfig.BaseExcelInfoType.PTypeInfo;
            return m.UpLoadSaveData(fileInfo);
        }

        /// <summary>
        /// 获取对应主表ID的附件列表
        /// </summary>
        /// <param name="baseid">基本资料附件ID</param>
        public IHashObject GetBaseAttachFiles(string baseid, int basetype, string baseguid)
        {
            // Delegates to BaseUpFile. Initialize calls it with the product id and PTypeInfo and
            // keeps only "details".
            TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile b = new TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile();
            return b.GetBaseAttachFiles(baseid, basetype, baseguid);
        }

        /// <summary>
        /// 删除附件
        /// </summary>
        /// <param name="row">附件行</param>
        /// <returns></returns>
        [WebMethod]
        public int DeleteRowData(Galbenia.Web.Script.IHashObject row)
        {
            // Delegates the attachment row deletion to BaseUpFile and returns its result.
            TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile Bs = new TelriDor.Web.CommonModules.BaseInfoFiles.BaseUpFile();
            return Bs.DeleteRowData(row);
        }
        #endregion
        /// <summary>
        /// Reload endpoint that rebuilds the entry without a new page. SetPageParams must run first
        /// because GetDefaultStocks, GetPTypeUnits, GetEntryCodes and SetAssistUnit read
        /// this.pageParams, not the argument. Type 1 or 5 returns a bare new entry without units,
        /// stocks or profit table. Other types return the full entry with navigation and attachment
        /// permissions stored on it.
        /// </summary>
        [WebMethodAttribute]
        public IHashObject GetPTypeEntry(PTypeEditPageParams pageParams)
        {
            this.SetPageParams(PtypeEdit.ObjectToMap(pageParams));
            IHashObject entry = null;
            Random rd = new Random();
            int iRandom = rd.Next(1, 10000);
            if (pageParams.Type == 1 || pageParams.Type == 5)
            {
                //添加
                entry = new HashObject();
                entry["id"] = -1;
                entry["parid"] = pageParams.ParentTypeId;
                entry["sonnum"] = 0;
                entry["usercode"] = pageParams.UserCode;
                entry["validdays"] = 0;
                entry["showorder"] = pageParams.ShowOrder;
                entry["turnoverdays"] = 0;
                // Type 5 takes the parent's inventory type and showorder -1, the same rule as the
                // Context path.
                if (pageParams.Type == 5)
                {
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        entry["showorder"] = -1;
                        var q = new SqlDbParameters();
                        q.Add("@ParId", pageParams.ParentTypeId);
                        var row = db.SelectFirstRow(@"select T1.ITID,T1.fullname  from Bas_InventoryType  T1 INNER JOIN Bas_PType T2 ON T1.ITID=T2.ITID where T2.TypeID=@ParId", q);
                        if (row != null)
                        {
                            entry["itid"] = row.GetValue<int>("itid");
                            entry["itypefullname"] = row.GetValue<string>("fullname");
                        }
                    }
                }
                if (!entry.ContainsKey("itid"))
                {
                    using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
                    {
                        entry["itid"] = "2";
                        entry["itypefullname"] = db.SelectFirstRow(@"select fullname  from Bas_InventoryType where itid = 2")?.GetValue<string>("fullname") ?? "库存商品";
                    }

                }
                entry["imgrandom"] = -iRandom;
                return entry;
            }

            //修改
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                //可否修改的条件，格式：允许修改的条件组合
                var q = new SqlDbParameters();
                q.Add("@PID", pageParams.Id);
                q.Add("@EID", SessionManager.EID);
                var ifUseGoodsNumSql = "";//加载时不兼容以前的，仅修改，复制增加时不加载
                // IfUseGoodsNum is selected only for Types 2, 3 and 4, so for other types the
                // entry lacks that key.
                if (pageParams.Type == 2 || pageParams.Type == 3 || pageParams.Type == 4)
                {
                    ifUseGoodsNumSql = "a.IfUseGoodsNum,";
                }

                entry = db.SelectFirstRow(@"SELECT
                                                 a.PID as ID,a.showorder,a.typeId,a.ParId,a.bid,a.brandid,
                                                 a.itemtypeid,T3.FullName as itemname,
                                                 a.IsOutBuy,a.IsSelfMade,a.IsSubcontract,a.BuyPeriod,a.ProductionPeriod,
                                                 a.SubcontractPeriod,a.SubcontractTax,a.WorkBID, a.FixedCostPrice,a.SubContractPrice,a.WID,
		                                         a.sonnum,a.soncount,a.UserCode,
		                                         a.FullName,a.Name,a.Standard,
		                                         a.Type,a.UsefulLifeDay,a.deleted,
		                                         a.EntryCode, a.IfSerial,a.SerialCount,a.PyCode,a.TurnoverDays,
		                                         a.ValidDays,a.BuyTax,a.SaleTax,
		                                         a.PCID,a.ITID,
                                                a.PQType,a.PQRatio,
		                                         a.floatuid,a.SaleUnitId, a.BuyUnitId,a.StockUnitId,a.BaseUnitId,
		                                         a.IfUseEntryCode, " + ifUseGoodsNumSql + @"a.StopBuy,
		                                         a.IsService, a.Iscombinationproduct,a.IsScaleWeight,
		                                         a.ScaleWeightType,a.WithPic,a.CostingMethod, assit.weight, assit.volume,
                                                 assit.ProducingArea,assit.Comment,assit.Integral,
                                                 pp.PreBuyPrice1,pp.PreBuyPrice2,pp.PreBuyPrice3,pp.PreBuyPrice4,pp.PreBuyPrice5,pp.TopBuyPrice,
                                                 pp.PreSalePrice1,pp.PreSalePrice2,pp.PreSalePrice3,pp.PreSalePrice4,pp.PreSalePrice5,
                                                 pp.PreSalePrice6,pp.PreSalePrice7,pp.PreSalePrice8,pp.PreSalePrice9,pp.PreSalePrice10,
                                                 pp.RetailPrice,pp.TopSalePrice,pp.LowSalePrice,
                                                 basefullname = (select FullName from Bas_PType_Unit where Uid = a.baseUnitId),
                                                 aufullname = (select FullName from Bas_PType_Unit where Uid = a.FloatUID),
                                                 salefullname = (select FullName from Bas_PType_Unit where Uid = a.SaleUnitId),
                                                 buyfullname = (select FullName from Bas_PType_Unit where Uid = a.BuyUnitId),
                                                 stockfullname = (select FullName from Bas_PType_Unit where Uid = a.StockUnitId),
                                                 pc.FullName as ptypecategoryfullname,
                                                 bi.FullName as ITypefullname,
                                                 b.fullname as bfullname,
                                                 BB.FullName AS brandfullname,
                                                 BT.FullName AS workfullname,
                                                 BWS.FullName AS wfullname,a.stocktypeid,pst.fullname as stocktypename,a.gainitemid,a.costitemid,gain.fullname as gainitemname,cost.fullname as costitemname
                                        From Bas_Ptype a
                                        left join Bas_ptypestocktype pst on a.stocktypeid=pst.id
                                        left join ac_items gain on a.gainitemid=gain.aid
                                        left join ac_items cost on a.costitemid=cost.aid
                                        LEFT JOIN Bas_PType_Price pp ON a.PID = pp.PID and a.BaseUnitId=pp.Uid
                                        LEFT JOIN Bas_PType_ItemType T3 ON A.ItemTypeID=T3.ItemTypeID
                                        LEFT JOIN Bas_BType B ON B.BID=A.BID
                                        LEFT JOIN dbo.Bas_PType_Assist assit ON assit.pid=a.PID
                                        LEFT JOIN dbo.Bas_PTypeCategory pc ON a.PCID=pc.PCID
                                        LEFT JOIN dbo.Bas_InventoryType bi on bi.ITID=a.ITID
                                        LEFT JOIN Bas_Brand BB ON BB.BrandID=a.BrandID
                                        LEFT JOIN Bas_BType BT ON BT.BID=A.WorkBID
                                        LEFT JOIN Bas_WorkShop BWS ON BWS.WID=A.WID
                                        WHERE A.PID=@PID AND A.TypeID IN (SELECT TypeID FROM dbo.F_TreeP(@EID))", q);
                if (entry == null)
                {
                    throw new Exception("商品已被删除或不在管辖范围内!");
                }

                // Type 2 resets identity and flags like the sibling-copy path and also clears
                // comment.
                if (pageParams.Type == 2)
                {
                    entry["id"] = -1;
                    entry["usercode"] = pageParams.UserCode;
                    entry["entrycode"] = "";
                    entry["ifuseentrycode"] = 0;
                    entry["iscombinationproduct"] = 0;
                    entry["isscaleweight"] = 0;
                    entry["ifserial"] = 0;
                    entry["serialcount"] = null;
                    entry["comment"] = null;
                    entry["withpic"] = 0;
                    entry["deleted"] = 0;
                }

                if (pageParams.Type == 2 && UserConfigSetting.DoubleUnit)
                {
                    entry["topbuyprice"] = null;
                    entry["prebuyprice1"] = null;
                    entry["prebuyprice2"] = null;
                    entry["prebuyprice3"] = null;
                    entry["prebuyprice4"] = null;
                    entry["prebuyprice5"] = null;
                    entry["topbuyprice"] = null;
                    entry["presaleprice1"] = null;
                    entry["presaleprice2"] = null;
                    entry["presaleprice3"] = null;
                    entry["presaleprice4"] = null;
                    entry["presaleprice5"] = null;
                    entry["presaleprice6"] = null;
                    entry["presaleprice7"] = null;
                    entry["presaleprice8"] = null;
                    entry["presaleprice9"] = null;
                    entry["presaleprice10"] = null;
                    entry["retailprice"] = null;
                    entry["topsaleprice"] = null;
                    entry["lowsaleprice"] = null;
                }

                // Type 2 gets a negative random imgrandom; other types reuse the product id.
                entry["imgrandom"] = pageParams.Type == 2 ? -iRandom : entry["id"];

                // Units, stocks, profit rates and entry codes are loaded through the helpers,
                // which read the parameters set by SetPageParams above.
                var stocks = GetDefaultStocks();
                entry["stocks"] = stocks;
                entry["units"] = GetPTypeUnits();
                entry["presetpriceTable"] = GetPresetProfit(pageParams);
                entry["AllEntryCodes"] = (pageParams.Type == 3 || pageParams.Type == 4) ? GetEntryCodes() : null;//其他多条码
                if (!VersionInfo.IsS9Version() && stocks.Any())
                {
                    entry["kid"] = stocks[0].GetValue<int>("kid", -1);
                    entry["kfullname"] = stocks[0].GetValue<string>("kfullname", string.Empty);
                    entry["cargoid"] = stocks[0].GetValue<int>("cargoid", -1);
                    entry["cargofullname"] = stocks[0].GetValue<string>("cargofullname", string.Empty);
                }
                if (!entry.ContainsKey("isservice"))
                {
                    entry["isservice"] = IsServiceVaule(pageParams);
                }
                // Unlike Initialize, IsServiceOld here is always 1 or 2; there is no 0 case for a
                // parent "00000".
                entry["IsServiceOld"] = entry.GetValue<bool>("isservice") ? 1 : 2;

                bool PTypeIsUsed = CheckIsExistDraftAndOrderM(pageParams.Id);
                entry["PTypeIsUsed"] = PTypeIsUsed;
                // Assistant units are added after the other loads, adding saleauxiliaryunitid,
                // saleauxiliaryunitfullname and assistunits to the entry.
                this.SetAssistUnit(entry);
                entry["details"] = this.GetBaseAttachFiles(entry.GetValue<string>("id"), (int)TelriDor.Web.CommonModules.BaseExcelInfoConfig.BaseExcelInfoType.PTypeInfo, "").GetValue<HashObjectList>("details");
                entry["baseid"] = entry.GetValue<int>("id");

                int prepid;
                int nextpid;
                int firstpid;
                int lastpid;
                string scorepid;
                int totalnum = -1;
                prepid = nextpid = firstpid = lastpid = -1;
                scorepid = "-1,-1,-1,-1,-1";
                if (pageParams.FromPage == "line" || pageParams.FromPage == "list")
                {
                    var ds = this.GetPagerDataSource(pageParams.PageId) as IPagerDataSourceRange;

                    if (ds != null)
                    {
                        int score = -1;
                        var ss = pageParams.Score.Split(',');
                        if (ss.Length == 5)
                        {
                            score = ss[2].ParseToInt();
                        }
                        var r = ds.GetRange(score, pageParams.Id);
                        var pk = ds.PrimaryKey();
                        prepid = r.PreviousRow.GetValue<int>(pk, -1);
                        nextpid = r.NextRow.GetValue<int>(pk, -1);

                        firstpid = r.FirstRow.GetValue<int>(pk, -1);
                        lastpid = r.LastRow.GetValue<int>(pk, -1);

                        var scoreName = ds.ScoreName();
                        IList<string> _scorepid = new List<string>();
                        _scorepid.Add(r.FirstRow.GetValue<string>(scoreName, "-1"));
                        _scorepid.Add(r.PreviousRow.GetValue<string>(scoreName, "-1"));
                        _scorepid.Add(score.ToString());
                        _scorepid.Add(r.NextRow.GetValue<string>(scoreName, "-1"));
                        _scorepid.Add(r.LastRow.GetValue<string>(scoreName, "-1"));
                        scorepid = String.Join<string>(",", _scorepid);
                    }
                }
                else if (pageParams.FromPage == "bill")
                {
                    if (pageParams.rows != null && pageParams.rows.Count > 0)
                    {
                        // Here the bill row is matched by __rowIndex alone, so the current
                        // position does not depend on Pid.
                        var x = pageParams.rows.Find(t => t.__rowIndex == pageParams.__rowIndex);
                        if (x != null)
                        {
                            int posi = pageParams.rows.IndexOf(x);
                            if (posi > 0)
                            {
                                prepid = pageParams.rows[posi - 1].Pid;
                            }
                            if (posi < pageParams.rows.Count - 1)
                            {
                                nextpid = pageParams.rows[posi + 1].Pid;
                            }
                            firstpid = pageParams.rows[0].Pid;
                            lastpid = pageParams.rows[pageParams.rows.Count - 1].Pid;
                        }
                    }
                }
                entry["prepid"] = prepid;
                entry["nextpid"] = nextpid;
                entry["firstpid"] = firstpid;
                entry["lastpid"] = lastpid;
                entry["score"] = scorepid;
                entry["totalnum"] = totalnum;
                // Same button rules as Initialize, but the classes are returned on the entry so
                // the page can update them without reloading.
                entry["CanGoPre"] = prepid > 0 && (pageParams.Id != firstpid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
                entry["CanGoNext"] = nextpid > 0 && (pageParams.Id != lastpid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";
                entry["CanGoFirst"] = firstpid > 0 && (pageParams.Id != firstpid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != 0)) ? "" : "gobtn-disabled";
                entry["CanGoLast"] = lastpid > 0 && (pageParams.Id != lastpid || (pageParams.FromPage == "bill" && pageParams.__rowIndex != pageParams.rows.Count - 1)) ? "" : "gobtn-disabled";

                //录单权限
                entry["LIMIT_ANNEX_UPLOAD"] = LimitSetting.LIMIT_ANNEX_UPLOAD;
                entry["LIMIT_ANNEX_DOWNLOAD"] = LimitSetting.LIMIT_ANNEX_DOWNLOAD;
                entry["LIMIT_ANNEX_DELETE"] = LimitSetting.LIMIT_ANNEX_DELETE;
            }
            return entry;
        }
        /// <summary>
        /// Copies every public instance property with a public getter into a dictionary by property
        /// name. Properties whose value is null are left out, so SetPageParams receives only values
        /// that are set. The getter is invoked twice per property.
        /// </summary>
        public static IDictionary<string, object> ObjectToMap(object obj)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();

            foreach (var item in obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                MethodInfo method = item.GetGetMethod();
                if (method != null && method.IsPublic && method.Invoke(obj, null) != null)
                {
                    map.Add(item.Name, method.Invoke(obj, null));
                }
            }
            return map;
        }
        #region ---预设价利润率---

        /// <summary>
        /// Rebuilds the preset profit table for the given parameters, the same list GetPTypeEntry
        /// stores in presetpriceTable.
        /// </summary>
        [WebMethod]
        public IHashObjectList RefreshPresetPrice(PTypeEditPageParams param)
        {
            return GetPresetProfit(param);
        }
        #endregion
    }
}
