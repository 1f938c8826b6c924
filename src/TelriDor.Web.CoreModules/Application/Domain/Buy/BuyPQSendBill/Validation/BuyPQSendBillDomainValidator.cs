/*
 * Validates an outsourced incoming-inspection send bill before it is stored. ProcessValidation
 * runs the bill-code check, then the detail checks against source purchase orders and stored rows,
 * then two end and pre-save steps with empty bodies. The explicit IDomainValidator members forward
 * to the public ones. Failures are reported through the BillHandleResultException helpers, with
 * messages that carry the one-based row number.
 */
using JalviTec.ORM;
using TelriDor.DbConnection;
using TelriDor.Repository;
using TelriDor.Repository.Entitys;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CoreModules.Core.Common.Validation;
using TelriDor.Web.Logger;
using TelriDor.Web.Models;
using System;
using System.Linq;
using System.Web;
using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Domain;

namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyPQSendBill.Validation
{
    /// <summary>
    /// 进厂检验送检单(委外)领域验证器
    /// </summary>
    internal class BuyPQSendBillDomainValidator : IBuyPQSendBillDomainValidator, IDomainValidator
    {
        /// <summary>
        /// 上下文容器
        /// </summary>
        protected IDbContext IDbContext { get; set; }

        /// <summary>
        /// 实体
        /// </summary>
        protected BuyPQSendBillEntity BuyPQSendBillEntity { get; set; }

        /// <summary>
        /// 验证工具
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dbContext"></param>
        /// <param name="buyPQSendBillEntity"></param>
        public BuyPQSendBillDomainValidator(IDbContext dbContext, BuyPQSendBillEntity buyPQSendBillEntity)
        {
            IDbContext = dbContext;
            BuyPQSendBillEntity = buyPQSendBillEntity;
            // The common validator gets the same context passed in here, so its bill-code and
            // account checks query the same database as the detail checks below.
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 执行验证处理
        /// </summary>
        /// <param name="IsCruxDataModify">是否核心数据被修改了，如果是的话，要跑核心数据检查，如果不是的话就跳过</param>
        /// <param name="IsPreSaveCheck">是否在保存前检查，如果不是则是在保存后的检查</param>
        public void ProcessValidation(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // IsPreSaveCheck is not used here: details always get false, and CheckBillEnd always
            // gets true, true.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify, false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 验证单据主要属性（单表属性）
        /// </summary>
        /// <param name="IsCruxDataModify">是否核心数据被修改了，如果是的话，要跑核心数据检查，如果不是的话就跳过</param>
        public void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account check runs before any configuration decides whether the bill code is
            // checked.
            ValidatorUtil.CheckValidateAccount();
            //单据编号检查，单据编号生成时间为2（进入填表页面时生成）时暂不检查
            if (!UserConfigSetting.BillCodeAllowRepeat && !(BuyPQSendBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // A non-draft bill always has its code checked. A draft is checked here only when
                // AlertBillCodeRepeat is on. For example, a draft with the alert off goes to the
                // auto branch below.
                if (UserConfigSetting.AlertBillCodeRepeat && BuyPQSendBillEntity.Draft || !BuyPQSendBillEntity.Draft)
                {
                    // IfBillCode chooses the confirm variant instead of the plain duplicate check.
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(BuyPQSendBillEntity.BillType, BuyPQSendBillEntity.BillCode, BuyPQSendBillEntity.BillNumberID);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyPQSendBillEntity.BillType, BuyPQSendBillEntity.BillCode, BuyPQSendBillEntity.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && BuyPQSendBillEntity.Draft)
                {
                    // This is reached only for drafts when repeat alerts are off.
                    ValidatorUtil.CheckBillCodeWithAuto(BuyPQSendBillEntity.BillType, BuyPQSendBillEntity.BillCode, BuyPQSendBillEntity.BillNumberID);
                }
            }
        }

        /// <summary>
        /// 验证单据明细属性体属性（单表或跨表检查）
        /// </summary>
        public void CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            //检查订单明细
            var ids = BuyPQSendBillEntity.Details.Select(a => a.FromBillID);
            // ids and billnumberIds are deferred projections of Details and are used as Contains
            // lists in the order query.
            var billnumberIds = BuyPQSendBillEntity.Details.Select(a => a.FromBillNumberID);
            // The two lists are matched separately, so an order passes if its ID and its bill
            // number each appear somewhere among the details. Only purchase-order bill types are
            // kept.
            var pqOrders = IDbContext.Queryable<Bill_OrderBill>().Where(a => billnumberIds.Contains(a.BillNumberID)
                                                    && ids.Contains(a.ID) && a.BillType == (int)BillType.BUYORDER_VCHTYPE);
            // ToList runs the query once and keeps only ID and PQType for the checks below.
            var pqDetails = pqOrders.Select(a => new { ID = a.ID, PQType = a.PQType }).ToList();
            var exptIds = pqDetails.Select(a => a.ID).ToList();
            // Except leaves the source IDs with no matching order. The first one is traced back to
            // its detail row, and __RowIndex + 1 turns index 2 into row 3 in the message.
            if (ids.Except(exptIds).Count() > 0)
            {
                //没有对应的质检委外采购订单
                long excptId = ids.Except(exptIds).FirstOrDefault();
                BuyPQSendBillDetailEntity pqDetail = BuyPQSendBillEntity.Details.FirstOrDefault(a => a.FromBillID == excptId);
                BillHandleResultException.ThrowStateError(string.Format("单据第【{0}】行商品没有对应的采购订单不能保存！", pqDetail.__RowIndex + 1));
            }
            // Each matched order must have one of the two inspection PQType values. The first
            // order that has neither is reported by its detail row.
            if (pqDetails.Any(a => (a.PQType != (int)PQTypeEnum.SC_RCJY && a.PQType != (int)PQTypeEnum.SC_WRCJY)))
            {
                //对应的采购订单明细无需送检
                long excptId = pqDetails.FirstOrDefault(a => a.PQType != (int)PQTypeEnum.SC_RCJY && a.PQType != (int)PQTypeEnum.SC_WRCJY).ID;
                BuyPQSendBillDetailEntity pqDetail = BuyPQSendBillEntity.Details.FirstOrDefault(a => a.FromBillID == excptId);
                BillHandleResultException.ThrowStateError(string.Format("单据第【{0}】行商品对应的采购订单明细无需送检！请重新调单处理！", pqDetail.__RowIndex + 1));
            }
            // A positive BillNumberID means the bill is already stored, so its saved state is
            // checked against the incoming details.
            if (BuyPQSendBillEntity.BillNumberID > 0)
            {
                //暂存中判断
                var pqSendBill = IDbContext.Queryable<BuyPQSendBillEntity>().Where(a => a.BillNumberID == BuyPQSendBillEntity.BillNumberID && (int)a.BillType == (int)BuyPQSendBillEntity.BillType).First();
                // A stored bill that can no longer be found is rejected.
                if (pqSendBill == null)
                {
                    //单据不存在
                    BillHandleResultException.ThrowError("检查单据状态时，该单据不存在！");

                }
                // An IfAudit value of 1 rejects the edit.
                if (pqSendBill.IfAudit == 1)
                {
                    //已审核不能修改
                    BillHandleResultException.ThrowError("该单据已审核，请重新调入单据处理！");
                }
                // The stored detail rows are loaded so they can be compared with the incoming ones
                // by ID.
                var pqSendBills = IDbContext.Queryable<BuyPQSendBillDetailEntity>().Where(a => a.BillNumberID == BuyPQSendBillEntity.BillNumberID && (int)a.BillType == (int)BuyPQSendBillEntity.BillType).ToList();
                var pqDetailIds = pqSendBills.Where(a => a.IsBillRefer == true).Select(a => a.ID).ToList();
                // Every stored row flagged IsBillRefer must still appear among the incoming
                // details with a positive ID. New rows have an ID of 0 and are left out, so
                // dropping a referenced row is rejected.
                if (pqDetailIds.Any() && pqDetailIds.Any(a => !BuyPQSendBillEntity.Details.Where(b => b.ID > 0).Select(b => b.ID).Contains(a)))
                {
                    //单据明细被引用
                    BillHandleResultException.ThrowError("单据明细已被引用，不能删除明细！");
                }
                // Only rows whose quantity changed are compared. With a stored Qty of 10 and a
                // PQReachQty of 6, a new Qty of 5 fails and 7 passes.
                if (BuyPQSendBillEntity.Details.Any(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.PQReachQty)))
                {
                    // The same predicate runs again to find the first offending row, whose
                    // UserCode and FullName go into the message.
                    var pqSendBillDetail = BuyPQSendBillEntity.Details.FirstOrDefault(b => pqSendBills.Any(a => a.ID == b.ID && a.Qty != b.Qty && b.Qty < a.PQReachQty));
                    BillHandleResultException.ThrowError(string.Format("第{0}行，{1}【{2}】送检基本数量不能小于已质检基本数量！", pqSendBillDetail.__RowIndex + 1,pqSendBillDetail.UserCode,pqSendBillDetail.FullName));
                }
            }
        }

        /// <summary>
        /// 验证单据单据结尾属性体属性（单表属性或跨表检查）
        /// </summary>
        public void CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {

        }

        /// <summary>
        /// 保存前验证
        /// </summary>
        public void BeforeSaveIndexValidate()
        {
            //此处不做保存前的验证
        }

        /// <summary>
        /// 关键数据检查
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        void IDomainValidator.CheckBillIndex(bool IsCruxDataModify)
        {
            CheckBillIndex(IsCruxDataModify);
        }

        /// <summary>
        /// 明细检查
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        void IDomainValidator.CheckBillDetails(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // Unlike ProcessValidation, this forwards the caller's IsPreSaveCheck unchanged.
            CheckBillDetails(IsCruxDataModify, IsPreSaveCheck);
        }

        /// <summary>
        /// 结尾检查
        /// </summary>
        /// <param name="IsCruxDataModify"></param>
        /// <param name="IsPreSaveCheck"></param>
        void IDomainValidator.CheckBillEnd(bool IsCruxDataModify, bool IsPreSaveCheck)
        {
            // This forwards to CheckBillEnd, which has an empty body.
            CheckBillEnd(IsCruxDataModify, IsPreSaveCheck);
        }

        /// <summary>
        /// 保存前验证
        /// </summary>
        void IDomainValidator.BeforeSaveIndexValidate()
        {
            // This forwards to BeforeSaveIndexValidate, which performs no check.
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 审核通过处理验证
        /// </summary>
        public void PassProcessValidation()
        {
        }
    }
}
