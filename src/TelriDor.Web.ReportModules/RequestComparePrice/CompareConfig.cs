/*
 * Prepares the settings page for price comparison bill creation by loading the currency list and
 * the first row of the config table, then putting flags and numbers into Context for the page.
 * Stored strings of codes are tested with Contains, so a flag is set when its code appears
 * anywhere in the string. The comparison price choice is then fitted to the user's grid type,
 * which also picks the option text shown. ComparePrice.saveConfig writes the same table this page
 * reads.
 */
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger;
using System;
using System.Data;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using TelriDor.Web.CoreModules;
using Galbenia.Web.Script;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.ReportModules.RequestComparePrice
{
    //需求单比价单生单
    public class CompareConfig : Page
    {
        public override void Initialize()
        {
            base.Initialize();

            // The list comes from GetAC_CURRENCY and starts with an added cid 0 entry, which lines
            // up with the cid default of 0 read below.
            Context["accurrency"] = GetAC_CURRENCY();//币种信息表

            Context["IsForeignCurrency"] = UserConfigSetting.IsForeignCurrency;

            IHashObject configHashObj = GetConfig();
            // Read with string.Empty as the default argument; when the value is empty, all three
            // Contains tests below give false.
            string billTypes = configHashObj.GetValue<string>("billtypes", string.Empty);
            bool ifAskBill = false;
            bool ifBuyOrderBill = false;
            bool ifBuyBill = false;

            string askBillStr = 185.ToString();
            string buyOrderBillStr = 301.ToString();
            string buyBillStr = 34.ToString();

            // Contains is a substring test: for a stored "185,34" the first and third flags become
            // true and the second stays false, and a code inside a longer number also counts.
            if (billTypes.Contains(askBillStr))
                ifAskBill = true;
            if (billTypes.Contains(buyOrderBillStr))
                ifBuyOrderBill = true;
            if (billTypes.Contains(buyBillStr))
                ifBuyBill = true;
            Context["ifAskBill"] = ifAskBill;
            Context["ifBuyOrderBill"] = ifBuyOrderBill;
            Context["ifBuyBill"] = ifBuyBill;

            int dateRange = configHashObj.GetValue<int>("daterange", 0);
            Context["dateRange"] = dateRange;

            bool ifInAskDate = configHashObj.GetValue<bool>("ifinaskdate", false);
            Context["ifInAskDate"] = ifInAskDate;

            int cid = configHashObj.GetValue<int>("cid", 0);
            Context["cid"] = cid;

            // Each digit from 1 to 7 switches one flag on when it appears anywhere in the string,
            // e.g. "1,5,6" sets isRequest, isDistribution and isPriceComparison; order does not
            // matter and repeats change nothing.
            string compareState = configHashObj.GetValue<string>("comparestate", string.Empty);
            bool isRequest = false;
            bool isReceiving = false;
            bool isDistribution = false;
            bool isFeedBack = false;
            bool isCorrection = false;
            bool isPriceComparison = false;
            bool isCancel = false;

            if (compareState.Contains(1.ToString()))
                isRequest = true;
            if (compareState.Contains(2.ToString()))
                isReceiving = true;
            if (compareState.Contains(5.ToString()))
                isDistribution = true;
            if (compareState.Contains(3.ToString()))
                isFeedBack = true;
            if (compareState.Contains(4.ToString()))
                isCorrection = true;
            if (compareState.Contains(6.ToString()))
                isPriceComparison = true;
            if (compareState.Contains(7.ToString()))
                isCancel = true;

            Context["isRequest"] = isRequest;
            Context["isReceiving"] = isReceiving;
            Context["isDistribution"] = isDistribution;
            Context["isFeedBack"] = isFeedBack;
            Context["isCorrection"] = isCorrection;
            Context["isPriceComparison"] = isPriceComparison;
            Context["isCancel"] = isCancel;

            // comparePrice is not put into Context yet, because the switch below may change it to
            // fit the grid type.
            int comparePrice = configHashObj.GetValue<int>("compareprice", 0);
            bool ifOnlyLowerAskBill = configHashObj.GetValue<bool>("ifonlyloweraskbill", false);
            Context["ifOnlyLowerAskBill"] = ifOnlyLowerAskBill;

            string pricesource = "";
            // Grid types 1 and 2 offer 0 and 2, type 3 offers only 0 and forces any stored value
            // to 0 (e.g. 2 becomes 0), and type 4 offers 0, 1 and 2 and keeps the stored value;
            // any other grid type leaves pricesource empty and comparePrice unchanged.
            switch (UserConfigSetting.Gridtype)
            {
                case 1:
                    pricesource = "0 = 采购单价,2 = 含税单价";
                    // Grid type 1 has no value 1 in its option list, so a saved 1 becomes 2 here.
                    // So the value shown can differ from the one that was stored.
                    if (comparePrice == 1) { comparePrice = 2; }
                    break;
                case 2:
                    pricesource = "0 = 采购单价,2 = 折后单价";
                    if (comparePrice == 1) { comparePrice = 2; }
                    break;
                case 3:
                    pricesource = "0 = 采购单价";
                    comparePrice = 0;
                    break;
                case 4:
                    pricesource = "0 = 采购单价,1 = 折后单价,2 = 含税单价";
                    break;
            }
            Context["pricesource"] = pricesource;
            Context["comparePrice"] = comparePrice;
        }

        /// <summary>
        /// 获取币种信息表ac_currency
        /// </summary>
        /// <returns></returns>
        private IHashObjectList GetAC_CURRENCY()
        {
            // Each call opens and disposes its own database context; fullname is aliased to
            // cfullname so the query rows use the same keys as the row inserted below.
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                IHashObjectList ht = db.Select("SELECT cid,fullname as cfullname,rate FROM dbo.Ac_Currency");

                // The added row has no rate key and sits at index 0, so it is the first choice in
                // the list.
                ht.Insert(0, new HashObject() { { "cid", 0 }, { "cfullname", "所有币种" } });
                return ht;
            }
        }

        /// <summary>
        /// 获取系统参数信息
        /// </summary>
        /// <returns></returns>
        private IHashObject GetConfig()
        {
            // The empty object is replaced by the first row of Bill_PriceCompareConfig; any
            // further rows are not read.
            IHashObject configureinfo = new HashObject();
            using (var db = IocInstance.Resolve<IDbContextFactory>().Create())
            {
                configureinfo = db.SelectFirstRow("SELECT * FROM dbo.Bill_PriceCompareConfig");
            }
            return configureinfo;
        }
    }
}
