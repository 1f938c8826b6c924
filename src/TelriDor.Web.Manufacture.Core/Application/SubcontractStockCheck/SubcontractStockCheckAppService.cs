/*
 * Handles the subcontract stock-check bill: building a new draft, loading a saved one, submitting
 * it for audit and passing it. Saving and posting are handed to a save-pass provider injected at
 * construction. LoadBill reads the bill header and lines through stored procedures, then fills
 * each line with workshop quantity, auxiliary units, user-defined fields and serial columns.
 * Auditing maps the save DTO to audit parameters and runs verification and the maker audit. When
 * the maker audit approves a non-draft bill and auto-pass is enabled, it calls SavePass. A small
 * mapper class at the end ties the save DTO to its fixed bill type.
 */
using AutoMapper;
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.Serial;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractStockCheckIndex;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using TelriDor.Web.Models.Serial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractStockCheck
{
    /// <summary>
    /// 委外盘点申请单服务
    /// </summary>
    [IocServiceNamed("SUBCONTRACT_STOCKCHECKBILL_VCHTYPE")]
    public partial class SubcontractStockCheckAppService : BillBaseAppProvider, ISubcontractStockCheckAppService
    {
        /// <summary>
        /// Public and settable, but the constructor overwrites it with the configuration's factory;
        /// LoadBill opens its connection through it.
        /// </summary>
        public IDbContextFactory dbFactory { get; set; }

        protected readonly ISubcontractStockCheckDomainService domainService;
        protected Web.BillPublicService.AppServices.BillAppUtils billAppUtils;
        public IPublicAppService PublicAppService;
        /// <summary>
        ///委外盘点申请单服务
        /// </summary>
        public SubcontractStockCheckAppService(IBillAppConfiguration configuration
            , ISubcontractStockCheckDomainService domainService
            , IPublicAppService publicAppService
            , SubcontractStockCheckBillSavePassProvider savePassProvider)
            : base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Built from members inherited from the base class. It supplies the default stype, the
            // bill code manager and the user-defined binders used by NewBill and Auditing.
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, dbFactory, this.session);
            this.savePassProvider = savePassProvider;
            this.PublicAppService = publicAppService;
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Save(SubcontractStockCheckBillIndex_SaveDto input)
        {
            // Saving goes entirely through the save-pass provider; this service adds no checks of
            // its own.
            return savePassProvider.Save(input);
        }

        /// <summary>
        /// 新建单据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public SubcontractStockCheckBillIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            // The only data read here is the default stype and the generated code; the model
            // starts as a draft made by the current user.
            SubcontractStockCheckBillIndex_LoadBillDto model = new SubcontractStockCheckBillIndex_LoadBillDto();
            model.Maker = session.UserId;
            model.MakerName = session.UserName();
            // The formatted current date is reused as the code-generation date, so the bill code
            // and the bill date agree.
            model.BillDate = System.DateTime.Now.FormatCN();
            StypeEntity stype = billAppUtils.GetDefaultStype();
            model.SID = stype.SID;
            model.SFullName = stype.SFullname;

            GetBillCodeEntity codein = new GetBillCodeEntity();
            codein.BillType = obj.BillType;
            codein.BillNumberID = obj.BillNumberID;
            codein.BillDate = model.BillDate;
            codein.SID = model.SID;

            // Employee and department names feed the bill-code rule only for users who may not
            // edit the employee and are not admins; otherwise those fields stay unset.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                codein.EFullName = SessionManager.UserName;
                codein.DFullName = UserInfoSetting.DepartmentName;
            }
            codein.MakerName = SessionManager.UserName;
            // Called only after every code input is filled, since the code is derived from type,
            // number, date, stype and names.
            model.BillCode = this.billAppUtils.BillCodeManager.GetBillCode(codein);

            model.GridType = userConfig.Gridtype;
            model.Draft = true;
            // The stock quantity cutoff defaults to today, the same value as the bill date.
            model.StockQtyEndDate = System.DateTime.Now.FormatCN();
            return model;
        }

        /// <summary>
        /// 修改单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public SubcontractStockCheckBillIndex_LoadBillDto LoadBill(LoadBillInputDto input)
        {
            var result = new SubcontractStockCheckBillIndex_LoadBillDto();
            // One context serves every query below and is disposed when the method returns or
            // throws.
            using (IDbContext db = dbFactory.Create())
            {
                // FirstOrDefault returns null if no index row exists for this bill number and
                // type; that is reported as a missing bill.
                result = db.Query<SubcontractStockCheckBillIndex_LoadBillDto>("[Web_SubcontractIndexQuery_StockCheck]",
                        new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)
                {
                    throw new FatalException("单据不存在！");
                }
                // Lines are read with the same bill number and type as the header query.
                List<SubcontractStockCheckBillDetail_LoadBillDto> details = db.Query<SubcontractStockCheckBillDetail_LoadBillDto>("[Web_SubcontractStockCheckDetailsQuery]",
                       new { BillNumberID = input.BillNumberID, BillType = (int)input.BillType }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                //按组对所有存货仓库算数量
                MultGoodsWorkShopsQTY(details);
                // Workshop quantities are filled in on each line by the call above before the
                // lines are attached to the header.
                result.details = details;
                result.GridType = userConfig.Gridtype;
                foreach (SubcontractStockCheckBillDetail_LoadBillDto item in result.details)
                {
                    SqlDbParameters dbParameters = new SqlDbParameters();
                    dbParameters.Add("@PID", item.PID);
                    // Runs one parameterized query per line. The LEFT JOINs start from the
                    // product, so a product without auxiliary units still yields one row with null
                    // unit columns, while an unknown PID yields no rows.
                    string strUnitSql = @"
                          SELECT U.UId AS assistantuid,UA.UnitRate AS assistantunitrate,U.FullName AS assistantunit FROM
                          Bas_PType P
                          LEFT JOIN  Bas_PType_AuxiliaryUnits UA ON UA.PID = P.PID
                          LEFT JOIN Bas_PType_Unit U ON U.UId = UA.UId WHERE P.PID = @PID";
                    List<customassistantunits> customassistantunits = db.Query<customassistantunits>(strUnitSql, dbParameters, commandType: System.Data.CommandType.Text).ToList();
                    item.CustoMassisTantUnits = customassistantunits;
                }
                //UserDefine
                QueryBillUserDefineDataProvider userDefineIndexDataProvider = new QueryBillUserDefineDataProvider();
                // Index-level user-defined values are bound onto the header, with DId fixed at 0
                // and the header's employee.
                var inputIndex = new QueryBillSelectorIndexDto();
                inputIndex.BillNumberId = result.BillNumberID;
                inputIndex.BillType = result.BillType;
                inputIndex.DId = 0;
                inputIndex.EId = result.EID;
                userDefineIndexDataProvider.UserDefineIndexDataBind(inputIndex, result);

                QueryBillUserDefineDetailsDto query = new QueryBillUserDefineDetailsDto();
                query.BillNumberId = result.BillNumberID;
                query.BillType = result.BillType;
                // Detail-level user-defined values are fetched once for the bill and applied to
                // each line in the loops below.
                var getDetails = userDefineIndexDataProvider.GetDetailsData(query);
                // Serial column definitions are looked up once per bill and then copied onto every
                // line.
                SerialProvider serPro = new SerialProvider();
                SerialProvider_InParams inparams = new SerialProvider_InParams();
                inparams.BillNumberId = result.BillNumberID.ToString();
                inparams.billtype = result.BillType;
                var serialList = serPro.GetSerialColumns(inparams);/*序列号*/
                // Each line is marked as a gain (InOrOut 1) while its serial columns and
                // user-defined values are set.
                result.details.ForEach(item =>
                {
                    item.InOrOut = 1;//1盘盈 
                    serPro.SetSerialColumns(serialList, item);
                    SetUserDefineDetailsDataBinder(getDetails, item);
                });
                MultGoodsStocksQTYAndVirtualStockQty(result);

                // Runs after the stock lookup. Every line leaves LoadBill with InOrOut 0, and its
                // user-defined detail values are bound a second time.
                result.details.ForEach(item =>
                {
                    item.InOrOut = 0;// 0盘亏 
                    SetUserDefineDetailsDataBinder(getDetails, item);
                });
                return result;
            }
        }



        /// <summary>
        /// 多个仓库存货总量和虚拟库存
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private Dictionary<int, PtypeStockDto> MultGoodsStocksQTYAndVirtualStockQty(SubcontractStockCheckBillIndex_LoadBillDto dto)
        {
            // A null bill or a bill without lines gives an empty dictionary, and no service call
            // is made.
            if (dto == null)
            {
                return new Dictionary<int, Web.BillPublicService.Common.Dto.PtypeStockDto>();
            }
            var details = dto.details;
            if (details == null || details.Count <= 0)
            {
                return new Dictionary<int, Web.BillPublicService.Common.Dto.PtypeStockDto>();
            }
            // Builds one request per line, tagged with the line ID so results can be matched back
            // to their lines.
            List<PtypeStockDto> plist = new List<Web.BillPublicService.Common.Dto.PtypeStockDto>();
            details.ForEach(item =>
            {
                PtypeStockDto ptype = new Web.BillPublicService.Common.Dto.PtypeStockDto();
                ptype.__rowIndex = item.ID;//加一个唯一的
                ptype.PID = item.PID;//存货编号
                ptype.BillType = dto.BillType;
                ptype.SID = dto.SID;
                //按源单计算库存数量
                ptype.DealBID = item.DealBID;
                ptype.ItemID = item.ItemID;
                ptype.ProduceDate = item.ProduceDate;
                ptype.ValidDate = item.ValidDate;
                ptype.GoodsNumber = item.GoodsNumber;
                plist.Add(ptype);
            });
            // Results are keyed by __rowIndex, so two lines sharing an ID make ToDictionary throw
            // ArgumentException. Example: lines with IDs 7 and 9 yield keys 7 and 9.
            return PublicAppService.MultGoodsStocksQTYAndVirtualStockQty(plist).ToDictionary(key => key.__rowIndex, keydata => keydata);
        }
        /// <summary>
        /// Sets WorkShopQty on each line in place, sending one single-element request per line, so
        /// n lines cost n service calls. When the service returns an empty list, the line keeps the
        /// quantity it was loaded with.
        /// </summary>
        public void MultGoodsWorkShopsQTY(List<SubcontractStockCheckBillDetail_LoadBillDto> details)
        {
            foreach (var item in details)
            {
                PtypeStockDto ptype = new PtypeStockDto();
                ptype.ItemID = item.ItemID;
                ptype.GoodsNumber = item.GoodsNumber;
                ptype.ProduceDate = item.ProduceDate;
                ptype.ValidDate = item.ValidDate;
                //按组查询委外加工单仓库数量
                ptype.DealBID = item.DealBID;
                ptype.SID = item.SID;
                ptype.PID = item.PID;
                List<PtypeStockDto> ptypedto = new List<PtypeStockDto>();
                ptypedto.Add(ptype);
                List<PtypeStockDto> listptype = PublicAppService.MultGoodsWorkShopsQTY(ptypedto);
                if (listptype.Count > 0)
                {
                    // Only the first returned entry is read, matching the one request sent.
                    item.WorkShopQty = listptype[0].WorkShopQty.Value;
                }
            }

        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public BillResultOutput Auditing(SubcontractStockCheckBillIndex_SaveDto input)
        {
            // A null input is answered with an error result rather than an exception.
            if (input == null)
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    Type = MsgType.WithError,
                    Message = string.Format("数据异常：{0}", nameof(SubcontractStockCheckBillIndex_SaveDto))
                });
            }
            // A bill number of 0 or less means the bill was never saved, so there is nothing to
            // audit.
            if (input.BillNumberID <= 0) return new BillResultOutput(new BillHandleResult()
            {
                Type = MsgType.WithError,
                Message = "提交审核的单据必须已经保存"
            });
            // A new mapper configuration is built on each call. TotalQty is the sum of line
            // quantities: lines with Qty 3 and 5 give TotalQty 8. Lines map to audit detail params
            // by matching member names.
            var mapcongiguration = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<SubcontractStockCheckBillIndex_SaveDto, AuditingReasonParams>()
                    .ForMember(a => a.TotalQty, c => c.MapFrom(src => src.Details.Sum(detail => detail.Qty)));
                configExpression.CreateMap<SubcontractStockCheckBillDetail_SaveDto, AuditingReasonDetailsParams>();
            });
            AuditingReasonParams auditparams = mapcongiguration.CreateMapper().Map<AuditingReasonParams>(input);
            //设置自定义项
            this.billAppUtils.SetUserDefineIndexDataBinder(input.UserDefineIndex, auditparams.UserDefineIndex);
            this.billAppUtils.SetUserDefineDetailsBinder(input.UserDefineDetail, auditparams.UserDefineDetail);


            // Both audit services are resolved from the container on each call.
            var auditingVerifyService = base.IocManager.Resolve<IBillAuditingProvider>();
            AuditingVerifyResult auditingVerifyResult = auditingVerifyService.SaveAuditingVerify(auditparams);
            // A verification error stops here. The bill stays a draft, and the error text is
            // returned with Exception state.
            if (auditingVerifyResult.Result(AuditingResult.Error))
            {
                return new BillResultOutput(new BillHandleResult()
                {
                    BillNumberid = auditparams.BillNumberId,
                    State = BillHandleState.Exception,
                    Type = MsgType.WithError,
                    Message = $"编号为：{input.BillCode}的单据已经保存为草稿，\r\n\r\n提交审核时出现异常。异常原因：{auditingVerifyResult.Msg}"
                });
            }
            //先保存没有直接审核日志，后面存在要给审核时操作
            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, 0, 0, Web.Logger.BillOperationLog.BillOperationType.Add, true);
            IBillAuditingActionManager manager = base.IocManager.Resolve<IBillAuditingActionManager>();
            // The maker audit decides whether the creator's own submission counts as approved.
            var makerauditresult = manager.MakerAudit(new AuditingWayOfMakerParams
            {
                BillNumberID = input.BillNumberID,
                BillType = input.BillType,
                Maker = input.Maker
            });

            // All three conditions must hold before the AuditedPass log entry is recorded.
            if (auditingVerifyResult.IsSuccess()
               && makerauditresult.IsSuccess()
               && makerauditresult.IfAudit == IfAuditStatus.AuditedPass)//创建人直接创建
            {
                base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, 0, 0, Web.Logger.BillOperationLog.BillOperationType.AuditedPass, true);
                // Drafts never reach auto-pass, even when approved.
                if (!input.Draft)
                {
                    // 单据"自动审核通过处理流程"
                    bool limitAuditBillAutoPass = LimitSetting.LIMIT_AUDIT_BILL_AUTO_PASS;
                    if (limitAuditBillAutoPass)
                    {
                        // When auto-pass is enabled, the method returns the SavePass result marked
                        // as AuditedPass whatever its outcome. The AutoPass log entry is written
                        // only if SavePass reported success.
                        var r = SavePass(input);//审核后保存通过
                        if (r.Result.Type == MsgType.WithOk)
                        {
                            base.RecordBillOperationLog(input.BillNumberID, (int)input.BillType, input.BillCode, input.BillDate, 0, 0, input.EID, 0, 0, Web.Logger.BillOperationLog.BillOperationType.AutoPass, false);
                        }
                        r.Result.AuditStatu = IfAuditStatus.AuditedPass;
                        r.Result.BillNumberid = input.BillNumberID;
                        return r;
                    }
                }
            }
            // Message choice: NotSet means no audit is required. Otherwise a non-draft, approved
            // bill reads as audit complete; this can only happen here when auto-pass is disabled,
            // since the enabled case returned above. Anything else reads as submitted for audit.
            string strMsg = auditingVerifyResult.Result(AuditingResult.NotSet) ? "\n 单据无需审核！" :
                (!input.Draft
                && auditingVerifyResult.IsSuccess()
                && makerauditresult.IsSuccess()
                && makerauditresult.IfAudit == IfAuditStatus.AuditedPass) ? "\n 单据审核完成！" : "\n 单据已经提交审核！";

            // Reached whenever verification did not error and auto-pass did not return; the
            // verification message travels in MetaData.
            return new BillResultOutput(new BillHandleResult()
            {
                BillNumberid = auditparams.BillNumberId,
                State = BillHandleState.Success,
                Type = MsgType.WithOk,
                MetaData = auditingVerifyResult.Msg,
                Message = $"编号为：{input.BillCode}的单据保存成功！" + strMsg
            });
        }


        /// <summary>
        /// Set only in the constructor; Save, SavePass and Pass all delegate to it.
        /// </summary>
        private SubcontractStockCheckBillSavePassProvider savePassProvider;
        /// <summary>
        /// Accepts any BillInputDto by signature, but only the subcontract stock-check save DTO is
        /// processed. Any other type, or null, throws BillHandleResultException.
        /// </summary>
        public BillResultOutput SavePass<TDto>(TDto obj) where TDto : BillInputDto
        {
            var objvalue = (obj as SubcontractStockCheckBillIndex_SaveDto);
            if (objvalue == null)
            {
                throw new BillHandleResultException(new BillHandleResult
                {
                    Message = StringExtensions.FormatString("参数{0}错误。", nameof(SubcontractStockCheckBillIndex_SaveDto)),
                    State = BillHandleState.Exception,//异常单据
                    Type = MsgType.WithError
                });
            }
            return savePassProvider.SavePass(objvalue);
        }
        /// <summary>
        /// Copies bill type, number, stype, poster and post time into the pass entity, then hands
        /// the caller's context to the provider, so the pass runs on whatever connection the caller
        /// supplies.
        /// </summary>
        public BillResultOutput Pass(IDbContext dbContext, ApiPassBillInput obj)
        {
            PassBillIndexEntity passparams = new PassBillIndexEntity(obj.BillType.ToInt(), obj.BillNumberID);
            passparams.SID = obj.SID;
            passparams.Poster = obj.Poster;
            passparams.PostTime = obj.PostTime;
            return savePassProvider.Pass(dbContext, passparams);
        }
    }

    /// <summary>
    /// 盘点单 
    /// </summary>
    internal class SubcontractStockCheckBillSaveObject : BillObjectMapper<SubcontractStockCheckBillIndex_SaveDto>
    {
        /// <summary>
        /// Wraps a save DTO for the shared bill mapper base.
        /// </summary>
        public SubcontractStockCheckBillSaveObject(SubcontractStockCheckBillIndex_SaveDto dto) : base(dto)
        {

        }

        /// <summary>
        /// Always reports the subcontract stock-check bill type, the same name the service is
        /// registered under.
        /// </summary>
        public override BillType GetBillType()
        {
            return BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE;
        }
    }

}
