/*
 * Backs the cost-processing fee-sharing bill page and its Ajax calls. The constructor resolves
 * three services. Initialize loads the bill named by BillNumberId, or starts a new one, and stores
 * it with some permission flags in Context. The web methods pass each client action (load, save,
 * draft, audit, revoke, lookups, navigation) to a service, often through a mapper tagged with this
 * page's bill type. GridColumnsConfig turns a per-user visibility table into grid column settings,
 * and SelfMadeShareFeeBillLimitValidator checks access.
 */
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.PassVch;
using TelriDor.Web.Core.Operator.Power;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks.ControlsEx;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Manufacture.Core.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.InDto;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeShareFee.Dto.OutDto;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Data;

namespace TelriDor.Web.Manufacture.SelfMade.SelfMadeShareFee
{
    /// <summary>
    /// The user must be signed in, and the page is gated by the validator's SeePage case, which
    /// needs a matching parameter object and a passing IsVisit.
    /// </summary>
    [NeedLogin]
    [AuthorityProvider(typeof(SelfMadeShareFeeBillLimitValidator), SelfMadeShareFeeBillPagePowerItem.SeePage)]
    public class SelfMadeShareFeeBill : BillBaseController<SelfMadeShareFeeBillPageParams>, IBillPages, IGridConfigColumns
    {
        /// <summary>
        /// The three fields below are resolved once in the constructor and shared by the web
        /// methods; Auditing, Pass, RevokeAuditBill and GetNewBillData resolve their own services
        /// on each call instead.
        /// </summary>
        private readonly ISelfMadeBillManager _madeBillManager;
        private readonly ISelfMadeShareFeeAppService _madeShareFeeAppService;
        private readonly IPublicAppService _publicAppService;

        public SelfMadeShareFeeBill()
        {
            _publicAppService = Resolve<IPublicAppService>();
            _madeShareFeeAppService = Resolve<ISelfMadeShareFeeAppService>();
            _madeBillManager = Resolve<ISelfMadeBillManager>();
        }

        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillTypes { get { return BillType.SELFMADE_SHAREFEEBILL_VCHTYPE; } }

        public FxGridColumnsConfigCollection GridColumnsConfig(FxGridConfigParams configParams)
        {
            FxGridColumnsConfigCollection result = new FxGridColumnsConfigCollection();
            DataTable dt = this._publicAppService.GetBillGridVisibleControlRight(configParams.ConfigID, SessionManager.EID);
            // When there are no rows for this config and operator, the result is an empty
            // collection.
            if (dt.Rows.Count <= 0)
            {
                return result;
            }
            for (Int32 i = 0; i < dt.Rows.Count; i++)
            {
                // Column 0 holds the field name and column 1 its visibility code; a row with an
                // empty code is skipped, and a non-numeric code makes Convert.ToInt32 throw a
                // FormatException.
                String name = dt.Rows[i][0].ToString();
                String val = dt.Rows[i][1].ToString();
                if (string.IsNullOrEmpty(val))
                {
                    continue;
                }
                var intVal = Convert.ToInt32(val);

                // Code 0 hides the field, code 1 passes Visible for both statuses, and code 2
                // passes Visible then ReadOnly; for example, the row ("Qty", "2") gives Qty as
                // Visible and ReadOnly. Any other code adds nothing for that field.
                switch (intVal)
                {
                    case 0:
                        result.AddVisible(name, false);
                        break;
                    case 1:
                        result.Add(name, DatafieldStatus.Visible, DatafieldStatus.Visible);
                        break;
                    case 2:
                        result.Add(name, DatafieldStatus.Visible, DatafieldStatus.ReadOnly);
                        break;
                }
            }
            return result;
        }


        /// <summary>
        /// 初始化方法
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The mapper wraps the page's BillNumberId and this page's bill type;
            // RefreshUIAfterSave, LoadBill and GetNewBillData build the same shape.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            // A positive ID loads that saved bill; zero or a negative ID starts a blank bill
            // through NewBill.
            if (0 < pageParams.BillNumberId)
            {
                Context["DataSource"] = this._madeBillManager.LoadBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(mapper);
            }
            else
            {
                Context["DataSource"] = this._madeBillManager.NewBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(mapper);
            }
            Context["LIMIT_BILL_UPLOADFILES"] = LimitSetting.LIMIT_BILL_UPLOADFILES;
            Context["showFee"] = LimitSetting.LIMIT_SELFMADERECEIVE_BILL_VIEW;
            // Without the cost-price right the client gets "****" as replacement text; with the
            // right it gets an empty string.
            Context["ReplaceText"] = LimitSetting.LIMIT_CHECKCOSTPRICE ? "" : "****";
        }

        #region 业务单据

        /// <summary>
        /// 获取收货单关键字
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeShareFeeIndexOutputDto IntroduceReceiveByShareFeeBill(string ids)
        {
            // The client's ids string goes unchanged to the fee-sharing service.
            return this._madeShareFeeAppService.IntroduceReceiveByShareFeeBill(ids);
        }

        /// <summary>
        /// 获取单据关键字
        /// </summary>
        /// <param name="bill"></param>
        /// <returns></returns>
        [WebMethod]
        public string GetBillCode(BillCodeDto bill)
        {
            return _publicAppService.GetBillCode(bill);
        }

        /// <summary>
        /// 获取辅助项数据
        /// </summary>
        /// <param name="billAssist"></param>
        /// <returns></returns>
        [WebMethod]
        public BillAssist GetBillAssist(BillAssist billAssist)
        {
            return _publicAppService.GetBillAssist(billAssist);
        }

        /// <summary>
        /// 保存后重新获取单据信息
        /// </summary>
        /// <param name="refreshParams"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeShareFeeIndexOutputDto RefreshUIAfterSave(SelfMadeShareFeeIndexOutputDto refreshParams)
        {
            // The mapper is built from the page's BillNumberId, not from refreshParams, and
            // NewBill's result is returned, so after saving the client gets a new-bill state.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = pageParams.BillNumberId,
                BillType = BillTypes
            }, BillTypes);
            return this._madeBillManager.NewBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(mapper);
        }

        #endregion

        #region 通用方法

        /// <summary>
        /// 载入方法
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeShareFeeIndexOutputDto LoadBill(long billNumberId)
        {
            // Unlike Initialize, this takes the ID from the client and always calls LoadBill,
            // whatever the value.
            var mapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = billNumberId,
                BillType = BillTypes
            }, BillTypes);
            return _madeBillManager.LoadBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(mapper);
        }

        /// <summary>
        /// 单据审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [WebMethod]
        public BillResultOutput Auditing(SelfMadeShareFeeIndexInputDto dto)
        {
            var manager = Resolve<ISelfMadeBillAuditingManager>();
            var mapper = new DefaultBillObjectMapper<SelfMadeShareFeeIndexInputDto>(dto, BillTypes);
            return manager.Auditing(mapper); ;
        }

        /// <summary>
        /// 单据反审核
        /// </summary>
        /// <param name="enity"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.ReverseAudit)]
        public ResultOutput RevokeAuditBill(SelfMadeShareFeeIndexInputDto enity)
        {
            // The bill ID and type come from the client's DTO, while the operator EID is taken
            // from the session.
            RevokeAuditParams arguments = new RevokeAuditParams();
            arguments.BillnumberID = enity.BillNumberID;
            arguments.BillType = enity.BillType;
            arguments.EID = SessionManager.EID;
            return Resolve<IBillAuditingProvider>().RevokeAuditBill(arguments);
        }

        [WebMethod]
        public BillLoadUrl GetLoadUrl(int billtype)
        {
            return SelectorUtilsService.GetLoadUrl(billtype);
        }

        /// <summary>
        /// 保存
        /// </summary>
        [WebMethod]
        [BillOperationLog(BillOperationType.Modify)]
        public BillResultOutput Save(SelfMadeShareFeeIndexInputDto input)
        {
            // Save and Pass both wrap the input with this page's bill type; Save uses the default
            // mapper with the bill manager, and Pass uses the pass mapper with IPassVchManager.
            var mapper = new DefaultBillObjectMapper<SelfMadeShareFeeIndexInputDto>(input, BillTypes);
            return _madeBillManager.Save(mapper);
        }

        /// <summary>
        /// 存草稿
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [WebMethod]
        [BillOperationLog(BillOperationType.Pass)]
        public BillResultOutput Pass(SelfMadeShareFeeIndexInputDto input)
        {
            var manager = Resolve<IPassVchManager>();
            var mapper = new PassBillObjectMapper<SelfMadeShareFeeIndexInputDto>(input, BillTypes);
            return manager.SavePass(mapper);
        }

        /// <summary>
        /// 获取基础资料
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        [WebMethod]
        public object GetBaseData(int typeid, string type)
        {
            return _publicAppService.GetBaseData(typeid, type);
        }

        /// <summary>
        /// 获取新单据信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [WebMethod]
        public SelfMadeShareFeeIndexOutputDto GetNewBillData(HashObject param)
        {
            var manager = Resolve<ISelfMadeBillManager>();
            // This always asks for a new bill with ID 0, the same path Initialize takes when there
            // is no saved bill.
            var dtMapper = new DefaultLoadBillObjectMapper<LoadBillInputDto>(new LoadBillInputDto()
            {
                BillNumberID = 0,
                BillType = BillTypes
            }, BillTypes);
            return manager.NewBill<SelfMadeShareFeeIndexOutputDto, LoadBillInputDto>(dtMapper);
        }

        /// <summary>
        /// 获取下一个单据信息
        /// </summary>
        /// <returns></returns>
        [WebMethod]
        public DataTable GetLastOrNextBillInfo(HashObject param)
        {
            // A missing billNumberID key defaults to -1 and a missing falg key to 1; these values,
            // IsIni and this page's bill type go to the public service.
            long billnumbberId = param.GetValue<long>("billNumberID",-1);
            int falg = param.GetValue<int>("falg", 1);
            bool isIni = param.GetValue<bool>("IsIni");
            return this._publicAppService.GetLastOrNextBillInfo(BillTypes, billnumbberId, falg, isIni);
        }
        #endregion
    }
}
