/*
 * Saves, loads and prepares subcontract plan bills. Save first fills derived fields on the
 * incoming DTO: comment text, maker name, total quantity, and each row's bill type and SID. It
 * then maps the DTO to the order entity. Inside one transaction it runs the save validator, the
 * domain save, custom-column storage, attachment linking and, for some code-creation settings, the
 * bill-code seed. Any exception rolls all of these back and is rethrown. LoadBill reads the header
 * and the rows through two stored procedures and binds user-defined fields onto both, while
 * NewBill builds an unsaved header prefilled from the session, the default branch and a freshly
 * generated bill code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galbenia.Dependency;
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractPlan;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.Models;
using TelriDor.Web.Caches;

using TelriDor;
using Galbenia.AutoMappers;
using AutoMapper;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;

using TelriDor.Web.Manufacture.Core.Entitys;
namespace TelriDor.Web.Manufacture.Core.Application.SubcontractPlan
{

    [IocServiceNamed("Subcontract_PLAYBILL_VCHTYPE")]
    public class SubcontractPlanAppService : BillBaseAppProvider, ISubcontractPlanAppService
    {
        /// <summary>
        /// Performs the save of the mapped order entity inside Save's transaction and returns the
        /// result whose BillNumberid keys every later write.
        /// </summary>
        protected readonly ISubcontractPlanDoMainService domainService;

        public IDbContextFactory dbFactory { get; set; }

        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;

        /// <summary>
        /// The base constructor runs before this body, so Logger, defineManager and session are
        /// already available when billAppUtils is built from them together with the configuration's
        /// DB factory.
        /// </summary>
        public SubcontractPlanAppService(IBillAppConfiguration configuration, ISubcontractPlanDoMainService domainService) : base(configuration)
        {
            this.dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            this.billAppUtils = new BillAppUtils(this.Logger, this.defineManager, dbFactory, this.session);
        }
        /// <summary>
        /// The three preparation calls must run before the mapping, so that the generated comment,
        /// maker name, total and per-row BillType/SID end up in the entity.
        /// </summary>
        public BillResultOutput Save(SubcontractPlanOrderIndexDto input)
        {
            input.Comment = this.AutoCreateComment(input);
            this.DealChecke(input);
            this.DetailsTask(input);

            //AutoMapper转换
            var entity = input.MapTo<SubcontractPlanOrderIndexDto, Bill_SubcontractOrderIndex_Entity>(cfg =>
            {
                // ShowOrder is taken from the client grid's __RowIndex, so stored rows keep their
                // grid order; for example, the third row (index 2) is stored with ShowOrder 2.
                cfg.CreateMap<SubcontractPlanBillDetailDto, Bill_SubcontractPlanBill_Entity>()
                .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });

            // All writes below share this one connection and transaction, so a failure in any
            // later step also undoes the domain save.
            using (var orm = dbFactory.Create())
            {
                ((IDbConnection)orm).BeginTransaction();
                try
                {
                    // The save validator runs on the same connection before any write in this
                    // method.
                    var realValidate = new SubcontractPlanSaveValidator(orm, input);

                    realValidate.Execute();
                    //构建领域层Entity
                    var realEntity = new DomainEntityContext<Bill_SubcontractOrderIndex_Entity>(orm);
                    realEntity.Entity = entity;

                    var billresult = domainService.Save(realEntity);


                    // Custom columns, attachments and the seed are all keyed by the bill number id
                    // that the domain save just produced, so they must follow it.
                    billAppUtils.BillUserDefineManager.CustomColumnsSave(billresult.BillNumberid, realEntity.Entity.BillType, realEntity.Entity.UserDefineIndex, realEntity.Entity.UserDefineDetail, orm);

                    SaveAnnexEntity saveannxinput = new SaveAnnexEntity();
                    saveannxinput.BillType = input.BillType.ToInt();
                    saveannxinput.BillNumberID = billresult.BillNumberid;
                    saveannxinput.Annexids = input.FileIDList;

                    billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(orm, saveannxinput, 0));
                    // The bill-code seed is written only when the BillCodeCreateTime setting is 0
                    // or 2; for any other value, no seed is saved.
                    if (Array.IndexOf(new[] { 0, 2 }, this.userConfig.BillCodeCreateTime) >= 0)
                    {
                        var seedInput = new SaveSeedEntity(orm);
                        seedInput.BillCode = input.BillCode;
                        seedInput.BillDate = input.BillDate;
                        seedInput.BillNumberID = billresult.BillNumberid;
                        seedInput.BillType = input.BillType;
                        this.billAppUtils.BillCodeManager.SaveSeed(seedInput);
                    }
                    (orm as IORMContext).Commit();
                    // A null billresult would have already failed at CustomColumnsSave above; this path is only
                    // reached after commit.
                    if (billresult != null)
                    {
                        return new BillResultOutput(billresult);
                    }
                   
                }
                catch (BillHandleResultException ex)
                {
                    (orm as IORMContext).Rollback();
                    // Both catch blocks roll back and then rethrow the caught exception, so
                    // callers see the original exception type; BillHandleResultException is
                    // handled the same way as any other exception.
                    throw ex;
                }
                catch (System.Exception ex)
                {
                    (orm as IORMContext).Rollback();
                    throw ex;
                }
                
            }
            // Reached only when the transaction committed but billresult was null; that case is
            // logged and returned as a failed result instead of being thrown.
            this.Logger.Error("单据保存失败，billcode：" + input.BillCode);
            return BillResultOutput.Failed("单据保存失败！");
        }
        /// <summary>
        /// Only a new bill (BillNumberID 0 or negative) has MakerName replaced by the name
        /// FetchCheckeId returns for the Maker id; an existing bill keeps the name it was sent
        /// with.
        /// </summary>
        private void DealChecke(SubcontractPlanOrderIndexDto input)
        {
            if (input.BillNumberID <= 0)
            {
                string checek = string.Empty;
                this.billAppUtils.FetchCheckeId(input.Maker, ref checek);
                input.MakerName = checek;
            }
        }
        /// <summary>
        /// Sums the row quantities into TotalQty and stamps each row with the header's BillType and
        /// SID; for example, rows of 2.5 and 4 give 6.5. Details must be non-null here, because a
        /// foreach over a null list throws.
        /// </summary>
        private void DetailsTask(SubcontractPlanOrderIndexDto input)
        {
            decimal totalQty;
            totalQty = new decimal();
            foreach (var item in input.Details)
            {
                totalQty += item.Qty;
                item.BillType = input.BillType;
                item.SID = input.SID;
            }
            input.TotalQty = totalQty;
        }
        /// <summary>
        /// A non-empty Comment is kept unchanged. An empty or null one becomes generated text
        /// naming the dealer, the first row's product (blank when there are no rows) and the
        /// handler, but only when AutoCreateresume is on; otherwise it becomes an empty string.
        /// </summary>
        private string AutoCreateComment(SubcontractPlanOrderIndexDto dto)
        {
            string resume = dto.Comment;
            List<SubcontractPlanBillDetailDto> details = dto.Details ?? new List<SubcontractPlanBillDetailDto>();
            string psname = "";
            if (details.Count > 0)
            {
                psname = details[0].FullName;
            }
            if (string.IsNullOrEmpty(resume) && this.userConfig.AutoCreateresume)
            {
                return $"制定委外计划请【{dto.DealBName}】进行【{psname}】等商品加工：{dto.EFullName}";

            }
            else if (!string.IsNullOrEmpty(resume))
            {
                return resume;
            }
            return string.Empty;
        }
        /// <summary>
        /// Throws FatalException when the header procedure returns no row, so callers never get a
        /// null result. The rows come from a second procedure that uses the same number and type.
        /// </summary>
        public SubcontractPlanOrderIndex_LoadBillDto LoadBill(LoadBillInputDto obj)
        {
            SubcontractPlanOrderIndex_LoadBillDto result = new SubcontractPlanOrderIndex_LoadBillDto();
            using (var orm = dbFactory.Create())
            {
                result = orm.Query<SubcontractPlanOrderIndex_LoadBillDto>("[Web_SubcontractOrderIndexQuery]", new { Web_BillNumberID = obj.BillNumberID, Web_BillType = (int)obj.BillType }, commandType: CommandType.StoredProcedure).FirstOrDefault();
                if (result == null)
                {
                    throw new FatalException("单据不存在！");
                }
                var details = orm.Query<SubcontractPlanBill_LoadBillDto>("[Web_SubcontractPlanDetailsQuery]", new { v_billnumberid = obj.BillNumberID, v_billtype = (int)obj.BillType }, commandType: CommandType.StoredProcedure).ToList();
                result.Details = details;
                result.GridType = this.userConfig.Gridtype;
                QueryBillUserDefineDataProvider queryBill = new QueryBillUserDefineDataProvider();
                QueryBillSelectorIndexDto queryIndex = new QueryBillSelectorIndexDto()
                {
                    BId = 0,
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType,
                    DealBId = 0,
                    DId = result.DID,
                    EId = result.EID,
                    KId = 0
                };
                // Header user-defined fields are bound using the loaded bill's number, type, DID
                // and EID, with BId, DealBId and KId passed as 0.
                queryBill.UserDefineIndexDataBind(queryIndex, result);

                QueryBillUserDefineDetailsDto queryDetails = new QueryBillUserDefineDetailsDto()
                {
                    BillNumberId = result.BillNumberID,
                    BillType = result.BillType
                };
                var getDetails = queryBill.GetDetailsData(queryDetails);
                // The detail user-defined data is fetched once for the whole bill, then each row
                // is marked InOrOut 0 and bound to it.
                if (result.Details.Count > 0)
                {
                    result.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        queryBill.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }
                return result;
            }
        }
        /// <summary>
        /// Writes nothing. The bill code is generated from the bill type, number id, the current
        /// date and the default branch.
        /// </summary>
        public SubcontractPlanOrderIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {

            SubcontractPlanOrderIndex_LoadBillDto res = new SubcontractPlanOrderIndex_LoadBillDto();
            res.Maker = this.session.UserId;
            res.MakerName = this.session.UserName();
            res.BillDate = DateTime.Now.FormatCN();
            var sname = this.billAppUtils.GetDefaultStype();
            res.SID = sname.SID;
            res.SFullName = sname.SFullname;


            GetBillCodeEntity inputsbillcode = new GetBillCodeEntity();
            inputsbillcode.BillType = obj.BillType;
            inputsbillcode.BillNumberID = obj.BillNumberID;
            inputsbillcode.BillDate = res.BillDate;
            inputsbillcode.SID = res.SID;

            // Employee and department names are passed to code generation only for non-admin users
            // when BillEditEmployee is off, while MakerName is passed in every case.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                inputsbillcode.EFullName = SessionManager.UserName;
                inputsbillcode.DFullName = UserInfoSetting.DepartmentName;
            }
            inputsbillcode.MakerName = SessionManager.UserName;
            res.BillCode = this.billAppUtils.BillCodeManager.GetBillCode(inputsbillcode);
            res.GridType = this.userConfig.Gridtype;

            return res;
        }
    }
}
