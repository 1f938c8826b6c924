/*
 * Checks a SelfMadeQCRejectInput before saving, header first and details second; Validate returns
 * the first list that has an error, or null when both stages pass. The header stage compares the
 * stored department of a pending-audit bill, then calls the branch, handler, department and
 * workshop validators in turn, stopping at the first failure. The detail stage flags an empty
 * list, looks up source failure rows already used by a saved reject bill, then validates each
 * product row. The validator properties are used without null checks, so they must be set before
 * Validate runs.
 */
using AutoMapper;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject.Dtos;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeQCReject
{
    public class SelfMadeQCRejectBillValidator : ValidatorBase
    {
        /// <summary>
        /// Each query opens its own context from this factory inside a using block, so no
        /// connection outlives a single check.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillWtypeValidator WtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        public SelfMadeQCRejectBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Success is signalled by null, not an empty list; a non-null return always carries
        /// errors.
        /// </summary>
        public override List<ValidationResult> Validate(object target)
        {
            var input = target as SelfMadeQCRejectInput;
            List<ValidationResult> checkValid = this.ValidateIndex(input);
            if (checkValid.HasError())
            {
                return checkValid;
            }
            checkValid = this.ValidateDetail(input);
            if (checkValid.HasError())
            {
                return checkValid;
            }
            return null;
        }


        private List<ValidationResult> ValidateIndex(SelfMadeQCRejectInput input)
        {
            if (input == null) return null;
            var result = new List<ValidationResult>();
            // Only a saved bill (BillNumberID > 0) in audit state 6 is checked: if the stored row
            // has DID 5 and the input carries 7, the error is tied to the DID field.
            if (input.BillNumberID > 0 && input.IfAudit == 6)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", input.BillNumberID);
                    parameters.Add("@billtype", (int)input.BillType);
                    var did = db.QueryFirstOrDefault<int>($"select DID FROM Bill_SelfMadePQIndex where billnumberid=@billnumberid and billtype=@billtype", parameters);
                    if (did != input.DID)
                    {
                        return result.AddError("待审核单据不允许修改部门，请确认后重试！", "DID");
                    }
                }
            }

            // Branch is checked before workshop because the workshop validator takes input.SID as
            // its scope.
            var validationResultList = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (validationResultList.HasError())
            {
                return validationResultList;
            }
            validationResultList = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (validationResultList.HasError())
            {
                return validationResultList;
            }
            validationResultList = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (validationResultList.HasError())
            {
                return validationResultList;
            }
            validationResultList = WtypeValidator.Validate(input.WID, input.WFullName, input.SID);
            if (validationResultList.HasError())
            {
                return validationResultList;
            }
            return result;
        }

        private List<ValidationResult> ValidateDetail(SelfMadeQCRejectInput input)
        {
            var result = new List<ValidationResult>();
            // An empty list only records the error and does not return; the error reaches Validate
            // through the final return of this method.
            if (input.Details.Count <= 0)
            {
                result.AddError("明细不能为空！");
            }
            // Only new bills (BillNumberID <= 0) are checked for source failure rows already used
            // by a saved reject bill.
            if (input.BillNumberID <= 0)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    var sql = @"select pq.FromFailBillID from Bill_SelfMadeQCRejectBill pq 
inner join Bill_SelfMadePQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype 
where pq.FromFailBillID in (select a from dbo.f_split(@ids,','))";
                    var ids = input.Details.Select(a => a.FromFailBillID);
                    // The ids travel as one comma-joined string that f_split breaks apart in SQL;
                    // for example, rows with 12 and 15 send "12,15".
                    var failIds = db.Query<long>(sql,
                         new
                         {
                             ids = string.Join(",", ids)
                         });
                    if (failIds != null && failIds.Count() > 0)
                    {
                        foreach (var item in failIds)
                        {
                            // The first row holding the matched id is reported; __RowIndex is
                            // zero-based, so index 2 shows as row 3.
                            var detail = input.Details.FirstOrDefault(a => a.FromFailBillID == item);
                            if (detail != null)
                            {
                                BillHandleResultException.ThrowError($"单据第【{detail.__RowIndex + 1}】行已经生成对应的拒收单不能保存！");
                            }
                        }
                    }
                }
            }
            // Rows are checked in list order, and the first row with an error returns alone, so
            // errors on later rows are not reported.
            foreach (var item in input.Details)
            {
                // Product rows use the same one-based row number; the validator refuses deleted products.
                var results = PTypeValidator.Validate(item.PID, item.__RowIndex + 1, item.FullName, "usercode", "商品");
                if (results.HasError())
                {
                    return results;
                }
            }
            return result;
        }
    }
}
