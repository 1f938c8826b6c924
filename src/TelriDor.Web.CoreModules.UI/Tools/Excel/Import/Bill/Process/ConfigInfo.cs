/*
 * Carries settings for one bill import: the base-info lookup key (ByCode unless changed), the
 * session's EID, a service-check flag, the bill type, and the unit field chosen for that type.
 * SetBillType stores the type and picks the unit field from three fixed groups. Purchase-side
 * types get buyunitid, sale-side types get saleunitid and stock-side types get stockunitid, each
 * with a matching display name.
 */
using Galbenia.Web.Config;
using TelriDor.Web.Logger;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TelriDor.Web.CoreModules.UI.Tools.Excel.Import.Bill.Process
{
    public class ConfigInfo
    {
        //基础资料导入验证的key值选择
        private BaseInfoCheckerKey baseInforKey = BaseInfoCheckerKey.ByCode;
        public BaseInfoCheckerKey BaseInfoKey{
            get{
                return this.baseInforKey;
            }
            set
            {
                this.baseInforKey = value;
            }
        }
        /// <summary>
        /// Not stored: every read returns the current SessionManager.EID, so it follows whichever
        /// session is active at that moment.
        /// </summary>
        public int EID
        {
            get{
                return SessionManager.EID;
            }
        }
        public bool ischeckservice
        {
            get;
            set;
        }

        public ExcelType billtype { get; set; }
        public string munitid { get; set; }
        public string munitname { get; set; }

        /// <summary>
        /// 根据单据类型设置相应的数据
        /// </summary>
        public void SetBillType(ExcelType billtype)
        {
            this.billtype = billtype;
            // Groups are tried in order and the first match returns. A type in none of them leaves
            // munitid and munitname as they were, which is null on a fresh instance. For example,
            // SALE_VCHTYPE is not in this list and gets saleunitid with 销售单位 from the next one.
            if (new ExcelType[] { ExcelType.BUY_VCHTYPE, ExcelType.BUYGOODS_EXCHANGE_VCHTYPE,
                ExcelType.BUYBACK_VCHTYPE,ExcelType.COMMISSION_BUY_SEND_VCHTYPE, ExcelType.COMMISSION_BUY_GATHERING_VCHTYPE,
                ExcelType.COMMISSION_BUY_BACK_VCHTYPE,ExcelType.COMMISSION_BUY_CHANGE_PRICE_VCHTYPE, ExcelType.PRICEQUERY_VCHTYPE,
                ExcelType.BUYREQUESTBILL_VCHTYPE, ExcelType.BUYORDER_VCHTYPE, ExcelType.GIVEME_VCHTYPE,
                ExcelType.INVOICE_BUY_VCHTYPE, ExcelType.APPRAISAL_VCHTYPE, ExcelType.APPRAISAL_BACK_VCHTYPE,
                ExcelType.BUY_RECEIPT_VCHTYPE, ExcelType.IniStock, ExcelType.IniWorkShop ,ExcelType.LIMIT_STORAGE_STOCKINBILL_QUERY }
                .Where(item => item == this.billtype).Count() > 0)
            {
                this.munitid = "buyunitid";
                this.munitname = "采购单位";
                return;
            }
            if ( new ExcelType[] {ExcelType.SALE_VCHTYPE, ExcelType.SALEGOODS_EXCHANGE_VCHTYPE,
                ExcelType.SALEBACK_VCHTYPE,ExcelType.COMMISSION_SALE_SEND_VCHTYPE,ExcelType.COMMISSION_SALE_GATHERING_VCHTYPE,
                ExcelType.COMMISSION_SALE_BACK_VCHTYPE,ExcelType.COMMISSION_SALE_CHANGE_PRICE_VCHTYPE,ExcelType.RETAILSALE_VCHTYPE,
                ExcelType.PRICERESPONSE_VCHTYPE, ExcelType.SALEORDER_VCHTYPE, ExcelType.GIVE_VCHTYPE,
                ExcelType.INVOICE_SALE_VCHTYPE,ExcelType.RetailBackBill,ExcelType.SEND_VCHTYPE,ExcelType.SEND_BACK_VCHTYPE,
                ExcelType.SALE_RECEIPT_VCHTYPE,ExcelType.COMBINATION_ORDERBILL_VCHTYPE,ExcelType.COMBINATION_SALEBILL_VCHTYPE,
                ExcelType.COMBINATION_SALEBACKBILL_VCHTYPE,ExcelType.IniSubcontractMaterial, ExcelType.LIMIT_STORAGE_STOCKOUTBILL_QUERY }
            .Where(item => item == this.billtype).Count() > 0) {
                this.munitid = "saleunitid";
                this.munitname = "销售单位";
                return;
            }
            // IniStock and IniWorkShop are in the purchase group and IniSubcontractMaterial in the
            // sale group, so none of them reaches this stock group.
            if ( new ExcelType[] {ExcelType.ALLOT_VCHTYPE,ExcelType.PRICE_ALLOT_VCHTYPE,
                ExcelType.STYPE_ALLOTOUT_VCHTYPE,ExcelType.STYPE_ALLOTIN_VCHTYPE,ExcelType.OTHEROUTBILL_VCHTYPE,ExcelType.OTHERINBILLL_VCHTYPE,
                ExcelType.LOSE_VCHTYPE,ExcelType.StockCheck_VCHTYPE,ExcelType.GET_VCHTYPE, ExcelType.LIMIT_STORAGE_ALLOTBILL_QUERY}
            .Where(item => item == this.billtype).Count() > 0) {
                this.munitid = "stockunitid";
                this.munitname = "库存单位";
                return;
            }
        }
    }
}
