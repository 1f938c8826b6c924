/*
 * Input model for entering or editing a self-made PQ send bill, checked in two layers. Attribute
 * rules on the properties (Required, StringLength, MinValueCompare) cover the header fields. The
 * Validator attributes attach SelfMadePQSendDtoValidator and BillDefineValidator for checks that
 * need services or the database. SelfMadePQSendDtoValidator validates the header first: a
 * department lock for pending-audit bills, then branch, handler, department and workshop lookups.
 * It then validates the detail rows and their products, returning the first list that carries an
 * error.
 */
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.CommonModules.Validation.Dtype;
using TelriDor.Web.CommonModules.Validation.Etype;
using TelriDor.Web.CommonModules.Validation.Ptype;
using TelriDor.Web.CommonModules.Validation.Stype;
using TelriDor.Web.CommonModules.Validation.UserParam;
using TelriDor.Web.CommonModules.Validation.wtype;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.FrameWorks.Runtime.Validation.DataAnnotaions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend
{
    /// <summary>
    /// 录单、修改单据
    /// </summary>
    [Serializable]
    [Validator(typeof(SelfMadePQSendDtoValidator))]
    [Validator(typeof(BillDefineValidator))]
    public class SelfMadePQSendBill_SaveDto : BillInputDto, IBillIndexAgreeOn
    {
        /// <summary>
        /// 单据编号
        /// </summary>  
        [Required(ErrorMessage = "单据编号不能为空！")]
        [StringLength(400, ErrorMessage = "单据编号超过长度限制！")]
        public string BillCode { get; set; }
        /// <summary>
        /// 单据日期
        /// </summary>        
        [Required(ErrorMessage = "单据日期不能为空！")]
        public string BillDate { get; set; }
        /// <summary>
        /// 单据明细
        /// </summary>        
        public List<SelfMadePQSendBillDetail_SaveDto> Details { get; set; }
        /// <summary>
        /// 分支机构Id
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "分支机构不能为空！")]
        public int SID { get; set; }
        /// <summary>
        /// 分支机构全称
        /// </summary>
        [Required(ErrorMessage = "分支机构不能为空！")]
        public string SFullName { get; set; }
        /// <summary>
        /// 职员Id
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "负责人不能为空！")]
        public int EID { get; set; }
        /// <summary>
        /// 职员全称
        /// </summary>
        [Required(ErrorMessage = "负责人不能为空！")]
        public string EFullName { get; set; }
        /// <summary>
        /// 线仓仓库id
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "生产车间不能为空！")]
        public int WID { get; set; }
        /// <summary>
        /// WID and WFullName carry the same message, so a missing id and a missing name show the
        /// user the same text.
        /// </summary>
        [Required(ErrorMessage = "生产车间不能为空！")]
        public string WFullName { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 评语
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 制单人
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "制单人不能为空！")]
        public int Maker { get; set; }
        /// <summary>
        /// 制单人名称
        /// </summary>
        [Required(ErrorMessage = "制单人不能为空！")]
        public string MakerName { get; set; }
        /// <summary>
        /// 修改人ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        [MinValueCompare(0, ErrorMessage = "部门不能为空！")]
        public int DID { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        [Required(ErrorMessage = "部门不能为空！")]
        public string DFullName { get; set; }
        /// <summary>
        /// 送检总量
        /// </summary>
        public decimal TotalQty { get; set; }

        /// <summary>
        /// 合格总量
        /// </summary>
        public decimal QualifiedQty { get; set; }
        /// <summary>
        /// 合格浮动总量
        /// </summary>
        public decimal QualifiedFloatQty { get; set; }
        /// <summary>
        /// 不合格总量
        /// </summary>
        public decimal FailQty { get; set; }
        /// <summary>
        /// 不合格浮动总量
        /// </summary>
        public decimal FailFloatQty { get; set; }
        /// <summary>
        /// 审核状态 0-未审核 1-已审核 6-待审核
        /// </summary>
        public int IfAudit { get; set; }
        public DateTime? LastUpdateTime { get; set; }
        public DateTime? CheckTime { get; set; }
        /// <summary>
        /// 档案Id，多个用“，”隔开
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 自定义字段
        /// </summary>
        public UserDefineBillIndexDto UserDefineIndex { get; set; }
        /// <summary>
        /// 明细自定义字段
        /// </summary>
        public List<UserDefineBillDetailDto> UserDefineDetail { get; set; }
        /// <summary>
        /// 审核人
        /// </summary>
        public int Auditor { get; set; }
        /// <summary>
        /// 检验角色 0：都可以，1：质检员，2：独立质检批准员，3：QA
        /// </summary>
        public int CheckIndex { get; set; }
        /// <summary>
        /// 是否参照生成
        /// </summary>
        public bool IsBillRefer { get; set; }
        public bool IsQCDone { get; set; }
        /// <summary>
        /// CreateDate and BillTime default to DateTime.Now, in local time, taken when the object is
        /// constructed. A payload that omits them keeps that construction time rather than a value
        /// from the client.
        /// </summary>
        public DateTime CreateDate { get; set; } = DateTime.Now;
        /// <summary>
        /// ImportType defaults to -999 rather than 0, the same default as
        /// SelfMadePQSendBillOutput.ImportType, so any check on it must treat -999 as the value of
        /// an input that never set it.
        /// </summary>
        public int ImportType { get; set; } = -999;
        public DateTime BillTime { get; set; } = DateTime.Now;
    }

    //二次校验
    class SelfMadePQSendDtoValidator : ValidatorBase
    {
        /// <summary>
        /// The five type validators are public settable properties used in ValidateIndex and
        /// ValidateDetail without a null check, so all of them must be assigned before Validate
        /// runs.
        /// </summary>
        public IBillStypeValidator StypeValidator { get; set; }

        public IBillETypeValidator EtypeValidator { get; set; }
        public IBillDTypeValidator DtypeValidator { get; set; }
        public IBillWtypeValidator WtypeValidator { get; set; }
        public IBillPTypeValidator PTypeValidator { get; set; }
        /// <summary>
        /// 数据库连接工厂
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SelfMadePQSendDtoValidator(IDbContextFactory dbConnectionFactory)
        {
            // Only the factory is kept. Each check that needs the database opens its own context
            // with Create and disposes it through using, so no connection outlives a Validate
            // call.
            _dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// Runs the header checks before the detail checks and returns the first result list that
        /// reports an error, so detail errors are not reported while the header is invalid. When
        /// both pass it returns null rather than an empty list, so callers must read null as
        /// success.
        /// </summary>
        public override List<System.ComponentModel.DataAnnotations.ValidationResult> Validate(object target)
        {
            var input = target as SelfMadePQSendBill_SaveDto;

            var indexValidateResult = ValidateIndex(input);
            if (indexValidateResult.HasError())
            {
                return indexValidateResult;
            }

            var detailsValidatorsResult = ValidateDetail(input);
            if (detailsValidatorsResult.HasError())
            {
                return detailsValidatorsResult;
            }
            return null;
        }

        private List<ValidationResult> ValidateIndex(SelfMadePQSendBill_SaveDto input)
        {
            if (input == null)
            {
                return null;
            }

            List<ValidationResult> results = new List<ValidationResult>();

            // Only an existing bill (BillNumberID above 0) in pending-audit state 6 has its
            // department locked: the stored DID is read and compared with the incoming one.
            // Example: stored DID 5 and incoming DID 7 raise the error on the DID field, while
            // stored 5 and incoming 5 pass. If no row matches, QueryFirstOrDefault<int> yields 0,
            // so any nonzero incoming DID fails.
            if (input.BillNumberID > 0 && input.IfAudit == 6)
            {
                using (var db = _dbConnectionFactory.Create())
                {
                    var parameters = new SqlDbParameters();
                    parameters.Add("@billnumberid", input.BillNumberID);
                    parameters.Add("@billtype", input.BillType.ToInt());

                    var oldDepartment = db.QueryFirstOrDefault<int>("select DID FROM Bill_SelfMadePQIndex where billnumberid=@billnumberid and billtype=@billtype", parameters);
                    if (oldDepartment != input.DID)
                    {
                        return results.AddError("待审核单据不允许修改部门，请确认后重试！", nameof(input.DID));
                    }
                }
            }

            // Header lookups run in a fixed order (branch, handler, department, then workshop) and
            // stop at the first failure, so only one header error is returned at a time. The
            // workshop check also receives SID.
            var stypeValidateResult = StypeValidator.Validate(input.SID, input.SFullName, "sid");
            if (stypeValidateResult.HasError())
            {
                return stypeValidateResult;
            }
            var etypeValidateResult = EtypeValidator.Validate(input.EID, -1, input.EFullName, "eid", "经手人");
            if (etypeValidateResult.HasError())
            {
                return etypeValidateResult;
            }
            var dtypeValidateResult = DtypeValidator.Validate(input.DID, input.DFullName, "did");
            if (dtypeValidateResult.HasError())
            {
                return dtypeValidateResult;
            }
            var wtypeValidateResult = WtypeValidator.Validate(input.WID, input.WFullName, input.SID);
            if (wtypeValidateResult.HasError())
            {
                return wtypeValidateResult;
            }
            // Every header check passed, so the list is returned empty.
            return results;
        }
        private List<ValidationResult> ValidateDetail(SelfMadePQSendBill_SaveDto input)
        {
            List<ValidationResult> results = new List<ValidationResult>();
            var billdetails = input.Details;
            // A null or empty Details list fails before any row check and is reported against row
            // 1 on the usercode field.
            if (billdetails == null || billdetails.Count == 0)
            {
                return results.AddError("请引入送检商品！", 1, "usercode");
            }

            // Only a positive quantity is enforced. The reported row is the first offending one,
            // with the zero-based __RowIndex turned into a one-based row number. Example:
            // quantities 3, 0 and -1 give __RowIndex 1 for the zero, so row 2 is reported.
            if (billdetails.Any(a => a.Qty <= 0))
            {
                return results.AddError("送检数量必须填写大于0的自然数！", billdetails.FirstOrDefault(a => a.Qty <= 0).__RowIndex + 1, "qty");
            }

            // One context is opened for the product check and handed to PTypeValidator, so its
            // lookups share that connection. The context is disposed when the block ends.
            using (var dbService = _dbConnectionFactory.Create())
            {
                #region 验证商品资料合法性

                // Each detail row becomes a ListPtypeValidationEntity holding its one-based row
                // number, the usercode field for placing the error, its costing method and a null
                // cost price. The bill type as an int, the header's Draft flag and the constant 1
                // are passed along.
                var ptypeResult = PTypeValidator.Validate(dbService, input.BillType.ToInt(),
                    input.Details.Select(a => new ListPtypeValidationEntity
                    {
                        PID = a.PID,
                        Name = a.FullName,
                        Order = a.__RowIndex + 1,
                        Field = "usercode",
                        PidCosting = a.CostingMethod,
                        CostPrice = null,
                    }).ToList(), input.Draft, 1);
                if (ptypeResult.HasError())
                {
                    return ptypeResult;
                }

                #endregion

            }
            // The details passed every check, so the empty list is returned.
            return results;
        }
    }
}
