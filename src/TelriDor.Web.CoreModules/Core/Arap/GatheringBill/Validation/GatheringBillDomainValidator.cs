/*
 * Validates one gathering bill entity before it is saved and when it is approved, handing each
 * check to a CommonDomainValidator built on the same database context. ProcessValidation runs the
 * header checks, then the detail checks, then the footer checks. It finishes with the pre-save
 * date check unless the entity is flagged IsAllModify. Every check reads the fields of the single
 * entity given to the constructor, and what happens on a failed check is decided by the shared
 * validator.
 */
using TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Domain;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Models;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using Galbenia;

namespace TelriDor.Web.CoreModules.Core.Arap.GatheringBill.Validation
{
    /// <summary>
    /// 数据校验
    /// </summary>
    public partial class GatheringBillDomainValidator : IGatheringBillDomainValidator, IDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected GatheringBillEntity GatheringBillEntity { get; set; }
        protected CommonDomainValidator ValidatorUtil { get; set; }
        /// <summary>
        /// The entity is kept by reference, so each check sees the entity's values at the time the
        /// check runs, not at construction time.
        /// </summary>
        public GatheringBillDomainValidator(IDbContext dbContext, GatheringBillEntity gatheringBillEntity)
        {
            this.IDbContext = dbContext;
            this.GatheringBillEntity = gatheringBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// The order is fixed: header, details, then footer. The footer always receives true for
        /// both flags, whatever the caller passed.
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);

            if (!this.GatheringBillEntity.IsAllModify)
                this.BeforeSaveIndexValidate();
        }

        #region 验证方法
        /// <summary>
        /// 表头要素验证
        /// </summary>
        public void CheckBillIndex(bool IsCruxDataModify)
        {

            #region 账套与科目类型校验
            ValidatorUtil.CheckValidateAccount();
            #endregion

            #region 单号唯一性校验
            // 是否验证单号
            if (GatheringBillEntity.IsCheckBillCode)
            {
                //回单支持重复单号保存并告警能快速调用，需求单号：PIS21B4C0
                // 允许重复则不验证单号
                if (!UserConfigSetting.BillCodeAllowRepeat
                    && !(GatheringBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
                {
                    //启用告警的草稿或非草稿时验证
                    if ((UserConfigSetting.AlertBillCodeRepeat && GatheringBillEntity.Draft) || !GatheringBillEntity.Draft)
                    {
                        // 自动     false 弹框确认后没有弹出自动单号的窗口
                        if (!UserConfigSetting.IfBillCode)
                        {
                            // The uniqueness check only gets here when IsCheckBillCode is set,
                            // repeated codes are not allowed, and the bill is not a draft whose
                            // code is created at approval (BillCodeCreateTime "2"). Non-drafts,
                            // and drafts with AlertBillCodeRepeat on, take this plain check when
                            // IfBillCode is false. Otherwise they take the confirming check below.
                            ValidatorUtil.CheckBillCode(GatheringBillEntity.BillType, GatheringBillEntity.BillCode, GatheringBillEntity.BillNumberId);
                        }
                        // 人工     true  弹框确认后，弹出自动单号窗口，是因为配了单号人工且配了审后核销
                        else
                        {
                            ValidatorUtil.CheckBillCodeWithConfirm(GatheringBillEntity.BillType, GatheringBillEntity.BillCode, GatheringBillEntity.BillNumberId);
                        }
                    }
                    else
                    {
                        //启用自动
                        if (!UserConfigSetting.AlertBillCodeRepeat && GatheringBillEntity.Draft)
                        {
                            // The outer else is reached only for drafts with AlertBillCodeRepeat
                            // off, so this condition always holds here. For example, a draft with
                            // AlertBillCodeRepeat false and BillCodeCreateTime "1" ends up in the
                            // auto check.
                            ValidatorUtil.CheckBillCodeWithAuto(GatheringBillEntity.BillType, GatheringBillEntity.BillCode, GatheringBillEntity.BillNumberId);
                        }
                    }
                }
            }
            #endregion

            #region 科目校验
            ValidatorUtil.CheckAcItems(GatheringBillEntity.ARAPACID, GatheringBillEntity.SID);
            #endregion

            #region 科目核算项目关联性校验
            // Receives the same account and SID as the account-item check above, together with the
            // bill's CID.
            ValidatorUtil.CheckCid(this.GatheringBillEntity.ARAPACID, GatheringBillEntity.SID, this.GatheringBillEntity.CID);
            #endregion

            #region 业务日期与独立启用日期依赖校验
            ValidatorUtil.CheckBillDateWhenStypeIndependentOpen(GatheringBillEntity.SID, GatheringBillEntity.IsIni, GatheringBillEntity.BillDate, GatheringBillEntity.Draft, GatheringBillEntity.BillType, 0);
            #endregion

            #region 余额录入不空校验
            // 初始化状态：IsIni通过控制独立单据编号可修改，CreateBillSetId确认是否是独立单据
            ValidatorUtil.CheckIsiniBill(this.GatheringBillEntity.IsIni, GatheringBillEntity.SID, this.GatheringBillEntity.BillNumberId, GatheringBillEntity.BillType);
            #endregion

            #region 往来单位和集团客户为空校验
            ValidatorUtil.CheckBID(this.GatheringBillEntity.BID, GatheringBillEntity.DealBID);
            #endregion
        }

        /// <summary>
        /// 表体数据验证
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

            // Detail checks run in this order: balance first, then related bills, then whether the
            // related bills still exist.
            CheckGatheringBillBalance();
            //关联单据校验
            CheckRelevanceBill();
            //关联单据是否已被删除
            CheckDetailBillsIsExists();
        }

        /// <summary>
        /// 表尾要素验证
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // 检查优惠金额
            ValidatorUtil.CheckPreferenceMoney(this.GatheringBillEntity.PreferenceMoney, this.GatheringBillEntity.NPreferenceMoney, this.GatheringBillEntity.Maker);

            //校验汇率

            ValidatorUtil.CheckRate(this.GatheringBillEntity.Rate, this.GatheringBillEntity.TotalMoney, GatheringBillEntity.NTotalMoney,
                                             this.GatheringBillEntity.TotalMoney, this.GatheringBillEntity.NTotalMoney);




        }


        #region 用户保存前校验
        /// <summary>
        /// Passes the bill date, type, SID and initial-balance flag to the shared pre-save check.
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            ValidatorUtil.BeforeSaveIndexValidate(GatheringBillEntity.BillDate, GatheringBillEntity.BillType, GatheringBillEntity.SID, GatheringBillEntity.IsIni, -999);
        }
        #endregion

        #endregion

        #region 审核验证
        /// <summary>
        /// Used at approval time. The only check here is the bill-code check.
        /// </summary>
        public void PassProcessValidation()
        {
            //审后核销验证单号
            if (UserConfigSetting.BillCodeCreateTime == "2" && !UserConfigSetting.BillCodeAllowRepeat)
            {
                // This picks up the drafts that CheckBillIndex skips when BillCodeCreateTime is
                // "2". Their code is confirmed for uniqueness at approval, unless repeated codes
                // are allowed.
                this.ValidatorUtil.CheckBillCodeWithConfirm(GatheringBillEntity.BillType, this.GatheringBillEntity.BillCode, this.GatheringBillEntity.BillNumberId);
            }
        }
        #endregion


    }
}
