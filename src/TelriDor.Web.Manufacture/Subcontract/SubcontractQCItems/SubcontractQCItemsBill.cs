/*
 * Backs the edit page of a subcontract QC report bill and exposes the page's web methods for
 * loading, saving, deleting and looking up related data. Initialize runs first: it calls
 * GetRelativeBillInfo to find a report that is already linked to the source row given in the page
 * parameters, falls back to the page parameters when none is found, and fills Context with bill
 * numbers, codes, product fields and feature flags. Most web methods pass straight through to the
 * report app service or the shared public app service. DeleteBill and GetRelativeBillInfo run raw
 * SQL on a named database connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using TelriDor;
using TelriDor.Web.Core.Pages;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Logger.BillOperationLog;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using SubcontractQCItemsBill_SaveDto = TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.SubcontractQCItemsBill_SaveDto;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractQCItems
{
    /// <summary>
    /// 委外质检报告 单据编辑侧
    /// </summary>
    [NeedLogin]
    [AuthorityProviderAttribute(typeof(SubcontractQCItemsBillLimitValidator), SubcontractQCItemsBillPagePowerItem.SeePage)]
    public class SubcontractQCItemsBill : BillBaseController<SubcontractQCItemsBillPageParams>, IBillPages
    {
        /// <summary>
        /// Bill type this page works with. The constructor binds the app service to it, and
        /// RefreshUIAfterSave uses it to create the next new bill.
        /// </summary>
        public BillType BillTypes => BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE;

        /// <summary>
        /// 委外质检报告AppService
        /// </summary>
        public ISubcontractQCItemsBillAppService SubcontractQCItemsBillAppService { get; }

        /// <summary>
        /// 单据公共功能Service
        /// </summary>
        public IPublicAppService PublicAppService { get; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SubcontractQCItemsBill()
        {
            // Bind must run right after Resolve, before any other call on the app service, so that
            // later LoadBill and Save calls on it act on this page's bill type.
            SubcontractQCItemsBillAppService = Resolve<ISubcontractQCItemsBillAppService>();
            SubcontractQCItemsBillAppService.Bind(BillTypes);
            PublicAppService = Resolve<IPublicAppService>();
        }

        /// <summary>
        /// 初始化Context
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // IsShow equal to 1 selects the block style and sets isshow to false. Any other value,
            // including 0 when the parameter is absent, selects the second style with isshow true.
            if (pageParams.IsShow == 1)
            {
                Context["style"] = "MyFlexBlock";
                Context["isshow"] = false;
            }
            else
            {
                Context["style"] = "MyFlexBlock2";
                Context["isshow"] = true;
            }

            // The source fields are widened to long here because GetRelativeBillInfo takes the
            // source type as a long. The comparisons further down cast the BillType enum to int,
            // and that still compares correctly against the long.
            long intFromBillNumberId = pageParams.FromBillNumberId;
            long intFromBilltype = pageParams.FromBillType;
            long intFromBillId = pageParams.FromBillId;

            // Looks up an existing report linked to the source row. When no row matches, result
            // keeps the ResultDto default BillNumberID of -1, so the branch below falls back to
            // the page parameters.
            var result =  GetRelativeBillInfo(intFromBillNumberId, intFromBilltype, intFromBillId);

            //委外质检单单据编号
            string strSbContractQCItemsBillCode = string.Empty;
            //委外质检单编号
            long lngSubcontractQCItemsBillNumberID = 0;
            //委外质检单来源单据编号
            long SubcontractQCBillNumberID = 0;
            // Working copies of the related bill ids and codes. Only one branch below fills them,
            // so a found report always overrides whatever the page parameters carried.
            long TaskBillNumberID = 0;
            long lngSubcontractSendBillNumberID = 0;
            long lngSubcontractReceiveBillNumberID = 0;
            string strSubcontractSendBillCode = string.Empty;
            string strSubcontractTaskBillCode = string.Empty;
            string strSubcontractReceiveBillCode = string.Empty;

            Context["frombillnumberid"] = pageParams.FromBillNumberId;
            Context["frombilltype"] = pageParams.FromBillType;
            Context["frombillid"] = pageParams.FromBillId;
            //产品Id
            int intPId = 0;
            string strPUserCode = string.Empty;
            string strPFullName = string.Empty;
            string strIFullName = string.Empty;
            string strProduceDate = string.Empty;
            string strValidDate = string.Empty;
            string strGoodsNumber = string.Empty;
            string strMakerName = string.Empty;

            // A positive BillNumberID means the query found a report. The report's own number is
            // taken from BillNumberID, which is the report row's number in both halves of the
            // query. Example: a match with BillNumberID 120 puts 120 into billnumberid, and the
            // page then opens that existing report.
            if(result.BillNumberID > 0)
            {
                strSbContractQCItemsBillCode = result.SubcontractQCBillCode;
                lngSubcontractQCItemsBillNumberID = result.BillNumberID;
                strSubcontractSendBillCode = result.SubcontractSendBillCode;
                strSubcontractTaskBillCode = result.SubcontractTaskBillCode;
                strSubcontractReceiveBillCode = result.SubcontractReceiveBillCode;
                SubcontractQCBillNumberID = result.SubcontractQCBillNumberID;
                lngSubcontractSendBillNumberID = result.SubcontractSendBillNumberID;
                TaskBillNumberID = result.SubcontractTaskBillNumberID;
                lngSubcontractReceiveBillNumberID = result.SubcontractReceiveBillNumberID;
                intPId =  result.PID;
                strPUserCode = result.PUserCode;
                strPFullName = result.PFullName;
                strIFullName = result.IFullName;
                strProduceDate =  result.ProduceDate;
                strValidDate =  result.ValidDate;
                strGoodsNumber   =  result.GoodsNumber;
                strMakerName = result.MakerName;
            }
            else
            {
                // No linked report was found, so every value comes from the query parameters
                // passed in by the list page.
                strSbContractQCItemsBillCode = pageParams.SubcontractQCBillCode;
                lngSubcontractQCItemsBillNumberID = pageParams.BillNumberId;
                strSubcontractSendBillCode = pageParams.SubcontractSendBillCode;
                strSubcontractTaskBillCode = pageParams.SubcontractTaskBillCode;
                strSubcontractReceiveBillCode = pageParams.SubcontractReceiveBillCode;
                SubcontractQCBillNumberID = pageParams.SubcontractQCBillNumberID;
                lngSubcontractSendBillNumberID = pageParams.SubcontractSendBillNumberID;
                TaskBillNumberID = pageParams.SubcontractTaskBillNumberID;
                lngSubcontractReceiveBillNumberID = pageParams.SubcontractReceiveBillNumberID;
                intPId =  pageParams.PID;
                strPUserCode = pageParams.PUserCode;
                strPFullName = pageParams.PFullName;
                strIFullName = pageParams.IFullName;
                strProduceDate =  pageParams.ProduceDate;
                strValidDate =  pageParams.ValidDate;
                strGoodsNumber   =  pageParams.GoodsNumber;
                strMakerName = pageParams.MakerName;
            }

            //单据编号
            Context["billnumberid"] = lngSubcontractQCItemsBillNumberID;
            //委外质检单单据编号
            Context["subcontractqcbillcode"] = strSbContractQCItemsBillCode;
            //委外送检单单据编码
            Context["subcontractsendbillcode"] = strSubcontractSendBillCode;
            //委外派工单单据编码
            Context["subcontracttaskbillcode"] = strSubcontractTaskBillCode;
            //委外收货单单据编码
            Context["subcontractreceivebillcode"] = strSubcontractReceiveBillCode;
            //委外质检单编号
            Context["subcontractqcbillnumberid"] = SubcontractQCBillNumberID;
            //委外送检单编号
            Context["subcontractsendbillnumberid"] = lngSubcontractSendBillNumberID;
            //委外派工单编号
            Context["subcontracttaskbillnumberid"] = TaskBillNumberID;
            //委外收货单编号
            Context["subcontractreceivebillnumberid"] = lngSubcontractReceiveBillNumberID;
            //产品名称
            Context["pfullname"] = strPFullName;
            // Product code sits next to the product name the page shows.
            Context["pusercode"] = strPUserCode;
            //物料名称
            Context["ifullname"] = strIFullName;
            //生产日期
            Context["producedate"] = strProduceDate;
            //有效日期
            Context["validdate"] = strValidDate;
            //生产批号
            Context["goodsnumber"] = strGoodsNumber;

            // The bill log is shown only when the source is a subcontract receive bill.
            Context["showbilllog"] = intFromBilltype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE;
            //产品Id
            Context["pid"] = intPId;
            //制单人名称
            Context["makername"] = strMakerName;
            //是否允许删除
            Context["candel"] = intFromBilltype == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE && 
                lngSubcontractQCItemsBillNumberID > 0 && LimitSetting.LIMIT_SUBCONTRACTQC_REPORT_DELETE;

            // Loads the bill body here, during initialization. LoadBill swaps any failure for a
            // generic exception, so a failed load stops Initialize and the page does not open.
            Context["Bill"] = LoadBill(pageParams);
            #region 基础设置
            // Uses the product id resolved above, from the query result or the page parameters.
            // With no product, PID stays 0 and the lookup runs with 0.
            var PTypeInfo = GetPTypeInfo(intPId);
            Context["itemtypefullname"] = PTypeInfo.ItemTypeFullName;
            // Free item attributes are shown only when the user setting is on and the product has
            // an item type (ItemTypeid above 0).
            Context["IfUserFreeCustom"] = UserConfigSetting.IsFreeItem && PTypeInfo.ItemTypeid > 0;
            // Batch numbers need three things: the user setting, the public service allowing date
            // and batch costing, and a product flagged for batch use. Produce date and valid date
            // below need only the first two.
            Context["IfUseGoodsNumber"] = UserConfigSetting.IfUseGoodsNumber
                                                 && PublicAppService.AllowDateGoodsnumberCosting()
                                                 && PTypeInfo.IfUseGoodsNum > 0;
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate
                                                 && PublicAppService.AllowDateGoodsnumberCosting();
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate
                                                 && PublicAppService.AllowDateGoodsnumberCosting();

            // 来源为委外质检单时不允许上传附件
            if (intFromBilltype == (int)BillType.SUBCONTRACT_QCBILL_VCHTYPE)
            {
                // The attachment limit is switched off outright for this source type. Every other
                // source uses the global attachment limit.
                Context["LIMIT_BILL_UPLOADFILES"] = false;
            }
            else
            {
                // Read from the global limit settings, so attachment uploads follow the same rule
                // as other bills.
                Context["LIMIT_BILL_UPLOADFILES"] = TelriDor.Web.Config.LimitSetting.LIMIT_BILL_UPLOADFILES;
            }

            // These flags are fixed to true for this page and do not depend on any setting.
            Context["ShowPrintOrder"] = true;//打印订单
            Context["SerialPrintVisible"] = true;
            Context["AllowLendToSale"] = true;
            Context["QueryAtypeVisible"] = true;
            Context["CloseVisible"] = true;//允许关闭订单
            Context["IfDoubleUnit"] = UserConfigSetting.DoubleUnit;
            // Changing the employee on the bill needs the edit setting and is always refused to
            // administrators.
            Context["IfChangeEmployee"] = UserConfigSetting.BillEditEmployee && !UserInfoSetting.IsAdmin;
            Context["BillSettings_IfSType"] = UserConfigSetting.IfSType;

            #endregion

        }

        #region dtos
        /// <summary>
        /// 加载单据
        /// </summary>
        /// <param name="pageParams">从列表传入的query参数</param>
        [WebMethod]
        public SubcontractQCItemsBill_LoadBillDto LoadBill(SubcontractQCItemsBillPageParams pageParams)
        {
            // Every exception is logged with its original detail. The caller then receives only a
            // generic "report does not exist or was deleted" message.
            try
            {
                long fromBillNumberId = pageParams.FromBillNumberId;
                int fromBilltype = pageParams.FromBillType;
                long fromBillId = pageParams.FromBillId;
                int PID = pageParams.PID;

                // The source row identifiers and the product id from the query parameters are
                // passed through together with the logged-in employee id from the session.
                return SubcontractQCItemsBillAppService.LoadBill(fromBillNumberId, fromBilltype, fromBillId, PID, SessionManager.EID);
            }
            catch (Exception ex)
            {
                Log.Log(LogLevel.Error, "LoadBill错误", ex);

                throw new Exception("质检报告不存在或者被删除！");
            }
        }

        /// <summary>
        /// 根据产品id获取产品信息
        /// </summary>
        /// <param name="PID">产品id</param>
        [WebMethod]
        public PTypeInfoDto GetPTypeInfo(int PID)
        {
            // Product details come from the shared public service. Initialize also calls this to
            // decide the item and batch flags.
            return PublicAppService.GetPTypeInfo(PID);
        }

        /// <summary>
        /// 获取不合格采取条件方案
        /// </summary>
        /// <param name="PID">产品id</param>
        [WebMethod]
        public IHashObjectList GetPQSolution(int PID)
        {
            // The second argument is fixed at 0, so callers can pick only the product.
            return PublicAppService.GetPQSolution(PID, 0);
        }

        /// <summary>
        /// 单据自定义字段
        /// </summary>
        /// <param name="billtype"></param>
        [WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            // Custom header fields for the given bill type, passed through unchanged.
            return PublicAppService.GetBillHearderDiyData(billtype);
        }

        /// <summary>
        /// 获取载入单据url
        /// </summary>
        /// <param name="billtype"></param>
        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            // The URL used to load a source bill of the given type comes from the shared selector
            // utilities.
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 生成单据号
        /// </summary>
        /// <param name="bill">单据参数</param>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            // Bill code generation is left entirely to the public service, which uses the values
            // in the supplied DTO.
            return PublicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取辅助属性数据
        /// </summary>
        /// <param name="billAssist">已选的辅助属性</param>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            // Returns assist-attribute data based on the attributes already chosen in the input.
            return PublicAppService.GetBillAssist(billAssist);
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="input">数据入口</param>
        [BillOperationLog(BillOperationType.Add)]
        [WebMethod]
        public BillResultOutput Save(SubcontractQCItemsBill_SaveDto input)
        {
            // Only ValidationException is turned into a result. Any other exception reaches the
            // caller.
            try
            {
                // A positive BillNumberID marks an edit of a saved report, so the current employee
                // is recorded as reviser. New reports (BillNumberID 0) keep no reviser.
                if (input.BillNumberID > 0)
                {
                    input.Reviser = SessionManager.EID;
                }
                return SubcontractQCItemsBillAppService.Save(input);
            }
            catch (ValidationException valEx)
            {
                // Errors from every validated object are merged into one list and returned as a
                // normal save result, so the client sees messages rather than a failure.
                return valEx.Objects.SelectMany(i => i.Errors).ToList().AsResult();
            }
        }

        /// <summary>
        /// 保存完成后刷新ui到下一张单(按照业务逻辑)
        /// </summary>
        /// <param name="refreshparams">参数</param>
        [WebMethod]
        public BillHeaderDto RefreshUIAfterSave(BillHeaderDto refreshparams)
        {
            // Builds the header of the next new bill of this page's type from the values the
            // client sends after a save.
            return PublicAppService.NewBill(BillTypes, refreshparams);
        }

        #endregion

        /// <summary>
        /// 获取基础数据
        /// </summary>
        /// <param name="typeid">类型Id</param>
        /// <param name="type">类型</param>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            // Base data lookup by id and type name, passed through to the public service.
            return PublicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 是否必须打印弹窗
        /// </summary>
        /// <param name="billtype">单据类型</param>
        /// <param name="draft">状态(0保存 1草稿)</param>
        [WebMethod]
        public bool IsPrintTipRequired(int billtype, int draft)
        {
            // Maps the page's draft flag to the value the public service expects: draft 1 becomes
            // 0, and any other draft value becomes 1. Example: saving for real with draft 0 sends
            // 1.
            int intbilltype = 0;
            if (draft == 1)
            {
                intbilltype = 0;
            }
            else
            {
                intbilltype = 1;
            }
            return PublicAppService.IsPrintTipRequired(billtype, intbilltype);
        }

        /// <summary>
        /// Removes a report and everything attached to it, and clears the linked receive-bill
        /// product's mark that a report exists. Every statement is limited to the report bill type
        /// and the given bill number.
        /// </summary>
        [WebMethod]
        public void DeleteBill(long billNumberID, int fromBillType)
        {
            // The connection comes from a named factory. The using block disposes the context once
            // the batch has run.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("zjGzSupplierQuality").Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@BillNumberID", billNumberID);
                dbParams.Add("@BillType", (int)BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE);
                // The UPDATE has to come first: it finds the receive-bill product rows through the
                // report's FromBill columns, and that join would match nothing once the report
                // rows are deleted. Logs, attachments, print records, custom fields and index rows
                // are deleted before the report rows themselves.
                string sqlText = @"
                    UPDATE a
                    SET IsExistsQCItems=0
                    FROM Bill_SubcontractReceiveBill_Product a
                    INNER JOIN Bill_SubcontractQCItemsBill b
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


	                DELETE Bill_SubcontractPQIndex_UserDefine
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID

	                DELETE Bill_SubcontractQCBill_UserDefine
                    WHERE BillType=@BillType
                    AND BillNumberID=@BillNumberID
	
	                DELETE Bill_SubcontractPQIndex
	                WHERE BillType=@BillType
	                AND BillNumberID=@BillNumberID

	                DELETE Bill_SubcontractQCItemsBill
	                WHERE BillType=@BillType
	                AND BillNumberID=@BillNumberID

                    ";
                // The whole script is sent in a single Execute call with the shared parameters.
                dbcontext.Execute(sqlText, dbParams);
            }
        }
        /// <summary>
        /// 获取相关单据信息
        /// </summary>
        /// <param name="billNumberID">来源单据编号</param>
        /// <param name="billType">来源单据类型</param>
        /// <param name="billID">来源单据子表编号</param>
        [WebMethod]
        public ResultDto GetRelativeBillInfo(long billNumberID, long billType,long billID)
        {
            // A fresh result keeps BillNumberID at -1 unless a row is found, and Initialize relies
            // on that to use the page parameters instead.
            ResultDto result = new ResultDto();
            // Two SELECTs joined by UNION. The first finds reports of type 830 whose index row
            // points at a receive-bill product row, then follows that row back to its QC bill,
            // send bill, task bill and their index codes. The second finds reports of type 828
            // that sit on QC bill rows, then finds the send bill, a non-red-word receive row and
            // the task bill through either route. The parameters choose the match: source type 804
            // must equal the receive product row, and source type 828 must equal the QC row.
            // Missing links come back as 0 or an empty string through ISNULL.
            string sqlText = @"
                    --质检报告来自采购入库单，采购入库单可能来自质检单，然后关联送检单，订单
	                SELECT a.BillNumberID,a.BillType,a.FromBillNumberID,a.FromBillType,a.FromBillID,
	                a.BillNumberID SubcontractQCItemsBillNumberID,
	                b.Maker,rep.PID,rep.ProduceDate,rep.ValidDate,rep.GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(qc.BillNumberID,0) SubcontractQCBillNumberID,ISNULL(qcindex.BillCode,'') SubcontractQCBillCode,
	                ISNULL(se.BillNumberID,0) SubcontractSendBillNumberID,ISNULL(seindex.BillCode,'') SubcontractSendBillCode,
	                ISNULL(ord.BillNumberID,0) SubcontractTaskBillNumberID,ISNULL(ordindex.BillCode,'') SubcontractTaskBillCode,
	                ISNULL(subcontractindex.BillNumberID,0) SubcontractReceiveBillNumberID,ISNULL(subcontractindex.BillCode,'') SubcontractReceiveBillCode
	                FROM Bill_SubcontractQCItemsBill a
	                INNER JOIN Bill_SubcontractPQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                INNER JOIN Bill_SubcontractReceiveBill_Product rep
	                ON b.FromBillNumberID=rep.BillNumberID AND b.FromBillType=rep.BillType AND b.FromBillID=rep.ID
	                LEFT JOIN Bill_SubcontractIndex subcontractindex
	                ON rep.BillNumberId=subcontractindex.BillNumberId AND rep.BillType=subcontractindex.BillType
	                LEFT JOIN Bas_PType pp
	                ON rep.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON rep.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                LEFT JOIN Bill_SubcontractQCBill qc
	                ON rep.FromBillNumberID=qc.BillNumberID AND rep.FromBillType=qc.BillType AND rep.FromBillID=qc.ID
	                LEFT JOIN Bill_SubcontractPQIndex qcindex
	                ON qc.BillNumberID=qcindex.BillNumberID AND qc.BillType=qcindex.BillType
	                LEFT JOIN Bill_SubcontractPQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_SubcontractPQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_SubcontractTaskBill_Product ord
	                ON rep.TaskBillNumberID=ord.BillNumberID AND rep.TaskBillType=ord.BillType AND rep.TaskBillID=ord.ID
	                LEFT JOIN Bill_SubcontractOrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                WHERE a.BillType=830 AND
	                (
		                (@intFromBillType=804 AND rep.BillNumberID=@intFromBillNumberID AND rep.BillType=@intFromBillType AND rep.ID=@intFromBillID)
		                OR (@intFromBillType=828 AND ISNULL(qc.BillNumberID,0)=@intFromBillNumberID AND ISNULL(qc.BillType,0)=@intFromBillType AND ISNULL(qc.ID,0)=@intFromBillID )
	                )
	                UNION
	                --质检报告来自质检单，质检单关联了送检单，可能关联采购入库单或订单
	                SELECT	a.BillNumberID,a.BillType,a.BillNumberID FromBillNumberID,a.BillType FromBillType,a.BillID FromBillID,
	                a.BillNumberID SubcontractQCItemsBillNumberID,
	                b.Maker,ISNULL(se.PID,0) PID,ISNULL(rep.ProduceDate,'') ProduceDate,ISNULL(rep.ValidDate,'') ValidDate,ISNULL(se.GoodsNumber,'') GoodsNumber,
	                pp.FullName PFullName,pp.UserCode PUserCode,REPLACE(ISNULL(ii.FullName,''),'я','/') IFullName,ISNULL(ee.FullName,'') MakerName,
	                ISNULL(b.BillNumberID,0) SubcontractQCBillNumberID,ISNULL(b.BillCode,'') SubcontractQCBillCode,
	                ISNULL(se.BillNumberID,0) SubcontractSendBillNumberID,ISNULL(seindex.BillCode,'') SubcontractSendBillCode,
	                ISNULL(ord.BillNumberID,0) SubcontractTaskBillNumberID,ISNULL(ordindex.BillCode,'') SubcontractTaskBillCode,
	                ISNULL(subcontractindex.BillNumberID,0) SubcontractReceiveBillNumberID,ISNULL(subcontractindex.BillCode,'') SubcontractReceiveBillCode
	                FROM Bill_SubcontractQCItemsBill a
	                INNER JOIN Bill_SubcontractPQIndex b
	                ON a.BillNumberID=b.BillNumberID AND a.BillType=b.BillType
	                LEFT JOIN Bill_SubcontractQCBill qc    
	                ON a.BillNumberID=qc.BillNumberID AND a.BillType=qc.BillType AND a.BillID=qc.ID
	                LEFT JOIN Bill_SubcontractPQSendBill se
	                ON qc.FromBillNumberID=se.BillNumberId AND qc.FromBillType=se.BillType AND qc.FromBillID=se.ID
	                LEFT JOIN Bill_SubcontractPQIndex seindex
	                ON se.BillNumberId=seindex.BillNumberId AND se.BillType=seindex.BillType
	                LEFT JOIN Bill_SubcontractReceiveBill_Product rep
	                ON rep.FromBillNumberID=qc.BillNumberId AND rep.FromBillType=qc.BillType AND rep.FromBillID=qc.ID AND rep.RedWord=0
	                LEFT JOIN Bill_SubcontractIndex subcontractindex
	                ON rep.BillNumberId=subcontractindex.BillNumberId AND rep.BillType=subcontractindex.BillType
	                LEFT JOIN Bill_SubcontractTaskBill_Product ord
	                ON (rep.TaskBillNumberID=ord.BillNumberID AND rep.TaskBillType=ord.BillType AND rep.TaskBillID=ord.ID)
                    OR (se.TaskBillNumberID=ord.BillNumberID AND se.TaskBillType=ord.BillType AND se.TaskBillID=ord.ID)
	                LEFT JOIN Bill_SubcontractOrderIndex ordindex
	                ON ord.BillNumberID=ordindex.BillNumberId AND ord.BillType=ordindex.Billtype
	                LEFT JOIN Bas_PType pp
	                ON se.PID=pp.PID
	                LEFT JOIN Bas_PType_Item ii
	                ON se.ItemID=ii.ItemID
	                LEFT JOIN Bas_Employee ee
	                ON b.Maker=ee.EID
	                WHERE a.BillType=828 AND 
	                (
		                (@intFromBillType=804 AND ISNULL(rep.BillNumberID,0)=@intFromBillNumberID AND ISNULL(rep.BillType,0)=@intFromBillType AND ISNULL(rep.ID,0)=@intFromBillID)
		                OR (@intFromBillType=828 AND a.BillNumberID=@intFromBillNumberID AND a.BillType=@intFromBillType AND a.BillID=@intFromBillID)
	                )
	
                 ";
            // This uses the same named connection as DeleteBill, so lookups and deletes work on
            // one database.
            using (var dbcontext = IocInstance.Resolve<IDbContextFactory>("zjGzSupplierQuality").Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@intFromBillNumberID", billNumberID);
                dbParams.Add("@intFromBillType", billType);
                dbParams.Add("@intFromBillID", billID);
                // Only the first returned row is used. UNION drops exact duplicates but sets no
                // order, so when several reports match, which one wins is not fixed.
                var resultInfo = dbcontext.SelectFirstRow(sqlText, dbParams);
                // With no row, every field keeps its ResultDto default.
                if (resultInfo != null)
                {
                    result.SubcontractReceiveBillNumberID = resultInfo.GetValue<long>("subcontractreceivebillnumberid");
                    result.SubcontractQCBillNumberID = resultInfo.GetValue<long>("subcontractqcbillnumberid");
                    result.SubcontractSendBillNumberID = resultInfo.GetValue<long>("subcontractsendbillnumberid");
                    result.SubcontractTaskBillNumberID = resultInfo.GetValue<long>("subcontracttaskbillnumberid");
                    result.SubcontractReceiveBillCode = resultInfo.GetValue<string>("subcontractreceivebillcode");
                    result.SubcontractQCBillCode = resultInfo.GetValue<string>("subcontractqcbillcode");
                    result.SubcontractSendBillCode = resultInfo.GetValue<string>("subcontractsendbillcode");
                    result.SubcontractTaskBillCode = resultInfo.GetValue<string>("subcontracttaskbillcode");
                    // Read with a default of -1, so a missing value stays apart from a real id of
                    // 0.
                    result.SubcontractQCItemsBillNumberID = resultInfo.GetValue<long>("subcontractqcitemsbillnumberid",-1);
                    result.PID =  resultInfo.GetValue<int>("pid");
                    result.GoodsNumber = resultInfo.GetValue<string>("goodsnumber");
                    result.ProduceDate = resultInfo.GetValue<string>("producedate");
                    result.ValidDate = resultInfo.GetValue<string>("validdate");
                    result.PFullName = resultInfo.GetValue<string>("pfullname");
                    result.PUserCode = resultInfo.GetValue<string>("pusercode");
                    result.IFullName = resultInfo.GetValue<string>("ifullname");
                    result.Maker = resultInfo.GetValue<int>("maker");
                    result.MakerName = resultInfo.GetValue<string>("makername");
                    result.FromBillNumberID = resultInfo.GetValue<long>("frombillnumberid");
                    result.FromBillType = resultInfo.GetValue<int>("frombilltype");
                    result.FromBillID = resultInfo.GetValue<long>("frombillid");
                    result.BillNumberID = resultInfo.GetValue<long>("billnumberid");
                    result.BillType = resultInfo.GetValue<int>("billtype");
                }
            }
            return result;
        }
        /// <summary>
        /// Carries the lookup result to Initialize and to web callers. Its fields are public, with
        /// defaults of 0 or an empty string. BillNumberID defaults to -1, which is how Initialize
        /// tells that no report was found.
        /// </summary>
        [Serializable]
        public class ResultDto:IDto
        {
             /// <summary>
            /// 单据类型
            /// </summary>
            public int BillType = 0;
            /// <summary>
            /// 委外收货单单据编号
            /// </summary>
            public string SubcontractReceiveBillCode = string.Empty;
            /// <summary>
            /// 委外收货单号
            /// </summary>
            public long SubcontractReceiveBillNumberID = 0;
            /// <summary>
            /// 委外质检报告编号
            /// </summary>
            public long SubcontractQCItemsBillNumberID = 0;
            /// <summary>
            /// 委外质检单来源单号
            /// </summary>
            public long SubcontractQCBillNumberID = 0;
            /// <summary>
            ///  委外质检单来源编码
            /// </summary>
            public string SubcontractQCBillCode = string.Empty;
            /// <summary>
            /// 委外质检单来源单据类型
            /// </summary>
            public int SubcontractQCBillType = 0;
            /// <summary>
            /// 委外质检单送检单号
            /// </summary>
            public long SubcontractSendBillNumberID = 0;
            /// <summary>
            /// 委外质检单送检单号编码
            /// </summary>
            public string SubcontractSendBillCode = string.Empty;
            /// <summary>
            /// 委外质检单送检单据类型
            /// </summary>
            public int SubcontractSendType = 0;
            /// <summary>
            /// 委外质检单订单号
            /// </summary>
            public long SubcontractTaskBillNumberID = 0;
            /// <summary>
            /// 委外质检单订单编码
            /// </summary>
            public string SubcontractTaskBillCode = string.Empty;
            /// <summary>
            /// 委外质检单订单单据类型
            /// </summary>
            public int SubcontractTaskBillType = 0;
            /// <summary>
            /// 委外质检单产品编号
            /// </summary>
            public int PID = 0;
            /// <summary>
            /// 委外质检单生产批号
            /// </summary>
            public string GoodsNumber = string.Empty;
            /// <summary>
            /// 委外质检单生产日期
            /// </summary>
            public string ProduceDate = string.Empty;
            /// <summary>
            /// 委外质检单有效日期
            /// </summary>
            public string ValidDate = string.Empty;
            /// <summary>
            /// 委外质检单产品名称
            /// </summary>
            public string PFullName = string.Empty;
            /// <summary>
            /// 委外质检单产品代码
            /// </summary>
            public string PUserCode = string.Empty;
            /// <summary>
            /// 委外质检单物料名称
            /// </summary>
            public string IFullName = string.Empty;
            /// <summary>
            /// 委外质检单制单人
            /// </summary>
            public int Maker = 0;
            /// <summary>
            /// 委外质检单制单人名称
            /// </summary>
            public string MakerName = string.Empty;
            /// <summary>
            /// 单据来源编号
            /// </summary>
            public long FromBillNumberID = 0;
            /// <summary>
            /// 单据来源类型
            /// </summary>
            public int FromBillType = 0;
            /// <summary>
            /// 单据来源Id
            /// </summary>
            public long FromBillID = 0;
            /// <summary>
            /// 单据编号
            /// </summary>
            public long BillNumberID = -1;
        }
    }
}
