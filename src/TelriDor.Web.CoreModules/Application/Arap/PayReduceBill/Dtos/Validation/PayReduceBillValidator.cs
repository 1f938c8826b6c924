/*
 * Checks an other-receivable bill before it is saved, using two validators that each take the
 * whole input object. The detail validator requires at least one row. For each row in turn it
 * checks the unit, the amounts and the payment term, and it writes a default term back into the
 * input. The header validator checks the S, E and D references and then the currency. Both return
 * null when the target is not a PayReduceBillInput or nothing fails; otherwise they return the
 * first failing result and skip the remaining checks.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.CoreModules.Core.Common.Entities;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.CoreModules.Application.Arap.PayReduceBill.Dtos.Validation
{
    /// <summary>
    /// Validates the detail rows of a PayReduceBillInput and stops at the first row and rule that
    /// fail.
    /// </summary>
    public class PayReduceBillDetailValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Property-injected, not set by the constructor; it must be assigned before Validate runs,
        /// because it is called for every row.
        /// </summary>
        public IBillBTypeValidator BTypeValidator { get; set; }

        public PayReduceBillDetailValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
           
            var sale = target as PayReduceBillInput;
            if (sale == null)
            {
                // Returning null for a foreign type means "nothing to report", the same value
                // returned on success.
                return null;
            }
            // An empty or missing detail list is reported against row 1 and the usercode column,
            // so the grid can still place the error.
            if (sale.Details == null || sale.Details.Count == 0)
                return new List<ValidationResult>().AddError("没有填写单据明细！", 1, "usercode");

            foreach (var item in sale.Details)
            {

                // Unit check runs first for each row; the row number passed is __RowIndex + 1,
                // matching the numbering of later messages.
                var _vr = BTypeValidator.Validate(
                        item.BID, 
                        item.__RowIndex + 1,
                        item.FullName,
                        "usercode", 
                        "单位", 
                        BillType.NOT_VCHTYPE);
                if(_vr.HasError())
                    return _vr;


                List<ValidationResult> v1 = new List<ValidationResult>();
                var _s = string.Format("单据表体第{0}行明细信息没有填写", item.__RowIndex+1);
                // Zero counts as missing for the original-currency amount, whereas Total below is
                // only rejected when null.
                if (item.NTotal == null || item.NTotal == 0)
                {
                    return v1.AddError(_s + "原币金额！", item.__RowIndex + 1, "ntotal");
                }
                if (item.Total == null)
                {
                    return v1.AddError(_s + "本币金额！", item.__RowIndex + 1, "total");
                }
                // With lifted nullable comparison, a null NCompleteTotal or NTotal makes this
                // false, so rows with no settled amount pass.
                if (item.NTotal < item.NCompleteTotal)
                {
                    return v1.AddError("单据第" + (item.__RowIndex + 1) + "行已结算原币金额不能大于原币金额！", item.__RowIndex + 1, "ncompletetotal");
                }
                // Writes back into the input row, so code after validation sees 9999 instead of
                // null. Example: null becomes 9999 and passes; 10000 fails the check below.
                item.AlertDay = item.AlertDay == null ? 9999 : item.AlertDay;
                if (item.AlertDay > 9999)
                {
                    return v1.AddError("单据第" + (item.__RowIndex + 1) + "行，付款期限不能大于9999！", item.__RowIndex + 1, "alertday");
                }

            }



            // Reached only when every row passed all checks.
            return null;
        }


    }


    /// <summary>
    /// 其他应收款录入单据头校验
    /// </summary>
    public class PayReduceBillHeaderValidator : ValidatorBase
    {
       

        /// <summary>
        /// Handed to the currency check below, which takes the factory directly.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Property-injected like the others; StockValidator and BtypeValidator are not used by
        /// Validate.
        /// </summary>
        public IBillStockValidator StockValidator { get; set; }

        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }
        public PayReduceBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            var sale = target as PayReduceBillInput;
            if (sale == null)
            {
                return null;
            }


            // Checks run S, then E, then D, then currency, and each returns as soon as it finds an
            // error.
            var s = StypeValidator.Validate(sale.SID, sale.SFullName, "sid");
            if (s.HasError())
                return s;


            var e = EtypeValidator.Validate(sale.EID, -1, sale.EFullName, "eid", "经手人");
            if (e.HasError())
                return e;

            var d = DtypeValidator.Validate(sale.DID, sale.DFullName, "did");
            if (d.HasError())
                return d;

       
            // A missing CID is passed as 0 rather than null to the currency check.
            var cCode = CommonAppValidator.CheckCurrencyalidate(_dbConnectionFactory, sale.CID ?? 0, sale.CFullName, -1, "cid");
            if (cCode.HasError())
                return cCode;

            // Null signals the header passed every check.
            return null;
        }



      
    }

}
