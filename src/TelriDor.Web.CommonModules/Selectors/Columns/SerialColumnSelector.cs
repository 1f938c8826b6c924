/*
 * Prepares the serial-number selector column page. It reads the bill type from the page parameters
 * and hands those parameters to SerialColumnSelectorDataProvider as the grid data source. It also
 * fills script context values for the grid title, the preset price column, promotion price, cost
 * masking and cost price visibility. All of these come from pageParams and global settings, read
 * once during Initialize.
 */
using System;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Models;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class SerialColumnSelector : ParamsPagerController<SerialColumnSelectorPageParam>
    {

        BillType billType;

        public override void Initialize()
        {
            base.Initialize();
            billType = pageParams.BillType;
            Context["SerialDataSource"] = new SerialColumnSelectorDataProvider(pageParams);
            Context["sysCount"] = new SystemConstants().SYSTEM_Count;

            // The title follows the bill type. ChangeStockOrder counts as the sold-serial case
            // only when InOrOut is 1; otherwise it falls through to the in-stock title.
            if (billType == BillType.FEmpIn)
                Context["serialTitle"] = "序列号";
            else if (billType == BillType.BuildInBound || billType == BillType.RWBuyOut || billType == BillType.RWSaleOut || (billType == BillType.ChangeStockOrder && pageParams.InOrOut == 1))
                Context["serialTitle"] = "已销售的序列号";
            else if (billType == BillType.SendToRepair)
                Context["serialTitle"] = "已送修的序列号";
            else if (billType == BillType.ProcessOutBound || billType == BillType.ProcessIssue || billType == BillType.ProcessStockIn)
                Context["serialTitle"] = "车间库存中的序列号";
            else if (billType == BillType.SubcontractBuyOut || billType == BillType.SubcontractBuyIssue || billType == BillType.SubcontractStockIn)
                Context["serialTitle"] = "委外库存中的序列号";
            else
                Context["serialTitle"] = "库存中的序列号";


            // PriceType picks the preset price field. For "12" the data field is preprice12 with
            // the highest-sale-price caption, while an unlisted value such as "5" gives preprice5
            // and the caption 预设售价5.
            string prePriceField = pageParams.PriceType;
            Context["prePriceDataField"] = "preprice" + prePriceField;
            if (prePriceField == "11")
                Context["prePriceCaption"] = "零售价";
            else if (prePriceField == "12")
                Context["prePriceCaption"] = "最高售价";
            else if (prePriceField == "13")
                Context["prePriceCaption"] = "最低售价";
            else
                Context["prePriceCaption"] = "预设售价" + prePriceField;

            // An empty PriceType still produces the field name preprice and the caption 预设售价, but
            // the column is then marked hidden.
            if (String.IsNullOrEmpty(prePriceField))
                Context["prePriceVisible"] = false;
            else
                Context["prePriceVisible"] = true;

            Context["PromotePrice"] = billType == BillType.SALEORDER_VCHTYPE || billType == BillType.DirectSalesOrder || billType == BillType.ChangeStockOrder || billType == BillType.LendOutOrder ? true : false;

            // Without the cost-price permission, cost cells are replaced by ****.
            if (LimitSetting.LIMIT_CHECKCOSTPRICE)
                Context["NoCostReplace"] = "";
            else
                Context["NoCostReplace"] = "****";

            Context["CostPrice"] = billType == BillType.ExamineOrder && UserConfigSetting.Costing == 3;

        }
    }
}
