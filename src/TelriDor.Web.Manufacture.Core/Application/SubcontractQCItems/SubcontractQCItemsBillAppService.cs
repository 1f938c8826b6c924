/*
 * Saves and loads subcontract quality-check bills. Save checks the DTO, lets an optional
 * null-value handler adjust it, recomputes derived fields and maps it to
 * Bill_SubcontractQCItemsBillEntity. Inside one transaction on one connection, it saves the bill
 * through the domain service, then stores custom columns, attachments and, depending on
 * configuration, the bill-code seed, all keyed by the bill number the domain save returns.
 * LoadBill reads a header and its detail rows through two stored procedures, then binds custom
 * header and detail columns that vary with the source bill type.
 */
using Galbenia.AutoMappers;
using Galbenia.Dependency;
using Galbenia.Web.Exceptions;
using Castle.Core;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Domain.SubcontractQCItems;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.AppServices;
using TelriDor.Web.BillPublicService.AttachFiles;
using TelriDor.Web.BillPublicService.BillCodes;
using TelriDor.Web.BillPublicService.Common;
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Caches;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Dogs;
using TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems.Dtos;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks.Dtos;
using TelriDor.Web.FrameWorks.Runtime.Validation.Method;
using JalviTec.ORM;
using TelriDor;
using TelriDor.Web.Core.Billings.Validation;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCItems
{
    [Interceptor(typeof(ParameterValidationInterceptor))]
    [IocServiceNamed("Subcontract_QCITEMSBILL_VCHTYPE")]
    public class SubcontractQCItemsBillAppService : BillBaseAppProvider, ISubcontractQCItemsBillAppService
    {
        public IDbContextFactory dbFactory { get; set; }
        protected readonly ISubcontractQCItemsDomainService domainService;
        protected BillAppUtils billAppUtils;
        protected IDogsAppService dogService; 
        protected IPublicAppService appService;
        public TelriDor.Web.Core.Billings.ValueHandlers.IObjectMemberNullValueHandler ValueHandler { get; set; }

        private readonly IGalbeniaObjectMapper mapper;

        /// <summary>
        /// Builds billAppUtils from the configuration's database factory and the inherited session,
        /// so custom columns, attachments, bill codes and maker lookup work against the same
        /// factory this service opens connections from.
        /// </summary>
        public SubcontractQCItemsBillAppService(TelriDor.Web.Core.Billings.IBillAppConfiguration configuration, ICacheDefineManager defineManager, ISubcontractQCItemsDomainService domainService, IGalbeniaObjectMapper objectMapper)
            : base(configuration)
        {
            dbFactory = Configuration.DBFactory;
            this.domainService = domainService;
            billAppUtils = new BillAppUtils(Logger, defineManager, dbFactory, this.session);
            appService = IocManager.Resolve<IPublicAppService>();
            mapper = objectMapper;
        }
        public BillResultOutput Save(SubcontractQCItemsBill_SaveDto input)
        {
            // A DTO that fails validation returns its own result without touching the database.
            if (!input.IsValid)
            {
                return input.AsResult();
            }

            // ValueHandler is optional; when set, it adjusts the input before totals are computed
            // and before mapping.
            if (ValueHandler != null)
            {
                ValueHandler.HandleObject(input);
            }

            // Must run before mapping, so that the entity receives the recomputed TotalQty, the
            // cleared BillCode and, for a new bill, the maker name.
            PrepareData(input);

            var entity = mapper.Map<Bill_SubcontractQCItemsBillEntity>(input);

            using (var conn = this.dbFactory.Create())
            {
                // Every write below shares conn, so a failure at any step rolls back the bill
                // together with its custom columns, attachments and code seed.
                conn.BeginTransaction();
                try
                {
                    var domainCtx = new DomainEntityContext<Bill_SubcontractQCItemsBillEntity>(conn);
                    domainCtx.Entity = entity;
                    // The domain save comes first because it yields the BillNumberid that the
                    // custom-column, attachment and seed writes are keyed to.
                    var handleResult = this.domainService.Save(domainCtx);
                    this.billAppUtils.BillUserDefineManager.CustomColumnsSave(handleResult.BillNumberid, entity.BillType, entity.UserDefineIndex, entity.UserDefineDetail, conn);
                    this.billAppUtils.AttachFiles.SaveAnnex(new DomainEntityContext<SaveAnnexEntity>(conn, new SaveAnnexEntity()
                    {
                        BillType = input.BillType.ToInt(),
                        BillNumberID = handleResult.BillNumberid,
                        Annexids = input.FileIDList
                    }, 0));
                    // Saves the code seed only when userConfig.BillCodeCreateTime is 0 or 2; any
                    // other value, such as 1, skips it.
                    if (Array.IndexOf(new int[] { 0, 2 }, userConfig.BillCodeCreateTime) >= 0)
                    {
                        billAppUtils.BillCodeManager.SaveSeed(new SaveSeedEntity(conn)
                        {
                            BillCode = input.BillCode,
                            BillDate = input.BillDate,
                            BillNumberID = handleResult.BillNumberid,
                            BillType = input.BillType
                        });


                    }
                    conn.Commit();
                    if (handleResult != null)
                    {
                        return new BillResultOutput(handleResult);
                    }
                    else
                    {
                        this.Logger.Error("单据保存失败，handleResult IS NULL ");
                        return BillResultOutput.Failed("单据保存失败！");
                    }
                }
                catch (TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException ex)
                {
                    // A BillHandleResultException carries a domain-level result, so the
                    // transaction is undone and that result is returned to the client instead of
                    // being thrown.
                    conn.Rollback();
                    return new BillResultOutput(ex.HandleResult);
                }
                catch (Exception ex)
                {
                    // Any other failure is undone and then rethrown to the caller.
                    conn.Rollback();
                    throw ex;
                }
            }
        }

        private void PrepareData(SubcontractQCItemsBill_SaveDto input)
        {
            // Sums the detail Qty values, so rows with Qty 5 and 3 give TotalQty 8; an empty list
            // gives 0, and a null Details makes Sum throw ArgumentNullException.
            input.TotalQty = input.Details.Sum(a => a.Qty);
            // 暂时先不生成单据编号
            input.BillCode = "";
            DealChecke(input);
        }
        private string AutoCreateComment(string comment, string wname, string fullname, string efullname)
        {
            if (string.IsNullOrEmpty(comment) && UserConfigSetting.AutoCreateResume == true)
            {
                return string.Format("从【{0}】送检【{1}】等：{2}", wname, fullname, efullname);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                return comment;
            }
            return string.Empty;
        }
        private void DealChecke(SubcontractQCItemsBill_SaveDto input)
        {
            // Only a new bill, with BillNumberID 0 or less, gets its maker name looked up:
            // FetchCheckeId fills makerName through the ref argument using input.Maker. An
            // existing bill keeps the MakerName it arrived with.
            if (input.BillNumberID <= 0)
            {
                string makerName = string.Empty;
                billAppUtils.FetchCheckeId(input.Maker, ref makerName);
                input.MakerName = makerName;
            }
        }

        /// <summary>
        /// 调取其他单据出来的关联信息
        /// </summary>
        /// <param name="fromBillNubmerID"></param>
        /// <param name="fromBillType"></param>
        /// <param name="fromBillID"></param>
        /// <returns></returns>
        public SubcontractQCItemsBill_LoadBillDto LoadBill(long fromBillNubmerID, int fromBillType, long fromBillID, long pid, int eid)
        {
            using (var conn = this.dbFactory.Create())
            {
                var sqlParam = new SqlDbParameters();
                // The caller's eid goes to the header query as @opID only; the detail query does
                // not receive it.
                sqlParam.Add("@opID", eid);
                sqlParam.Add("@fromBillNumberID", fromBillNubmerID);
                sqlParam.Add("@fromBillType", fromBillType);
                sqlParam.Add("@fromBillID", fromBillID);

                var outputEntity = conn.Query<SubcontractQCItemsBill_LoadBillDto>("[Web_Stat_SubcontractQCItemIndexDraftQuery]", sqlParam, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // A missing header aborts the load with a MessageException before any detail is
                // read.
                if (outputEntity == null)
                {
                    throw new TelriDor.MessageException("报告不存在");
                }
                outputEntity.PID = pid;

                sqlParam = new SqlDbParameters();
                sqlParam.Add("@fromBillNumberID", fromBillNubmerID);
                sqlParam.Add("@fromBillType", fromBillType);
                sqlParam.Add("@fromBillID", fromBillID);
                sqlParam.Add("@pid", pid);

                var resultDetails = conn.Query<SubcontractQCItemsBillDetail_LoadBillDto>("[Web_Stat_SubcontractQCItemDetailDraftQuery]", sqlParam, commandType: CommandType.StoredProcedure).ToList();
                outputEntity.Details = resultDetails;

                #region 自定义标题值
                //自定义列查询条件中设置（供销存）经营业务
                var quser = new QueryBillUserDefineDataProvider();
                // Starts from the loaded bill's own type, which the branch below then replaces. A
                // subcontract PQ send bill source selects SUBCONTRACT_QCITEMSBILL_PQ for the
                // custom header columns, and any other source selects
                // SUBCONTRACT_QCITEMSBILL_VCHTYPE.
                var userys = new QueryBillSelectorIndexDto
                {
                    BillNumberId = outputEntity.BillNumberID,
                    BillType = outputEntity.BillType,
                    DId = outputEntity.DID,
                    EId = outputEntity.EID,
                };
                if (outputEntity.FromBillType == (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)
                {
                    userys.BillType = BillType.SUBCONTRACT_QCITEMSBILL_PQ;
                }
                else
                {
                    userys.BillType = BillType.SUBCONTRACT_QCITEMSBILL_VCHTYPE;
                }

                // Stored custom header values exist only for a saved bill, so a prefill whose
                // BillNumberID is 0 skips binding.
                if (outputEntity.BillNumberID > 0)
                {
                    quser.UserDefineIndexDataBind(userys, outputEntity);
                }
                #endregion

                #region 自定义明细信息
                if (resultDetails.Count > 0)
                {
                    // Unlike the header, the detail custom data is fetched with the loaded bill's
                    // own BillType, not the source-dependent override.
                    var quserde = new QueryBillUserDefineDetailsDto
                    {
                        BillNumberId = outputEntity.BillNumberID,
                        BillType = outputEntity.BillType
                    };
                    var getDetails = quser.GetDetailsData(quserde);

                    if (outputEntity.Details.Count > 0)
                    {
                        // Each row gets InOrOut 0 when the source is a subcontract PQ send bill
                        // and 2 otherwise, and that value is passed to the binder that copies
                        // custom detail values onto the row.
                        outputEntity.Details.ForEach(item =>
                        {
                            if (outputEntity.FromBillType == (int)BillType.SUBCONTRACT_PQSENDBILL_VCHTYPE)
                            {
                                item.InOrOut = 0;
                                quser.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);
                            }
                            else
                            {
                                item.InOrOut = 2;
                                quser.SetUserDefineDetailsDataBinder(getDetails, item, item.InOrOut);
                            }
                        });//遍列获取自定义信息
                    }
                }
                #endregion

                return outputEntity;
            }
        }
    }
}
