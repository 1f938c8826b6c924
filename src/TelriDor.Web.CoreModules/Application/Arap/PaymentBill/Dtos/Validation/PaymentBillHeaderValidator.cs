/*
 * Validates a payment bill's header before it is saved. A bill waiting for audit must keep the
 * department stored in its index row, which is checked against the database first. After that, the
 * store, counterparty, settlement unit, handler, department and currency are each checked through
 * their validators, stopping at the first error. A target that is not a PaymentBillInput also gets
 * null, the same answer as a pass. The four validator properties are not set by the constructor,
 * so they must be assigned before Validate runs.
 */
using TelriDor.Web.FrameWorks.Runtime.Validation;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.Models;

using AutoMapper;

using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.BillPublicService;
using TelriDor.DbConnection;
using TelriDor.Web.Core.Billings.Validation;


namespace TelriDor.Web.CoreModules.Application.Arap.PaymentBill.Dtos.Validation
{
    /// <summary>
    /// Checks header parties in a fixed order and returns the first failing result. Null means the
    /// header is valid.
    /// </summary>
    public class PaymentBillHeaderValidator : ValidatorBase
    {
        /// <summary>
        /// The factory serves both the department lookup and the currency check, each of which
        /// opens its own context.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// SType相关验证
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        /// <summary>
        /// EType相关验证
        /// </summary>
        public IBillETypeValidator EtypeValidator { get; set; }
        /// <summary>
        /// DType相关验证
        /// </summary>
        public IBillDTypeValidator DtypeValidator { get; set; }

        /// <summary>
        /// BType相关验证
        /// </summary>
        public IBillBTypeValidator BtypeValidator { get; set; }
        public PaymentBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;
        }
        public override List<ValidationResult> Validate(object target)
        {
            PaymentBillInput input = target as PaymentBillInput;
            if (input == null) return null;

            var mapResult = new List<ValidationResult>();

            //待审核单据不允许更改部门
            if (input.BillNumberId != null && input.BillNumberId > 0 && input.IfAudit == (int)TelriDor.Web.Models.Auditing.IfAuditStatus.WaitAudit)
            {
                // This context is opened only for the department lookup and is disposed before any
                // party validator runs.
                using (var _dbContext = _dbConnectionFactory.Create())
                {
                    var dbParameters = new SqlDbParameters();
                    dbParameters.Add("@billnumberid", input.BillNumberId);
                    dbParameters.Add("@billtype", (int)input.BillType);
                    // With no matching index row the query yields 0, so any non-zero DID is
                    // rejected.
                    int did = _dbContext.QueryFirstOrDefault<int>("select DID FROM Bill_ARAPIndex where billnumberid=@billnumberid and billtype=@billtype", dbParameters);

                    // For example, a waiting bill stored with DID 3 but submitted with DID 4 fails
                    // here, before any party is checked.
                    if (did != input.DID)
                    {
                        return mapResult.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }

                }
            }


            var resultS = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (resultS.HasError()) return resultS;

            // The counterparty and the settlement unit go through the same BType validator with -1
            // and default(BillType); only the field key and the label differ.
            var resultDealB = BtypeValidator.Validate(input.DealBID, -1, input.DealBName, "dealbid", "往来单位", default(BillType));
            if (resultDealB.HasError()) return resultDealB;


            var resultB = BtypeValidator.Validate(input.BID, -1, input.BFullName, "bid", "结算单位", default(BillType));
            if (resultB.HasError()) return resultB;

            var resultE = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (resultE.HasError()) return resultE;

            var resultD = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (resultD.HasError()) return resultD;
            // A null CID is passed as 0.
            var resultC = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, input.CID ?? 0, input.CFullName, -1, "cid");
            if (resultC.HasError()) return resultC;

            // Reaching here means every check passed.
            return null;


        }
    }
}
