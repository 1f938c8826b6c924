/*
 * Enforces required user-defined fields on bills by comparing configuration rows with submitted
 * DTO values. Each configuration row has a "detailpart" that picks the bill section, a
 * "columnname" that names a DTO property, and a "displayname" used in messages. Public properties
 * of the DTO are read by reflection; a property whose value is null or converts to an empty string
 * counts as missing when exactly one configuration row of that section names it. Checks stop at
 * the first missing field and return a one-error list; null means nothing failed or nothing
 * applies.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Data;

using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation;
using TelriDor.Web.Core.Billings.Validation;

using Galbenia.Dependency;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.Validation.UserParam {
    public class UserParamValidator : IUserParamValidator {
        private IDbContextFactory _dbConnectionFactory;
        /// <summary>
        /// Property lists are filled lazily on first use and reused for later calls on the same
        /// instance.
        /// </summary>
        private PropertyInfo[] _indexField;
        private PropertyInfo[] _detailField;

        public UserParamValidator(IDbContextFactory dbConnectionFactory) {
            _dbConnectionFactory = dbConnectionFactory;
        }

        public List<ValidationResult> Validate(object target) {
            return null;
        }

        /// <summary>
        /// Validates the bill header, whose configuration rows have detailpart 0.
        /// </summary>
        public List<ValidationResult> Validate(BillType billtype, IHashObjectList userparam, UserDefineBillIndexDto input) {
            var userdefinitionIndex = userparam.Where(item => item.GetValue<int>("detailpart", -1) == 0);
            if (userdefinitionIndex == null || userdefinitionIndex.Count() <= 0) { return null; }
            // Required header fields exist, so a missing DTO is reported as a general error with
            // no field key.
            if (userdefinitionIndex.Count() > 0 && input == null) {
                return new List<ValidationResult>().AddError("请填写自定义项！", "");
            }

            var result = new List<ValidationResult>();
            // Value-type properties never count as empty here, because their default (e.g. 0)
            // converts to "0".
            if (_indexField == null) { _indexField = typeof(UserDefineBillIndexDto).GetProperties(BindingFlags.Public | BindingFlags.Instance); }
            foreach (var item in _indexField) {
                var v1 = item.GetValue(input, null);
                if (v1 == null || string.IsNullOrEmpty(Convert.ToString(v1))) {
                    // Matching ignores case; a column configured twice gives a count of 2 and is
                    // not enforced.
                    if (userdefinitionIndex.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).Count() == 1) {
                        var valueobj = userdefinitionIndex.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).FirstOrDefault();
                        return result.AddError(string.Format("{0}是必填项，请确认后重试！", valueobj.GetValue<string>("displayname", string.Empty)).ToString(), item.Name.ToLower());
                    }
                }
            }
            // Reached when no required field is empty, so success is reported as null rather than
            // as an empty list.
            return null;
        }
        /// <param name="inOrOut">1上表体/入库表体,-1表体,2下表体/出库表体,4工序流程</param>
        public List<ValidationResult> Validate(BillType billtype, IHashObjectList userparam, List<UserDefineBillDetailDto> input,int inOrOut) {
            // Modes 1 and -1 both check configuration rows with detailpart 1; the label is "upper
            // body" for combination, manufacture and bilZB bills and "in-stock body" otherwise,
            // and -1 replaces it with plain "body".
            if (inOrOut==1 || inOrOut==-1) {
                var message = BillTypesHelper.IfCombinationBill(billtype) || BillTypesHelper.IfManufactureBill(billtype) || billtype == BillType.bilZB ? "上表体" : "入库表体";
                if(inOrOut==-1)
                    message = "表体";
                var detailTable = userparam.Where(item => item.GetValue<int>("detailpart", -1) == 1);
                if (detailTable == null || detailTable.Count() <= 0) { return null; }
                if (detailTable.Count() > 0 && input == null) {
                    return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！",message), "");
                }

                var inputDetails = new List<UserDefineBillDetailDto>();
                // Selects rows by DTO InOrOut: mode -1 takes 0 and 1, bilZB takes 1 and other
                // bills take 0. For example a bilZB bill in mode 1 checks only rows with InOrOut
                // 1.
                if(inOrOut==-1)
                    inputDetails = (input.Where(obj => obj.InOrOut == 0 ||obj.InOrOut == 1)).AsList();
                else if (billtype == BillType.bilZB)  //装配
                    inputDetails = (input.Where(obj => obj.InOrOut == 1)).AsList();
                else
                    inputDetails = (input.Where(obj => obj.InOrOut == 0)).AsList();
                // Configured fields with no matching rows is itself an error, unlike mode 4 and
                // Validate2, which then pass.
                if (inputDetails == null || inputDetails.Count() <= 0) { return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！", message), ""); }
                foreach (var item in inputDetails) {
                    var detailResult = this.DetailValidate(detailTable, item, message);
                    if (detailResult != null) { return detailResult; }
                }
                
            }
            // Mode 2 uses detailpart 2 and the opposite rows: InOrOut 0 for bilZB and 1 for other
            // bills.
            if (inOrOut == 2) {
                var message = BillTypesHelper.IfCombinationBill(billtype) || BillTypesHelper.IfManufactureBill(billtype) || billtype == BillType.bilZB ? "下表体" : "出库表体";
                var detailTable = userparam.Where(item => item.GetValue<int>("detailpart", -1) == 2);
                if (detailTable == null || detailTable.Count() <= 0) { return null; }
                if (detailTable.Count() > 0 && input == null) {
                    return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！", message), "");
                }

                var inputDetails = new List<UserDefineBillDetailDto>();
                if (billtype == BillType.bilZB)  //装配
                    inputDetails = (input.Where(obj => obj.InOrOut == 0)).AsList();
                else
                    inputDetails = (input.Where(obj => obj.InOrOut == 1)).AsList();
                if (inputDetails == null || inputDetails.Count() <= 0) { return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！", message), ""); }
                foreach (var item in inputDetails) {
                    var detailResult = this.DetailValidate(detailTable, item, message);
                    if (detailResult != null) { return detailResult; }
                }

            }

            // Mode 4 checks process-flow rows (InOrOut 2) against detailpart 4 and passes when
            // there are none.
            if (inOrOut == 4) {
                string message = "工序流程";
                var detailTable = userparam.Where(item => item.GetValue<int>("detailpart", -1) == 4);
                if (detailTable == null || detailTable.Count() <= 0) { return null; }
                if (detailTable.Count() > 0 && input == null) {
                    return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！", message), "");
                }
                var inputDetails = (input.Where(obj => obj.InOrOut == 2)); ;
                if (inputDetails == null || inputDetails.Count() <= 0) { return null; }
                foreach (var item in inputDetails) {
                    var detailResult = this.DetailValidate(detailTable, item, message);
                    if (detailResult != null) { return detailResult; }
                }
            }
            return null;
        }
        /// <summary>
        /// Generic form: detailpart picks the configuration rows and inOrOut the DTO rows directly,
        /// with the caller giving the label; no matching rows means a pass.
        /// </summary>
        public List<ValidationResult> Validate2(BillType billtype, IHashObjectList userparam, List<UserDefineBillDetailDto> input, int inOrOut, int detailpart, string message = "") {
           
                var detailTable = userparam.Where(item => item.GetValue<int>("detailpart", -1) == detailpart);
                if (detailTable == null || detailTable.Count() <= 0) { return null; }
                if (detailTable.Count() > 0 && input == null) {
                    return new List<ValidationResult>().AddError(string.Format("请填写{0}自定义项！", message), "");
                }

                var inputDetails = new List<UserDefineBillDetailDto>();             
                    inputDetails = (input.Where(obj => obj.InOrOut == inOrOut)).AsList();
             
                if (inputDetails == null || inputDetails.Count() <= 0) { return null; }
                foreach (var item in inputDetails) {
                    var detailResult = DetailValidate(detailTable, item, message);
                    if (detailResult != null) { return detailResult; }
                }
           


            return null;
        }
        /// <summary>
        /// The third parameter is the section label used in the message, not a direction code.
        /// </summary>
        private List<ValidationResult> DetailValidate(IEnumerable<IHashObject> userparam, UserDefineBillDetailDto input,string inOrOut) {
            var result = new List<ValidationResult>();
            if (_detailField == null) { _detailField = typeof(UserDefineBillDetailDto).GetProperties(BindingFlags.Public | BindingFlags.Instance); }
            foreach (var item in _detailField) {
                var v1 = item.GetValue(input, null);
                if (v1 == null || string.IsNullOrEmpty(Convert.ToString(v1))) {
                    if (userparam.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).Count() == 1) {
                        var valueobj = userparam.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).FirstOrDefault();
                        // Row numbers are shown 1-based, so __RowIndex 0 is reported as row 1, and
                        // the row is also attached to the error.
                        return result.AddError(string.Format("单据{0}第{1}行“{2}”是必填项，请确认后重试！",inOrOut, (input.__RowIndex+1).ToString(), valueobj.GetValue<string>("displayname", string.Empty)), input.__RowIndex+1, item.Name.ToLower());
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Checks every row in the list without filtering by InOrOut, and attaches the grid name to
        /// the error so the client can locate the cell.
        /// </summary>
        public List<ValidationResult> BomDetailValidate(IHashObjectList userparam, List<UserDefineBillDetailDto> inputs, string grid, int detailpart) {
            var result = new List<ValidationResult>();
            // With no configuration rows for this detailpart no column can match, so every row
            // passes.
            var detailTable = userparam.Where(item => item.GetValue<int>("detailpart", -1) == detailpart);
            foreach (var input in inputs) {
                if (_detailField == null) { _detailField = typeof(UserDefineBillDetailDto).GetProperties(BindingFlags.Public | BindingFlags.Instance); }
                foreach (var item in _detailField) {
                    var v1 = item.GetValue(input, null);
                    if (v1 == null || string.IsNullOrEmpty(Convert.ToString(v1))) {
                        if (detailTable.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).Count() == 1) {
                            var valueobj = detailTable.Where(obj => obj.GetValue<string>("columnname", string.Empty).ToLower() == item.Name.ToLower()).FirstOrDefault();
                            // The label comes from detailpart: 1 gives "by-product", 2 gives
                            // "material" and any other value gives "process".
                            return result.AddErrorWithGrid(string.Format("{2}第{0}行“{1}”是必填项，请确认后重试！", (input.__RowIndex + 1).ToString(), valueobj.GetValue<string>("displayname", string.Empty),detailpart==1?"副产成品":detailpart==2?"物料":"工序"), grid, input.__RowIndex + 1, item.Name.ToLower());
                        }
                    }
                }
            }

            // A null return means every row has all configured fields filled, including when the
            // input list is empty.
            return null;
        }
    }
}
