/*
 * Saves, loads and starts self-made production plan bills. Save first rewrites parts of the input
 * DTO (comment, maker name, import type, detail totals) and maps it to entities. Then, on one
 * database connection and transaction, it validates, saves the header through the domain service,
 * and saves custom columns, attachment links and sometimes the bill-code seed under the returned
 * BillNumberid. It commits only after every step succeeds and rolls back when an exception is
 * caught. LoadBill reads the header and details through two stored procedures and binds
 * user-defined column data. NewBill returns an unsaved header prefilled for the current user with
 * a generated bill code.
 */
using AutoMapper;
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Ajax;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Languages;
using TelriDor.Web.Manufacture.Core.Domain.SelfMadePlan;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePlan
{
    /// <summary>
    /// Registered under the same name as BillType.SELFMADE_PLAYBILL_VCHTYPE, the type
    /// SelfMadePlanBillSaveObject reports.
    /// </summary>
    [IocServiceNamed("SELFMADE_PLAYBILL_VCHTYPE")]
    public class SelfMadePlanAppService : BillBaseAppProvider, ISelfMadePlanAppService
    {
        /// <summary>
        /// Persists the mapped header entity inside the caller's context; its result supplies the
        /// BillNumberid every follow-up write in Save depends on.
        /// </summary>
        protected readonly ISelfMadePlanDoMainService domainService;
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService;
        public IDbContextFactory dbFactory { get; set; }
        public SelfMadePlanAppService(IBillAppConfiguration configuration,ISelfMadePlanDoMainService domainService)
            :base(configuration)
        {
            dbFactory = configuration.DBFactory;
            this.domainService = domainService;
            // Must come after the dbFactory assignment above, otherwise BillAppUtils would receive
            // a null factory.
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, session);
        }
        public BillResultOutput Save(SelfMadePlanOrderIndexDto input)
        {
            // These three steps mutate input before MapTo, so the entity carries the generated
            // comment, maker name, import type and totals; AutoCreateComment reads Details before
            // DetailsTask stamps them.
            input.Comment = AutoCreateComment(input);
            DealChecke(input);
            DetailsTask(input);
            // Nested user-defined DTOs and detail rows map to their entity types, and each row's
            // __RowIndex becomes ShowOrder so the grid order is stored.
            var entity = input.MapTo<SelfMadePlanOrderIndexDto, Entitys.Bill_SelfMadeOrderIndex_Entity>(cfg =>
            {
                cfg.CreateMap<UserDefineBillIndexDto, UserDefineBillIndexEntity>();
                cfg.CreateMap<UserDefineBillDetailDto, UserDefineBillDetailEntity>();
                cfg.CreateMap<SelfMadePlanBillDetailDto, Entitys.Bill_SelfMadePlanBill_Entity>()
               .ForMember(dest => dest.ShowOrder, opt => opt.MapFrom(src => src.__RowIndex));
            });




            using (var db = this.dbFactory.Create())
            {
                // The transaction opens before the validator runs, so validation reads and all
                // later writes share this connection.
                db.BeginTransaction();

                SelfMadePlanSaveValidator selfMadePlanSaveValidator = new SelfMadePlanSaveValidator(db, input);
                selfMadePlanSaveValidator.Execute();
                try
                {
                    var entityContext = new DomainEntityContext<Entitys.Bill_SelfMadeOrderIndex_Entity>(db);
                    entityContext.Entity = entity;
                    var result = this.domainService.Save(entityContext);

                    // Custom columns are keyed by the number the domain save just produced, so
                    // they must follow it.
                    this.billAppUtils.BillUserDefineManager.CustomColumnsSave(result.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, db);



                    //附件关联
                    var annexContent = new SaveAnnexEntity();
                    annexContent.BillType = input.BillType.ToInt();
                    annexContent.BillNumberID = result.BillNumberid;
                    annexContent.Annexids = input.FileIDList;
                    // Links the attachment ids from FileIDList to the new bill number in the same
                    // transaction.
                    this.billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(db, annexContent, 0));
                    // The seed is saved only when BillCodeCreateTime is 0 or 2; for example a
                    // value of 1 gives IndexOf -1 and the block is skipped.
                    Array Indexof = new int[] { 0, 2 };
                    if (Array.IndexOf(Indexof, this.userConfig.BillCodeCreateTime) >= 0)
                    {
                        //生成流水号
                        var seedContent = new SaveSeedEntity(db);
                        seedContent.BillCode = input.BillCode;
                        seedContent.BillDate = input.BillDate;
                        seedContent.BillNumberID = result.BillNumberid;
                        seedContent.BillType = input.BillType;
                        this.billAppUtils.BillCodeManager.SaveSeed(seedContent);
                    }

                    // Commit comes after all writes so a failure in any of them leaves nothing
                    // committed.
                    db.Commit();
                    // A null result logs the bill code and returns a failed output rather than
                    // throwing.
                    if (result == null)
                    {
                        Logger.Error("单据保存失败，billcode：" + input.BillCode);
                        return BillResultOutput.Failed("单据保存失败！");
                    }

                    return new BillResultOutput(result);
                }
                catch (BillHandleResultException ex)
                {
                    // Both handlers roll back and rethrow, so callers still receive the exception.
                    db.Rollback();
                    throw ex;
                }
                catch (Exception ex)
                {
                    db.Rollback();
                    throw ex;
                }

            }




        }
        private void CheckStatus(SelfMadePlanOrderIndexDto input, IDbContext db)
        {

        }
        /// <summary>
        /// Runs only for new bills (BillNumberID &lt;= 0). It fills MakerName from Maker through
        /// the ref output of FetchCheckeId, and turns an ImportType of 0 into -999, the DTO
        /// default. Existing bills keep the client values.
        /// </summary>
        private void DealChecke(SelfMadePlanOrderIndexDto input)
        {
            if (input.BillNumberID <= 0)
            {
                var makerName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                input.MakerName = makerName;
                input.ImportType = input.ImportType == 0 ? -999 : input.ImportType;
            }


        }

        /// <summary>
        /// Requires Details to be non-null. The client TotalQty is replaced by the sum of detail
        /// Qty; for example rows of 5 and 2.5 give 7.5. Each row is also stamped with the header
        /// BillType and SID.
        /// </summary>
        private void DetailsTask(SelfMadePlanOrderIndexDto input)
        {
            decimal totalQty = 0m;
            foreach (var item in input.Details)
            {

                totalQty += item.Qty;
                item.BillType = input.BillType;
                item.SID = input.SID;
            }
            input.TotalQty = totalQty;
        }
        /// <summary>
        /// A non-empty client comment is kept. An empty one is replaced only when AutoCreateresume
        /// is on, using the first detail's FullName and the header EFullName; with no details the
        /// product part is empty. Otherwise the result is an empty string.
        /// </summary>
        private string AutoCreateComment(SelfMadePlanOrderIndexDto dto)
        {

            var comment = dto.Comment;
            var details = dto.Details ?? new List<SelfMadePlanBillDetailDto>();
            var ptypeName = "";
            if (details.Count > 0)
            {
                ptypeName = details[0].FullName;
            }

            if (string.IsNullOrEmpty(comment) && userConfig.AutoCreateresume)
            {
                return string.Format("制定生产计划【{0}】等：{1}", ptypeName, dto.EFullName);
            }
            else if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        /// <summary>
        /// Both stored procedures are keyed by BillNumberID and BillType cast to int. A missing
        /// header row throws FatalException before any details are read.
        /// </summary>
        public SelfMadePlanOrderIndex_LoadBillDto LoadBill(LoadBillInputDto obj)
        {
            var result = new SelfMadePlanOrderIndex_LoadBillDto();

            using (var db = dbFactory.Create())
            {
                var index = db.Query<SelfMadePlanOrderIndex_LoadBillDto>("[Web_SelfMadeOrderIndexQuery]", new { v_billnumberid = obj.BillNumberID, v_billtype = (int)obj.BillType }, commandType: System.Data.CommandType.StoredProcedure).FirstOrDefault();
                if (index == null)
                {
                    throw new TelriDor.FatalException("单据不存在！");
                }

                var _details = db.Query<SelfMadePlanBill_LoadBillDto>("[Web_SelfMadePlanDetailsQuery]", new { v_billnumberid = obj.BillNumberID, v_billtype = (int)obj.BillType }, commandType: System.Data.CommandType.StoredProcedure).ToList();
                index.Details = _details;
                index.GridType = userConfig.Gridtype;

                // Index custom-column data is bound using the bill's number, type, DID and EID;
                // the other selector ids are passed as 0.
                var BindBillUserDefineManager = new QueryBillUserDefineDataProvider();
                var indexData = new QueryBillSelectorIndexDto();
                indexData.BId = 0;
                indexData.BillNumberId = index.BillNumberID;
                indexData.BillType = index.BillType;
                indexData.DealBId = 0;
                indexData.DId = index.DID;
                indexData.EId = index.EID;
                indexData.KId = 0;
                BindBillUserDefineManager.UserDefineIndexDataBind(indexData, index);

                var detailData = new QueryBillUserDefineDetailsDto();

                detailData.BillNumberId = index.BillNumberID;
                detailData.BillType = index.BillType;


                // Detail custom-column data is fetched once for the whole bill, then applied row
                // by row with InOrOut set to 0.
                var getDetails = BindBillUserDefineManager.GetDetailsData(detailData);
                if (index.Details.Count > 0)
                {
                    index.Details.ForEach(item =>
                    {
                        item.InOrOut = 0;
                        //绑定单据明细自定义列

                        BindBillUserDefineManager.SetUserDefineDetailsDataBinder(getDetails, item, 0);
                    });
                }


                return index;
            }

        }
        /// <summary>
        /// Builds a header that is not saved: current user as maker, today's date, and the default
        /// branch. The bill-code request reuses that date and branch.
        /// </summary>
        public SelfMadePlanOrderIndex_LoadBillDto NewBill(LoadBillInputDto obj)
        {
            var result = new SelfMadePlanOrderIndex_LoadBillDto();
            result.Maker = session.UserId;
            result.MakerName = session.UserName();
            result.BillDate = DateTime.Now.FormatCN();
            var stype = billAppUtils.GetDefaultStype();
            result.SID = stype.SID;
            result.SFullName = stype.SFullname;
            GetBillCodeEntity getBillCodeEntity = new GetBillCodeEntity();
            getBillCodeEntity.BillType = obj.BillType;
            getBillCodeEntity.BillNumberID = obj.BillNumberID;
            getBillCodeEntity.BillDate = result.BillDate;
            getBillCodeEntity.SID = stype.SID;
            getBillCodeEntity.WFullName = result.WFullName;
            // Employee and department names go into the code request only when the user may not
            // edit the employee and is not an admin.
            if (!UserConfigSetting.BillEditEmployee && !SessionManager.IsAdmin)
            {
                getBillCodeEntity.EFullName = SessionManager.UserName;
                getBillCodeEntity.DFullName = UserInfoSetting.DepartmentName;
            }
            getBillCodeEntity.MakerName = SessionManager.UserName;

            // Only the code is produced here; whether its seed is stored is decided later in Save
            // by BillCodeCreateTime.
            result.BillCode = billAppUtils.BillCodeManager.GetBillCode(getBillCodeEntity);
            result.GridType = userConfig.Gridtype;
            return result;
        }
    }
}
