/*
 * Resolves the bill's handler and checks row discounts. Process looks the handler up in
 * Bas_Employee by code or full name, and rejects records that are missing, deleted, a parent node
 * or without a typeid. On success it writes the found id into the bill's EID and returns an empty
 * string. CheckBuyOrSaleMinDiscount compares a row's discount with the operator's minimum for sale
 * or purchase bills. SetEmployeeInfo stamps the session's employee id on a row without any lookup.
 */
using System.Data;
using Galbenia.Web.Script;
using TelriDor.DbConnection;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class EmployeeProcess : Process
    {
        public EmployeeProcess(IDbContext dbContext, ConfigInfo configInfo) : base(dbContext, configInfo) { }
        public string Process<T>(T bill)
        {
            string strEmployeeName = null;
            string strDefId = null;
            string readCode = string.Empty;
            // ByCode reads EmployeeCode and ByFullName reads EFullName, and strDefId puts the
            // matching word into the empty-value message.
            switch (_configInfo.BaseInfoKey)
            {
                case BaseInfoCheckerKey.ByCode:
                    strEmployeeName = "UserCode = @Value";
                    strDefId = "编号";
                    readCode = "EmployeeCode";
                    break;
                case BaseInfoCheckerKey.ByFullName:
                    strEmployeeName = "FullName = @Value";
                    strDefId = "名称";
                    readCode = "EFullName";
                    break;
            }
            string strTypeId = string.Empty;

            string strEmployee = bill.GetStringValue(readCode);
            if (string.IsNullOrEmpty(strEmployee))
                return string.Format("经手人{0}不能为空!", strDefId);
            // The Deleted=0 filter makes deleted employees report as missing, with the same
            // message as an unknown code.
            string strSQL = string.Format(" SELECT sonnum,eid,typeid FROM Bas_Employee WHERE {0} AND Deleted=0 ", strEmployeeName);

            SqlDbParameters para = new SqlDbParameters();
            para.Add("@Value", strEmployee);

            IHashObject row = _dbContext.SelectFirstRow(strSQL, para);
            if (row == null)
            {
                return "经手人不存在或停用";
            }
            strTypeId = row.GetValue("typeid", string.Empty);
            // A non-zero sonnum marks a parent node, which is rejected as a handler before the
            // typeid is checked.
            if (row.GetValue<int>("sonnum") != 0)
            {
                return "经手人不能为父节点!";
            }
            if (strTypeId == string.Empty)
            {
                return "经手人信息读到错误";
            }

            bill.SetPropertyValue("EID", row.GetValue<int>("eid", 0));
            return string.Empty;
        }

        /// <summary>
        /// The row's discount against the operator's lowest discount for the bill's side (a sale
        /// bill's against the sale minimum, a purchase bill's against the buyer's), as the bills'
        /// saves check it; an empty string when the row passes or carries no discount.
        /// </summary>
        public string CheckBuyOrSaleMinDiscount<T>(T detail)
        {
            var discount = detail.GetDecimalValue("Discount");
            // Returns empty when the row has no discount or the configured DiscountName is neither
            // sale nor purchase, so the rule applies only to those two bill sides.
            if (discount == null || (_configInfo.DiscountName != "SaleDiscount" && _configInfo.DiscountName != "BuyDiscount"))
            {
                return string.Empty;
            }
            // Sale bills pass the TransSale constant as the side to CheckMinDisCount, and purchase
            // bills pass 0.
            var side = _configInfo.DiscountName == "SaleDiscount" ? (int)BasicInfo.ORMConst.PROPERTY_BASIC.TypeInfo.TransSale : 0;
            var minDiscount = BasicInfo.CheckHelper.CheckMinDisCount(side, _dbContext);
            // A minimum of 0 or less disables the check. With a minimum of 0.8, a discount of 0.75
            // fails and 0.8 passes, since equality is allowed.
            return minDiscount > 0 && discount < minDiscount ? "该商品折扣小于折扣下限！" : string.Empty;
        }

        /// <summary>
        /// 设置默认的经手人
        /// </summary>
        /// <param name="detail"></param>
        public void SetEmployeeInfo<T>(T detail)
        {
            // The value comes from the logged-in session, not from anything in the row.
            detail.SetPropertyValue("EID", SessionManager.EID);
        }
    }
}
