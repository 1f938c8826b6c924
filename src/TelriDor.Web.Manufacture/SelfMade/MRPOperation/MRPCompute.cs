/*
 * Serves the MRP planning page and its web calls. Initialize fills Context with permission flags,
 * the current operator's stored settings from Bill_MRPConfigRecord, per-plan flags from
 * Bill_MRPIndex and, for a positive BillNumberId, the saved plan and its BOM tree. Compute and
 * recompute run under one static lock. Other web methods save the plan after checking its source
 * forecast rows, rebuild the tree and read item prices. Each generate method first runs
 * DoValidateBill, then packs the rows into a DataTable whose column names must match a stored
 * procedure's table parameter, runs that procedure in a transaction, and reports the bill codes
 * returned in its output parameter.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Data;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using JalviTec.ORM;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using TelriDor.Web.Manufacture.Core;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto.PrePrice;
using TelriDor.Web.BillPublicService.UIServices;
using TelriDor.Web.BillPublicService.UIServices.Dtos;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Logger;
using DbType = System.Data.DbType;


namespace TelriDor.Web.Manufacture.SelfMade.MRPOperation
{
    [NeedLogin]
    [AuthorityProvider(typeof(MRPComputePageLimitValidator), MRPComputePagePowerItem.SeePage)]
    public class MRPCompute : BillBaseController<MRPComputePageParams>,IBillPages
    {
        /// <summary>
        /// Because the field is static, there is one lock object for the whole process, not one per
        /// page instance. MRPCostingCompute and MRPCostingReCompute both lock on it, and that
        /// shared object is what keeps them from running at the same time. Assigning a new object
        /// to this field while a call holds the lock would let the next call enter on the new
        /// object.
        /// </summary>
        private static object __locker = new object();
        /// <summary>
        /// Created in the constructor and used only by GetPTypeDetailsAfterChoose, which hands its
        /// input to this helper and returns the helper's rows unchanged.
        /// </summary>
        protected BillUISearchUtil billUISearchUtils;
        /// <summary>
        /// Defaults to the shared IocInstance.Log. The five generate methods log through this
        /// property and put the returned id in the user's error text. SaveCountIfAudit logs through
        /// IocInstance.Log directly, so replacing this property does not change where that method's
        /// errors go.
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        public BillType BillTypes
        {
            get
            {
                // The value is fixed. RefreshMRP and MRPSave pass it to the bill manager's mappers
                // and CheckDiscount passes it to the discount check, so all three treat the page's
                // data as this one bill type.
                return BillType.MRP_VCHTYPE;
            }
        }
        
        public MRPCompute()
        {
            // Each page instance gets its own search helper, so no state is shared through it
            // between users.
            billUISearchUtils = new BillUISearchUtil();
            // Resolved once per instance here. GetSetPreBuyPrice resolves a separate
            // IPublicAppService of its own and does not use this property.
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Get-only and assigned only in the constructor. CheckDiscount is the only member that
        /// reads it.
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        public override void Initialize()
        {
            base.Initialize();
            // Grid types 1 and 4 show tax, and 2 and 4 show discount. The generate methods use the
            // same mapping when they build rows.
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            // Each gen* entry holds one bill-creation permission from LimitSetting, one for each
            // of the five generate web methods below: purchase request, purchase order, purchase
            // receipt, subcontract task and self-made task.
            Context["genbuyrequest"] = LimitSetting.LIMIT_BUY_REQUEST_BILL;
            Context["genbuyorder"] = LimitSetting.LIMIT_BUY_ORDER_BILL;
            Context["genbuy"] = LimitSetting.LIMIT_BUY_BILL;
            Context["gensubcontract"] = LimitSetting.LIMIT_SUBCONTRACTTASKBILL_BILL;
            Context["genselfmade"] = LimitSetting.LIMIT_SELFMADETASK_BILL;
            // A positive BillNumberId opens a saved plan. Otherwise, the page starts empty and
            // takes the free-item setting from the user configuration.
            if (pageParams.BillNumberId > 0)
            {
                // RefreshMRP is also exposed as a web method. Here it is called directly, so the
                // page opens with the stored plan already in Context["Bill"], and the lines below
                // read its MRPConfig, AdjustBill and IfUseMaterialItem.
                MRPIndexEntity en = RefreshMRP(pageParams.BillNumberId);
                Context["Bill"] = en;
                // An ExpandLevel of 0 is treated as "expand fully", capped at 20 levels.
                Context["AdjustBomTreeData"] = GetData(en.MRPConfig.ExpandLevel == 0 ? 20 : en.MRPConfig.ExpandLevel, en.AdjustBill);
                // With a saved plan, the free-item flag comes from the plan's own
                // IfUseMaterialItem, not from the user's current configuration. Reopening a plan
                // therefore shows the value stored with the plan even if the user setting has
                // changed since.
                Context["IfUserFreeCustom"] = en.IfUseMaterialItem;
            }
            else
            {
                // Both keys are still set, to null, so Context has the same entries whether or not
                // a plan was loaded.
                Context["Bill"] = null;
                Context["AdjustBomTreeData"] = null;
                Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem;
            }
            Context["AddButton"] = LimitSetting.LIMIT_MRPOPERATION_BILL;
            // This is the same setting GetMRPAvailableStock checks when it forces ifallotqty to 0.
            Context["showallot"] = UserConfigSetting.UseGoodsAllotIntranAndCheck;
            //参数默认值
            IHashObject mrpsetting = GetMRPSetting();
            // The page counts are held as decimals and the audit flags as ints, and the ParseToInt
            // results are widened to decimal when assigned. GetMRPSetting never returns an empty
            // row, so the block below runs on every call and these starting values are always
            // replaced. Example: a stored SelfMadePageCount of 20 gives 20, and with no stored row
            // the fallback row supplies 10.
            decimal selfmadepagecount=10;
            decimal subcontractpagecount = 10;
            int selfmadeifaudit = 1;
            int subcontractifaudit = 1;
            // Stored settings override the defaults only when a row exists. The GetMRPSetting
            // fallback row already holds the same defaults of 10 and 1.
            if (mrpsetting.Count > 0)
            {
                // A stored value that cannot be parsed becomes 0, not the default.
                selfmadepagecount = mrpsetting["selfmadepagecount"].ParseToInt(0);
                subcontractpagecount = mrpsetting["subcontractpagecount"].ParseToInt(0);
                selfmadeifaudit = mrpsetting["selfmadeifaudit"].ParseToInt(0);
                subcontractifaudit = mrpsetting["subcontractifaudit"].ParseToInt(0);
            }
            // SaveCountIfAudit writes these same four values back to the operator's
            // Bill_MRPConfigRecord row. The generate methods take the page count and audit flag as
            // their pagecount and ifaudit arguments.
            Context["selfmadepagecount"] = selfmadepagecount;
            Context["selfmadeifaudit"] = selfmadeifaudit;
            Context["subcontractpagecount"] = subcontractpagecount;
            Context["subcontractifaudit"] = subcontractifaudit;
            // The whole settings row is also exposed, including expandlevel, aheadday and
            // ifusematerial, which are not copied into separate keys.
            Context["mrpsetting"] = mrpsetting;
            // This call and the three after it each read Bill_MRPConfigRecord for the current
            // operator through their own database context and fall back to built-in defaults. A
            // user with no saved record still gets every key, at the cost of one query per helper
            // on each page load.
            Context["mrpavailablestock"] = GetMRPAvailableStock();
            Context["mrpstock"] = GetMRPStock();
            Context["mrpworkshop"] = GetMRPWorkShop();
            Context["mrpsubcontract"] = GetMRPSubcontract();
            // True when VersionInfo.IsS1Version() returns false. The value is only passed to the
            // page.
            Context["isNotS1"] = !VersionInfo.IsS1Version();
            // Unlike the settings above, mrpcombine and ifusematerialitem are read from
            // Bill_MRPIndex by the requested plan's BillNumberId, not by operator. When no plan
            // row matches that id, both come from their fallback rows of zeros.
            Context["mrpcombine"] = GetMRPCombine();
            // Resolved here, not in the constructor, so the price helper is created only when the
            // page initializes.
            PriceNameSetUtils priceutils = Resolve<PriceNameSetUtils>();
            Context["prices"] = priceutils.GetMRPAllPriceList();
            Context["isdoubleunit"] = UserConfigSetting.DoubleUnit;
            Context["ifusematerialitem"] = GetUseMaterialItem();
            //系统参数定义报表中价格数据的显示方式
            Context["ReportSettings_CostPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        /// <summary>
        /// Per-user plan settings are stored in one Bill_MRPConfigRecord row per operator. When
        /// there is no row, the defaults are level 0 (meaning full depth), 1 day ahead, material
        /// items off, page count 10, and audit on.
        /// </summary>
        private IHashObject GetMRPSetting()
        {
            // The keys in the fallback row below are lower case because Initialize reads the
            // page-count and audit entries by those lower-case names.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                // SessionManager.EID is the operator key. Every Bill_MRPConfigRecord read and
                // write in this class filters on it, so each user reads and saves only their own
                // settings.
                dynamicParameters.Add("@operator", SessionManager.EID);

                string sql = @"SELECT ExpandLevel,AheadDay,IfUseMaterial,SelfMadePageCount,SelfMadeIfAudit,SubcontractPageCount,SubcontractIfAudit FROM Bill_MRPConfigRecord WHERE Operator=@operator";

                // A null result and a row with no columns are handled the same way: both are
                // replaced by the seven-entry default row.
                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("expandlevel", 0);
                    row.Add("aheadday", 1);
                    row.Add("ifusematerial", 0);
                    row.Add("selfmadepagecount", 10);
                    row.Add("selfmadeifaudit", 1);
                    row.Add("subcontractpagecount", 10);
                    row.Add("subcontractifaudit", 1);
                }
                // The returned row is either the stored row or the default row and is never null.
                // Initialize relies on this when it reads Count and indexes the row.
                return row;
            }
        }

        /// <summary>
        /// Writes the four generation settings that Initialize exposes as selfmadepagecount,
        /// selfmadeifaudit, subcontractpagecount and subcontractifaudit. Unlike the generate
        /// methods, this method rethrows a failure after rolling back instead of returning a result
        /// object.
        /// </summary>
        [WebMethod]
        public void SaveCountIfAudit(IHashObject data)
        {
            // Saves only the page count and audit flags, and creates the user's row if it does not
            // exist yet. The other columns of a new row are left to the table defaults.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                try
                {
                    // The guard reuses a transaction that is already open instead of beginning a
                    // second one. The commit and rollback below check the same flag.
                    if (!db.HasBeginTransaction())
                    {
                        db.BeginTransaction();
                    }

                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@selfmadepagecount", data.GetValue<int>("selfmadepagecount"));
                    dynamicParameters.Add("@selfmadeifaudit", data.GetValue<int>("selfmadeifaudit"));
                    dynamicParameters.Add("@subcontractpagecount", data.GetValue<int>("subcontractpagecount"));
                    dynamicParameters.Add("@subcontractifaudit",data.GetValue<int>("subcontractifaudit"));

                    // The batch updates the operator's row when one exists and inserts one
                    // otherwise. Both paths stamp LastUpdateTime with GETDATE(). Only the four
                    // page-count and audit columns are written, so an update keeps the stored KID,
                    // WID, SubcontractBID and availability flags that the other helpers read.
                    string sql = @" IF EXISTS(SELECT TOP 1 1 FROM dbo.Bill_MRPConfigRecord WHERE Operator=@operator)
                        BEGIN
		                    UPDATE dbo.Bill_MRPConfigRecord
		                    SET LastUpdateTime=GETDATE(),
			                    SelfMadePageCount=@selfmadepagecount,
                                SelfMadeIfAudit=@selfmadeifaudit,
                                SubcontractPageCount=@subcontractpagecount,
                                SubcontractIfAudit=@subcontractifaudit		
		                    WHERE Operator=@operator
                        END
                        ELSE
                        BEGIN
		                    INSERT INTO dbo.Bill_MRPConfigRecord
		                            ( Operator ,
		                              LastUpdateTime ,
		                              SelfMadePageCount,
                                SelfMadeIfAudit,
                                SubcontractPageCount,
                                SubcontractIfAudit
		                            )
		                    VALUES  ( 
                                        @operator , 
                                        GETDATE() , 
                                        @selfmadepagecount,
                                        @selfmadeifaudit,
                                        @subcontractpagecount,
                                        @subcontractifaudit
		                            )
                        END";
                    // db.Transaction is passed, so the statement runs inside the transaction begun
                    // above and is undone by the rollback in the catch.
                    db.Execute(sql, dynamicParameters, db.Transaction);
                    if (db.HasBeginTransaction())
                    {
                        db.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // Only ex.Message is logged, after a fixed Chinese prefix. The stack trace is
                    // not part of this log entry.
                    IocInstance.Log.Error("MRP保存参数设置异常：" + ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // A bare throw keeps the original stack trace, so the caller sees the same
                    // exception after the rollback has run.
                    throw;
                }
            }
        }

        /// <summary>
        /// Every availability source defaults to on. The allot quantity is forced off whenever
        /// allot tracking is disabled, even when the stored row has it on.
        /// </summary>
        private IHashObject GetMRPAvailableStock()
        {
            // Reads fourteen flag columns in one row, and the fallback row holds the same fourteen
            // entries with lower-case keys. Whichever path runs, the allot flag is then adjusted
            // to the UseGoodsAllotIntranAndCheck setting before the row is returned.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@operator", SessionManager.EID);

                string sql = @"SELECT IfAccountQty,IfBuyOrderQty,IfProductQty,IfAllotQty,IfSaleOrderQty,IfOccupyQty,IfWasteQty,IfReachDate,IfEndDate,IfBuyOverDue,IfSaleOverDue,IfWorkShopQty,IfSubcontractQty,IfUseMaterialItem FROM Bill_MRPConfigRecord WHERE Operator=@operator";

                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("ifaccountqty", 1);
                    row.Add("ifbuyorderqty", 1);
                    row.Add("ifproductqty", 1);
                    if (UserConfigSetting.UseGoodsAllotIntranAndCheck)
                    {
                        // With allot tracking on, a user with no stored row starts with the allot
                        // quantity included.
                        row.Add("ifallotqty", 1);
                    }
                    else
                    {
                        row.Add("ifallotqty", 0);
                    }
                    row.Add("ifsaleorderqty", 1);
                    row.Add("ifwasteqty", 1);
                    row.Add("ifoccupyqty", 1);
                    row.Add("ifreachdate", 1);
                    row.Add("ifenddate", 1);
                    row.Add("ifbuyoverdue", 1);
                    row.Add("ifsaleoverdue", 1);
                    row.Add("ifworkshopqty", 1);
                    row.Add("ifsubcontractqty", 1);
                    // The material-item flag is the only entry in this fallback that starts at 0.
                    row.Add("ifusematerialitem", 0);
                }
                else
                {
                    // Setting the value on the row from SelectFirstRow changes only what is sent
                    // to the page. Nothing is written back to Bill_MRPConfigRecord, so the stored
                    // flag returns once allot tracking is turned on again.
                    if(!UserConfigSetting.UseGoodsAllotIntranAndCheck)
                    {
                        row["ifallotqty"] = 0;
                    }
                }
                return row;
            }
        }

        /// <summary>
        /// Returns a one-entry row. The CASE in the query maps a stored 'undefined' or empty KID to
        /// '0', and the fallback also uses the string "0". A user with no row and a user with an
        /// unset value therefore both get "0".
        /// </summary>
        private IHashObject GetMRPStock()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@operator", SessionManager.EID);

                // Stored values of "undefined" or an empty string are read as "0", so the client
                // always gets a usable id.
                string sql = @"SELECT CASE WHEN KID IN ('undefined','') THEN '0' ELSE KID END KID FROM Bill_MRPConfigRecord WHERE Operator=@operator";

                // A NULL KID does not match IN ('undefined',''), because NULL compares as unknown,
                // so it takes the ELSE branch and comes back as NULL, not '0'.
                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("kid", "0");
                }
                return row;
            }
        }

        /// <summary>
        /// Same pattern as GetMRPStock for the WID column, including the 'undefined' and empty
        /// mapping and the "0" fallback under key wid.
        /// </summary>
        private IHashObject GetMRPWorkShop()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@operator", SessionManager.EID);

                string sql = @"SELECT CASE WHEN WID IN ('undefined','') THEN '0' ELSE WID END WID FROM Bill_MRPConfigRecord WHERE Operator=@operator";

                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("wid", "0");
                }
                return row;
            }
        }

        /// <summary>
        /// Same pattern for SubcontractBID. The SQL aliases the column to lower-case
        /// subcontractbid, the same name the fallback row uses.
        /// </summary>
        private IHashObject GetMRPSubcontract()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@operator", SessionManager.EID);

                string sql = @"SELECT CASE WHEN SubcontractBID IN ('undefined','') THEN '0' ELSE SubcontractBID END subcontractbid FROM Bill_MRPConfigRecord WHERE Operator=@operator";

                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("subcontractbid", "0");
                }
                return row;
            }
        }

        /// <summary>
        /// With no saved plan, a constant row of zeros is returned, so IfSameCombine and
        /// CombineRule are always present.
        /// </summary>
        private IHashObject GetMRPCombine()
        {
            // The parameter is the page's BillNumberId, so these flags belong to the plan, not to
            // the operator. An id with no Bill_MRPIndex row leads to the constant query below.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@BillNumberID", pageParams.BillNumberId);

                string sql = @"SELECT IfSameCombine,CombineRule FROM Bill_MRPIndex WHERE  BillNumberID=@BillNumberID";

                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    // This query does not use the parameter passed with it.
                    row = db.SelectFirstRow("SELECT 0 IfSameCombine,0 CombineRule ",dynamicParameters);
                }
                // The second query returns the columns IfSameCombine and CombineRule, both 0, so
                // the caller gets the same column names as from a real plan row.
                return row;
            }
        }

        /// <summary>
        /// Per-plan material-item flag. With no matching plan it returns ifusematerialitem 0. On a
        /// new page this key can therefore differ from IfUserFreeCustom, which Initialize takes
        /// from the user configuration.
        /// </summary>
        private IHashObject GetUseMaterialItem()
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters dynamicParameters = new SqlDbParameters();
                dynamicParameters.Add("@BillNumberID", pageParams.BillNumberId);

                string sql = @"SELECT ifusematerialitem FROM Bill_MRPIndex WHERE  BillNumberID=@BillNumberID";

                var row = db.SelectFirstRow(sql, dynamicParameters);
                if (row == null || row.Count == 0)
                {
                    row = new HashObject();
                    row.Add("ifusematerialitem", 0);
                }
                return row;
            }
        }

        [WebMethod]
        public MRPIndexEntity RefreshMRP(long billnumberid)
        {
            // Loading goes through the self-made bill manager, the same service MRPSave uses to
            // save, so load and save share one mapping for MRPIndexEntity.
            ISelfMadeBillManager manager = Resolve<ISelfMadeBillManager>();
            // The bill number and the MRP bill type go into the input DTO, and the mapper is given
            // the bill type again as its own argument.
            DefaultLoadBillObjectMapper<LoadBillInputDto> objMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto() { BillNumberID = billnumberid, BillType = BillTypes }, BillTypes);
            // The manager's entity is returned without changes. Initialize reads
            // MRPConfig.ExpandLevel, AdjustBill and IfUseMaterialItem from it, so the load must
            // fill those members.
            return manager.LoadBill<MRPIndexEntity, LoadBillInputDto>(objMapper);
        }

        /// <summary>
        /// 商品引用数据
        /// </summary>
        /// <param name="inSearchPType"></param>
        /// <returns></returns>
        [WebMethod]
        public List<OutSearchPTypeDto> GetPTypeDetailsAfterChoose(InSearchPTypeDto inSearchPType)
        {
            // The result is the helper's list, unchanged.
            return billUISearchUtils.GetPTypeDetailsAfterChoose(inSearchPType);
        }

        /// <summary>
        /// MRP计算
        /// </summary>
        /// <param name="configInput"></param>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput MRPCostingCompute(MRPCostingConfig configInput, List<MRPComputeBillEntity> bills)
        {
            // Tax rate, discount value and grid type come from the user's server-side settings and
            // replace whatever the client sent. This makes Compute use the same column layout that
            // Initialize exposed.
            configInput.DefaultTaxRate = UserConfigSetting.Alltaxrate;
            // ZekouValue, like the tax rate, comes from the user's settings, so a discount value
            // the client put in configInput is discarded before Compute sees it.
            configInput.ZekouValue = UserConfigSetting.ZekouValue;
            configInput.Gridtype = UserConfigSetting.Gridtype;

            // A single static lock makes compute and recompute run one at a time across all users
            // and sessions of this page type in the process. Any call that is slow inside Compute
            // holds up every other user.
            lock (__locker)
            {
                // The compute service is resolved inside the lock on each call, and its
                // ResultOutput is returned unchanged. If Compute throws, the lock statement still
                // releases __locker, so later calls are not blocked.
                return IocInstance.Resolve<IMRPCostingCompute>().Compute(configInput, bills);
            }
        }

        /// <summary>
        /// 重新计算
        /// </summary>
        /// <param name="configInput"></param>
        /// <param name="bills"></param>
        /// <returns></returns>
        [WebMethod]
        public ResultOutput MRPCostingReCompute(MRPCostingConfig configInput, List<AdjustBOMEntity> bills)
        {
            // ReCompute shares the lock with Compute, so a recompute can never overlap a first
            // computation. Unlike Compute, it does not replace any config fields with the user
            // settings.
            lock (__locker)
            {
                // ReCompute takes AdjustBOMEntity rows, not the MRPComputeBillEntity source rows
                // that Compute takes. The configInput fields reach it exactly as the client sent
                // them.
                return IocInstance.Resolve<IMRPCostingCompute>().ReCompute(configInput, bills);
            }
        }
        
        [WebMethod]
        public BillResultOutput MRPSave(MRPIndexEntity dto)
        {
            // Saving is refused only when validation returns MsgType.Error, which happens when a
            // source forecast bill no longer exists.
            BillResultOutput resultOutput = DoValidateUpBill(dto.ComputeBill);
            // DoValidateUpBill sets Type to WithError when at least one source forecast row is
            // missing. In that case its result, with the list of missing codes, goes back to the
            // page and nothing is saved.
            if (resultOutput.Result.Type == MsgType.WithError)
            {
                return resultOutput;
            }
            // The manager is resolved only after the source check passed. DoValidateUpBill has
            // already disposed its own context by this point.
            ISelfMadeBillManager manager = Resolve<ISelfMadeBillManager>();
            DefaultBillObjectMapper<MRPIndexEntity> objMapper = new DefaultBillObjectMapper<MRPIndexEntity>(dto, BillTypes);
            // The manager's save result is returned unchanged.
            return manager.Save<MRPIndexEntity>(objMapper);
        }

        /// <summary>
        /// 删除树节点后重新生成顶层节点数据
        /// </summary>
        /// <param name="adjustbills"></param>
        /// <returns></returns>
        [WebMethod]
        public object DeleteTreeMaterial(List<MRPAdjustBOMEntity> adjustbills)
        {
            // Unlike GetData, this method does not rebuild Name or look up HasReplace, so each
            // root keeps the text it arrived with and no database query runs. Roots are sorted by
            // DetailID here, while GetData keeps them in input order.
            List<MRPAdjustBOMEntity> result = new List<MRPAdjustBOMEntity>();
            // After a delete, only the level 0 rows are rebuilt, ordered by DetailID. Children are
            // dropped from the returned tree data.
            foreach (MRPAdjustBOMEntity entity in adjustbills.Where(i => i.Level == 0).OrderBy(i => i.DetailID).ToList())
            {
                // MRPAdjustBOMEntity is a class, since GetData assigns to members of its foreach
                // variable, so the rows are added by reference and the caller's objects go into
                // the tree data.
                result.Add(entity);
            };

            // Because only level 0 rows are passed, the returned tree has roots only. Every child
            // row from the input is left out of the node data.
            return TreeView.GetNodeScriptData(new DbTreeDataSource(result.ToDataTable(), "Name", "DetailID", "ParDetailID", 0));
        }

        [WebMethod]
        public object GetTreeData(int level, List<MRPAdjustBOMEntity> adjustbills)
        {
            // The level is used as given. Unlike Initialize, a level of 0 is not turned into 20,
            // so GetTreeData(0, ...) returns only the roots: GetChild is called with level 1, and
            // 1 <= 0 is false, so it adds nothing.
            return TreeView.GetNodeScriptData(GetData(level, adjustbills));
        }

        /// <summary>
        /// Builds the tree from the flat list. Level 0 rows are roots, and children are attached by
        /// ParDetailID one level at a time, down to the given depth. Rows at a level that does not
        /// equal their parent's level + 1 never appear.
        /// </summary>
        private DbTreeDataSource GetData(int level, List<MRPAdjustBOMEntity> adjustbills)
        {
            // Entities are changed in place: Name and HasReplace are set on the caller's objects,
            // so the caller's list carries the new text after this returns.
            List<MRPAdjustBOMEntity> result = new List<MRPAdjustBOMEntity>();
            // Roots keep their input order. Each root is added and then its whole subtree.
            // Example: roots A (DetailID 1) and B (DetailID 5), with child C under A, give A, C,
            // B.
            foreach (MRPAdjustBOMEntity entity in adjustbills.Where(i => i.Level == 0).ToList())
            {
                // The node text shows gross (Qty) and net (RequireQty) quantities. Root nodes omit
                // the loss rate that child nodes show.
                entity.Name = entity.FullName + " （毛：" + entity.Qty.ToQtyDisplay() + "、净：" + entity.RequireQty.ToQtyDisplay() + "）";
                // This runs one database query per node, so large trees make one round trip for
                // each row.
                entity.HasReplace = GetTreeNodeHasReplace(entity.PID);
                result.Add(entity);
                // The root's DetailID becomes the parent key that GetChild matches at level 1.
                int pardetailid = entity.DetailID;
                GetChild(level, 1, pardetailid, adjustbills,ref result);
            };
            // With an empty input list no roots are found, and a tree source over an empty table
            // is returned.
            return new DbTreeDataSource(result.ToDataTable(), "Name", "DetailID", "ParDetailID", 0);
        }

        /// <summary>
        /// The ref is not needed, because the list is only appended to, but every recursive call
        /// adds to the same list. The result is depth-first: each parent is followed straight away
        /// by its subtree.
        /// </summary>
        private void GetChild(int configlevel, int level,int pardetailid,List<MRPAdjustBOMEntity> adjustbills,ref List<MRPAdjustBOMEntity> result)
        {
            // configlevel is the depth limit and level is the depth being collected. Once level
            // passes the limit, the call adds nothing. Example: GetChild(2, 3, ...) returns at
            // once.
            if (level <= configlevel)
            {
                // Each call scans the whole flat list for rows with this parent and exactly this
                // level. The cost grows with the list size times the number of nodes visited.
                // ToList fixes the matches before recursion adds to result.
                foreach (MRPAdjustBOMEntity entity in adjustbills.Where(j => j.ParDetailID == pardetailid && j.Level == level).ToList())
                {
                    // Child text adds the loss rate from ToPercentageDisplay with a literal %
                    // after it. Roots built in GetData have no loss-rate part.
                    entity.Name = entity.FullName + " （毛：" + entity.Qty.ToQtyDisplay() + "、净：" + entity.RequireQty.ToQtyDisplay() + "、损耗率："+entity.LossRate.ToPercentageDisplay()+"%）";
                    entity.HasReplace = GetTreeNodeHasReplace(entity.PID);
                    // The child is added before its own children are searched, so it comes right
                    // before its descendants in result.
                    result.Add(entity);
                    // Recursion stops once a node reaches the configured level. Example: with
                    // level 2, nodes at levels 1 and 2 are added, and level 3 is never read.
                    if (entity.Level < configlevel)
                    {
                        // The filter above matched Level == level, so entity.Level + 1 equals
                        // level + 1 here, one step deeper.
                        GetChild(configlevel, entity.Level + 1, entity.DetailID, adjustbills, ref result);
                    }
                }
            }
        }

        /// <summary>
        /// 树节点替换物料类型
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        [WebMethod]
        public bool GetTreeNodeHasReplace(int pid)
        {
            // Also exposed as a web method. GetData and GetChild call it once per node, each call
            // on a new context.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // A node counts as having a substitute only when some enabled detail row belongs
                // to a substitute index whose OriginalPid is this item.
                IHashObject count = db.SelectFirstRow(@"SELECT COUNT(*) as count FROM dbo.Bas_SubstituteMaterialsDetail A
JOIN dbo.Bas_SubstituteMaterialsIndex B ON A.RefID=B.RefID AND B.OriginalPid=@PID AND A.IsEnable=1", new { PID = pid });
                // A null row and a count of 0 both give false. Any positive count of enabled
                // substitute rows gives true.
                if (count != null && count.GetValue<int>("count", 0) > 0)
                {
                    return true;
                }
            }
            return false;
        }
        
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The bill type is passed through unchanged, and the selector service's URL is
            // returned.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public IHashObjectList BatchGetPtypeUnit(string pids,int chooseunit,int pricetype)
        {
            // pids is one comma-separated string that f_SplitWithShowOrder splits inside the
            // database, and rows come back ordered by its ShowOrder. The inner joins drop a PID
            // with no Bas_PType_Price row for the chosen unit. Type 21 wraps ReferCostPrice in
            // ISNULL, so a missing reference cost gives 0 in MPrice and Price. The other types
            // give NULL when the stored price is NULL.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string uidfilter = string.Empty;
                // chooseunit selects the unit row: 0 is the base unit, 1 the purchase unit, 2 the
                // stock unit, 3 the sale unit. The filter is pasted into the WHERE clause, so it
                // must remain a fixed string chosen here, never client text.
                if (chooseunit == 0)
                {
                    uidfilter = "  a.IsBaseUnitID=1 ";
                }
                else if (chooseunit == 1)
                {
                    uidfilter = "  a.UID=b.BuyUnitID ";
                }
                else if (chooseunit == 2)
                {
                    uidfilter = "  a.UID=b.StockUnitID ";
                }
                else if (chooseunit == 3)
                {
                    uidfilter = "  a.UID=b.SaleUnitID ";
                }
                // MPrice is the price of the chosen unit. Price converts it to a per-base-unit
                // price by dividing by UnitRate. A rate of 0 or 1 returns the price unchanged,
                // which also prevents division by zero. Example: a box of 12 at 24.00 gives Price
                // 2.00.
                string sql = @"SELECT a.PID, a.UnitRate MUnitRate,a.UID MUID,a.RateType,c.FullName MUnit,a.MinBuyQty,
CASE 
WHEN @PriceType=1 THEN a.PreBuyPrice1
WHEN @PriceType=2 THEN a.PreBuyPrice2
WHEN @PriceType=3 THEN a.PreBuyPrice3
WHEN @PriceType=4 THEN a.PreBuyPrice4
WHEN @PriceType=5 THEN a.PreBuyPrice5
WHEN @PriceType=6 THEN a.TopBuyPrice
WHEN @PriceType=21 THEN  ISNULL(a.ReferCostPrice,0)
WHEN @PriceType=22 THEN  a.RecAmgSTypeBuyPrice
ELSE NULL
END AS MPrice,
CASE WHEN a.UnitRate IN (0,1)
THEN
    CASE
	WHEN @PriceType=1 THEN a.PreBuyPrice1
	WHEN @PriceType=2 THEN a.PreBuyPrice2
	WHEN @PriceType=3 THEN a.PreBuyPrice3
	WHEN @PriceType=4 THEN a.PreBuyPrice4
	WHEN @PriceType=5 THEN a.PreBuyPrice5
	WHEN @PriceType=6 THEN a.TopBuyPrice
	WHEN @PriceType=21 THEN ISNULL(a.ReferCostPrice,0)
    WHEN @PriceType=22 THEN a.RecAmgSTypeBuyPrice
    ELSE NULL
    END
ELSE
    CASE
		WHEN @PriceType=1 THEN DBO.F_RoundPrice(a.PreBuyPrice1/a.UnitRate)
		WHEN @PriceType=2 THEN DBO.F_RoundPrice(a.PreBuyPrice2/a.UnitRate)
		WHEN @PriceType=3 THEN DBO.F_RoundPrice(a.PreBuyPrice3/a.UnitRate)
		WHEN @PriceType=4 THEN DBO.F_RoundPrice(a.PreBuyPrice4/a.UnitRate)
		WHEN @PriceType=5 THEN DBO.F_RoundPrice(a.PreBuyPrice5/a.UnitRate)
		WHEN @PriceType=6 THEN DBO.F_RoundPrice(a.TopBuyPrice/a.UnitRate)
		WHEN @PriceType=21 THEN  ISNULL(DBO.F_RoundPrice(a.ReferCostPrice/a.UnitRate),0)
        WHEN @PriceType=22 THEN  DBO.F_RoundPrice(a.RecAmgSTypeBuyPrice/a.UnitRate)
        ELSE NULL
	    END
END Price  
FROM 
dbo.Bas_PType_Price a
INNER JOIN Bas_PType b
ON a.PID=b.PID
INNER JOIN Bas_PType_Unit c
ON a.UID=c.UID
INNER JOIN
(
    SELECT pp.a PID,pp.ShowOrder
    FROM dbo.f_SplitWithShowOrder(@pids,',') pp
) info
ON a.PID=info.PID 

WHERE " + uidfilter + @" ORDER BY info.ShowOrder ";

                // An unknown pricetype makes both MPrice and Price NULL, and the row is still
                // returned.
                var rows = db.Select(sql, new { pids = pids, PriceType=pricetype });
                // A null result from Select falls through to the empty list below, so callers
                // never get null.
                if (rows!=null)
                {
                    return rows;
                }
            }

            // Reached only when Select returned null. The using block has already disposed the
            // context.
            return new HashObjectList();
        }

        [WebMethod]
        public IHashObjectList BatchGetPtypePrice(string pids,int pricetype,int chooseunit)
        {
            // Takes pricetype before chooseunit but builds the same unit filter, joins and
            // ordering as BatchGetPtypeUnit, so a change to one query has to be made in the other.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                string uidfilter = string.Empty;
                if (chooseunit == 0)
                {
                    uidfilter = "  a.IsBaseUnitID=1 ";
                }
                else if (chooseunit == 1)
                {
                    uidfilter = "  a.UID=b.BuyUnitID ";
                }
                else if (chooseunit == 2)
                {
                    uidfilter = "  a.UID=b.StockUnitID ";
                }
                else if (chooseunit == 3)
                {
                    uidfilter = "  a.UID=b.SaleUnitID ";
                }
                // This is the same query as BatchGetPtypeUnit with MPrice placed first. Its
                // parameter order differs, with pricetype before chooseunit.
                string sql = @"SELECT a.PID, CASE 
WHEN @PriceType=1 THEN a.PreBuyPrice1
WHEN @PriceType=2 THEN a.PreBuyPrice2
WHEN @PriceType=3 THEN a.PreBuyPrice3
WHEN @PriceType=4 THEN a.PreBuyPrice4
WHEN @PriceType=5 THEN a.PreBuyPrice5
WHEN @PriceType=6 THEN a.TopBuyPrice
WHEN @PriceType=21 THEN ISNULL(a.ReferCostPrice,0)
WHEN @PriceType=22 THEN a.RecAmgSTypeBuyPrice
END AS MPrice,a.UnitRate MUnitRate,a.UID MUID,a.RateType,c.FullName MUnit,a.MinBuyQty,
CASE WHEN a.UnitRate IN (0,1)
THEN
    CASE
	WHEN @PriceType=1 THEN a.PreBuyPrice1
	WHEN @PriceType=2 THEN a.PreBuyPrice2
	WHEN @PriceType=3 THEN a.PreBuyPrice3
	WHEN @PriceType=4 THEN a.PreBuyPrice4
	WHEN @PriceType=5 THEN a.PreBuyPrice5
	WHEN @PriceType=6 THEN a.TopBuyPrice
	WHEN @PriceType=21 THEN ISNULL(a.ReferCostPrice,0)
    WHEN @PriceType=22 THEN a.RecAmgSTypeBuyPrice
    END
ELSE
        CASE
		WHEN @PriceType=1 THEN DBO.F_RoundPrice(a.PreBuyPrice1/a.UnitRate)
		WHEN @PriceType=2 THEN DBO.F_RoundPrice(a.PreBuyPrice2/a.UnitRate)
		WHEN @PriceType=3 THEN DBO.F_RoundPrice(a.PreBuyPrice3/a.UnitRate)
		WHEN @PriceType=4 THEN DBO.F_RoundPrice(a.PreBuyPrice4/a.UnitRate)
		WHEN @PriceType=5 THEN DBO.F_RoundPrice(a.PreBuyPrice5/a.UnitRate)
		WHEN @PriceType=6 THEN DBO.F_RoundPrice(a.TopBuyPrice/a.UnitRate)
		WHEN @PriceType=21 THEN ISNULL(DBO.F_RoundPrice(a.ReferCostPrice/a.UnitRate),0)
        WHEN @PriceType=22 THEN DBO.F_RoundPrice(a.RecAmgSTypeBuyPrice/a.UnitRate)
	    END
END Price 
FROM dbo.Bas_PType_Price a
INNER JOIN Bas_PType b
ON a.PID=b.PID
INNER JOIN Bas_PType_Unit c
ON a.UID=c.UID
INNER JOIN
(
    SELECT pp.a PID,pp.ShowOrder
    FROM dbo.f_SplitWithShowOrder(@pids,',') pp
) info
ON a.PID=info.PID 
WHERE " + uidfilter + @" ORDER BY info.ShowOrder ";

                var rows = db.Select(sql, new { pids = pids, PriceType= pricetype });
                // As in BatchGetPtypeUnit, a null result becomes an empty list at the end of the
                // method.
                if (rows != null)
                {
                    return rows;
                }
            }

            return new HashObjectList();
        }

        /// <summary>
        /// 批量获取商品的跟踪价格
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetPtypeTrackPrice(string pids, string uids, string bids)
        {
            // BuyBtypeFlag from PriceTrackSetting is passed as @btypeflag, and a tracked price
            // matches only when its stored BTypeFlag equals it.
            int btypeflag = PriceTrackSetting.BuyBtypeFlag;
            // The LEFT JOIN keeps a row for every pid, uid and bid triple, even one with no
            // tracked price. Example: an untracked triple returns isTracked 0, Price 0, Discount
            // 1, DiscountPrice 0, Tax 0 and TaxPrice 0. isTracked depends only on whether Price is
            // NULL. Only ShowOrder values present in all three splits produce rows.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // The three lists are paired by position through ShowOrder, so pids, uids and bids
                // must have the same length. Example: "1,2", "5,6", "9,9" give pairs (1,5,9) and
                // (2,6,9). Currency (CID) is fixed at 1.
                var rows = db.Select(@"
                    SELECT info.PID,info.UID,info.CID,Info.BID,CASE WHEN a.Price IS NULL THEN 0 ELSE 1 END isTracked,
                    ISNULL(a.Price,0) Price,ISNULL(a.Discount,1) Discount,ISNULL(a.DiscountPrice,0) DiscountPrice,
                    ISNULL(a.Tax,0) Tax,ISNULL(a.TaxPrice,0) TaxPrice
                    FROM 
                    (
                        SELECT pp.a PID,uu.a UID,1 CID,vv.a BID,pp.ShowOrder
                        FROM dbo.f_SplitWithShowOrder(@pids,',') pp
                        INNER JOIN dbo.f_SplitWithShowOrder(@uids,',') uu
                        ON pp.ShowOrder=uu.ShowOrder
                        INNER JOIN dbo.f_SplitWithShowOrder(@bids,',') vv
                        ON pp.ShowOrder=vv.ShowOrder
                    ) info
                    LEFT JOIN Bas_PriceTrack_All_Buy a
                    ON info.PID=a.PID AND info.UID=a.UID AND info.BID=a.BID AND info.CID=a.CID
                    AND a.BTypeFlag=@btypeflag
                    ORDER BY info.ShowOrder
                    

                ", new { pids = pids, uids = uids, bids = bids,btypeflag= btypeflag });
                if (rows != null)
                {
                    return rows;
                }
            }

            return new HashObjectList();
        }

        /// <summary>
        /// 商品在不同的单位不同的价格类型下的价格
        /// </summary>
        /// <param name="pids">商品id</param>
        /// <param name="uids">单位id</param>
        /// <param name="pricetype">价格类型 1~5、6、21、22</param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetPtypePrice(string pids, int pricetype, string uids)
        {
            // The join needs a price row for exactly the paired PID and UID, so a pair with no
            // Bas_PType_Price row is left out, not returned with NULLs. The CASE expressions are
            // the same as in BatchGetPtypePrice, with ISNULL only for type 21.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Unlike the batch methods, the unit here is given per item, paired by position
                // with pids. No unit-type filter applies.
                var rows = db.Select(@"SELECT a.PID, CASE 
WHEN @PriceType=1 THEN a.PreBuyPrice1
WHEN @PriceType=2 THEN a.PreBuyPrice2
WHEN @PriceType=3 THEN a.PreBuyPrice3
WHEN @PriceType=4 THEN a.PreBuyPrice4
WHEN @PriceType=5 THEN a.PreBuyPrice5
WHEN @PriceType=6 THEN a.TopBuyPrice
WHEN @PriceType=21 THEN ISNULL(a.ReferCostPrice,0)
WHEN @PriceType=22 THEN a.RecAmgSTypeBuyPrice
END AS MPrice,a.UnitRate MUnitRate,a.UID MUID,a.RateType,c.FullName MUnit,a.MinBuyQty,
CASE WHEN a.UnitRate IN (0,1)
THEN
	CASE 
	WHEN @PriceType=1 THEN a.PreBuyPrice1
	WHEN @PriceType=2 THEN a.PreBuyPrice2
	WHEN @PriceType=3 THEN a.PreBuyPrice3
	WHEN @PriceType=4 THEN a.PreBuyPrice4
	WHEN @PriceType=5 THEN a.PreBuyPrice5
	WHEN @PriceType=6 THEN a.TopBuyPrice
	WHEN @PriceType=21 THEN ISNULL(a.ReferCostPrice,0)
    WHEN @PriceType=22 THEN a.RecAmgSTypeBuyPrice
	END 
ELSE
		CASE 
		WHEN @PriceType=1 THEN DBO.F_RoundPrice(a.PreBuyPrice1/a.UnitRate)
		WHEN @PriceType=2 THEN DBO.F_RoundPrice(a.PreBuyPrice2/a.UnitRate)
		WHEN @PriceType=3 THEN DBO.F_RoundPrice(a.PreBuyPrice3/a.UnitRate)
		WHEN @PriceType=4 THEN DBO.F_RoundPrice(a.PreBuyPrice4/a.UnitRate)
		WHEN @PriceType=5 THEN DBO.F_RoundPrice(a.PreBuyPrice5/a.UnitRate)
		WHEN @PriceType=6 THEN DBO.F_RoundPrice(a.TopBuyPrice/a.UnitRate)
		WHEN @PriceType=21 THEN  ISNULL(DBO.F_RoundPrice(a.ReferCostPrice/a.UnitRate),0)
        WHEN @PriceType=22 THEN  DBO.F_RoundPrice(a.RecAmgSTypeBuyPrice/a.UnitRate)
		END
END	Price 
FROM dbo.Bas_PType_Price a
INNER JOIN Bas_PType b
ON a.PID=b.PID
INNER JOIN Bas_PType_Unit c
ON a.UID=c.UID
INNER JOIN
(
    SELECT pp.a PID,uu.a UID,pp.ShowOrder
    FROM dbo.f_SplitWithShowOrder(@pids,',') pp
    INNER JOIN dbo.f_SplitWithShowOrder(@uids,',') uu
    ON pp.ShowOrder=uu.ShowOrder
) info
ON a.PID=info.PID AND a.UID=info.UID
ORDER BY info.ShowOrder

", new { PriceType = pricetype, pids = pids, uids = uids });
                if (rows != null)
                {
                    return rows;
                }
            }
            // A null result from Select gives an empty list here too.
            return new HashObjectList();
        }

        /// <summary>
        /// Generates purchase orders from the selected MRP purchase rows. Validation runs on the
        /// same context but before any transaction begins. After that, any exception inside the try
        /// is logged, rolled back if a transaction is open, and returned as an Error result instead
        /// of being thrown.
        /// </summary>
        [WebMethod]
        public BillBatchHandleResult GenBuyOrderBills(long mrpbillnumberid, string generatetype, int pricesource, List<MRPBuyEntity> dto, int hidezero, int buyadvisedate, int isCombineGenerated, int combinetype)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Type 3 selects the item, stop-purchase, supplier and warehouse checks. The first
                // failing row's result goes back to the page unchanged, and the procedure is not
                // run.
                BillBatchHandleResult resultOut = DoValidateBill(db, mrpbillnumberid, 3, dto);
                if (resultOut.State == BillHandleState.Error)
                {
                    return resultOut;
                }

                // Everything from building the table to the commit is inside this try, so a
                // failure at any of these steps ends in the catch below.
                try
                {
                    // The column names and their order must match what
                    // GP_MRP_Generate_BuyOrderBill expects in @buybill. The same list is used by
                    // the purchase receipt and purchase request methods, so a change here must be
                    // made in all three.
                    string[] array = new string[] {"ItemID", "PID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "RequireMQty", "UID", "Qty", "MQty",
                    "MUID","MUnitMsg","MUnitRate","Tax","Discount","Price","NPrice","MPrice","NMPrice","Total","NTotal","DiscountPrice","MDiscountPrice",
                    "DiscountTotal","NDiscountPrice","NMDiscountPrice","NDiscountTotal","TaxPrice","MTaxPrice","TaxTotal","NTaxPrice","NMTaxPrice",
                    "NTaxTotal","TaxMoney","NTaxMoney","PriceSource",
                    "CID", "RequireDate", "StartDate", "BID", "KID", "ReachQty", "IsAdjust", "BOMID","FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level",
                    "ParDetailID", "DetailID","Remarks","ShowOrder"};
                    // DataTable.Columns.Add with only a name creates string columns, so every
                    // value assigned below is stored in the row as a string.
                    DataTable table = new DataTable();
                    foreach (string c in array)
                    {
                        table.Columns.Add(c);
                    }
                    // With an empty dto list the per-row checks do nothing, and the procedure is
                    // still called with an empty table.
                    foreach (MRPBuyEntity c in dto)
                    {
                        // NewRow gives a row with this table's schema. The row becomes part of the
                        // table only at Rows.Add at the end of the loop body.
                        DataRow row = table.NewRow();
                        // A row with no secondary unit (MUID 0) falls back to the base unit at a
                        // rate of 1. Example: Unit "kg" gives MUnitMsg "1kg=1kg" and MQty = Qty.
                        // This mutates the caller's entity as well as the table row.
                        if (c.MUID == 0)
                        {
                            c.MUID = c.UID;
                            c.MQty = c.Qty;
                            c.MUnitRate = 1;
                            c.MUnitMsg = "1" + c.Unit + "=1" + c.Unit;
                        }
                        row["ItemID"] = c.ItemID;
                        row["PID"] = c.PID;
                        // BOMType is an enum on the entity and is stored by its integer value.
                        row["BOMType"] = (int)c.BOMType;
                        row["AccountQty"] = c.AccountQty;
                        row["WorkShopQty"] = c.WorkShopQty;
                        row["SubcontractQty"] = c.SubcontractQty;
                        row["RequireQty"] = c.RequireQty;
                        row["RequireMQty"] = c.RequireMQty;
                        row["UID"] = c.UID;
                        row["Qty"] = c.Qty;
                        // MQty and MUID are read after the fallback above, so a row that had MUID
                        // 0 sends its base unit and base quantity here.
                        row["MQty"] = c.MQty;
                        row["MUID"] = c.MUID;
                        row["MUnitMsg"] = c.MUnitMsg;
                        // MUnitRate is 1 for every row that went through the fallback.
                        row["MUnitRate"] = c.MUnitRate;
                        // Tax is kept only for grid types 1 and 4, and discount only for types 2
                        // and 4. Other layouts send tax 0 and discount 1, so the procedure
                        // computes no tax and no discount. This matches HasTax and HasDiscount in
                        // Initialize.
                        row["Tax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? c.Tax : 0;
                        row["Discount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4 ? c.Discount : 1;
                        // Null money fields are sent as 0 and a null PriceSource as an empty
                        // string. This is because the columns are untyped DataTable columns that
                        // the stored procedure reads as values.
                        row["Price"] = c.Price == null ? 0 : c.Price;
                        row["NPrice"] = c.NPrice == null ? 0 : c.NPrice;
                        row["MPrice"] = c.MPrice == null ? 0 : c.MPrice;
                        row["NMPrice"] = c.NMPrice == null ? 0 : c.NMPrice;
                        row["Total"] = c.Total == null ? 0 : c.Total;
                        row["NTotal"] = c.NTotal == null ? 0 : c.NTotal;
                        row["DiscountPrice"] = c.DiscountPrice == null ? 0 : c.DiscountPrice;
                        row["MDiscountPrice"] = c.MDiscountPrice == null ? 0 : c.MDiscountPrice;
                        row["DiscountTotal"] = c.DiscountTotal == null ? 0 : c.DiscountTotal;
                        row["NDiscountPrice"] = c.NDiscountPrice == null ? 0 : c.NDiscountPrice;
                        row["NMDiscountPrice"] = c.NMDiscountPrice == null ? 0 : c.NMDiscountPrice;
                        row["NDiscountTotal"] = c.NDiscountTotal == null ? 0 : c.NDiscountTotal;
                        row["TaxPrice"] = c.TaxPrice == null ? 0 : c.TaxPrice;
                        row["MTaxPrice"] = c.MTaxPrice == null ? 0 : c.MTaxPrice;
                        row["TaxTotal"] = c.TaxTotal == null ? 0 : c.TaxTotal;
                        row["NTaxPrice"] = c.NTaxPrice == null ? 0 : c.NTaxPrice;
                        row["NMTaxPrice"] = c.NMTaxPrice == null ? 0 : c.NMTaxPrice;
                        row["NTaxTotal"] = c.NTaxTotal == null ? 0 : c.NTaxTotal;
                        row["TaxMoney"] = c.TaxMoney == null ? 0 : c.TaxMoney;
                        row["NTaxMoney"] = c.NTaxMoney == null ? 0 : c.NTaxMoney;
                        row["PriceSource"] = c.PriceSource == null ? string.Empty : c.PriceSource;
                        row["CID"] = c.CID;
                        row["RequireDate"] = c.RequireDate;
                        row["StartDate"] = c.StartDate;
                        row["BID"] = c.BID;
                        row["KID"] = c.KID;
                        // ReachQty always starts at 0 for newly generated bills.
                        row["ReachQty"] = 0;
                        row["IsAdjust"] = c.IsAdjust;
                        row["BOMID"] = c.BOMID;
                        row["FromBillNumberId"] = c.FromBillnumberID;
                        row["FromBillType"] = c.FromBillType;
                        row["FromBillID"] = c.FromBillID;
                        // ID, Level, ParDetailID and DetailID travel with each row. DetailID and
                        // ParDetailID are the same pair that GetData uses to link children to
                        // parents.
                        row["ID"] = c.ID;
                        row["Level"] = c.Level;
                        row["ParDetailID"] = c.ParDetailID;
                        row["DetailID"] = c.DetailID;
                        row["Remarks"] = c.Remarks;
                        // ShowOrder is sent only by the three purchase methods. The self-made and
                        // subcontract tables have no such column.
                        row["ShowOrder"] = c.ShowOrder;
                        table.Rows.Add(row);
                    }
                    // A transaction is opened only if the context does not already have one.
                    // Commit and rollback are likewise guarded by HasBeginTransaction.
                    if (!db.HasBeginTransaction())
                    {
                        // The transaction starts only after the table is built, so an error while
                        // filling rows happens before BeginTransaction. The guarded rollback in
                        // the catch then finds nothing to undo.
                        db.BeginTransaction();
                    }

                    string returnvalue = string.Empty;
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    // @operator is the session's EID, the same value that keys the per-user
                    // settings.
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@mrpbillnumberid", mrpbillnumberid);
                    dynamicParameters.Add("@generatetype", generatetype);
                    // Each generate method passes its own ImportTypeEnum value. This one passes
                    // MRPGenBuyOrderBill.
                    dynamicParameters.Add("@importtype", ImportTypeEnum.MRPGenBuyOrderBill);
                    dynamicParameters.Add("@pricesource", pricesource);
                    // The whole DataTable goes as one parameter named @buybill. The purchase
                    // receipt and request methods use the same name for their procedures.
                    dynamicParameters.Add("@buybill", table);
                    // hidezero, buyadvisedate and the two combine values go to the procedure
                    // unchanged. This method does not read them.
                    dynamicParameters.Add("@hidezero", hidezero);
                    dynamicParameters.Add("@buyadvisedate", buyadvisedate);
                    dynamicParameters.Add("@IsCombineGenerated", isCombineGenerated);
                    dynamicParameters.Add("@CombineType", combinetype);
                    // Declared as an output string with an empty starting value. The procedure's
                    // value is read back with Get after Execute.
                    dynamicParameters.Add("@returnvalue", string.Empty, DbType.String, ParameterDirection.Output);

                    // The procedure returns the generated bill codes as a comma-separated string
                    // in @returnvalue. The message counts them by splitting on commas. Example:
                    // "A,B" gives 2 bills, listed one per line. An empty string still counts as 1.
                    db.Execute("GP_MRP_Generate_BuyOrderBill", dynamicParameters, db.Transaction, null, CommandType.StoredProcedure);
                    returnvalue = dynamicParameters.Get<string>("@returnvalue");
                    // The return string is split twice, once for the count and once to list the
                    // codes line by line. BillNumberid stays an empty list, so the generated bills
                    // are reported only as codes in Message and MetaData.
                    BillBatchHandleResult result = new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "成功下达" + returnvalue.Split(',').Count() + "张采购订单。\r\n" + string.Join("\r\n", returnvalue.Split(',')),
                        State = BillHandleState.Success,
                        MetaData = returnvalue
                    };
                    // The state was just set to OK, so this branch always commits. The rollback
                    // below is reached only through the catch block.
                    if (result.State == BillHandleState.Success)
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }
                    }
                    else
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }
                    }
                    // Returned only after the commit above has run.
                    return result;
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. The returned log id lets the user's
                    // error text be traced back to that log entry.
                    string logid = Logger.Error(ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        // The rollback is guarded, so an exception thrown before BeginTransaction,
                        // such as while filling the table, does not try to roll back a transaction
                        // that was never begun.
                        db.Rollback();
                    }
                    // The error is returned, not thrown, so the page gets State Error and a
                    // message ending in the log id.
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "生成采购订单失败，请确认后重试！异常来源：" + logid,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        [WebMethod]
        public BillBatchHandleResult GenBuyBills(long mrpbillnumberid, string generatetype, int pricesource, List<MRPBuyEntity> dto, int hidezero, int buyadvisedate, int isCombineGenerated, int combinetype)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Receipts get the same supplier and warehouse checks as purchase orders, because
                // both pass type 3.
                BillBatchHandleResult resultOut = DoValidateBill(db, mrpbillnumberid, 3, dto);
                if (resultOut.State == BillHandleState.Error)
                {
                    return resultOut;
                }

                try
                {
                    string[] array = new string[] {"ItemID", "PID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "RequireMQty", "UID", "Qty", "MQty",
                    "MUID","MUnitMsg","MUnitRate","Tax","Discount","Price","NPrice","MPrice","NMPrice","Total","NTotal","DiscountPrice","MDiscountPrice",
                    "DiscountTotal","NDiscountPrice","NMDiscountPrice","NDiscountTotal","TaxPrice","MTaxPrice","TaxTotal","NTaxPrice","NMTaxPrice",
                    "NTaxTotal","TaxMoney","NTaxMoney","PriceSource",
                    "CID", "RequireDate", "StartDate", "BID", "KID", "ReachQty", "IsAdjust", "BOMID","FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level",
                    "ParDetailID", "DetailID","Remarks","ShowOrder"};
                    DataTable table = new DataTable();
                    foreach (string c in array)
                    {
                        table.Columns.Add(c);
                    }
                    foreach (MRPBuyEntity c in dto)
                    {
                        DataRow row = table.NewRow();
                        if (c.MUID == 0)
                        {
                            c.MUID = c.UID;
                            c.MQty = c.Qty;
                            c.MUnitRate = 1;
                            c.MUnitMsg = "1" + c.Unit + "=1" + c.Unit;
                        }
                        row["ItemID"] = c.ItemID;
                        row["PID"] = c.PID;
                        row["BOMType"] = (int)c.BOMType;
                        row["AccountQty"] = c.AccountQty;
                        row["WorkShopQty"] = c.WorkShopQty;
                        row["SubcontractQty"] = c.SubcontractQty;
                        row["RequireQty"] = c.RequireQty;
                        row["RequireMQty"] = c.RequireMQty;
                        row["UID"] = c.UID;
                        row["Qty"] = c.Qty;
                        row["MQty"] = c.MQty;
                        row["MUID"] = c.MUID;
                        row["MUnitMsg"] = c.MUnitMsg;
                        row["MUnitRate"] = c.MUnitRate;
                        // Example: with grid type 3, neither condition holds, so the row sends tax
                        // 0 and discount 1 whatever the entity holds.
                        row["Tax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? c.Tax : 0;
                        row["Discount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4 ? c.Discount : 1;
                        row["Price"] = c.Price == null ? 0 : c.Price;
                        row["NPrice"] = c.NPrice == null ? 0 : c.NPrice;
                        row["MPrice"] = c.MPrice == null ? 0 : c.MPrice;
                        row["NMPrice"] = c.NMPrice == null ? 0 : c.NMPrice;
                        row["Total"] = c.Total == null ? 0 : c.Total;
                        row["NTotal"] = c.NTotal == null ? 0 : c.NTotal;
                        row["DiscountPrice"] = c.DiscountPrice == null ? 0 : c.DiscountPrice;
                        row["MDiscountPrice"] = c.MDiscountPrice == null ? 0 : c.MDiscountPrice;
                        row["DiscountTotal"] = c.DiscountTotal == null ? 0 : c.DiscountTotal;
                        row["NDiscountPrice"] = c.NDiscountPrice == null ? 0 : c.NDiscountPrice;
                        row["NMDiscountPrice"] = c.NMDiscountPrice == null ? 0 : c.NMDiscountPrice;
                        row["NDiscountTotal"] = c.NDiscountTotal == null ? 0 : c.NDiscountTotal;
                        row["TaxPrice"] = c.TaxPrice == null ? 0 : c.TaxPrice;
                        row["MTaxPrice"] = c.MTaxPrice == null ? 0 : c.MTaxPrice;
                        row["TaxTotal"] = c.TaxTotal == null ? 0 : c.TaxTotal;
                        row["NTaxPrice"] = c.NTaxPrice == null ? 0 : c.NTaxPrice;
                        row["NMTaxPrice"] = c.NMTaxPrice == null ? 0 : c.NMTaxPrice;
                        row["NTaxTotal"] = c.NTaxTotal == null ? 0 : c.NTaxTotal;
                        row["TaxMoney"] = c.TaxMoney == null ? 0 : c.TaxMoney;
                        row["NTaxMoney"] = c.NTaxMoney == null ? 0 : c.NTaxMoney;
                        row["PriceSource"] = c.PriceSource == null ? string.Empty : c.PriceSource;
                        row["CID"] = c.CID;
                        row["RequireDate"] = c.RequireDate;
                        row["StartDate"] = c.StartDate;
                        row["BID"] = c.BID;
                        row["KID"] = c.KID;
                        row["ReachQty"] = 0;
                        row["IsAdjust"] = c.IsAdjust;
                        row["BOMID"] = c.BOMID;
                        row["FromBillNumberId"] = c.FromBillnumberID;
                        row["FromBillType"] = c.FromBillType;
                        row["FromBillID"] = c.FromBillID;
                        row["ID"] = c.ID;
                        row["Level"] = c.Level;
                        row["ParDetailID"] = c.ParDetailID;
                        row["DetailID"] = c.DetailID;
                        row["Remarks"] = c.Remarks;
                        row["ShowOrder"] = c.ShowOrder;
                        table.Rows.Add(row);
                    }
                    if (!db.HasBeginTransaction())
                    {
                        db.BeginTransaction();
                    }

                    string returnvalue = string.Empty;
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@mrpbillnumberid", mrpbillnumberid);
                    dynamicParameters.Add("@generatetype", generatetype);
                    // MRPGenBuyBill is the import type that sets this call apart from the order
                    // and request methods, which fill the same table.
                    dynamicParameters.Add("@importtype", ImportTypeEnum.MRPGenBuyBill);
                    dynamicParameters.Add("@pricesource", pricesource);
                    dynamicParameters.Add("@buybill", table);
                    dynamicParameters.Add("@hidezero", hidezero);
                    dynamicParameters.Add("@buyadvisedate", buyadvisedate);
                    dynamicParameters.Add("@IsCombineGenerated", isCombineGenerated);
                    dynamicParameters.Add("@CombineType", combinetype);
                    dynamicParameters.Add("@returnvalue", string.Empty, DbType.String, ParameterDirection.Output);

                    // This is the same flow as the purchase order method, but the import type and
                    // procedure produce purchase receipts.
                    db.Execute("GP_MRP_Generate_BuyBill", dynamicParameters, db.Transaction, null, CommandType.StoredProcedure);
                    // Example: a return value of "R1,R2,R3" gives a message reporting 3 receipts,
                    // followed by R1, R2 and R3 on separate lines.
                    returnvalue = dynamicParameters.Get<string>("@returnvalue");
                    BillBatchHandleResult result = new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "成功下达" + returnvalue.Split(',').Count() + "张采购入库单。\r\n" + string.Join("\r\n", returnvalue.Split(',')),
                        State = BillHandleState.Success,
                        MetaData = returnvalue
                    };
                    if (result.State == BillHandleState.Success)
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }
                    }
                    else
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string logid = Logger.Error(ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // On failure the page gets a receipt-specific message with the log id, and no
                    // bill codes.
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "生成采购入库单失败，请确认后重试！异常来源：" + logid,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        /// <summary>
        /// Third copy of the purchase flow, with ImportTypeEnum.MRPGenBuyRequestBill,
        /// GP_MRP_Generate_BuyRequestBill and the request message. The table columns and other
        /// parameters match the order method.
        /// </summary>
        [WebMethod]
        public BillBatchHandleResult GenBuyRequestBills(long mrpbillnumberid, string generatetype, int pricesource, List<MRPBuyEntity> dto, int hidezero, int buyadvisedate, int isCombineGenerated, int combinetype)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Type 4 still refuses rows whose item is deleted or has StopBuy set.
                BillBatchHandleResult resultOut = DoValidateBill(db, mrpbillnumberid, 4, dto);
                if (resultOut.State == BillHandleState.Error)
                {
                    return resultOut;
                }

                try
                {
                    string[] array = new string[] {"ItemID", "PID", "BOMType", "AccountQty", "WorkShopQty", "SubcontractQty", "RequireQty", "RequireMQty", "UID", "Qty", "MQty",
                    "MUID","MUnitMsg","MUnitRate","Tax","Discount","Price","NPrice","MPrice","NMPrice","Total","NTotal","DiscountPrice","MDiscountPrice",
                    "DiscountTotal","NDiscountPrice","NMDiscountPrice","NDiscountTotal","TaxPrice","MTaxPrice","TaxTotal","NTaxPrice","NMTaxPrice",
                    "NTaxTotal","TaxMoney","NTaxMoney","PriceSource",
                    "CID", "RequireDate", "StartDate", "BID", "KID", "ReachQty", "IsAdjust", "BOMID","FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level",
                    "ParDetailID", "DetailID","Remarks","ShowOrder"};
                    DataTable table = new DataTable();
                    foreach (string c in array)
                    {
                        table.Columns.Add(c);
                    }
                    foreach (MRPBuyEntity c in dto)
                    {
                        DataRow row = table.NewRow();
                        if (c.MUID == 0)
                        {
                            c.MUID = c.UID;
                            c.MQty = c.Qty;
                            c.MUnitRate = 1;
                            c.MUnitMsg = "1" + c.Unit + "=1" + c.Unit;
                        }
                        row["ItemID"] = c.ItemID;
                        row["PID"] = c.PID;
                        row["BOMType"] = (int)c.BOMType;
                        row["AccountQty"] = c.AccountQty;
                        row["WorkShopQty"] = c.WorkShopQty;
                        row["SubcontractQty"] = c.SubcontractQty;
                        row["RequireQty"] = c.RequireQty;
                        row["RequireMQty"] = c.RequireMQty;
                        row["UID"] = c.UID;
                        row["Qty"] = c.Qty;
                        row["MQty"] = c.MQty;
                        row["MUID"] = c.MUID;
                        row["MUnitMsg"] = c.MUnitMsg;
                        row["MUnitRate"] = c.MUnitRate;
                        row["Tax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? c.Tax : 0;
                        row["Discount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4 ? c.Discount : 1;
                        row["Price"] = c.Price == null ? 0 : c.Price;
                        row["NPrice"] = c.NPrice == null ? 0 : c.NPrice;
                        row["MPrice"] = c.MPrice == null ? 0 : c.MPrice;
                        row["NMPrice"] = c.NMPrice == null ? 0 : c.NMPrice;
                        row["Total"] = c.Total == null ? 0 : c.Total;
                        row["NTotal"] = c.NTotal == null ? 0 : c.NTotal;
                        row["DiscountPrice"] = c.DiscountPrice == null ? 0 : c.DiscountPrice;
                        row["MDiscountPrice"] = c.MDiscountPrice == null ? 0 : c.MDiscountPrice;
                        row["DiscountTotal"] = c.DiscountTotal == null ? 0 : c.DiscountTotal;
                        row["NDiscountPrice"] = c.NDiscountPrice == null ? 0 : c.NDiscountPrice;
                        row["NMDiscountPrice"] = c.NMDiscountPrice == null ? 0 : c.NMDiscountPrice;
                        row["NDiscountTotal"] = c.NDiscountTotal == null ? 0 : c.NDiscountTotal;
                        row["TaxPrice"] = c.TaxPrice == null ? 0 : c.TaxPrice;
                        row["MTaxPrice"] = c.MTaxPrice == null ? 0 : c.MTaxPrice;
                        row["TaxTotal"] = c.TaxTotal == null ? 0 : c.TaxTotal;
                        row["NTaxPrice"] = c.NTaxPrice == null ? 0 : c.NTaxPrice;
                        row["NMTaxPrice"] = c.NMTaxPrice == null ? 0 : c.NMTaxPrice;
                        row["NTaxTotal"] = c.NTaxTotal == null ? 0 : c.NTaxTotal;
                        row["TaxMoney"] = c.TaxMoney == null ? 0 : c.TaxMoney;
                        row["NTaxMoney"] = c.NTaxMoney == null ? 0 : c.NTaxMoney;
                        row["PriceSource"] = c.PriceSource == null ? string.Empty : c.PriceSource;
                        row["CID"] = c.CID;
                        row["RequireDate"] = c.RequireDate;
                        row["StartDate"] = c.StartDate;
                        row["BID"] = c.BID;
                        row["KID"] = c.KID;
                        row["ReachQty"] = 0;
                        row["IsAdjust"] = c.IsAdjust;
                        row["BOMID"] = c.BOMID;
                        row["FromBillNumberId"] = c.FromBillnumberID;
                        row["FromBillType"] = c.FromBillType;
                        row["FromBillID"] = c.FromBillID;
                        row["ID"] = c.ID;
                        row["Level"] = c.Level;
                        row["ParDetailID"] = c.ParDetailID;
                        row["DetailID"] = c.DetailID;
                        row["Remarks"] = c.Remarks;
                        row["ShowOrder"] = c.ShowOrder;
                        table.Rows.Add(row);
                    }
                    if (!db.HasBeginTransaction())
                    {
                        db.BeginTransaction();
                    }

                    string returnvalue = string.Empty;
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@mrpbillnumberid", mrpbillnumberid);
                    dynamicParameters.Add("@generatetype", generatetype);
                    dynamicParameters.Add("@importtype", ImportTypeEnum.MRPGenBuyRequestBill);
                    dynamicParameters.Add("@pricesource", pricesource);
                    dynamicParameters.Add("@buybill", table);
                    dynamicParameters.Add("@hidezero", hidezero);
                    dynamicParameters.Add("@buyadvisedate", buyadvisedate);
                    dynamicParameters.Add("@IsCombineGenerated", isCombineGenerated);
                    dynamicParameters.Add("@CombineType", combinetype);
                    dynamicParameters.Add("@returnvalue", string.Empty, DbType.String, ParameterDirection.Output);

                    // This is the same flow as the purchase order method, but it produces purchase
                    // requests, and validation uses type 4, which skips the supplier and warehouse
                    // checks.
                    db.Execute("GP_MRP_Generate_BuyRequestBill", dynamicParameters, db.Transaction, null, CommandType.StoredProcedure);
                    returnvalue = dynamicParameters.Get<string>("@returnvalue");
                    // As in the other purchase methods, BillNumberid stays empty, and the codes
                    // are reported only in Message and MetaData.
                    BillBatchHandleResult result = new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "成功下达" + returnvalue.Split(',').Count() + "张请购单。\r\n" + string.Join("\r\n", returnvalue.Split(',')),
                        State = BillHandleState.Success,
                        MetaData = returnvalue
                    };
                    if (result.State == BillHandleState.Success)
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }
                    }
                    else
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string logid = Logger.Error(ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // Like every generate method, a failure here becomes an Error result, not a
                    // thrown exception.
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "生成请购单失败，请确认后重试！异常来源：" + logid,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        [WebMethod]
        public BillBatchHandleResult GenSelfMadeTaskBills(long mrpbillnumberid, string generatetype, List<MRPSelfMadeEntity> dto,int pagecount,int ifaudit)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Type 1 casts dto to List<MRPSelfMadeEntity>, which is the list this method
                // passes.
                BillBatchHandleResult resultOut = DoValidateBill(db, mrpbillnumberid, 1, dto);
                if (resultOut.State == BillHandleState.Error)
                {
                    return resultOut;
                }

                try
                {
                    // The column order must match what GP_MRP_Generate_SelfMadeTaskBill expects in
                    // @selfmadebill. Self-made rows carry the workshop (WID) and no price columns.
                    string[] array = new string[] { "MaterialPID", "ItemID", "UpMaterialPID", "PID", "BOMType", "AccountQty", "RequireQty", "Qty", "RequireDate", "StartDate", "EndDate", "WID", "ReachQty", "IsAdjust", "BOMID", "FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level", "ParDetailID", "DetailID","Remarks" };
                    // The table is built in the same way as the purchase tables: string columns,
                    // and one row per entity in dto order.
                    DataTable table = new DataTable();
                    foreach (string c in array)
                    {
                        table.Columns.Add(c);
                    }
                    foreach (MRPSelfMadeEntity c in dto)
                    {
                        DataRow row = table.NewRow();
                        // MaterialPID and UpMaterialPID travel next to PID. Only MaterialPID is
                        // checked for a disabled item during validation.
                        row["MaterialPID"] = c.MaterialPID;
                        row["ItemID"] = c.ItemID;
                        row["UpMaterialPID"] = c.UpMaterialPID;
                        row["PID"] = c.PID;
                        row["BOMType"] = (int)c.BOMType;
                        row["AccountQty"] = c.AccountQty;
                        row["RequireQty"] = c.RequireQty;
                        row["Qty"] = c.Qty;
                        row["RequireDate"] = c.RequireDate;
                        row["StartDate"] = c.StartDate;
                        row["EndDate"] = c.EndDate;
                        row["WID"] = c.WID;
                        // This table has no unit or money columns, so there is no MUID fallback
                        // and no tax or discount rule here. The entities are not changed.
                        row["ReachQty"] = 0;
                        row["IsAdjust"] = c.IsAdjust;
                        row["BOMID"] = c.BOMID;
                        row["FromBillNumberId"] = c.FromBillnumberID;
                        row["FromBillType"] = c.FromBillType;
                        row["FromBillID"] = c.FromBillID;
                        row["ID"] = c.ID;
                        row["Level"] = c.Level;
                        row["ParDetailID"] = c.ParDetailID;
                        row["DetailID"] = c.DetailID;
                        row["Remarks"] = c.Remarks;
                        table.Rows.Add(row);
                    }
                    if (!db.HasBeginTransaction())
                    {
                        db.BeginTransaction();
                    }

                    string returnvalue = string.Empty;
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@mrpbillnumberid", mrpbillnumberid);
                    dynamicParameters.Add("@generatetype", generatetype);
                    dynamicParameters.Add("@importtype", ImportTypeEnum.MRPGenSelfMadeTaskBill);
                    // @selfmadebill is this procedure's table parameter, separate from @buybill.
                    dynamicParameters.Add("@selfmadebill", table);
                    // pageCount and ifAudit are passed as given by the client. The page defaults
                    // come from the saved per-user setting, or 10 and 1 when there is none.
                    dynamicParameters.Add("@pageCount", pagecount);
                    // pagecount and ifaudit are not range-checked here, and 0 or negative values
                    // reach the procedure as given.
                    dynamicParameters.Add("@ifAudit", ifaudit);
                    dynamicParameters.Add("@returnvalue", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("GP_MRP_Generate_SelfMadeTaskBill", dynamicParameters, db.Transaction, null, CommandType.StoredProcedure);
                    returnvalue = dynamicParameters.Get<string>("@returnvalue");
                    // Built as in the purchase methods, with the message naming production task
                    // bills.
                    BillBatchHandleResult result = new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "成功下达" + returnvalue.Split(',').Count() + "张生产任务单。\r\n" + string.Join("\r\n", returnvalue.Split(',')),
                        State = BillHandleState.Success,
                        MetaData = returnvalue
                    };
                    if (result.State == BillHandleState.Success)
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }
                    }
                    else
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string logid = Logger.Error(ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // The failure message names production task bills and ends with the log id.
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "生成生产任务单失败，请确认后重试！异常来源：" + logid,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        [WebMethod]
        public ResultInfo CheckDiscount(decimal discount)
        {
            // The check runs with the MRP bill type, and the service's ResultInfo is returned
            // unchanged.
            return PublicAppService.CheckDiscount(BillTypes, discount);
        }

        /// <summary>
        /// Generates subcontract task bills. Like the purchase methods it takes pricesource, and
        /// like the self-made method it takes pagecount and ifaudit. Validation type 2 checks the
        /// item PID and the processing unit in WorkBID.
        /// </summary>
        [WebMethod]
        public BillBatchHandleResult GenSubcontractTaskBills(long mrpbillnumberid, string generatetype, int pricesource, List<MRPSubcontractEntity> dto,int pagecount,int ifaudit)
        {
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Type 2 casts dto to List<MRPSubcontractEntity>, which is what this method
                // passes.
                BillBatchHandleResult resultOut = DoValidateBill(db, mrpbillnumberid,2,dto);
                if (resultOut.State == BillHandleState.Error)
                {
                    return resultOut;
                }

                try
                {
                    // Subcontract rows send WorkBID as BID and UpMaterialPID as UpPID. These names
                    // must match the table type that GP_MRP_Generate_SubcontractTaskBill expects.
                    string[] array = new string[] { "ItemID", "PID", "UpPID", "BOMType","AccountQty", "RequireQty","Qty", "Tax", 
                        "Price", "NPrice","Total", "NTotal","CID", "RequireDate", "StartDate",
                        "EndDate", "BID", "ReachQty", "IsAdjust", "BOMID","FromBillNumberId", "FromBillType", "FromBillID", "ID", "Level", "ParDetailID", "DetailID","Remarks" };
                    // The table has a Tax column but no Discount column and no unit columns, so
                    // there is no MUID fallback and no discount rule.
                    DataTable table = new DataTable();
                    foreach (string c in array)
                    {
                        table.Columns.Add(c);
                    }
                    foreach (MRPSubcontractEntity c in dto)
                    {
                        DataRow row = table.NewRow();
                        row["ItemID"] = c.ItemID;
                        row["PID"] = c.PID;
                        // The entity's UpMaterialPID goes into the column named UpPID.
                        row["UpPID"] = c.UpMaterialPID;
                        row["BOMType"] = (int)c.BOMType;
                        row["AccountQty"] = c.AccountQty;
                        row["RequireQty"] = c.RequireQty;
                        row["Qty"] = c.Qty;
                        // Only tax follows the grid type here. Price and total values are sent as
                        // they are, with no null-to-zero fallback.
                        row["Tax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4 ? c.Tax : 0;
                        row["Price"] = c.Price;
                        row["NPrice"] = c.NPrice;
                        row["Total"] = c.Total;
                        row["NTotal"] = c.NTotal;
                        row["CID"] = c.CID;
                        row["RequireDate"] = c.RequireDate;
                        row["StartDate"] = c.StartDate;
                        row["EndDate"] = c.EndDate;
                        // DoValidateBill type 2 checks this same WorkBID against Bas_BType, so the
                        // unit that passed the checks is the one written here.
                        row["BID"] = c.WorkBID;
                        row["ReachQty"] = 0;
                        row["IsAdjust"] = c.IsAdjust;
                        row["BOMID"] = c.BOMID;
                        row["FromBillNumberId"] = c.FromBillnumberID;
                        row["FromBillType"] = c.FromBillType;
                        row["FromBillID"] = c.FromBillID;
                        row["ID"] = c.ID;
                        row["Level"] = c.Level;
                        row["ParDetailID"] = c.ParDetailID;
                        row["DetailID"] = c.DetailID;
                        row["Remarks"] = c.Remarks;
                        table.Rows.Add(row);
                    }
                    if (!db.HasBeginTransaction())
                    {
                        db.BeginTransaction();
                    }

                    string returnvalue = string.Empty;
                    SqlDbParameters dynamicParameters = new SqlDbParameters();
                    dynamicParameters.Add("@operator", SessionManager.EID);
                    dynamicParameters.Add("@mrpbillnumberid", mrpbillnumberid);
                    dynamicParameters.Add("@generatetype", generatetype);
                    dynamicParameters.Add("@importtype", ImportTypeEnum.MRPGenSubcontractTaskBill);
                    dynamicParameters.Add("@pricesource", pricesource);
                    // @subcontractbill is this procedure's table parameter. @pricesource is passed
                    // as in the purchase methods.
                    dynamicParameters.Add("@subcontractbill", table);
                    dynamicParameters.Add("@pageCount", pagecount);
                    dynamicParameters.Add("@ifAudit", ifaudit);
                    dynamicParameters.Add("@returnvalue", string.Empty, DbType.String, ParameterDirection.Output);

                    db.Execute("GP_MRP_Generate_SubcontractTaskBill", dynamicParameters, db.Transaction, null, CommandType.StoredProcedure);
                    returnvalue = dynamicParameters.Get<string>("@returnvalue");
                    // Built as in the other methods, with the message naming subcontract task
                    // bills.
                    BillBatchHandleResult result = new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "成功下达" + returnvalue.Split(',').Count() + "张委外加工任务单。\r\n" + string.Join("\r\n", returnvalue.Split(',')),
                        State = BillHandleState.Success,
                        MetaData = returnvalue
                    };
                    if (result.State == BillHandleState.Success)
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Commit();
                        }
                    }
                    else
                    {
                        if (db.HasBeginTransaction())
                        {
                            db.Rollback();
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    string logid = Logger.Error(ex.Message);
                    if (db.HasBeginTransaction())
                    {
                        db.Rollback();
                    }
                    // The failure message names subcontract task bills and ends with the log id.
                    return new BillBatchHandleResult()
                    {
                        BillNumberid = new List<long>(),
                        Message = "生成委外加工任务单失败，请确认后重试！异常来源：" + logid,
                        State = BillHandleState.Error
                    };
                }
            }
        }

        /// <summary>
        /// 生单校验
        /// type 1、自制加工 2、委托加工 3、采购入库 4、采购请购
        /// </summary>
        /// <param name="mrpbillnumberid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private BillBatchHandleResult DoValidateBill(IDbContext db, long mrpbillnumberid, int type, object dto)
        {
            // Used by every generate method before it opens a transaction, on that method's
            // context. The plan must exist and not be stopped, and then type picks the per-row
            // master-data checks. handleResult starts as Success with an empty message. Each
            // failing check sets Error and a message and returns at once. A type outside 1 to 4
            // runs only the two plan checks.
            BillBatchHandleResult handleResult = new BillBatchHandleResult()
            {
                BillNumberid = new List<long>(),
                Message = string.Empty,
                State = BillHandleState.Success,
                MetaData = string.Empty
            };

            // A missing MRP plan is only reported when the count row comes back with zero. A null
            // row from the query passes this check and validation goes on to the next one.
            IHashObject row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bill_MRPIndex WHERE BillNumberID=@BillNumberID", new { @BillNumberID = mrpbillnumberid });
            if (row != null && row.GetValue<int>("num", 0) == 0)
            {
                handleResult.State = BillHandleState.Error;
                handleResult.Message = "MRP单不存在，不能生单！";
                return handleResult;
            }
            // A plan with IsStop=1 is refused. This check is reached only when the existence check
            // passed or its row came back null.
            row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bill_MRPIndex WHERE BillNumberID=@BillNumberID AND IsStop=1", new { @BillNumberID = mrpbillnumberid });
            if (row != null && row.GetValue<int>("num", 0) > 0)
            {
                handleResult.State = BillHandleState.Error;
                handleResult.Message = "MRP单已中止，不能生单！";
                return handleResult;
            }

            // Checks run row by row and return on the first failure, so the message names only one
            // row. Its row number is __RowIndex + 1, which turns the zero-based index into the row
            // number shown to the user.
            if (type == 1)
            {
                // The `as` cast assumes the caller passed a List<MRPSelfMadeEntity> when type is
                // 1. Each type number must be paired with the matching entity list, or the loop
                // gets a null list.
                foreach (MRPSelfMadeEntity entity in dto as List<MRPSelfMadeEntity>)
                {
                    // For self-made rows the item check uses MaterialPID, not PID. The other
                    // branches check PID.
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND deleted=1", new { PID = entity.MaterialPID });
                    // Example: the third row has __RowIndex 2, so a disabled item there is
                    // reported as row 3, with MaterialFullName in the brackets.
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.MaterialFullName + "】，已停用，不能生单！";
                        return handleResult;
                    }
                    // A workshop with child nodes (SonNum > 0) is a group, and no bill can be
                    // generated for it. A WID that matches no row skips both workshop checks.
                    row = db.SelectFirstRow(@"SELECT FullName,SonNum,Deleted FROM dbo.Bas_Workshop WHERE WID=@WID", new { WID = entity.WID });
                    if (row != null)
                    {
                        // SonNum is checked before Deleted, so a deleted workshop that still has
                        // children is reported as having child nodes.
                        if (row.GetValue<int>("sonnum", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex+1).ToString() + "行车间【" + row.GetValue<string>("fullname", string.Empty) + "】存在子节点，不能生单！";
                            return handleResult;
                        }
                        // The "does not exist" message is used for a workshop row flagged deleted.
                        // A WID with no row at all gives no message.
                        if (row.GetValue<int>("deleted", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行车间【" + row.GetValue<string>("fullname", string.Empty) + "】不存在，不能生单！";
                            return handleResult;
                        }
                    }
                }
            }
            else if (type == 2)
            {
                foreach (MRPSubcontractEntity entity in dto as List<MRPSubcontractEntity>)
                {
                    // Subcontract rows check PID and report FullName, not the MaterialPID and
                    // MaterialFullName used for self-made rows.
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND deleted=1", new { PID = entity.PID });
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.FullName + "】，已停用，不能生单！";
                        return handleResult;
                    }
                    // The processing unit must be a leaf, not deleted, and flagged IsOutsourcing.
                    // A BID with no row skips all three checks.
                    row = db.SelectFirstRow(@"SELECT FullName,SonNum,Deleted,IsOutsourcing FROM dbo.Bas_BType WHERE BID=@BID", new { BID = entity.WorkBID });
                    if (row != null)
                    {
                        if (row.GetValue<int>("sonnum", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行加工单位【" + row.GetValue<string>("fullname", string.Empty) + "】存在子节点，不能生单！";
                            return handleResult;
                        }
                        if (row.GetValue<int>("deleted", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行加工单位【" + row.GetValue<string>("fullname", string.Empty) + "】不存在，不能生单！";
                            return handleResult;
                        }
                        // A unit whose IsOutsourcing reads as 0 or less fails here, after the
                        // child-node and deleted checks have passed.
                        if (row.GetValue<int>("isoutsourcing", 0) <= 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行加工单位【" + row.GetValue<string>("fullname", string.Empty) + "】不是委外加工单位，不能生单！";
                            return handleResult;
                        }
                    }
                }
            }
            else if (type == 3)
            {
                // Purchase receipts and purchase orders use type 3. This branch also checks the
                // supplier and the warehouse; type 4 (purchase requests) checks only the item.
                foreach (MRPBuyEntity entity in dto as List<MRPBuyEntity>)
                {
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND deleted=1", new { PID = entity.PID });
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.FullName + "】，已停用，不能生单！";
                        return handleResult;
                    }
                    // StopBuy is checked in a second query, after the deleted check. A deleted
                    // item is therefore reported as disabled, not as stopped for purchase.
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND StopBuy=1", new { PID = entity.PID });
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.FullName + "】，已停止采购，不能生单！";
                        return handleResult;
                    }
                    // The supplier is checked by the row's BID and the warehouse by its KID. A BID
                    // or KID with no master row skips that check, as with the workshop.
                    row = db.SelectFirstRow(@"SELECT FullName,SonNum,Deleted FROM dbo.Bas_BType WHERE BID=@BID", new { BID = entity.BID });
                    if (row != null)
                    {
                        if (row.GetValue<int>("sonnum", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行供货商【" + row.GetValue<string>("fullname", string.Empty) + "】存在子节点，不能生单！";
                            return handleResult;
                        }
                        if (row.GetValue<int>("deleted", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行供货商【" + row.GetValue<string>("fullname", string.Empty) + "】不存在，不能生单！";
                            return handleResult;
                        }
                    }
                    // The warehouse checks follow the same order as the supplier checks: child
                    // nodes first, then deleted.
                    row = db.SelectFirstRow(@"SELECT FullName,SonNum,Deleted FROM dbo.Bas_Stock WHERE KID=@KID", new { KID = entity.KID });
                    if (row != null)
                    {
                        if (row.GetValue<int>("sonnum", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行仓库【" + row.GetValue<string>("fullname", string.Empty) + "】存在子节点，不能生单！";
                            return handleResult;
                        }
                        if (row.GetValue<int>("deleted", 0) > 0)
                        {
                            handleResult.State = BillHandleState.Error;
                            handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行仓库【" + row.GetValue<string>("fullname", string.Empty) + "】不存在，不能生单！";
                            return handleResult;
                        }
                    }
                }
            }
            else if (type == 4)
            {
                // Purchase requests check only the item. Supplier and warehouse are not checked
                // here.
                foreach (MRPBuyEntity entity in dto as List<MRPBuyEntity>)
                {
                    // Deleted is checked before StopBuy, so an item that is both is reported as
                    // disabled.
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND deleted=1", new { PID = entity.PID });
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.FullName + "】，已停用，不能生单！";
                        return handleResult;
                    }
                    row = db.SelectFirstRow(@"SELECT COUNT(*) AS NUM FROM dbo.Bas_PType WHERE PID=@PID AND StopBuy=1", new { PID = entity.PID });
                    if (row != null && row.GetValue<int>("num", 0) > 0)
                    {
                        handleResult.State = BillHandleState.Error;
                        handleResult.Message = "第" + (entity.__RowIndex + 1).ToString() + "行商品【" + entity.FullName + "】，已停止采购，不能生单！";
                        return handleResult;
                    }
                }
            }
            // Reaching this line means every check passed, and the result still has State Success
            // and an empty message.
            return handleResult;
        }
        

        /// <summary>
        /// Every forecast row whose source bill type is 300, 700 or 800 must still exist in its
        /// source table, matched on both BillNumberID and ID. Rows of any other type are not
        /// checked.
        /// </summary>
        private BillResultOutput DoValidateUpBill(List<MRPComputeBillEntity> ComputeBill)
        {
            // Type starts as MsgType.WithOk. MRPSave looks only at Type, so a save is refused only
            // when the code below sets WithError.
            BillResultOutput result = new BillResultOutput(new BillHandleResult() { State = BillHandleState.Success, Type = MsgType.WithOk, Message = string.Empty });
            // Gathers the FromBillCode of each missing source row, each code followed by a comma.
            string errorbilltype = string.Empty;
            
            // Opens its own context. The checks finish and the context is disposed before MRPSave
            // calls the bill manager.
            using (IDbContext db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                // Each query counts rows in one source table by BillNumberID, ID and a fixed
                // BillType. The loop chooses a query by the row's FromBillType.
                string sqlCgByCgjh = @"SELECT COUNT(*) AS NUM FROM dbo.Bill_OrderBill WHERE BillNumberID=@BillNumberID AND BillType=300 AND ID=@ID";
                string sqlScByScjh = @"SELECT COUNT(*) AS NUM FROM dbo.Bill_SelfMadePlanBill WHERE BillNumberID=@BillNumberID AND BillType=700 AND ID=@ID";
                string sqlWwByWwjh = @"SELECT COUNT(*) AS NUM FROM dbo.Bill_SubcontractPlanBill WHERE BillNumberID=@BillNumberID AND BillType=800 AND ID=@ID";
                
                foreach (MRPComputeBillEntity entity in ComputeBill)
                {
                    // Convert.ToInt32 throws if FromBillType does not parse as an integer, and a
                    // null value converts to 0.
                    if (Convert.ToInt32(entity.FromBillType) == 300)
                    {
                        // A null row is not counted as missing. Only an explicit count of 0 adds
                        // the code.
                        IHashObject rows = db.SelectFirstRow(sqlCgByCgjh, new { BillNumberID = entity.FromBillnumberID, ID = entity.FromBillID });
                        if(rows!=null && rows.GetValue<int>("num", 0) == 0)
                        {
                            // Missing bill codes are gathered as a comma list, and the trailing
                            // comma is trimmed below. Example: "A," then "A,B," becomes "A,B",
                            // shown as one code per line.
                            errorbilltype += entity.FromBillCode + ",";
                        }
                    }
                    else if (Convert.ToInt32(entity.FromBillType) == (int)BillType.SELFMADE_PLAYBILL_VCHTYPE)
                    {
                        IHashObject rows = db.SelectFirstRow(sqlScByScjh, new { BillNumberID = entity.FromBillnumberID, ID = entity.FromBillID });
                        if (rows != null && rows.GetValue<int>("num", 0) == 0)
                        {
                            errorbilltype += entity.FromBillCode + ",";
                        }
                    }
                    else if (Convert.ToInt32(entity.FromBillType) == (int)BillType.SUBCONTRACT_PLAYBILL_VCHTYPE)
                    {
                        IHashObject rows = db.SelectFirstRow(sqlWwByWwjh, new { BillNumberID = entity.FromBillnumberID, ID = entity.FromBillID });
                        if (rows != null && rows.GetValue<int>("num", 0) == 0)
                        {
                            errorbilltype += entity.FromBillCode + ",";
                        }
                    }
                }
                // An empty string after trimming means every source bill was found, and the result
                // stays OK with MsgType.Nothing.
                errorbilltype = errorbilltype.TrimEnd(',');

                if (!string.IsNullOrEmpty(errorbilltype))
                {
                    // State and Type are both set, but MRPSave decides only by Type.
                    result.Result.State = BillHandleState.Error;
                    result.Result.Type = MsgType.WithError;
                    // Example: missing codes A and B give the heading, then A and B on separate
                    // lines, then the closing sentence.
                    result.Result.Message = "预测单据：\r\n" + string.Join("\r\n", errorbilltype.Split(',')) + "\r\n不存在，不能保存MRP单！";
                }
                return result;
            }
        }

        private string GetSetPreBuyPrice()
        {
            // The field names are passed in lower case, and filedname is lower-cased before each
            // comparison, so the stored casing of filedname does not affect the match.
            HashObjectList pricenamelist = IocInstance.Resolve<IPublicAppService>().GetPriceNameByFiledName(new List<string>() { "recprice", "prebuyprice1", "prebuyprice2", "prebuyprice3",
                "prebuyprice4", "prebuyprice5", "topbuyprice", "refercostprice"});
            // Builds a "key=name" list of the user-set names for the purchase price columns.
            // First() throws if any of these field names is missing from the price name setup.
            return "0=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "recprice")["setname"].ToString()
                + ",1=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "prebuyprice1")["setname"].ToString()
                + ",2=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "prebuyprice2")["setname"].ToString()
                + ",3=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "prebuyprice3")["setname"].ToString()
                + ",4=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "prebuyprice4")["setname"].ToString()
                + ",5=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "prebuyprice5")["setname"].ToString()
                + ",6=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "topbuyprice")["setname"].ToString()
                + ",7=" + pricenamelist.First(a => a["filedname"].ToString().ToLower() == "refercostprice")["setname"].ToString();
        }
    }
}
