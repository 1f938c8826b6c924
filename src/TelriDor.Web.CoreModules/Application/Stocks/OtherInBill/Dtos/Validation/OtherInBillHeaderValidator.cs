/*
 * Checks the header of an other-in bill as a chain of lookups: branch, in-warehouse, handler,
 * department, branch accounting set, business type, and then each accounting-type entry. Each step
 * returns at once on error, so only the first failure is reported. The validator properties are
 * not set by the constructor and must be assigned before Validate runs.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Atype;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Stock;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CoreModules.Application.Common.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.CoreModules.Application.Stocks.OtherInBill.Dtos.Validation
{
    public class OtherInBillHeaderValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStockValidator StockValidator { get; set; }
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }       
        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillATypeValidator AtypeValidator { get; set; }

        public OtherInBillHeaderValidator(IDbContextFactory dbConnectionFactory)
        {
            this._dbConnectionFactory = dbConnectionFactory;          
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public override List<ValidationResult> Validate(object target)
        {
            // The as-cast returns null for a null target or a wrong type, and then nothing is
            // checked.
            var targetEntity = target as OtherInBillInput;
            if (targetEntity == null)
            {
                return null;
            }
            else
            {
                //所属其分支机构验证
                List<ValidationResult> result = StypeValidator.Validate(targetEntity.SID, targetEntity.SFullName, "sid");
                // The branch is checked first. Its SID is also used by the warehouse, account-set
                // and business-type checks below.
                if (result.HasError()) return result;
                //作为调出方已经验证了，调入方需要通过
                result = StockValidator.Validate(targetEntity.KInID, targetEntity.SID, -1, targetEntity.KInFullName, "kinid", "入库仓库", BillType.OTHERINBILLL_VCHTYPE);
                if (result.HasError()) return result;
                //经手人验证
                result = EtypeValidator.Validate(targetEntity.EID, -1, targetEntity.EFullName, "eid", "经手人");
                if (result.HasError()) return result;
                //部门验证
                result = DtypeValidator.Validate(targetEntity.DID, targetEntity.DFullName, "did");
                if (result.HasError()) return result;

                //会计账套检查
                result = CommonAppValidator.CheckStypeAccount(_dbConnectionFactory, targetEntity.SID ?? 0,
                    targetEntity.MultAType,targetEntity.SFullName, "aid");
                if (result.HasError()) return result;

                // The business type is checked against the bill's own BillType and its branch. A
                // missing type becomes 0.
                result = CommonAppValidator.CheckOtherType(_dbConnectionFactory, targetEntity.BillType,
                   targetEntity.SID ?? 0, targetEntity.OtherInOutType ?? 0,
                   "otherinouttype");
                if (result.HasError()) return result;

                //会计科目验证
                if (targetEntity.MultAType != null && targetEntity.MultAType.Count > 0)
                {
                    // Each accounting-type entry is checked in list order, and the first invalid
                    // entry stops the loop. A null or empty list skips this step.
                    foreach (var atInfo in targetEntity.MultAType)
                    {
                        result = AtypeValidator.Validate(atInfo.AID, atInfo.AFullName,
                        "aid", 0);
                        if (result.HasError()) return result;
                    }
                }
                             
                // Returns null, not an empty list, when the header passes.
                return null;
            }
        }
    }
}
