/*
 * Checks a BuyQCRejectBillInput in two stages, header first and then detail rows. Each stage
 * returns as soon as one check reports an error. The header stage reads the stored department from
 * the database and delegates checks to injected type validators. The detail stage refuses source
 * rows that already appear on a reject bill and validates each row's product. Validate returns
 * null when neither stage finds an error.
 */
using TelriDor.DbConnection;
using TelriDor.Web.CommonModules.Validation.Btype;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.Core.Billings.Exceptions;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCRejectBill.Dtos.Validation
{
    public class BuyQCRejectBillValidator : ValidatorBase
    {
        /// <summary>
        /// Creates a database context for each query; it is set only by the constructor.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// These validators are dereferenced without a null check, so each must be set before
        /// Validate runs or it throws NullReferenceException.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }
        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillBTypeValidator BtypeValidator { get; set; }
      
        public IBillPTypeValidator PTypeValidator { get; set; }
    

        public BuyQCRejectBillValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }
        /// <summary>
        /// Returns the first stage's result that has errors, otherwise null, so callers must read
        /// null as success.
        /// </summary>
        public override List<ValidationResult> Validate(Object target)
        {

            var input = target as BuyQCRejectBillInput;
            
                //进行索引校验
            var resultindex = ValidateIndex(input);
            // Returning here keeps the detail stage's database lookup from running when the header
            // already has an error.
            if (resultindex.HasError()) return resultindex;
            //进行明细校验
            resultindex = ValidateDetail(input);
            if (resultindex.HasError()) return resultindex;
           
            return null;

        }

        private List<ValidationResult> ValidateIndex(BuyQCRejectBillInput input)
        {
            if (input == null)
            {
                return null;
            }
            List<ValidationResult> result = new List<ValidationResult>();
       
                
  

                //如果为修改状态，判断用户是否修改单据的部门
                if (input.BillNumberID > 0 && input.IfAudit == 6)
                {
                    // IfAudit 6 on a saved bill marks it as awaiting review, and its department
                    // must match the stored one.
                    using (var db = _dbConnectionFactory.Create())
                    {
                        var parameters = new SqlDbParameters();
                        parameters.Add("@billnumberid", input.BillNumberID);
                        parameters.Add("@billtype", (int)input.BillType);

                        // QueryFirstOrDefault<int> yields 0 when no row matches, so a missing bill
                        // fails for any nonzero DID. For example, a stored DID of 3 against an
                        // input DID of 5 returns the error on DID.
                        var sid = db.QueryFirstOrDefault<int>("select DID FROM Bill_BuyPQIndex where billnumberid=@billnumberid and billtype=@billtype", parameters);
                        if (sid != input.DID)
                        {
                            return result.AddError("待审核单据不允许修改部门，请确认后重试！", nameof(input.DID));
                        }
                    }
                }
   
                // The checks run in the order branch, handler, department, then trading unit, and
                // the first error list found is returned.
                var sidresult = StypeValidator.Validate(input.SID, input.SFullName, "sid");
                if (sidresult.HasError()) return sidresult;

                var eidresult = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
                if (eidresult.HasError()) return eidresult;

                //部门设置为不可用时，给用户提示
                var didresult = DtypeValidator.Validate(input.DID, input.DFullName, "did");
                if (didresult.HasError()) return didresult;


                var dealbidresult = BtypeValidator.Validate(input.DealBID,-1, input.DealBName, "dealbid", "往来单位", Models.BillType.NOT_VCHTYPE);
                if (dealbidresult.HasError()) return dealbidresult;

            // Reaching this line means every check passed, so the list is empty.
            return result;
        }

        private List<ValidationResult> ValidateDetail(BuyQCRejectBillInput input)
        {
            List<ValidationResult> result = new List<ValidationResult>();
            // An empty Details list adds an error but does not return, so the remaining steps
            // still run and the error comes back at the end.
            if (input.Details.Count <= 0)
            {
                result.AddError("明细不能为空！", "");
            }
            // Only new bills (BillNumberID <= 0) are checked for source rows already used on
            // another reject bill.
            if (input.BillNumberID <= 0)//新增状态，校验上游单据的对应单据是否已经生成过
            {
                //1【到货拒收】：需要检查对应的采购到货验收单

                using (var db = _dbConnectionFactory.Create())
                {
                    // Selects the FromFailBillIDs that already appear on a reject bill row with a
                    // matching index in Bill_BuyPQIndex. The ids arrive as one comma-separated
                    // string that f_split breaks apart.
                    var sql = @"select pq.FromFailBillID from Bill_BuyQCRejectBill pq 
inner join Bill_BuyPQIndex i on pq.billnumberid=i.billnumberid and pq.billtype=i.billtype 
where pq.FromFailBillID in (select a from dbo.f_split(@ids,','))";
                    // Rows with FromFailBillID 11 and 12 are passed as the string "11,12".
                    var ids = input.Details.Select(a => a.FromFailBillID);
                    var exitIds= db.Query<long>(sql, new { ids = string.Join(",", ids) });
                    if (exitIds != null && exitIds.Count() > 0)
                    {
                        //校验
                        foreach (var item in exitIds)
                        {
                            // The long from the query is compared with the int FromFailBillID
                            // after widening, and the first row using that id is the one reported.
                            var det = input.Details.FirstOrDefault(a => a.FromFailBillID == item);
                            if (det == null) continue;
                            // __RowIndex counts from 0, so grid row 0 is shown as row 1.
                            BillHandleResultException.ThrowError($"单据第【{det.__RowIndex + 1}】行已经生成对应的拒收单不能保存！");
                        }

                    }


                }
            }

            foreach (var detail in input.Details)

           {
               // Every row's product is checked and reported with row number __RowIndex + 1; the
               // first row that fails ends the loop.
               var itemresult = PTypeValidator.Validate(detail.PID, detail.__RowIndex+1 ,detail.FullName, "usercode", "商品", true);
               if (itemresult.HasError()) return itemresult;
            }
            // May hold only the empty-details error added earlier, or nothing at all.
            return result;
        }
    }
}
