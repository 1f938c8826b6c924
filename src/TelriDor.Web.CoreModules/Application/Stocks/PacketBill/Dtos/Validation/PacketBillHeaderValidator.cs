/*
 * Validates a packet bill's header fields and fee allocations, returning the first error found or
 * null when every check passes. Validate casts the target, then checks the supplier, handler,
 * department and the inbound and outbound warehouses through the injected per-type validators.
 * After that it checks the fee accounts against the fee detail rows, the split payment rows and
 * the inbound detail rows. Each check returns at once on failure, so later checks never run. All
 * six validator properties must be assigned before Validate is called.
 */
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.FeeAccount;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Stocks.PacketBill.Dtos.Validation
{
    public class PacketBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// This and the other validator properties are set after construction, and Validate
        /// dereferences each one without a null check.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }

        public IBillATypeValidator AtypeValidator { get; set; }

        public PacketBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Returns null both when the target is not a PacketBillInput and when validation passes;
        /// otherwise it returns a list holding a single error.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            PacketBillInput packetBill = target as PacketBillInput;

            if (packetBill == null) return null;

            // Serves only as the list that AddError fills and returns for the simple single-field
            // errors.
            List<ValidationResult> vlist = new List<ValidationResult>();

            //检查供应商
            var supplierValidateResult = StypeValidator.Validate(packetBill.SID, packetBill.SFullName, "sid");
            if (supplierValidateResult.HasError()) return supplierValidateResult;

            //检查经手人
            var emntValidateResult = EtypeValidator.Validate(packetBill.EID, -1, packetBill.EFullname, "eid", "经手人");
            if (emntValidateResult.HasError()) return emntValidateResult;

            //检查部门
            var deptValidateResult = DtypeValidator.Validate(packetBill.DID, packetBill.DFullName, "did");
            if (deptValidateResult.HasError()) return deptValidateResult;

            // 传入仓库
            if (packetBill.KInID == 0)
            {
                return vlist.AddError("入库仓库不能为空！", "kinid");
            }

            //检查入库仓
            var kinidValidateResult = StockValidator.Validate(packetBill.KInID, packetBill.SID, -1, packetBill.KInFullname, "kinid", "入库仓库", packetBill.BillType);
            if (kinidValidateResult.HasError()) return kinidValidateResult;

            if (packetBill.KOutID == 0)
            {
                return vlist.AddError("出库仓库不能为空！", "koutid");
            }

            //检查出库库仓
            var okidValidateResult = StockValidator.Validate(packetBill.KOutID, packetBill.SID, -1, packetBill.KOutFullname, "koutid", "出库仓库", packetBill.BillType);
            if (okidValidateResult.HasError()) return okidValidateResult;

            //检查费用项
            {
                // Fewer detail rows than fee accounts means at least one fee account has no
                // allocation rows. Example: accounts {5, 7} and details {5} leave 7 unallocated.
                if (packetBill.FeeDetails.Count < packetBill.FeeAccount.Count)

                {
                    int feeId = packetBill.FeeAccount.Select(a => a.FeeAID).Except(packetBill.FeeDetails.Select(a => a.FeeAID)).FirstOrDefault();
                    // Except yields nothing, and so 0, when every account id already appears in
                    // the details, for instance duplicate accounts {5, 5} against details {5}. It
                    // also gives 0 when the unallocated account itself has id 0.
                    if (feeId == 0)
                    {

                        return vlist.AddError("请填写费用项目！", "feeid");

                    }
                    else
                    {
                        // Picks the lowest inbound row index with no fee-detail row, or 0 if all
                        // rows are covered, and shifts it by one before binding it to grid
                        // "gridin" under a key such as "feedetail7".
                        int foregrinKey = packetBill.DetailsIn.Select(a => a.__RowIndex).OrderBy(a => a).Except(packetBill.FeeDetails.Select(a => a.__RowIndex)).FirstOrDefault();
                        return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridin", foregrinKey + 1, $"请填写分摊金额", new[] { "feedetail" + feeId }));

                    }

                }
                else
                {
                    // Each account's fee item, settlement unit and pay account are checked in
                    // turn, and the first failure is returned.
                    foreach (var item in packetBill.FeeAccount)
                    {
                        var feeidValidateResult = AtypeValidator.Validate(item.FeeAID, item.FullName, "feeid", 1);
                        if (feeidValidateResult.HasError()) return feeidValidateResult;

                        var BidValidateResult = BtypeValidator.Validate(item.FeeBID, -1, item.BFullName, "feebid", "费用结算单位");
                        if (BidValidateResult.HasError()) return BidValidateResult;

                        var feeaidValidateResult = AtypeValidator.Validate(item.FeePayAID, item.AFullName, "feeaid", 0);
                        if (feeaidValidateResult.HasError()) return feeaidValidateResult;


                    }

                    // Example: accounts paying 30 and 20 pass only when the header total is 50.
                    if (packetBill.FeeTotalInMoney != packetBill.FeeAccount.Sum(a => a.TotalInMoney))
                    {

                        return vlist.AddError("费用实付金额和“费用项目选择”中费用实付金额不一致，请重新填写！", "feetotalin");
                    }
                    else if (packetBill.FeeAccount.Any(a => a.FeePayAID == 0 && a.FeeMulAccountDetails.Count > 0))
                    {
                        // This message covers three cases: an account with split rows but no pay
                        // account, a split row with money but no pay account, and a positive
                        // header total with no split rows at all.
                        return vlist.AddError("费用付款账户不能为空！", "feeaid");
                    }
                    else if (packetBill.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.TotalInMoney != decimal.Zero && a.FeePayAID == 0))
                    {
                        return vlist.AddError("费用付款账户不能为空！", "feeaid");
                    }
                    else if (packetBill.FeeTotalInMoney > 0 && packetBill.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Count() == 0)
                    {
                        return vlist.AddError("费用付款账户不能为空！", "feeaid");
                    }
                    else if (packetBill.FeeAccount.SelectMany(a => a.FeeMulAccountDetails).Any(a => a.FeePayAID != 0 && a.TotalInMoney == decimal.Zero))
                    {
                        // A split row that names a pay account must carry a non-zero amount.
                        return vlist.AddError("费用实付金额不能为空或者0！", "feetotalin");
                    }
                    else if (packetBill.FeeDetails.ToLookup(a => a.FeeAID).Any(b => { return packetBill.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee); }))
                    {
                        // Groups details by fee id and finds the first group whose summed TotalFee
                        // differs from its account's TotalFee. With no matching account, ?. yields
                        // null, which never equals a sum. Example: account 5 totals 100 and its
                        // details total 60 + 30 = 90, so feeid is 5.
                        int feeid = packetBill.FeeDetails.ToLookup(a => a.FeeAID).FirstOrDefault(b => { return packetBill.FeeAccount.FirstOrDefault(d => d.FeeAID == b.Key)?.TotalFee != b.Sum(c => c.TotalFee); }).Key;
                        // A mismatch whose first account has id 0 means no fee item was selected.
                        if (feeid > 0 && packetBill.FeeAccount.FirstOrDefault()?.FeeAID == 0)
                        {
                            return vlist.AddError("请填写费用项目！", "feeid");

                        }
                        else
                        {
                            return new List<ValidationResult>().AddError(new GridIDBinderValidationResult("gridin", 1, $"费用金额和分摊的费用金额不等，请重新费用分摊！", new[] { "feedetail" + feeid }));

                        }


                    }
                    else if (
                        packetBill.FeeDetails.Sum(a => a.TotalFee) != packetBill.FeeAccount.Sum(a => a.TotalFee) ||
                        packetBill.DetailsIn.Sum(a => a.TotalFee) != packetBill.FeeAccount.Sum(a => a.TotalFee))
                    {
                        // Three totals must agree: the fee detail rows, the inbound rows and the
                        // accounts. The empty key leaves the error unbound to any field.
                        return vlist.AddError("费用金额合计和表体费用小计的和不等，请重新费用分摊！", "");
                    }
                    else if (packetBill.FeeAccount.Count > 0 && packetBill.FeeAccount.Any(a => a.FeeBID == 0))
                    {
                        return vlist.AddError("费用结算单位不能为空！", "feebid");
                    }

                    // Flattens every account's split payment rows, and each pay account is then
                    // validated individually.
                    IEnumerable<FeeMulAccountDetailEntity> feemulAccounts = packetBill.FeeAccount.SelectMany(a => a.FeeMulAccountDetails);
                    if (feemulAccounts.Count() > 0)
                    {
                        foreach (FeeMulAccountDetailEntity item in feemulAccounts)
                        {
                            var feeidValidateResult = AtypeValidator.Validate(item.FeePayAID, item.FullName, "feeaid", 0);
                            if (feeidValidateResult.HasError()) return feeidValidateResult;
                        }
                    }

                }
            }

            // Null signals that all checks passed.
            return null;
        }
    }
}
