/*
 * Drives the page for a quality-inspection items report that is tied to a source bill, and serves
 * the page's client calls. The constructor resolves the two application services and binds the
 * report service to BillTypes. Initialize reads the page parameters and asks GetRelativeBillInfo
 * for a report already linked to the source bill. When none exists, it falls back to values passed
 * in the page parameters. It then loads the bill and product type info and writes display values
 * and feature flags into Context for the view. The remaining web methods mostly delegate to
 * PublicAppService or BuyQCItemsBillAppService, while GetRelativeBillInfo and DeleteBill run SQL
 * directly.
 */
using Galbenia;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.CoreModules.UI.Buy.BuyBill;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Operator.Power;
using JalviTec.ORM;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Castle.Windsor;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill;
using TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCItemsBill.Dtos;

namespace TelriDor.Web.CoreModules.UI.Buy.BuyQCItemsBill
{
    /// <summary>
    /// Page controller that requires a logged-in user and passes the SeePage authority check
    /// through BuyQCItemsBillLimitValidator before the page opens.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(BuyQCItemsBillLimitValidator), BuyQCItemsBillPagePowerItem.SeePage)]
    public class BuyQCItemsBill : BillBaseController<BuyQCItemsBillPageParams>, IBillPages
    {
        /// <summary>
        /// Fixed bill type of this page; it binds the report service and is passed to NewBill in
        /// RefreshUIAfterSave.
        /// </summary>
        public BillType BillTypes => global::TelriDor.Web.Models.BillType.BUY_QCItemsBILL_VCHTYPE;

        /// <summary>
        /// Resolved once per controller instance in the constructor and used by Save and LoadBill.
        /// </summary>
        public IBuyQCItemsBillAppService BuyQCItemsBillAppService { get; }

        public IPublicAppService PublicAppService { get; }
        private BillType billType { get; }
        public object BuySendBillCode { get; private set; }

        public BuyQCItemsBill()
        {
            // The service is bound to BillTypes right after resolution, so the binding is in place
            // before any web method on this instance can call it.
            BuyQCItemsBillAppService = Resolve<IBuyQCItemsBillAppService>();
            BuyQCItemsBillAppService.Bind(BillTypes);

            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Builds the view Context: style flags, the linked bill chain, product details, the loaded
        /// bill and settings-driven switches, in that order.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Only IsShow == 1 selects "MyFlexBlock" with isshow false; any other value, 0
            // included, gives "MyFlexBlock2" with isshow true.
            if (pageParams.IsShow == 1)
            {
                this.Context["style"] = "MyFlexBlock";
                this.Context["isshow"] = false;
            }
            else
            {
                this.Context["style"] = "MyFlexBlock2";
                this.Context["isshow"] = true;
            }

            long frombillnumberid = pageParams.FromBillNumberId;
            long frombilltype = pageParams.FromBillType;
            long frombillid = pageParams.FromBillId;
            // Looks for an existing report linked to the source bill; the branch below treats
            // BillNumberID > 0 as "report found".
            global::TelriDor.Web.CoreModules.UI.Buy.BuyBill.BuyBill.ResultDto _result = GetRelativeBillInfo(frombillnumberid, frombilltype, (long)frombillid);
            String BuyQCBillCode = String.Empty;
            long BillNumberID = 0, BuyQCBillNumberID = 0, BuySendBillNumberID = 0, BuyOrderBillNumberID = 0, BuyBillNumberID=0;
            string BuySendBillCode = string.Empty;
            string BuyOrderBillCode = string.Empty;
            string BuyBillCode = string.Empty;
            this.Context["frombillnumberid"] = pageParams.FromBillNumberId;
            this.Context["frombilltype"] = pageParams.FromBillType;
            this.Context["frombillid"] = pageParams.FromBillId;

            int PID = 0;
            string PFullName = string.Empty, PUserCode = string.Empty, IFullName = string.Empty, ProduceDate = string.Empty, ValidDate = string.Empty, GoodsNumber = string.Empty, MakerName = string.Empty, Explain = string.Empty, Comment = string.Empty;

            // Found: the bill chain and product fields come from the database row. Otherwise they
            // come from the page parameters, and Explain and Comment keep their empty starting
            // values.
            if (_result.BillNumberID > 0)
            {
                BuyQCBillCode = _result.BuyQCBillCode;
                BillNumberID = _result.BillNumberID;
                BuySendBillCode = _result.BuySendBillCode;
                BuyOrderBillCode = _result.BuyOrderBillCode;
                BuyBillCode = _result.BuyBillCode;
                BuyQCBillNumberID = _result.BuyQCBillNumberID;
                BuySendBillNumberID = _result.BuySendBillNumberID;
                BuyOrderBillNumberID = _result.BuyOrderBillNumberID;
                BuyBillNumberID = _result.BuyBillNumberID;

                PID = _result.PID;
                PUserCode = _result.PUserCode;
                PFullName = _result.PFullName;
                IFullName = _result.IFullName;
                ProduceDate = _result.ProduceDate;
                ValidDate = _result.ValidDate;
                GoodsNumber = _result.GoodsNumber;
                int maker = _result.Maker;
                MakerName = _result.MakerName;
                Explain = _result.Explain;
                Comment = _result.Comment;
            }
            else
            {
                // No stored report matched, so the codes and ids the client sent in the page
                // parameters are used as they are.
                BuyQCBillCode = this.pageParams.BuyQCBillCode;
                BillNumberID = this.pageParams.BillNumberId;
                
                BuySendBillCode = this.pageParams.BuySendBillCode;
                BuyOrderBillCode = this.pageParams.BuyOrderBillCode;
                BuyBillCode = this.pageParams.BuyBillCode;
                BuyQCBillNumberID = this.pageParams.BuyQCBillNumberID;
                BuySendBillNumberID = this.pageParams.BuySendBillNumberID;
                BuyOrderBillNumberID = this.pageParams.BuyOrderBillNumberID;
                BuyBillNumberID = this.pageParams.BuyBillNumberID;

                PID = this.pageParams.PID;
                PUserCode = this.pageParams.PUserCode;
                PFullName = this.pageParams.PFullName;
                IFullName = this.pageParams.IFullName;
                ProduceDate = this.pageParams.ProduceDate;
                ValidDate = this.pageParams.ValidDate;
                GoodsNumber = this.pageParams.GoodsNumber;
                
                MakerName = this.pageParams.MakerName;                
            }

            this.Context["billnumberid"] = BillNumberID;
            this.Context["buyqcbillcode"] = BuyQCBillCode;
            this.Context["buysendbillcode"] = BuySendBillCode;
            this.Context["buyorderbillcode"] = BuyOrderBillCode;            
            this.Context["buybillcode"] = BuyBillCode;
            this.Context["buyqcbillnumberid"] = BuyQCBillNumberID;
            this.Context["buysendbillnumberid"] = BuySendBillNumberID;
            this.Context["buyorderbillnumberid"] = BuyOrderBillNumberID;
            this.Context["buybillnumberid"] = BuyBillNumberID;

            this.Context["pfullname"] = PFullName;
            this.Context["pusercode"] = PUserCode;
            this.Context["ifullname"] = IFullName;
            this.Context["explain"] = Explain;
            this.Context["comment"] = Comment;
            this.Context["producedate"] = ProduceDate;
            this.Context["validdate"] = ValidDate;
            this.Context["goodsnumber"] = GoodsNumber;
            // The bill log is shown only when the source bill type is BUY_VCHTYPE.
            this.Context["showbilllog"] = (frombilltype == (int)BillType.BUY_VCHTYPE);

            this.Context["pid"] = PID;
            this.Context["makername"] = MakerName;
            // All three conditions must hold. For example, a report opened from a BUY_VCHTYPE
            // source that has not been saved yet has BillNumberID 0, so candel is false even when
            // the delete limit is granted.
            this.Context["candel"] = (frombilltype == (int)BillType.BUY_VCHTYPE)
                && (BillNumberID > 0) && LimitSetting.LIMIT_BUYQC_REPORT_DELETE;

            // LoadBill uses the From* ids and PID of pageParams; on any failure it throws its own
            // exception, which leaves Initialize without setting the later Context entries.
            var billResult = LoadBill(pageParams);
            this.Context["Bill"] = billResult;

            // Product type info is looked up by the PID in the page parameters, not by the PID
            // resolved above.
            PTypeInfoDto typeInfo = GetPTypeInfo(this.pageParams.PID);
            this.Context["itemtypefullname"] = typeInfo.ItemTypeFullName;
            // Free-item custom fields need the user setting and a product item type id above 0.
            this.Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem && typeInfo.ItemTypeid > 0;
            // Goods-number tracking needs three conditions: the user setting, the service allowing
            // date/goods-number costing, and the product's IfUseGoodsNum being positive. Produce
            // date and valid date below depend only on the first two.
            this.Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting() && (typeInfo.IfUseGoodsNum > 0);
            this.Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();
            this.Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            // File uploads are always off when the source is a QC bill (BUY_QCBILL_VCHTYPE); for
            // other sources the limit setting decides.
            if (frombilltype == (int)BillType.BUY_QCBILL_VCHTYPE)
            {
                this.Context["LIMIT_BILL_UPLOADFILES"] = false;
            }
            else
            {
                this.Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            }

            // These toolbar flags are always true on this page.
            this.Context["ShowPrintOrder"] = true;
            this.Context["SerialPrintVisible"] = true;
            this.Context["AllowLendToSale"] = true;
            this.Context["QueryAtypeVisible"] = true;
            this.Context["CloseVisible"] = true;
            this.Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Changing the employee is allowed only when the BillEditEmployee setting is on and
            // the user is not an admin.
            this.Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && UserInfoSetting.IsAdmin == false;
            this.Context["BillSettings_IfSType"] = UserConfigSetting.IfSType;
        }

        /// <summary>
        /// Returns the report linked to a source bill, together with the chain of related bills (QC
        /// bill, send bill, order, purchase bill) and product details. If no row matches, the
        /// caller gets a ResultDto whose fields were never assigned here.
        /// </summary>
        [WebMethod]
        public global::TelriDor.Web.CoreModules.UI.Buy.BuyBill.BuyBill.ResultDto GetRelativeBillInfo(long billNumberID, long billType, long billID)
        {
            // Created up front so a non-null object is returned even when the query yields no row.
            global::TelriDor.Web.CoreModules.UI.Buy.BuyBill.BuyBill.ResultDto buyBill = new global::TelriDor.Web.CoreModules.UI.Buy.BuyBill.BuyBill.ResultDto();

            // The first SELECT covers reports with BillType 111, reached through the Bill_BuyBill
            // row named by the report index's From* columns. The second covers reports with
            // BillType 108, whose own Bill_BuyQCBill row supplies the send bill, order and
            // purchase links. Both filter on @intFromBillType being 34 or 108, so any other source
            // type matches no row. In the second branch the From* columns are the report's own
            // number, type and BillID.
            string strSql = @"
                    --质检报告来自采购入库单，采购入库单可能来自质检单，然后关联送检单，订单
	                SELECT a.BillNumberID,a.BillType,a.FromBillNumberID,a.FromBillType,a.FromBillID,
	                a.BillNumberID BuyQCItemsBillNumberID,
	                b.Maker,buy.PID,buy.ProduceDate,buy.ValidDate,buy.GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(qc.BillNumberID,0) BuyQCBillNumberID,ISNULL(qcindex.BillCode,'') BuyQCBillCode,
	                ISNULL(se.BillNumberID,0) BuySendBillNumberID,ISNULL(seindex.BillCode,'') BuySendBillCode,
	                ISNULL(ord.BillNumberID,0) BuyOrderBillNumberID,ISNULL(ordindex.BillCode,'') BuyOrderBillCode,
	                ISNULL(buyindex.BillNumberID,0) BuyBillNumberID,ISNULL(buyindex.BillCode,'') BuyBillCode,
                    b.Explain,b.Comment
	                FROM Bill_BuyQCItemsBill a
	                INNER JOIN Bill_BuyPQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                INNER JOIN Bill_BuyBill buy
	                ON b.FromBillNumberID=buy.BillNumberID AND b.FromBillType=buy.BillType AND b.FromBillID=buy.ID
	                LEFT JOIN Bill_BuyIndex buyindex
	                ON buy.BillNumberId=buyindex.BillNumberId AND buy.BillType=buyindex.BillType
	                LEFT JOIN Bas_PType pp
	                ON buy.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON buy.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                LEFT JOIN Bill_BuyQCBill qc
	                ON buy.FromBillNumberID=qc.BillNumberID AND buy.FromBillType=qc.BillType AND buy.FromBillID=qc.ID
	                LEFT JOIN Bill_BuyPQIndex qcindex
	                ON qc.BillNumberID=qcindex.BillNumberID AND qc.BillType=qcindex.BillType
	                LEFT JOIN Bill_BuyPQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_BuyPQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_OrderBill ord
	                ON buy.OrderBillNumberID=ord.BillNumberID AND buy.OrderBillType=ord.BillType AND buy.OrderBillID=ord.ID
	                LEFT JOIN Bill_OrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                WHERE a.BillType=111 AND
	                (
		                (@intFromBillType=34 AND buy.BillNumberID=@intFromBillNumberID AND buy.BillType=@intFromBillType AND buy.ID=@intFromBillID)
		                OR (@intFromBillType=108 AND ISNULL(qc.BillNumberID,0)=@intFromBillNumberID AND ISNULL(qc.BillType,0)=@intFromBillType AND ISNULL(qc.ID,0)=@intFromBillID )
	                )
	                UNION
	                --质检报告来自质检单，质检单关联了送检单，可能关联采购入库单或订单
	                SELECT	a.BillNumberID,a.BillType,a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
	                a.BillNumberID BuyQCItemsBillNumberID,
	                b.Maker,ISNULL(se.PID,0) PID,ISNULL(se.ProduceDate,'') ProduceDate,ISNULL(se.ValidDate,'') ValidDate,ISNULL(se.GoodsNumber,'') GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(b.BillNumberID,0) BuyQCBillNumberID,ISNULL(b.BillCode,'') BuyQCBillCode,
	                ISNULL(se.BillNumberID,0) BuySendBillNumberID,ISNULL(seindex.BillCode,'') BuySendBillCode,
	                ISNULL(ord.BillNumberID,0) BuyOrderBillNumberID,ISNULL(ordindex.BillCode,'') BuyOrderBillCode,
	                ISNULL(buyindex.BillNumberID,0) BuyBillNumberID,ISNULL(buyindex.BillCode,'') BuyBillCode,
                    b.Explain,b.Comment
	                FROM Bill_BuyQCItemsBill a
	                INNER JOIN Bill_BuyPQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                LEFT JOIN Bill_BuyQCBill qc    
	                ON a.BillNumberID=qc.BillNumberID AND a.BillType=qc.BillType AND a.BillID=qc.ID
	                LEFT JOIN Bill_BuyPQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_BuyPQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_BuyBill buy
	                ON buy.FromBillNumberID=qc.BillNumberId AND buy.FromBillType=qc.BillType AND buy.FromBillID=qc.ID AND buy.RedWord=0
	                LEFT JOIN Bill_BuyIndex buyindex
	                ON buy.BillNumberId=buyindex.BillNumberId AND buy.BillType=buyindex.BillType AND buyindex.RedWord=0
	                LEFT JOIN Bill_OrderBill ord
	                ON qc.OrderBillNumberID=ord.BillNumberID AND qc.OrderBillType=ord.BillType AND qc.OrderBillID=ord.ID
	                LEFT JOIN Bill_OrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                LEFT JOIN Bas_PType pp
	                ON se.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON se.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                WHERE a.BillType=108 AND 
	                (
		                (@intFromBillType=34 AND ISNULL(buy.BillNumberID,0)=@intFromBillNumberID AND ISNULL(buy.BillType,0)=@intFromBillType AND ISNULL(buy.ID,0)=@intFromBillID)
		                OR (@intFromBillType=108 AND a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.BillID=@intFromBillID)
	                )
	                
                 ";

            // The factory is resolved with an empty name, and the using block disposes the context
            // after the read.
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parms = new SqlDbParameters();
                // The three parameter names must match the @intFrom* placeholders used in both
                // halves of the UNION.
                parms.Add("@intFromBillNumberID", billNumberID);parms.Add("@intFromBillType", billType);parms.Add("@intFromBillID", billID);
                // Only the first row is read. UNION drops identical rows, and with no ORDER BY the
                // choice among several distinct matches is not fixed.
                var result = db.SelectFirstRow(strSql, parms);                
                
                if (result != null)
                {
                    // Column names are looked up in lower case against the aliases in the SELECT
                    // list.
                    buyBill.BuyBillNumberID = result.GetValue<long>("buybillnumberid", 0L);
                    buyBill.BuyQCBillNumberID = result.GetValue<long>("buyqcbillnumberid", 0L);
                    buyBill.BuySendBillNumberID = result.GetValue<long>("buysendbillnumberid", 0L);
                    buyBill.BuyOrderBillNumberID = result.GetValue<long>("buyorderbillnumberid", 0L);
                    buyBill.BuyBillCode = result.GetValue<string>("buybillcode", string.Empty);
                    buyBill.BuyQCBillCode = result.GetValue<string>("buyqcbillcode", string.Empty);
                    buyBill.BuySendBillCode = result.GetValue<string>("buysendbillcode", string.Empty);
                    buyBill.BuyOrderBillCode = result.GetValue<string>("buyorderbillcode", string.Empty);
                    // Unlike the other ids, the report number falls back to -1 instead of 0.
                    buyBill.BuyQCItemsBillNumberID = result.GetValue<long>("buyqcitemsbillnumberid", -1L);

                    buyBill.PID = result.GetValue<int>("pid", 0);
                    buyBill.GoodsNumber = result.GetValue<string>("goodsnumber", string.Empty);
                    buyBill.ProduceDate= result.GetValue<string>("producedate", string.Empty);
                    buyBill.ValidDate = result.GetValue<string>("validdate", string.Empty);
                    buyBill.PFullName = result.GetValue<string>("pfullname", string.Empty);
                    buyBill.PUserCode = result.GetValue<string>("pusercode", string.Empty);
                    buyBill.IFullName = result.GetValue<string>("ifullname", string.Empty);
                    buyBill.Maker = result.GetValue<int>("maker", 0);
                    buyBill.MakerName = result.GetValue<string>("makername", string.Empty);

                    // These From* values come from the row, so for a BillType 108 report they
                    // repeat the report's own identity.
                    buyBill.FromBillNumberID = result.GetValue<long>("frombillnumberid", 0L);
                    buyBill.FromBillType = result.GetValue<int>("frombilltype", 0);
                    buyBill.FromBillID = result.GetValue<long>("frombillid", 0L);
                    buyBill.BillNumberID = result.GetValue<long>("billnumberid", 0L);
                    buyBill.BillType = result.GetValue<int>("billtype", 0);

                    // Explain and Comment come from the report index row (b) in both branches.
                    buyBill.Explain = result.GetValue<string>("explain", string.Empty);
                    buyBill.Comment= result.GetValue<string>("comment", string.Empty);
                }
            }            

             return buyBill;
        }

        /// <summary>
        /// Delegates to SelectorUtilsService to get the load URL for the given bill type.
        /// </summary>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return PublicAppService.GetBillCode(bill);
        }

        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return PublicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// Saves the report. An existing bill (BillNumberID &gt; 0) gets the current session
        /// employee as Reviser; new bills keep whatever Reviser the input carries. Validation
        /// failures come back as a result holding every error of every failing object, flattened
        /// into one list, while other exceptions propagate.
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(BuyQCItemsBillInput input)
        {
            try
            {
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                return BuyQCItemsBillAppService.Save(input);
            }
            catch (ValidationException ex)
            {
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 根据传入数据更新主单UI
        /// </summary>
        /// <param name="refreshparams"></param>
        /// <returns></returns>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        [MethodAuthority(BuyQCItemsBillPagePowerItem.Delete)]
        public void DeleteBill(long billNumberID,int fromBillType)
        {
            using (var db = IocInstance.Resolve<IDbContextFactory>("").Create())
            {
                var parm = new SqlDbParameters();
                parm.Add("@BillNumberID", billNumberID);

                // The UPDATE must run first: it finds the source Bill_BuyBill rows through the
                // Bill_BuyQCItemsBill rows, which the last DELETE removes. It resets their
                // IsExistsQCItems to 0. The remaining statements clear log, attachment, print,
                // user-defined and index rows before the report rows themselves.
                string sql = @"
                    UPDATE a
                    SET IsExistsQCItems=0
                    FROM Bill_BuyBill a
                    INNER JOIN Bill_BuyQCItemsBill b
                    ON b.FromBillType=a.BillType AND b.FromBillNumberID=a.BillNumberID AND b.FromBillID=a.ID
                    WHERE b.BillType=111 AND b.BillNumberID=@BillNumberID

                    DELETE Bill_OperateLog
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_AttachFiles
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_AttachFiles_Log
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_PrintRecord
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID


	                DELETE Bill_BuyPQIndex_UserDefine
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_BuyQCBill_UserDefine
                    WHERE BillType=111
                    AND BillNumberID=@BillNumberID
	
	                DELETE Bill_BuyPQIndex
	                WHERE BillType=111
	                AND BillNumberID=@BillNumberID

	                DELETE Bill_BuyQCItemsBill
	                WHERE BillType=111
	                AND BillNumberID=@BillNumberID

                    



                    ";

                // All statements share the single @BillNumberID parameter.
                db.Execute(sql, parm);
            }
        }

        /// <summary>
        /// Loads report data for the source bill and product given in pageParams. Any failure is
        /// logged with its original exception and replaced by an exception with a fixed message, so
        /// callers never see the underlying cause.
        /// </summary>
        [WebMethod]
        public BuyQCItemsBillOutput LoadBill(BuyQCItemsBillPageParams pageParams)
        {
            try
            {
                var frombillnumberid = pageParams.FromBillNumberId;
                var frombilltype = pageParams.FromBillType;
                var frombillid = pageParams.FromBillId;
                var pid = pageParams.PID;
                // The argument order is source number id, source type, source id, then product id.
                var bill = this.BuyQCItemsBillAppService.LoadBill(frombillnumberid, frombilltype, frombillid, pid);
                return bill;
            }
            catch (Exception ex)
            {
                base.Log.Log(LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("质检报告不存在或者被删除！");
            }
        }

        /// <summary>
        /// 通过品名编号获取质检方案列表
        /// </summary>
        /// <param name="PID"></param>
        /// <returns></returns>
        [WebMethod]
        public IHashObjectList GetPQSolution(int PID)
        {
            // Requests the inspection solutions for the product, always passing 0 as the second
            // argument.
            return PublicAppService.GetPQSolution(PID, 0);
        }

        /// <summary>
        /// Also used by Initialize to set the item type name and the date and goods-number flags.
        /// </summary>
        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            return PublicAppService.GetPTypeInfo(PID);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        [WebMethod]
        public object GetBaseData(int typeid,string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 是否需要打印
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">1 草稿 0 不是草稿</param>
        /// <returns></returns>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // The draft flag is inverted before the call: draft 1 sends 0, and any other value (0,
            // 2, -1) sends 1.
            int okon_tagpic = 0;
            if (draft == 1)
            {
                okon_tagpic = 0;
            }
            else
            {
                okon_tagpic = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, okon_tagpic);
        }
    }
}
