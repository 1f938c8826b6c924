/*
 * Checks a purchase quality-check bill before it is saved, and throws BillHandleResultException
 * either to stop the save or to ask the user to confirm. ProcessValidation runs the header check,
 * then the detail checks, then the end hook and the pre-save hook, in that order. The first
 * exception thrown ends the run. Header checks choose one bill-code check from the
 * UserConfigSetting flags and the bill's draft state. Detail checks match each row against its
 * source send-for-inspection records (bill type 107). For an already saved bill, they also match
 * each row against the stored rows, with all reads going through the shared IDbContext.
 */
namespace TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Validation
{
    using Galbenia;
    using TelriDor.Web.CoreModules.Application.Domain.Buy.BuyQCBill.Domain;
    using TelriDor.Web.CoreModules.Core.Common.Validation;
    using TelriDor.Web.Core.Billings;
    using TelriDor.Web.Core.Billings.Exceptions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using JalviTec.ORM;
    using TelriDor.DbConnection;
    using TelriDor.Web.Config;

    class BuyQCBillDomainValidator : IBuyQCBillDomainValidator
    {
        protected IDbContext IDbContext { get; set; }
        protected BuyQCBillEntity BuyQCBillEntity { get; set; }
        /// <summary>
        /// Built in the constructor on the same IDbContext, so the account-period and bill-code
        /// checks use the validator's connection.
        /// </summary>
        protected CommonDomainValidator ValidatorUtil { get; set; }

        public BuyQCBillDomainValidator(IDbContext dbContext, BuyQCBillEntity buyQCBillEntity)
        {
            this.IDbContext = dbContext;
            this.BuyQCBillEntity = buyQCBillEntity;
            ValidatorUtil = new CommonDomainValidator(dbContext);
        }

        /// <summary>
        /// 单据合法性检查
        /// </summary>
        public void ProcessValidation(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            // The header runs first, so account-period and bill-code errors appear before any
            // detail query is made.
            CheckBillIndex(IsCruxDataModify);
            CheckBillDetails(IsCruxDataModify,false);
            CheckBillEnd(true, true);
            BeforeSaveIndexValidate();
        }

        /// <summary>
        /// 单据头数据合法性检查
        /// </summary>
        private void CheckBillIndex(bool IsCruxDataModify)
        {
            // The account-period check runs for every bill, whatever the bill-code settings are.
            ValidatorUtil.CheckValidateAccount();//账期检查
            //单号检查
            if (!UserConfigSetting.BillCodeAllowRepeat && !(BuyQCBillEntity.Draft && UserConfigSetting.BillCodeCreateTime == "2"))
            {
                // This point is reached only when repeated codes are not allowed, and the bill is
                // not a draft whose code is created at setting "2". Because && binds tighter than
                // ||, the test reads (AlertBillCodeRepeat && Draft) || !Draft. IfBillCode then
                // chooses between the plain check and the confirming check.
                if (UserConfigSetting.AlertBillCodeRepeat && BuyQCBillEntity.Draft || !BuyQCBillEntity.Draft)
                {
                    if (!UserConfigSetting.IfBillCode)
                    {
                        ValidatorUtil.CheckBillCode(BuyQCBillEntity.BillType, BuyQCBillEntity.BillCode, BuyQCBillEntity.BillNumberID);
                    }
                    else
                    {
                        ValidatorUtil.CheckBillCodeWithConfirm(BuyQCBillEntity.BillType, BuyQCBillEntity.BillCode, BuyQCBillEntity.BillNumberID);
                    }
                }
                else if (!UserConfigSetting.AlertBillCodeRepeat && BuyQCBillEntity.Draft)
                {
                    // A draft with repeat alerts turned off takes the automatic check instead.
                    ValidatorUtil.CheckBillCodeWithAuto(BuyQCBillEntity.BillType, BuyQCBillEntity.BillCode, BuyQCBillEntity.BillNumberID);
                }
            }
        }

        /// <summary>
        /// 单据明细检查
        /// </summary>
        private void CheckBillDetails(bool IsCruxDataModify,bool IsPreSaveCheck)
        {
            // For each matched send-for-inspection row, the query returns its Id, its header's
            // audit flag, and noqcqty = Qty − PQReachQty. For example, Qty 10 with 4 already
            // reached gives 6. Ids are passed as comma-joined strings and split in SQL by
            // dbo.f_split.
            string sql = "select pq.Id,i.ifaudit,pq.Qty-pq.PQReachQty noqcqty from Bill_BuyPQSendBill pq inner join Bill_BuyPQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype where pq.billnumberid in (select a from dbo.f_split(@billnumberids,',')) and pq.Id in (select a from dbo.f_split(@ids,',')) and pq.billtype=107;";
            // This is a lazy LINQ query, so it is enumerated again each time pqbillIds is used
            // below.
            var pqbillIds=BuyQCBillEntity.Details.Select(a=>a.FromBillID);
            dynamic bills = IDbContext.Query(sql, new { billnumberids = string.Join(",",BuyQCBillEntity.Details.Select(a=>a.FromBillNumberID)),ids= string.Join(",", pqbillIds) },IDbContext.Transaction,true);
            List<dynamic> pqs =((IEnumerable<dynamic>)bills).ToList();
            IEnumerable<long> pqs1 =pqs?.Select(a=>(long)a.Id);
            // Any source id that the query did not return means that row has no matching
            // send-for-inspection record. The row is reported with a 1-based number, __RowIndex +
            // 1.
            if(pqbillIds.Except(pqs1).Count()>0)
            {
                long excptId = pqbillIds.Except(pqs1).FirstOrDefault();
                BuyQCBillDetailEntity ex = BuyQCBillEntity.Details.FirstOrDefault(a => a.FromBillID == excptId);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第【{0}】行商品没有对应的送检单不能保存！", ex.__RowIndex + 1));
            }
            // An ifaudit of 0 marks a source whose header is not yet audited.
            if (((IEnumerable<dynamic>)bills).Any(a=>a.ifaudit==0))
            {
                BuyQCBillDetailEntity ex = BuyQCBillEntity.Details.FirstOrDefault(a => a.FromBillID == (long)((IEnumerable<dynamic>)bills).FirstOrDefault(b => b.ifaudit == 0).Id);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第【{0}】行商品对应的送检单没有审核！", ex.__RowIndex + 1));
            }
            // This runs only for audited bills. It adds up PQReachQty over every detail row that
            // points at the same source. For example, noqcqty 6 with two rows of 4 and 3 gives 7 >
            // 6, so the first such row is reported.
            if (BuyQCBillEntity.IfAudit == 1&&((IEnumerable<dynamic>)bills).Any(a=>a.noqcqty<BuyQCBillEntity.Details.Where(b=>b.FromBillID==(long)a.Id).Sum(b=>b.PQReachQty)))
            {
                dynamic valData= ((IEnumerable<dynamic>)bills).FirstOrDefault(a => a.noqcqty < BuyQCBillEntity.Details.Where(b => b.FromBillID == (long)a.Id).Sum(b => b.PQReachQty));
                var val= BuyQCBillEntity.Details.FirstOrDefault(a => a.FromBillID == (long)valData.Id);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowError(string.Format("单据第【{0}】行商品的送检数量超过对应的送检单未送检数量！", val.__RowIndex + 1));
            }

            // When CheckIndex is below 1, each row's FailQty must equal the sum of the Qty of the
            // fail-handling rows that share its RelativeRowID. For example, FailQty 5 against
            // handling rows of 2 and 2 does not match. A mismatch raises a skippable confirmation
            // that names at most three products, with "......" added when there are more.
            if (BuyQCBillEntity.CheckIndex < 1 && BuyQCBillEntity.Details.Any(a=>a.FailQty!= BuyQCBillEntity.QCFailDetails.Where(b=>b.RelativeRowID==a.RelativeRowID).Sum(b=>b.Qty)))
            {
                var valFullNames = BuyQCBillEntity.Details.Where(a => a.FailQty != BuyQCBillEntity.QCFailDetails.Where(b => b.RelativeRowID == a.RelativeRowID).Sum(b => b.Qty)).Select(a => a.FullName);
                TelriDor.Web.Core.Billings.Exceptions.BillHandleResultException.ThrowConfirmWithSkip(true,string.Format("商品[{0}{1}]不合格数量同处理数量不一致，是否继续保存？",string.Join(",", valFullNames.Take(3)),valFullNames.Count()>3?"......":""), MsgType.WithBillConfirm, 1);
            }
            //检查修改单据
            if (BuyQCBillEntity.BillNumberID > 0)
            {
                // For a bill that already exists, its stored header is reloaded by number and type
                // to check its current status.
                BuyQCBillEntity db = IDbContext.Queryable<BuyQCBillEntity>().Where(a => a.BillNumberID == BuyQCBillEntity.BillNumberID && a.BillType == BuyQCBillEntity.BillType).First();
                if (db == null)
                {
                    BillHandleResultException.ThrowError(string.Format("检查单据状态时，该单据不存在！"));
                }
                // Once a stored bill is audited, it can no longer be saved from this edit.
                if (db.IfAudit == 1)
                {
                    BillHandleResultException.ThrowError(string.Format("该单据已审核，请重新调入单据处理！"));
                }
                List<BuyQCBillDetailEntity> pqSendBills = IDbContext.Queryable<BuyQCBillDetailEntity>().Where(a => a.BillNumberID == BuyQCBillEntity.BillNumberID && a.BillType== BuyQCBillEntity.BillType).ToList();
                // Stored rows flagged IsBillRefer must still appear among the incoming rows. New
                // rows have ID 0 and are left out of the comparison.
                List<long> dbPQIDs = pqSendBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
                IEnumerable<long> qcDetailIds = BuyQCBillEntity.Details.Where(a => a.ID >0).Select(a => a.ID);
                if (dbPQIDs.Any(a => !qcDetailIds.Contains(a)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据明细已被引用，不能删除明细！"));
                }
                // A changed Qty may not fall below the quantity already inspected. For example,
                // stored Qty 10 with ReachTotalQty 6 rejects a new Qty of 5, while an unchanged
                // Qty always passes.
                if (BuyQCBillEntity.Details.Any(a => pqSendBills.Any(b => a.ID == b.ID && a.Qty != b.Qty && a.Qty < b.ReachTotalQty)))
                {
                    BuyQCBillDetailEntity pqBill = BuyQCBillEntity.Details.FirstOrDefault(a => pqSendBills.Any(b => a.ID == b.ID && a.Qty != b.Qty && a.Qty < b.ReachTotalQty));
                    BillHandleResultException.ThrowError(string.Format("第{0}行，{1}【{2}】送检基本数量不能小于已质检基本数量！", (pqBill.__RowIndex + 1), pqBill.UserCode, pqBill.FullName));
                }
            }
            if (BuyQCBillEntity.BillNumberID > 0)
            {

                // The same referenced-row rule is applied to the fail-handling rows, whose ids are
                // int rather than long.
                List<BuyQCFailBillDetailEntity> qcFailBills = IDbContext.Queryable<BuyQCFailBillDetailEntity>().Where(a => a.BillNumberID == BuyQCBillEntity.BillNumberID && a.BillType == BuyQCBillEntity.BillType).ToList();
                List<int> dbPQIDs = qcFailBills.Where(a => a.IsBillRefer).Select(a => a.ID).ToList();
                IEnumerable<int> qcDetailIds = BuyQCBillEntity.QCFailDetails.Where(a => a.ID > 0).Select(a => a.ID);
                if (dbPQIDs.Any(a => !qcDetailIds.Contains(a)))
                {
                    BillHandleResultException.ThrowError(string.Format("单据不合格处理方案存在明细已被引用，不能删除明细！"));
                }
                // An incoming fail-handling row whose IsBillRefer differs from the stored value
                // means its reference status changed after the bill was loaded.
                if (BuyQCBillEntity.QCFailDetails.Any(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer!=b.IsBillRefer)))
                {
                    var qcBill = BuyQCBillEntity.QCFailDetails.FirstOrDefault(a => qcFailBills.Any(b => a.ID == b.ID && a.IsBillRefer != b.IsBillRefer));
                    BillHandleResultException.ThrowError(string.Format("单据不合格处理方案第{0}行状态发生变更，请重新调入单据处理！", qcBill.__RowIndex + 1));
                }
            }

        }

        /// <summary>
        /// 检查单据尾
        /// </summary>
        private void CheckBillEnd(bool IsCruxDataModify,bool IsPreSaveCheck)
        {

        }

        /// <summary>
        /// 保存索引前校验
        /// </summary>
        private void BeforeSaveIndexValidate()
        {
        }
    }
}
