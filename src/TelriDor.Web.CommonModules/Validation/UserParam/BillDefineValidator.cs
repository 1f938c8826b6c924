/*
 * Validates a bill object before it is saved, in three stages driven by per-bill-type rows from
 * the database: custom-field rules for the header, custom-field rules for each detail grid, then
 * required fields from the bill-parameter settings. Validate reads the bill type and the
 * UserDefineIndex and UserDefineDetail properties by reflection, loads the custom-field rows
 * through a stored procedure, maps them to DTOs with AutoMapper and passes them to the injected
 * IUserParamValidator, choosing detail parts and grid tags by bill type. Each stage returns at its
 * first error, so a later stage runs only after earlier ones pass, and null means the bill passed
 * or was skipped.
 */
using AutoMapper;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.BillPublicService.UserDefine.Entity;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Billings.Validation;
using TelriDor.Web.Models;
using Galbenia.Web.Script;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using TelriDor.Web.FrameWorks.Runtime.Validation;

namespace TelriDor.Web.CommonModules.Validation.UserParam
{
    /// <summary>
    /// Returns null instead of an empty list when nothing failed, so callers must treat null as
    /// success.
    /// </summary>
    public class BillDefineValidator : ValidatorBase
    {
        /// <summary>
        /// Opened once per stored-procedure call in GetUserParam and GetBillParam and disposed
        /// right after.
        /// </summary>
        public IDbContextFactory _dbConnectionFactory;

        /// <summary>
        /// Assigned from outside rather than through the constructor; Validate dereferences it
        /// whenever custom-field rows exist.
        /// </summary>
        public IUserParamValidator UserParamValidator { get; set; }

        /// <summary>
        /// Property names are matched case-insensitively in Validate and ValidateBillParam, but
        /// GetProperties compares the two user-define names with exact case.
        /// </summary>
        private string BillTypeName = "BillType";

        private string UserDefineIndexName = "UserDefineIndex";

        private string UserDefineDetailName = "UserDefineDetail";

        private string IsModifyVerifyMQty = "IsModifyVerifyMQty";


        public BillDefineValidator(IDbContextFactory dbConnectionFactory)
        {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public override List<ValidationResult> Validate(object target)
        {
            // A null target counts as valid.
            if (target == null) return null;
            #region 配置实体
            var type = target.GetType();
            // These two input types are skipped entirely, before the BillType property is read.
            if (type.Name == "PaymentBillInputBalance" || type.Name == "GatheringBillInputBalance") return null;
            var propertys = type.GetProperties();

            // First() throws if the target has no BillType property, so every other type validated
            // here must expose one.
            var BillType = (BillType)propertys.Where(item => item.Name.ToLower() == BillTypeName.ToLower()).First().GetValue(target, null);
            //拆代拆分单审核时不比对配置
            if (type.Name == "AllotApplyBillInput" && (bool)propertys.Where(item => item.Name.ToLower() == IsModifyVerifyMQty.ToLower()).First().GetValue(target, null)) return null;
            #endregion

            // If no custom-field rows exist for this bill type, only the required-field check in
            // ValidateBillParam runs.
            IHashObjectList userParams = GetUserParam((int)BillType);
            // A null result from the procedure is handled the same way as an empty one.
            if (userParams == null || userParams.Count() <= 0)
            {
                List<ValidationResult> paramResult = ValidateBillParam(target);
                // Results are returned only when they hold an error, so an empty list from
                // ValidateBillParam becomes null.
                return paramResult.HasError() ? paramResult : null;
            }

            #region 表头表体转对象 用户自定义用对象类型直接绑定
            // The mapper is built again on every call; it only copies header and detail entities
            // into their DTO types.
            var config = new MapperConfiguration(configExpression =>
            {
                configExpression.CreateMap<UserDefineBillIndexEntity, UserDefineBillIndexDto>();
                configExpression.CreateMap<UserDefineBillDetailEntity, UserDefineBillDetailDto>();
            });
            IMapper iMapper = config.CreateMapper();
            UserDefineBillIndexDto userDefineHeader = iMapper.Map<UserDefineBillIndexDto>(propertys.Where(item => item.Name.ToLower() == UserDefineIndexName.ToLower()).First().GetValue(target, null));
            List<UserDefineBillDetailDto> userDefineDetail = iMapper.Map<List<UserDefineBillDetailDto>>(propertys.Where(item => item.Name.ToLower() == UserDefineDetailName.ToLower()).First().GetValue(target, null));
            #endregion

            #region 校验用户自定义//用户类型参数明细部分不区分表头表体//新增的表体类型暂时用这种方式
            // The header is checked first; a header error stops validation before any detail grid
            // is looked at.
            List<ValidationResult> userResult = UserParamValidator.Validate(BillType, userParams, userDefineHeader);
            if (userResult.HasError()) return userResult;
            #endregion

            #region 校验单据类型配置表
            // Manufacture bills are tested before shared-fee bills, and the dispatch bill is kept
            // out of the manufacture branch so it reaches its own branch further down.
            if (BillTypesHelper.IfDoubleGrid(BillType) || BillTypesHelper.IfCombinationBill(BillType))
            {
                if (BillTypesHelper.IfManufactureBill(BillType) && BillType != BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                {
                    if (BillType == BillType.SELFMADE_TASKBILL_VCHTYPE)
                    {
                        // Detail part 1 is tagged with grid classify 0 and part 2 with 1; part 4
                        // goes to the procedure-flow grid, and part 3 is not checked here.
                        List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassify(0);
                        if (userDetail2Result.HasError()) return userDetail2Result;

                        List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGridClassify(1);
                        if (userDetail1Result.HasError()) return userDetail1Result;

                        List<ValidationResult> userDetail3Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 4).WithGrid("gridprocedureflow");
                        if (userDetail3Result.HasError()) return userDetail3Result;
                    }
                    else
                    {
                        // Same part numbers as the general case, but tagged through the
                        // manufacture-specific helper.
                        List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassifyToMade(0);
                        if (userDetail2Result.HasError()) return userDetail2Result;

                        List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGridClassifyToMade(1);
                        if (userDetail1Result.HasError()) return userDetail1Result;
                    }
                }
                else if (BillTypesHelper.IfSharedFeeBill(BillType))
                {
                    // Shared-fee bills use their own tagging helper for parts 1 and 2.
                    List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassifyToShared(0);
                    if (userDetail2Result.HasError()) return userDetail2Result;

                    List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGridClassifyToShared(1);
                    if (userDetail1Result.HasError()) return userDetail1Result;
                }
                else if (BillType == BillType.SELFMADE_DISPATCHBILL_VCHTYPE)
                {
                    List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassifyToMade(0);
                    if (userDetail2Result.HasError()) return userDetail2Result;

                    // For the dispatch bill, part 2 is reported on the procedure-flow grid rather
                    // than on a second classify grid.
                    List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGrid("gridprocedureflow");
                    if (userDetail1Result.HasError()) return userDetail1Result;
                }
                else if (BillType == BillType.通用制单)
                {
                    // Here the mapping is swapped: part 1 is tagged classify 1 and part 2 classify
                    // 0, the opposite of the final else branch.
                    List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassify(1);
                    if (userDetail1Result.HasError()) return userDetail1Result;
                    List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGridClassify(0);
                    if (userDetail2Result.HasError()) return userDetail2Result;
                }
                else
                {
                    List<ValidationResult> userDetail2Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 1).WithGridClassify(0);
                    if (userDetail2Result.HasError()) return userDetail2Result;

                    List<ValidationResult> userDetail1Result = UserParamValidator.Validate(BillType, userParams, userDefineDetail, 2).WithGridClassify(1);
                    if (userDetail1Result.HasError()) return userDetail1Result;
                }
            }
            else if (BillType.BUY_QCBILL_VCHTYPE == BillType || 728 == (int)BillType || 828 == (int)BillType)
            {
                // Validate2 pairs each inOrOut value with a detail part (0 with 1, 1 with 2, 2
                // with 3), and each result set is tagged with its own grid name.
                List<ValidationResult> userDetail1Result = UserParamValidator.Validate2(BillType, userParams, userDefineDetail, inOrOut: 0, detailpart: 1, message: "质检").WithGrid("grid");
                if (userDetail1Result.HasError()) return userDetail1Result;

                List<ValidationResult> userDetail2Result = UserParamValidator.Validate2(BillType, userParams, userDefineDetail, inOrOut: 1, detailpart: 2, message: "不合格方案").WithGrid("grid_qcfailbill");
                if (userDetail2Result.HasError()) return userDetail2Result;

                List<ValidationResult> userDetail3Result = UserParamValidator.Validate2(BillType, userParams, userDefineDetail, inOrOut: 2, detailpart: 3, message: "质检报告").WithGrid("grid_qcitems");
                if (userDetail3Result.HasError()) return userDetail3Result;
            }
            else
            {
                // Single-grid bills pass -1 as the part number.
                List<ValidationResult> userDetailResult = UserParamValidator.Validate(BillType, userParams, userDefineDetail, -1);
                if (userDetailResult.HasError()) return userDetailResult;
            }
            #endregion

            //单据保存字段配置
            List<ValidationResult> saveParamResult = ValidateBillParam(target);
            // The required-field check runs last, only after every custom-field check has passed.
            if (saveParamResult.HasError()) return saveParamResult;

            return null;
        }

        #region 私有方法
        /// <summary>
        /// 获取单据自定义参数
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private IHashObjectList GetUserParam(int billtype)
        {
            // The empty list is replaced by whatever the procedure returns.
            IHashObjectList result = new HashObjectList();
            using (IDbContext ctx = _dbConnectionFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Rows are scoped to the current session operator as well as to the bill type.
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@BillType", billtype);

                result = ctx.Select("GP_GetBillUserDefine", param, commandType: System.Data.CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// 验证单据后台配置参数
        /// </summary>
        /// <returns></returns>
        private List<ValidationResult> ValidateBillParam(object target)
        {
            // As in Validate, First() throws when the target has no BillType property.
            if (target == null) return null;
            var BillType = (BillType)target.GetType().GetProperties().Where(item => item.Name.ToLower() == BillTypeName.ToLower()).First().GetValue(target, null);
            IHashObjectList oParams = null;

            //做配置
            if (UserConfigSetting.IfUserParamSetting)
            {
                oParams = GetBillParam((int)BillType);
                if (oParams == null || oParams.Count() <= 0) return null;
            }
            else
            {
                return null;
            }

            // Values in this map are the objects that own each property, not the property values,
            // which is why header values are read again with GetValue.
            var perties = GetProperties(target);
            List<ValidationResult> results = new List<ValidationResult>();

            foreach (IHashObject param in oParams)
            {
                // Column names are upper-cased and compared with upper-cased property names, so
                // matching ignores case.
                var isMustField = param["columnname"].ToString().ToUpper();
                var detailpart = param["detailpart"].ToString();
                // Part 0 means a header column; any other part value is looked up in the detail
                // rows.
                if (detailpart == "0")
                {
                    //表头字段 
                    var headerProperty = perties.FirstOrDefault(p => p.Key.Name.ToUpper() == isMustField).Key;
                    // A column with no matching property is handled like an empty value and
                    // reported as missing.
                    var value = headerProperty == null ? null : headerProperty.GetValue(target, null);
                    // Zero counts as missing: an int of 0 prints as "0" and fails, while a decimal
                    // of 0.00 prints as "0.00" and passes.
                    if (value != null && !string.IsNullOrEmpty(value.ToString()) && value.ToString() != "0") continue;
                    // Returns at the first missing field, so at most one error is reported.
                    return results.AddError(string.Format("{0}是必填项，请确认后重试！", param["displayname"]), param["columnname"].ToString());
                }
                else
                {
                    // A collection's own scalar properties, such as Count on a List, are stored
                    // with the collection as their owner, so an owner whose type name contains
                    // "List" marks a detail collection.
                    if (perties.Any(p => p.Value.GetType().Name.Contains("List")))
                    {
                        string tableName = "";
                        if (BillTypesHelper.IfDoubleGrid(BillType) || BillTypesHelper.IfCombinationBill(BillType))
                        {
                            // For double-grid or combination bills, a part other than 1 or 2
                            // leaves the table name empty in the message.
                            if (detailpart == "1") tableName = BillTypesHelper.IfCombinationBill(BillType) ? "上表体" : "入库表体";
                            if (detailpart == "2") tableName = BillTypesHelper.IfCombinationBill(BillType) ? "下表体" : "出库表体";
                        }
                        else
                        {
                            tableName = "表体";
                        }
                        //表体字段
                        var item = perties.FirstOrDefault(p => p.Value.GetType().Name.Contains("List")).Value;
                        if (item == null) return null;
                        foreach (var det in item as System.Collections.IEnumerable)
                        {
                            var p = GetProperties(det);

                            // Rows whose type lacks the column are skipped rather than reported.
                            if (p.Any(a => a.Key.Name.ToUpper() == isMustField))
                            {
                                var value = p.FirstOrDefault(p1 => p1.Key.Name.ToUpper() == isMustField).Key.GetValue(det, null);
                                if (value == null || string.IsNullOrEmpty(value.ToString()) || value.ToString() == "0")
                                {
                                    // Row indexes are zero-based: a blank field on row with
                                    // __RowIndex 2 is reported as row 3.
                                    var rowindex = int.Parse(p.FirstOrDefault(p1 => p1.Key.Name == "__RowIndex").Key.GetValue(det, null).ToString());
                                    var pinout = p.FirstOrDefault(p1 => p1.Key.Name == "inOrOut").Key;
                                    // Without an inOrOut property the error is tagged with grid
                                    // classify -1.
                                    int inoroutno = pinout == null ? -1 : int.Parse(pinout.GetValue(det, null).ToString());
                                    return results.AddError(string.Format("单据{0}第{1}行【{2}】是必填项，请确认后重试！", tableName, rowindex + 1, param["displayname"]), rowindex + 1, param["columnname"].ToString()).WithGridClassify(inoroutno);
                                }
                            }
                        }
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            // When nothing is missing this returns an empty list, not null.
            return results;
        }

        /// <summary>
        /// 获取单据配置设置
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        private IHashObjectList GetBillParam(int billtype)
        {
            IHashObjectList result = new HashObjectList();
            using (IDbContext ctx = _dbConnectionFactory.Create())
            {
                SqlDbParameters param = new SqlDbParameters();
                // Same operator and bill-type parameters as GetUserParam, but against the
                // bill-parameter settings procedure.
                param.Add("@OperatorID", SessionManager.EID);
                param.Add("@BillType", billtype);

                result = ctx.Select("Web_GetBillParameterSet", param, commandType: System.Data.CommandType.StoredProcedure);
            }
            return result;
        }

        /// <summary>
        /// Flattens an object into property-to-owner pairs, looking one level into collection-typed
        /// properties.
        /// </summary>
        private Dictionary<PropertyInfo, object> GetProperties(object value)
        {
            Dictionary<PropertyInfo, object> maps = new Dictionary<PropertyInfo, object>();
            if (value != null)
            {
                foreach (PropertyInfo item in value.GetType().GetProperties())
                {
                    // The user-define header and detail are left out because Validate already
                    // checks them through UserParamValidator.
                    if (item.Name == UserDefineIndexName || item.Name == UserDefineDetailName) continue;
                    Type t = item.PropertyType;
                    //判断属性是否可读   
                    try
                    {
                        object objValue = item.GetValue(value, null);
                        // Strings, value types, abstract types and interfaces are recorded
                        // directly; other class-typed properties are only followed when their
                        // value is a collection.
                        if (t != typeof(string) && t.IsClass && !t.IsAbstract && !t.IsInterface)
                        {
                            if (objValue == null) continue;
                            if (objValue is System.Collections.IEnumerable)
                            {
                                // Recursing into a collection reads the collection type's own
                                // properties, not its elements, so those entries carry the
                                // collection as owner.
                                foreach (var det in GetProperties(objValue))
                                {
                                    maps.Add(det.Key, det.Value);
                                }
                            }
                        }
                        else
                        {
                            // Stores the owning object, not objValue; callers read the value again
                            // through the key.
                            maps.Add(item, value);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return maps;
        }
        #endregion
    }
}
