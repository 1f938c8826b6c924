/*
 * Runs one audit step for a bill. It loads the bill's audit index record and rejects it when the
 * record is missing, fails the handle-type check, or is neither waiting nor in progress. It then
 * offers the record to a special way that auto-approves bills whose maker is the auditor, and
 * otherwise hands it to the audit way registered under the name of the record's audit mode.
 * MakerAudit reuses Execute when a bill is saved, but only when the auto-approval setting is on
 * and the current user made the bill. Ways are resolved from the IoC container on each call and
 * receive the record through Entity before Auditing runs.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using JalviTec.ORM;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Data;

namespace TelriDor.Web.BillPublicService.Auditing
{
    /// <summary>
    /// 单据审核处理管理
    /// </summary>
    public class BillAuditingActionManager : IBillAuditingActionManager, ITransientDependency
    {
        public IIocManager iocManager { get; set; }

        protected IBillAuditingActionSettings settings;

        /// <summary>
        /// Gets or sets a logger to write logs.
        /// </summary>
        public ILogger Log { get; set; } = NullLogger.Instance;

        protected readonly ITelriDorSession session;

        protected readonly IDbContextFactory dbFactory;

        protected readonly IBillAuditingDomainService domainService;

        public BillAuditingActionManager(IIocManager ioc, IBillAuditingActionSettings settings, ITelriDorSession session, IDbContextFactory factory, IBillAuditingDomainService domainService)
        {
            // A null settings object stops construction, so the other members read settings
            // without null checks.
            if (settings == null) throw new NotImplementedException("IBillAuditingActionSettings Not Impolement");

            this.iocManager = ioc;

            this.settings = settings;

            this.domainService = domainService;
            this.session = session;
            this.dbFactory = factory;
        }


        /// <summary>
        /// Reads the maker id from the index table that BillTypeOfTable maps to the bill type; a
        /// bill type with no table, or any exception (which is logged), yields 0 instead of an
        /// error.
        /// </summary>
        private int getMaker(AuditingWayParams pars)
        {
            try
            {
                string tablename = BillTypeOfTable.GetIndexTable(pars.BillType);

                if (string.IsNullOrWhiteSpace(tablename))
                {
                    return 0;
                }

                // The table name cannot be a SQL parameter, so it is formatted into the text,
                // while the bill id and type are bound as parameters.
                string sql = string.Format("SELECT maker FROM {0} WHERE BillnumberID=@billnumberid AND BillType=@billtype", tablename);

                using (var db = dbFactory.CreateModuleConn_Bill(session.TenantId))
                {
                    SqlDbParameters parms = new SqlDbParameters();
                    parms.Add("@billnumberid", pars.BillNumberID);
                    parms.Add("@billtype", pars.BillType);

                    var maker = db.ExecuteSingle<int>(0, sql, parms, db.Transaction, null, System.Data.CommandType.Text);

                    return maker;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                return 0;
            }
        }


        /// <summary>
        /// 执行审核
        /// </summary>
        /// <param name="pars"></param>
        /// <returns></returns>
        public AuditingWayResultData Execute(AuditingWayParams pars)
        {

            var result = new AuditingWayResultData();

            BillAuditingEntity tAuditing = new BillAuditingEntity();
            
            // This connection is used only to read the index record and is disposed before the
            // audit ways run, so they do not share it.
            using (var db=dbFactory.CreateModuleConn_Bill(session.TenantId, ComponentInBill.Auditing))
            {
                AuditQueryParamsDto queryParams = new AuditQueryParamsDto();
                queryParams.BillnumberID = pars.BillNumberID;
                queryParams.BillType = pars.BillType;

                tAuditing = domainService.QueryBillAuditingIndex(db, queryParams);
            }

            if (tAuditing == null)
            {
                result.Code = "FAILURE";
                result.Msg = "审核数据不存在";
                return result;
            }

            #region 处理性检查

            AuditingAction.BillAuditingCheck billCheck = new AuditingAction.BillAuditingCheck();

            // The check depends on the requested HandleType and the record's state; any code other
            // than SUCCESS is returned to the caller with its message unchanged.
            var tCheckData = billCheck.AuditingCheck(tAuditing, pars.HandleType);

            if (tCheckData.Code != "SUCCESS")
            {
                result.Code = tCheckData.Code;
                result.Msg = tCheckData.Msg;
                return result;
            }

            #endregion

            result.IfAudit = (IfAuditStatus)tAuditing.IfAudit;

            // Array.IndexOf returns -1 when the status is neither WaitAudit nor Auditing, so any
            // other status stops here with IfAudit already set to that current status.
            if (Array.IndexOf(new int[] { (int)IfAuditStatus.WaitAudit, (int)IfAuditStatus.Auditing }, tAuditing.IfAudit) < 0)
            {
                result.Code = "FAILURE";
                result.Msg = "当前不是待审核或审核中的单据";
                return result;
            }

            // Replaces any Maker the caller set, including the dto.Maker that MakerAudit passes,
            // with the value read from the index table; a failed lookup leaves 0.
            pars.Maker = this.getMaker(pars);//获取再制单人
            pars.MakerExplain = string.Format("启用了“制单人同审核人相同单据自动审核通过”，系统自动审核通过");


            #region 制单人同审核人

            // Only a successful special-way result is returned here, with its IfAudit; a failure
            // is not returned but falls through to the mode-specific way.
            ISpecialAuditingWay aAuditingWay = iocManager.Resolve<ISpecialAuditingWay>();
            aAuditingWay.Entity = tAuditing;
            var aResult = aAuditingWay.Auditing(pars);

            if (aResult.IsSuccess())
            {
                result.IfAudit = aResult.IfAudit;
                result.Success();
                return result;
            }

            #endregion

            // The enum name of AuditingType is the key the audit way is registered under, and that
            // way's result is returned as it is.
            var nameOfwayType = Enum.GetName(typeof(AuditingModeType), tAuditing.AuditingType);

            IBillAuditingWay tAuditingWay = iocManager.Resolve<IBillAuditingWay>(nameOfwayType);
            tAuditingWay.Entity = tAuditing;

            return tAuditingWay.Auditing(pars);
        }


        /// <summary>
        /// 制单时触发审核
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MakerAuditResult MakerAudit(AuditingWayOfMakerParams dto)
        {
            // The session user id is compared with the bill's maker to decide whether automatic
            // approval applies.
            var userId = SessionManager.EID;

            var result = new MakerAuditResult();

            // With the setting off, the result fails with no message and IfAudit keeps its default
            // value.
            if (!settings.EqMakerAsAutoAudit)
            {
                result.Failure();
                return result;
            }


            if (settings.EqMakerAsAutoAudit && userId != dto.Maker)
            {
                result.Failure();
            }
            else
            {
                // Execute and the audit ways receive HandleType RevokeMaker and AuditStatus 1 for
                // this automatic pass.
                AuditingWayParams pars = new AuditingWayParams
                {
                    OperatorID = userId,
                    AuditExplain = "",
                    AuditStatus =1,
                    BillNumberID = dto.BillNumberID,
                    BillType = dto.BillType,
                    Maker = dto.Maker,
                    MakerExplain = "启用了“制单人同审核人相同单据自动审核通过”，系统自动审核通过",
                    HandleType=(int)AuidtingStatusOfHandleType.RevokeMaker
                };

                var tAudit = Execute(pars);

                // IfAudit is copied even on failure, so the caller sees the status Execute read,
                // or its default Auditing, either way.
                result.IfAudit = tAudit.IfAudit;

                if (tAudit.IsSuccess())
                {
                    result.Success();
                }
                else
                {
                    result.Failure(tAudit.Msg);
                }
            }

            return result;
        }

    }
}
