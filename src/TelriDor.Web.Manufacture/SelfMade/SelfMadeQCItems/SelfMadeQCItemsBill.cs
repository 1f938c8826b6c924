/*
 * Serves the web page for a self-made QC items bill: it loads the bill with the codes and ids of
 * the bills around it, saves it, and deletes it. Initialize runs first. It calls
 * GetRelativeBillInfo, which uses one SQL query to trace the chain of related bills. If that query
 * finds an existing bill, its values win; otherwise the values sent with the page are used. The
 * chosen values, the loaded bill and product-driven flags then go into Context. The other web
 * methods mostly forward to the app service or the public service. The app service is bound to
 * this page's bill type in the constructor, before any call can reach it. DeleteBill removes the
 * bill and its side rows in a single SQL batch.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using TelriDor.Web.Config;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCItems.Dtos;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeQCItems
{
    /// <summary>
    /// Callers must be logged in, and page access goes through SelfMadeQCItemsBillLimitValidator
    /// with the SeePage power item.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeQCItemsBillLimitValidator), SelfMadeQCItemsBillPagePowerItem.SeePage)]
    public class SelfMadeQCItemsBill : BillBaseController<SelfMadeQCItemsBillPageParams>, IBillPages
    {
        /// <summary>
        /// This bill type binds the app service, is passed to NewBill after a save, and (as the
        /// enum member) keys every table in DeleteBill's batch.
        /// </summary>
        public BillType BillTypes => BillType.SELFMADE_QCITEMSBILL_VCHTYPE;

        public ISelfMadeQCItemsBillAppService SelfMadeQCItemsBillAppService { get; private set; }

        public IPublicAppService PublicAppService { get; private set; }

        public SelfMadeQCItemsBill()
        {
            // The service is bound to this page's bill type right after it is resolved, so
            // LoadBill and Save always run against a bound service.
            SelfMadeQCItemsBillAppService = Resolve<ISelfMadeQCItemsBillAppService>();
            SelfMadeQCItemsBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// Runs on page load and builds every Context entry the page gets. The page parameters name
        /// a source line through three values (FromBillNumberId, FromBillType, FromBillId). These
        /// are first resolved to an existing QC items bill; when that fails, the page parameters
        /// are used as they came in.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Only IsShow equal to 1 selects the first style and sets isshow to false; any other
            // value, including 0, takes the else branch.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            // These three values name one line of a source bill. GetRelativeBillInfo matches on
            // all three together, and the int bill type widens to its long parameter.
            long intFromBillNumberId = pageParams.FromBillNumberId;

            int intFromBillType = pageParams.FromBillType;

            long intFromBillID = pageParams.FromBillId;

            // When no row matches, the returned ResultDto keeps its field default of BillNumberID
            // = -1, so the check below sends control to the page-parameter branch.
            ResultDto input = GetRelativeBillInfo(intFromBillNumberId, intFromBillType, intFromBillID);

            string strSelfMadeQCBillCode = string.Empty;

            long intSelfMadeQCBillNumberID = 0;

            long intSelfMadeSendBillNumberID = 0;

            long intSelfMadeTaskBillNumberID = 0;

            long intSelfMadeReceiveBillNumberID = 0;

            long intSelfMadeQCItemsBillNumberID = 0;

            string strSelfMadeSendBillCode = string.Empty;

            string strSelfMadeTaskBillCode = string.Empty;

            string strSelfMadeReceiveBillCode = string.Empty;


            // The raw source identifiers are echoed here whichever branch supplies the other
            // values below.
            Context["frombillnumberid"] = pageParams.FromBillNumberId;
            Context["frombilltype"] = pageParams.FromBillType;
            Context["frombillid"] = pageParams.FromBillId;


            int intPID = 0;

            string strPUserCode = string.Empty,
                strPFullName = string.Empty,
                strIFullName = string.Empty,
                strProduceDate = string.Empty,
                strValidDate = string.Empty,
                strGoodsNumber = string.Empty,
                strMakerName = string.Empty;


            // A positive BillNumberID means the query found an existing bill, and its stored
            // values replace those from the page. Example: no match gives -1, and a row whose
            // billnumberid column is null is read as 0. Both fail the test, so the page parameters
            // are used.
            if (input.BillNumberID > 0)
            {
                strSelfMadeQCBillCode = input.SelfMadeQCBillCode;

                intSelfMadeQCItemsBillNumberID = input.BillNumberID;

                strSelfMadeSendBillCode = input.SelfMadeSendBillCode;

                strSelfMadeTaskBillCode = input.SelfMadeTaskBillCode;

                strSelfMadeReceiveBillCode = input.SelfMadeReceiveBillCode;

                intSelfMadeQCBillNumberID = input.SelfMadeQCBillNumberID;

                intSelfMadeSendBillNumberID = input.SelfMadeSendBillNumberID;

                intSelfMadeTaskBillNumberID = input.SelfMadeTaskBillNumberID;

                intSelfMadeReceiveBillNumberID = input.SelfMadeReceiveBillNumberID;

                intPID = input.PID;

                strPUserCode = input.PUserCode;

                strPFullName = input.PFullName;

                strIFullName = input.IFullName;

                strProduceDate = input.ProduceDate;

                strValidDate = input.ValidDate;

                strGoodsNumber = input.GoodsNumber;

                strMakerName = input.MakerName;
            }
            else
            {
                // Fallback for a bill that does not exist yet. Every value comes from the page
                // parameters, including BillNumberId, which then decides candel below.
                strSelfMadeQCBillCode = pageParams.SelfMadeQCBillCode;

                intSelfMadeQCItemsBillNumberID = pageParams.BillNumberId;

                strSelfMadeSendBillCode = pageParams.SelfMadeSendBillCode;

                strSelfMadeTaskBillCode = pageParams.SelfMadeTaskBillCode;

                strSelfMadeReceiveBillCode = pageParams.SelfMadeReceiveBillCode;

                intSelfMadeQCBillNumberID = pageParams.SelfMadeQCBillNumberID;

                intSelfMadeSendBillNumberID = pageParams.SelfMadeSendBillNumberID;

                intSelfMadeTaskBillNumberID = pageParams.SelfMadeTaskBillNumberID;

                intSelfMadeReceiveBillNumberID = pageParams.SelfMadeReceiveBillNumberID;

                intPID = pageParams.PID;

                strPUserCode = pageParams.PUserCode;

                strPFullName = pageParams.PFullName;

                strIFullName = pageParams.IFullName;

                strProduceDate = pageParams.ProduceDate;

                strValidDate = pageParams.ValidDate;

                strGoodsNumber = pageParams.GoodsNumber;

                strMakerName = pageParams.MakerName;
            }


            Context["billnumberid"] = intSelfMadeQCItemsBillNumberID;

            Context["selfmadeqcbillcode"] = strSelfMadeQCBillCode;
            Context["selfmadesendbillcode"] = strSelfMadeSendBillCode;
            Context["selfmadetaskbillcode"] = strSelfMadeTaskBillCode;
            Context["selfmadereceivebillcode"] = strSelfMadeReceiveBillCode;

            Context["selfmadeqcbillnumberid"] = intSelfMadeQCBillNumberID;
            Context["selfmadesendbillnumberid"] = intSelfMadeSendBillNumberID;
            Context["selfmadetaskbillnumberid"] = intSelfMadeTaskBillNumberID;
            Context["selfmadereceivebillnumberid"] = intSelfMadeReceiveBillNumberID;

            Context["pfullname"] = strPFullName;
            Context["pusercode"] = strPUserCode;
            Context["ifullname"] = strIFullName;
            Context["producedate"] = strProduceDate;
            Context["validdate"] = strValidDate;
            Context["goodsnumber"] = strGoodsNumber;
            // The bill log is shown only when the source type equals the receive-bill enum value.
            Context["showbilllog"] = intFromBillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE;
            Context["pid"] = intPID;
            Context["makername"] = strMakerName;
            // Deleting needs all three conditions. Example: the source is the receive-bill type
            // but no bill was found, so the id is 0 or -1 and candel is false even with the delete
            // limit granted.
            Context["candel"] = intFromBillType == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE
                && intSelfMadeQCItemsBillNumberID > 0
                && LimitSetting.LIMIT_SELFMADEQC_REPORT_DELETE;

            // Calls the LoadBill web method directly. If it fails, the fixed-message exception it
            // throws stops Initialize here, so the Context entries after this line are never set.
            Context["Bill"] = LoadBill(pageParams);

            // intPID may be 0 when neither branch supplied a product. The result is passed to the
            // service unchanged.
            PTypeInfoDto pTypeInfoDto = GetPTypeInfo(intPID);

            Context["itemtypefullname"] = pTypeInfoDto.ItemTypeFullName;

            // 处理产品大类课自定义物料显示自定义规格，单位
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem && pTypeInfoDto.ItemTypeid > 0;

            // Goods-number input needs three things: the user setting, the public service allowing
            // date/goods-number costing, and a positive IfUseGoodsNum on the product. The date
            // flags below skip the product check.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting() && pTypeInfoDto.IfUseGoodsNum > 0;

            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();

            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();

            // When the source bill type is 728, uploads are turned off whatever the limit setting
            // says; any other source uses LIMIT_BILL_UPLOADFILES.
            if (intFromBillType == 728)
            {
                Context["LIMIT_BILL_UPLOADFILES"] = false;
            }
            else { Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES; }

            Context["ShowPrintOrder"] = true;
            Context["SerialPrintVisible"] = true;
            Context["AllowLendToSale"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = true;
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Changing the employee is offered only when the setting allows it and the current
            // user is not an admin.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["BillSettings_IfSType"] = UserConfigSetting.IfSType;
        }

        

        /// <summary>
        /// Loads the bill from the three source identifiers, the product id and the current
        /// session's EID. Any exception is logged with its details and replaced by one carrying
        /// only a fixed message, so the original cause is found only in the log.
        /// </summary>
        [WebMethod]
        public SelfMadeQCItemsBill_LoadBillDto LoadBill(SelfMadeQCItemsBillPageParams pageParams)
        {
            try
            {
                long FromBillNumberId = pageParams.FromBillNumberId;

                int FromBillType = pageParams.FromBillType;

                long FromBillId = pageParams.FromBillId;

                var pid = pageParams.PID;
                return this.SelfMadeQCItemsBillAppService.LoadBill(FromBillNumberId, FromBillType, FromBillId, pid, TelriDor.Web.SessionManager.EID);
            }
            catch (Exception ex)
            {
                this.Log.Log(TelriDor.LogLevel.Error, "LoadBill错误", ex);
                throw new Exception("质检报告不存在或者被删除！");
            }
        }

        /// <summary>
        /// Forwards to the public service. Initialize uses the result for the item type name and
        /// the free-item and goods-number flags.
        /// </summary>
        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            return PublicAppService.GetPTypeInfo(PID);
        }

        /// <summary>
        /// Forwards the product id with the fixed second argument 1.
        /// </summary>
        [WebMethod]
        public IHashObjectList GetPQSolution(int PID)
        {
            return PublicAppService.GetPQSolution(PID, 1);
        }

        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// Uses the static SelectorUtilsService rather than an injected service.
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
        /// Logged as an Add operation by the attribute. Validation failures come back as a result
        /// instead of an exception; other exceptions still propagate.
        /// </summary>
        [BillOperationLog(BillOperationType.Add)]
        [WebMethod]
        public BillResultOutput Save(SelfMadeQCItemsBill_SaveDto input)
        {
            try
            {
                // Only an existing bill (positive BillNumberID) gets its Reviser set to the
                // session EID; a new bill keeps whatever Reviser the client sent.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = TelriDor.Web.SessionManager.EID;
                }
                return this.SelfMadeQCItemsBillAppService.Save(input);
            }
            catch (TelriDor.Web.FrameWorks.Runtime.Validation.ValidationException ex)
            {
                // Flattens the errors of every failed object into one list. Example: two objects
                // with one and two errors give a result holding three errors.
                return ex.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// Asks the public service for a fresh bill header of this page's bill type, seeded with
        /// the header the client sends after saving.
        /// </summary>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// Maps the draft flag to a bill status: 1 gives status 0, and any other value (0, 2,
        /// negative) gives status 1.
        /// </summary>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            int billstatus = 0;

            if (draft == 1) { billstatus = 0; }
            else { billstatus = 1; }

            return PublicAppService.IsPrintTipRequired(billtype, billstatus);
        }

        /// <summary>
        /// Deletes one QC items bill and everything keyed to it in one SQL batch. The bill type
        /// always comes from this page, never from the caller.
        /// </summary>
        [WebMethod]
        public void DeleteBill(long billNumberID, int fromBillType)
        {
            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                param.Add("@BillNumberID", billNumberID);
                param.Add("@BillType", (int)TelriDor.Web.Models.BillType.SELFMADE_QCITEMSBILL_VCHTYPE);

                // The UPDATE has to run first. It finds the source receive-product lines through
                // the From* columns of Bill_SelfMadeQCItemsBill and clears their IsExistsQCItems
                // flag. Once the last DELETE removes those rows, the join could no longer match.
                // The remaining deletes remove logs, attachments, print records, user-defined
                // fields, the index row and the items rows, all keyed by BillType and
                // BillNumberID.
                string sql = @"
                    UPDATE a
                    SET IsExistsQCItems=0
                    FROM Bill_SelfMadeReceiveBill_Product a
                    INNER JOIN Bill_SelfMadeQCItemsBill b
                    ON b.FromBillType=a.BillType AND b.FromBillNumberID=a.BillNumberID AND b.FromBillID=a.ID
                    WHERE b.BillType=@BillType AND b.BillNumberID=@BillNumberID

                    DELETE Bill_OperateLog
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_AttachFiles
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_AttachFiles_Log
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_PrintRecord
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID


	                DELETE Bill_SelfMadePQIndex_UserDefine
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_SelfMadeQCBill_UserDefine
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID
	
	                DELETE Bill_SelfMadePQIndex
	                WHERE BillType=@BillType
	                AND BillNumberID=@BillNumberID

	                DELETE Bill_SelfMadeQCItemsBill
	                WHERE BillType=@BillType
	                AND BillNumberID=@BillNumberID

                    ";
                dbContext.Execute(sql, param);

            }
        }

        /// <summary>
        /// Finds the QC items bill linked to a source line, plus the codes and ids of the related
        /// QC, send, task and receive bills. Only the first row the query returns is read. If
        /// nothing matches, the ResultDto keeps its defaults.
        /// </summary>
        [WebMethod]
        public ResultDto GetRelativeBillInfo(long billNumberID, long billType, long billID)
        {
            ResultDto output = new ResultDto();

            // The first branch covers items bills of type 730. Their index header's From* columns
            // point at a receive-product line. The branch matches when the caller passes type 705
            // with that line's keys, or type 728 with the keys of the QC bill line that the
            // receive line came from. The second branch covers items bills of type 728, where the
            // items row's own BillID is the QC bill line. It matches type 705 through a receive
            // line whose RedWord is 0 and that was derived from that QC line, or type 728 directly
            // on the items row. In the second branch, the task bill is looked up three ways:
            // through the receive line, through the dispatch line the send bill came from, or
            // through the send bill's own task link. The REPLACE swaps one stored character for
            // '/' in the item name. The UNION drops rows that are exact duplicates across the
            // branches.
            string sql = @"
                    --质检报告来自采购入库单，采购入库单可能来自质检单，然后关联送检单，订单
	                SELECT a.BillNumberID,a.BillType,a.FromBillNumberID,a.FromBillType,a.FromBillID,
	                a.BillNumberID SelfMadeQCItemsBillNumberID,
	                b.Maker,rep.PID,rep.ProduceDate,rep.ValidDate,rep.GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(qc.BillNumberID,0) SelfMadeQCBillNumberID,ISNULL(qcindex.BillCode,'') SelfMadeQCBillCode,
	                ISNULL(se.BillNumberID,0) SelfMadeSendBillNumberID,ISNULL(seindex.BillCode,'') SelfMadeSendBillCode,
	                ISNULL(ord.BillNumberID,0) SelfMadeTaskBillNumberID,ISNULL(ordindex.BillCode,'') SelfMadeTaskBillCode,
	                ISNULL(selfmadeindex.BillNumberID,0) SelfMadeReceiveBillNumberID,ISNULL(selfmadeindex.BillCode,'') SelfMadeReceiveBillCode
	                FROM Bill_SelfMadeQCItemsBill a
	                INNER JOIN Bill_SelfMadePQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                INNER JOIN Bill_SelfMadeReceiveBill_Product rep
	                ON b.FromBillNumberID=rep.BillNumberID AND b.FromBillType=rep.BillType AND b.FromBillID=rep.ID
	                LEFT JOIN Bill_SelfMadeIndex selfmadeindex
	                ON rep.BillNumberId=selfmadeindex.BillNumberId AND rep.BillType=selfmadeindex.BillType
	                LEFT JOIN Bas_PType pp
	                ON rep.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON rep.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                LEFT JOIN Bill_SelfMadeQCBill qc
	                ON rep.FromBillNumberID=qc.BillNumberID AND rep.FromBillType=qc.BillType AND rep.FromBillID=qc.ID
	                LEFT JOIN Bill_SelfMadePQIndex qcindex
	                ON qc.BillNumberID=qcindex.BillNumberID AND qc.BillType=qcindex.BillType
	                LEFT JOIN Bill_SelfMadePQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_SelfMadePQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_SelfMadeTaskBill_Product ord
	                ON rep.TaskBillNumberID=ord.BillNumberID AND rep.TaskBillType=ord.BillType AND rep.TaskBillID=ord.ID
	                LEFT JOIN Bill_SelfMadeOrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                WHERE a.BillType=730 AND
	                (
		                (@intFromBillType=705 AND rep.BillNumberID=@intFromBillNumberID AND rep.BillType=@intFromBillType AND rep.ID=@intFromBillID)
		                OR (@intFromBillType=728 AND ISNULL(qc.BillNumberID,0)=@intFromBillNumberID AND ISNULL(qc.BillType,0)=@intFromBillType AND ISNULL(qc.ID,0)=@intFromBillID )
	                )
	                UNION
	                --质检报告来自质检单，质检单关联了送检单，可能关联采购入库单或订单
	                SELECT	a.BillNumberID,a.BillType,a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
	                a.BillNumberID SelfMadeQCItemsBillNumberID,
	                b.Maker,ISNULL(se.PID,0) PID,ISNULL(rep.ProduceDate,'') ProduceDate,ISNULL(rep.ValidDate,'') ValidDate,ISNULL(se.GoodsNumber,'') GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(b.BillNumberID,0) SelfMadeQCBillNumberID,ISNULL(b.BillCode,'') SelfMadeQCBillCode,
	                ISNULL(se.BillNumberID,0) SelfMadeSendBillNumberID,ISNULL(seindex.BillCode,'') SelfMadeSendBillCode,
	                ISNULL(ord.BillNumberID,0) SelfMadeTaskBillNumberID,ISNULL(ordindex.BillCode,'') SelfMadeTaskBillCode,
	                ISNULL(selfmadeindex.BillNumberID,0) SelfMadeReceiveBillNumberID,ISNULL(selfmadeindex.BillCode,'') SelfMadeReceiveBillCode
	                FROM Bill_SelfMadeQCItemsBill a
	                INNER JOIN Bill_SelfMadePQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                LEFT JOIN Bill_SelfMadeQCBill qc    
	                ON a.BillNumberID=qc.BillNumberID AND a.BillType=qc.BillType AND a.BillID=qc.ID
	                LEFT JOIN Bill_SelfMadePQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_SelfMadePQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_SelfMadeReceiveBill_Product rep
	                ON rep.FromBillNumberID=qc.BillNumberId AND rep.FromBillType=qc.BillType AND rep.FromBillID=qc.ID AND rep.RedWord=0
	                LEFT JOIN Bill_SelfMadeIndex selfmadeindex
	                ON rep.BillNumberId=selfmadeindex.BillNumberId AND rep.BillType=selfmadeindex.BillType
                    LEFT JOIN Bill_SelfMadeDispatchBill disd
                    ON se.FromBillNumberID=disd.BillNumberID AND se.FromBillType=disd.BillType AND se.FromBillID=disd.ID
	                LEFT JOIN Bill_SelfMadeTaskBill_Product ord
	                ON (rep.TaskBillNumberID=ord.BillNumberID AND rep.TaskBillType=ord.BillType AND rep.TaskBillID=ord.ID) 
                    or (disd.FromBillNumberID=ord.BillNumberID AND disd.FromBillType=ord.BillType AND disd.FromBillID=ord.ID)
                    OR (se.TaskBillNumberID=ord.BillNumberID AND se.TaskBillType=ord.BillType AND se.TaskBillID=ord.ID)
	                LEFT JOIN Bill_SelfMadeOrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                LEFT JOIN Bas_PType pp
	                ON se.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON se.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                WHERE a.BillType=728 AND 
	                (
		                (@intFromBillType=705 AND ISNULL(rep.BillNumberID,0)=@intFromBillNumberID AND ISNULL(rep.BillType,0)=@intFromBillType AND ISNULL(rep.ID,0)=@intFromBillID)
		                OR (@intFromBillType=728 AND a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.BillID=@intFromBillID)
	                )
	

                 ";

            using (var dbContext = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // The same three parameters feed both UNION branches. Their names match the
                // variables used in the SQL text, not the C# parameter names.
                param.Add("@intFromBillNumberID", billNumberID);
                param.Add("@intFromBillType", billType);
                param.Add("@intFromBillID", billID);

                var result = dbContext.SelectFirstRow(
                  sql,
                param: param,
                commandType: CommandType.Text);

                // A null result leaves every field at its initializer value, so BillNumberID stays
                // -1 and the string fields stay empty.
                if (result != null)
                {
                    output.SelfMadeReceiveBillNumberID = result.GetValue<long>("selfmadereceivebillnumberid", 0L);
                    output.SelfMadeQCBillNumberID = result.GetValue<long>("selfmadeqcbillnumberid", 0L);
                    output.SelfMadeSendBillNumberID = result.GetValue<long>("selfmadesendbillnumberid", 0L);
                    output.SelfMadeTaskBillNumberID = result.GetValue<long>("selfmadetaskbillnumberid", 0L);
                    output.SelfMadeReceiveBillCode = result.GetValue<string>("selfmadereceivebillcode", string.Empty);
                    output.SelfMadeQCBillCode = result.GetValue<string>("selfmadeqcbillcode", string.Empty);
                    output.SelfMadeSendBillCode = result.GetValue<string>("selfmadesendbillcode", string.Empty);
                    output.SelfMadeTaskBillCode = result.GetValue<string>("selfmadetaskbillcode", string.Empty);
                    // The -1 default here, unlike the 0 used for the other ids, applies only when
                    // the column is null. The SQL always selects a.BillNumberID for it.
                    output.SelfMadeQCItemsBillNumberID = result.GetValue<long>("selfmadeqcitemsbillnumberid", -1L);
                    output.PID = result.GetValue<int>("pid", 0);
                    output.GoodsNumber = result.GetValue<string>("goodsnumber", string.Empty);
                    output.ProduceDate = result.GetValue<string>("producedate", string.Empty);
                    output.ValidDate = result.GetValue<string>("validdate", string.Empty);
                    output.PFullName = result.GetValue<string>("pfullname", string.Empty);
                    output.PUserCode = result.GetValue<string>("pusercode", string.Empty);
                    output.IFullName = result.GetValue<string>("ifullname", string.Empty);
                    output.Maker = result.GetValue<int>("maker", 0);
                    output.MakerName = result.GetValue<string>("makername", string.Empty);
                    output.FromBillNumberID = result.GetValue<long>("frombillnumberid", 0L);
                    output.FromBillType = result.GetValue<int>("frombilltype", 0);
                    output.FromBillID = result.GetValue<long>("frombillid", 0L);
                    // This is the field Initialize tests. It is read from the items bill's own
                    // BillNumberID column in both branches.
                    output.BillNumberID = result.GetValue<long>("billnumberid", 0L);
                    output.BillType = result.GetValue<int>("billtype", 0);
                }
            }
            return output;
        }

        /// <summary>
        /// Carries one row of GetRelativeBillInfo back to Initialize or to the client. The ids
        /// default to 0 and the strings to empty, except BillNumberID.
        /// </summary>
        [Serializable]
        public class ResultDto : TelriDor.IDto, TelriDor.IModel
        {
            public int BillType;

            public long SelfMadeReceiveBillNumberID;
            public long SelfMadeQCItemsBillNumberID;
            public long SelfMadeQCBillNumberID;
            public long SelfMadeSendBillNumberID;
            public long SelfMadeTaskBillNumberID;

            public int SelfMadeQCBillType;
            public int SelfMadeSendType;
            public int SelfMadeTaskBillType;

            public int PID;
            public int Maker;

            public long FromBillNumberID;
            public int FromBillType;
            public long FromBillID;
            /// <summary>
            /// Starting at -1 rather than 0 makes "no row found" fail the positive-id test in
            /// Initialize without any extra check.
            /// </summary>
            public long BillNumberID = -1;
            public string SelfMadeReceiveBillCode = string.Empty;
            public string SelfMadeQCBillCode = string.Empty;
            public string SelfMadeSendBillCode = string.Empty;
            public string SelfMadeTaskBillCode = string.Empty;

            public string PFullName = string.Empty;
            public string PUserCode = string.Empty;
            public string IFullName = string.Empty;
            public string GoodsNumber = string.Empty;
            public string ProduceDate = string.Empty;
            public string ValidDate = string.Empty;

            public string MakerName = string.Empty;
        }
    }
}
