/*
 * Validates a subcontract QC reject bill save request in two stages: header, then details. It
 * returns the first stage's errors as soon as that stage reports any, and returns null when both
 * pass. The header stage compares the stored department when a saved bill with IfAudit 6 is
 * edited. It then asks injected validators about branch, handler, department and dealing unit, and
 * returns the first failing result. The detail stage requires rows, rejects a new bill whose
 * failed rows already have a reject bill, and checks each row's product. The type validators are
 * set through properties and are dereferenced without null checks, so they must be assigned before
 * Validate is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using TelriDor.Web.Models;
using TelriDor.Web.CommonModules.Validation.Ptype;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractQCRejectBill.Dtos.Validation
{
    public class SubcontractQCRejectBillValidator : ValidatorBase
    {
        public IDbContextFactory _dbConnectionFactory;
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }

        public IBillDTypeValidator DtypeValidator { get; set; }

        public IBillBTypeValidator BtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }

        public SubcontractQCRejectBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(Object target)
        {
            var input = target as SubcontractQCRejectBillInput;
            // 校验主表数据
            var result = ValidateIndex(input);
            if (result.HasError())
            {
                return result;
            }
            // 校验明细数据
            result = ValidateDetail(input);
            if (result.HasError())
            {
                return result;
            }
            // Success is signalled by null, not by an empty list.
            return null;
        }

        private List<ValidationResult> ValidateIndex(SubcontractQCRejectBillInput input)
        {
            if (input == null) return null;
            var result = new List<ValidationResult>();

            //数据验证
            if(input.BillNumberID > 0 && input.IfAudit == 6)
            {
                // The department comparison is the only header check that reads the database.
                using (var conn = _dbConnectionFactory.Create())
                {
                    var parameter = new SqlDbParameters();

                    parameter.Add("@billnumberid", input.BillNumberID);
                    parameter.Add("@billtype", (int)input.BillType);

                    // QueryFirstOrDefault<int> yields 0 when no index row matches, and that 0 is
                    // then compared with input.DID like any stored value.
                    var oldDID = conn.QueryFirstOrDefault<int>("select DID FROM Bill_SubcontractPQIndex where billnumberid=@billnumberid and billtype=@billtype", parameter);

                    if (oldDID != input.DID)
                        return result.AddError("待审核单据不允许修改部门，请确认后重试！", nameof(input.DID));
                }
            }

            // Each type check returns at once on error. So a branch error hides any handler,
            // department or dealing-unit errors behind it.
            var stypeResult = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (stypeResult.HasError()) return stypeResult;

            // 经手人
            var etypeResult = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (etypeResult.HasError()) return etypeResult;

            // 部门
            var dtypeResult = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (dtypeResult.HasError()) return dtypeResult;
            // 委外加工单位
            var btypeResult = BtypeValidator.Validate(input.DealBID, -1,  input.DealBName, "dealbid", "委外加工单位", default(BillType));
            if (btypeResult.HasError()) return btypeResult;

            return result;
        }

        private List<ValidationResult> ValidateDetail(SubcontractQCRejectBillInput input)
        {
            var result = new List<ValidationResult>();

            // This does not return early. With zero rows the duplicate query gets an empty ID
            // string, the product loop does nothing, and this error is returned at the end.
            if (input.Details.Count <= 0)
            {
                result.AddError("明细不能为空！");
            }

            // The duplicate check applies only to new bills. An existing bill with BillNumberID >
            // 0 is not compared against stored reject rows.
            if(input.BillNumberID <= 0)
            {
                using (var conn = _dbConnectionFactory.Create())
                {
                    // Joining on the index restricts matches to reject rows whose bill header
                    // exists. dbo.f_split turns the comma list into rows.
                    var sql = @"select pq.FromFailBillID from Bill_SubcontractQCRejectBill pq 
inner join Bill_SubcontractPQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype 
where pq.FromFailBillID in (select a from dbo.f_split(@ids,','))";

                    var sqlparam = new
                    {
                        ids = string.Join(",", input.Details.Select(a => a.FromFailBillID))
                    };

                    var existedIds = conn.Query<long>(sql, sqlparam);

                    if (existedIds != null && existedIds.Count() > 0)
                    {
                        foreach (var item in existedIds)
                        {
                            // A stored ID maps back to the first input row with that
                            // FromFailBillID. Its 1-based position goes into the message.
                            var firstMatchedDetail = input.Details.FirstOrDefault(a => a.FromFailBillID == item);

                            if (firstMatchedDetail != null)
                                BillHandleResultException.ThrowError($"单据第【{firstMatchedDetail.__RowIndex + 1}】行已经生成对应的拒收单不能保存！");
                        }
                    }
                }
            }

            // 商品
            foreach (var detail in input.Details)
            {
                // Rows are checked in list order and the first failing product returns at once.
                // The row number passed is __RowIndex + 1.
                var ptypeResult = PTypeValidator.Validate(detail.PID, detail.__RowIndex + 1, detail.FullName, "usercode", "商品", true);
                if (ptypeResult.HasError()) return ptypeResult;
            }

            return result;
        }
    }
}
