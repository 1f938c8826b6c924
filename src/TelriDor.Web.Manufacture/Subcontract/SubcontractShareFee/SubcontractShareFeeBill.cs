/*
 * Serves the subcontract fee-sharing bill page and answers its script's Ajax calls. It requires
 * login and checks access through SubcontractShareFeeBillLimitValidator with the SeePage item.
 * Initialize loads an existing bill when the page parameters carry a positive BillNumberId,
 * otherwise asks for a new one, then adds limit flags to Context. The web methods wrap input DTOs
 * in mappers tagged with the fixed BillTypes value and pass them to the subcontract bill manager,
 * the auditing services, the pass-voucher manager or the public app service. GridColumnsConfig
 * turns per-user column rights into grid column settings.
 */
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelriDor.Web.Models;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee;
using System.Linq.Expressions;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SubcontractShareFee.Dto.OutDto;

namespace TelriDor.Web.Manufacture.Subcontract.SubcontractShareFee
{
    [NeedLogin]
    [AuthorityProviderAttribute(typeof(SubcontractShareFeeBillLimitValidator), SubcontractShareFeeBillPagePowerItem.SeePage)]
    public class SubcontractShareFeeBill : BillBaseController<SubcontractShareFeeBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// These services are resolved once in the constructor and shared by every web method on
        /// this controller instance.
        /// </summary>
        private readonly ISubcontractShareFeeAppService _appService;
        private readonly ISubcontractBillManager _subcontractBillManager;
        private readonly IPassVchManager _passVch;
        private readonly IPublicAppService _publicAppService;
        public SubcontractShareFeeBill()
        {
            _subcontractBillManager = Resolve<ISubcontractBillManager>();
            _publicAppService = Resolve<IPublicAppService>();
            _appService = Resolve<ISubcontractShareFeeAppService>();
            _passVch = Resolve<IPassVchManager>();
        }
        /// <summary>
        /// Every mapper, loader and lookup in this controller uses this single bill type, so it
        /// decides which kind of bill the managers read and write.
        /// </summary>
        public BillType BillTypes
        {
            get
            {
                return BillType.SUBCONTRACT_SHAREFEEBILL_VCHTYPE;
            }
        }

        /// <summary>
        /// Reads the column-right rows for the grid's ConfigID and the session's EID; column 0
        /// holds the field name and column 1 the visibility code.
        /// </summary>
        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            var configs = new FxGridColumnsConfigCollection();
            var dt = _publicAppService.GetBillGridVisibleControlRight(configParams.ConfigID,
                SessionManager.EID);
            // With no rows an empty collection is returned, so no column setting is changed.
            if (dt.Rows.Count <= 0)
                return configs;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string fieldName = dt.Rows[i][0].ToString();
                string stype = dt.Rows[i][1].ToString();
                //不能见       0
                //仅看见       1
                //看见，可打印 2
                if (!string.IsNullOrEmpty(stype))
                {
                    // A code that is not a number makes Convert.ToInt32 throw, and a number
                    // matching none of the three cases adds nothing for that field. Example: a row
                    // (Price, 2) becomes Add(Price, Hidden, Visible).
                    int type = Convert.ToInt32(stype);
                    if (type == (int)ConfigGridUserColumnsVisbile.NoVisible)
                    {
                        // Unseeable columns are switched off as a whole, while the other two codes
                        // keep the column and differ only in the second status passed.
                        configs.AddVisible(fieldName, false);
                    }
                    else if (type == (int)ConfigGridUserColumnsVisbile.Visible)
                    {
                        configs.Add(fieldName, DatafieldStatus.Hidden, DatafieldStatus.Hidden);
                    }
                    else if (type == (int)ConfigGridUserColumnsVisbile.VisiblePrint)
                    {
                        configs.Add(fieldName, DatafieldStatus.Hidden, DatafieldStatus.Visible);
                    }
                }
            }
            return configs;
        }
        #region IBill
        public override void Initialize()
        {
            base.Initialize();
            var newBillSearcher = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            // Zero or a negative id means a new bill; the same searcher object is used either way.
            if (pageParams.BillNumberId > 0)
                Context["DataSource"] = _subcontractBillManager.LoadBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(newBillSearcher);
            else
                Context["DataSource"] = _subcontractBillManager.NewBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(newBillSearcher);
            #region 上传附件数
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            #endregion
            #region 第三方文件上传
            Context["UsedThirdPartyPay"] = UserConfigSetting.UsedThirdPartyPay;
            #endregion
            Context["showFee"] = LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW;
            Context["showReceive"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW;
            // showMenu is true if either the fee or the receive view flag is true.
            Context["showMenu"] = LimitSetting.LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW || LimitSetting.LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW;
            // Without the cost-price limit the page is given a four-asterisk replacement text;
            // with it the text is empty.
            Context["ReplaceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractReceive(string ids)
        {
            // Returns a bill DTO that the app service builds from the given receive ids.
            return _appService.IntroduceSubcontractReceive(ids);

        }
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractShareFeeIndexOutPutDto IntroduceSubcontractFee(string ids)
        {
            return _appService.IntroduceSubcontractFee(ids);

        }
        [Galbenia.Web.Ajax.WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return _publicAppService.GetBillAssist(billAssist);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public BillResultOutput Auditing(SubcontractShareFeeIndexInPutDto buyBill)
        {
            // The auditing manager is resolved on each call rather than held in a field.
            var saleManager = Resolve<ISubcontractBillAuditingManager>();
            var objMap = new DefaultBillObjectMapper<SubcontractShareFeeIndexInPutDto>(buyBill, BillTypes);
            return saleManager.Auditing(objMap);
        }
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SubcontractShareFeeIndexInPutDto enity)
        {
            // Only the bill id and type come from the posted entity; EID is taken from the
            // session, not from the client.
            var pageParam = new RevokeAuditParams();
            pageParam.BillnumberID = enity.BillNumberID;
            pageParam.BillType = enity.BillType;
            pageParam.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(pageParam);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return _publicAppService.GetBillCode(bill);
        }

        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractShareFeeIndexOutPutDto RefreshUIAfterSave(SubcontractShareFeeIndexOutPutDto refreshParams)
        {
            // Uses the page's own BillNumberId and sends it to NewBill, so the result comes from
            // NewBill rather than LoadBill.
            var newBillSearcher = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            return _subcontractBillManager.NewBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(newBillSearcher);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractShareFeeIndexOutPutDto LoadBill(long billNumberId)
        {
            // Unlike Initialize, the id comes from the caller and LoadBill is used whatever its
            // value.
            var newBillSearcher = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = billNumberId,
                BillType = BillTypes
            }, BillTypes);
            return _subcontractBillManager.LoadBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(newBillSearcher);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public BillLoadUrl GetLoadUrl(int billType)
        {
            return SelectorUtilsService.GetLoadUrl(billType);
        }
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.Add)]
        public BillResultOutput Save(SubcontractShareFeeIndexInPutDto input)
        {
            // Save and Pass wrap the same input type in different mappers: DefaultBillObjectMapper
            // for the bill manager, PassBillObjectMapper for the pass-voucher manager.
            var saveMap = new DefaultBillObjectMapper<SubcontractShareFeeIndexInPutDto>(input, BillTypes);
            return _subcontractBillManager.Save(saveMap);
        }
        [Galbenia.Web.Ajax.WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SubcontractShareFeeIndexInPutDto input)
        {
            var passMap = new PassBillObjectMapper<SubcontractShareFeeIndexInPutDto>(input, BillTypes);
            return _passVch.SavePass(passMap);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return _publicAppService.GetBaseData(typeid, type);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public List<BillHeaderDiyDto> GetBillHearderDiyData(int billtype)
        {
            return _publicAppService.GetBillHearderDiyData(billtype);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public SubcontractShareFeeIndexOutPutDto GetNewBillData(HashObject param)
        {
            // Uses the self-made bill manager with BillNumberID fixed at 0, so each call asks for
            // a blank bill.
            var _selfMadeManager = Resolve<ISelfMadeBillManager>();
            var newBillSearcher = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = 0,
                BillType = BillTypes
            }, BillTypes);
            return _selfMadeManager.NewBill<SubcontractShareFeeIndexOutPutDto, LoadBillInputDto>(newBillSearcher);
        }
        [Galbenia.Web.Ajax.WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // Missing keys fall back to -1 for the id, 1 for falg and false for IsIni before the
            // request goes to the public app service.
            var BillNumberId = param.GetValue<long>("billNumberID", -1);
            var falg = param.GetValue<int>("falg", 1);
            var IsIni = param.GetValue<bool>("IsIni", false);
            return _publicAppService.GetLastOrNextBillInfo(BillTypes, BillNumberId, falg, IsIni);
        }
        #endregion
    }
}
