/*
 * Prepares the profit evaluation page for a bill. It picks a cost basis from the product
 * classification setting, hands the page parameters to a profit data provider, and sets flags that
 * show or mask cost, sale price and profit figures. When classification is not "0", a material
 * data provider for the first sale detail line is also added after base initialization.
 */
using TelriDor.Web.Core.Pages;
using Galbenia.Web.Script;
using TelriDor.Web.Config;

namespace TelriDor.Web.CommonModules.BillHelper
{
    public class ProfitEvaluation : ParamsPagerController<PageParam.Selectors.ProfitEvalPageParam>
    {
        public override void Initialize()
        {
            // Set before the data provider is built, because the provider receives pageParams:
            // classification "0" uses cost type 1 and any other value uses 3.
            pageParams.CostType = SysDataSetting.ProdcutClassify == "0" ? 1 : 3;
            Context["prifitbilltable"] = new Selectors.DataProviders.ProfitEvalDataProvider(pageParams);
            // Gridtype 4 turns on both discount and tax columns, 1 tax only and 2 discount only.
            Context["HasDiscount"] = UserConfigSetting.Gridtype == 2 || UserConfigSetting.Gridtype == 4;
            Context["HasTax"] = UserConfigSetting.Gridtype == 1 || UserConfigSetting.Gridtype == 4;
            Context["cid"] = pageParams.Cid;
            Context["issalebill"] = pageParams.IsSaleBill;
            Context["isedit"] = pageParams.IsEdit;
            Context["costtypelist"] =GetProfitItemList();
            // Values are masked with **** unless the user has the matching right; profit needs
            // both the cost and the sale price right.
            Context["ReportSettings_CBPrice"] = LimitSetting.LIMIT_CHECKCOSTPRICE ==true? "": "****";
            Context["ReportSettings_SalePrice"] = LimitSetting.LIMIT_CHECKSALEPRICE==true?"": "****";
            Context["ReportSettings_profit"] = LimitSetting.LIMIT_CHECKCOSTPRICE ==true&& LimitSetting.LIMIT_CHECKSALEPRICE==true?"": "****";
            Context["Settings_profit"] =LimitSetting.LIMIT_CHECKCOSTPRICE == true && LimitSetting.LIMIT_CHECKSALEPRICE == true;
            if (SysDataSetting.ProdcutClassify != "0")
            {
                Context["costtypevalue"] = 3;
                Context["gridheight"] =350;
                Context["productcost"] = true;
            }
            else
            {
                Context["costtypevalue"] = 1;
                Context["productcost"] = false;
                Context["gridheight"] = 500;
            }
            base.Initialize();
            // Only the first sale detail row feeds the material provider. With classification "0"
            // or no rows, the slot is set to null.
            if (SysDataSetting.ProdcutClassify != "0" && pageParams.saledetailList.Count> 0)
            {
                Context["materialdatatable"] = new Selectors.DataProviders.MaterialDataProvider(new Selectors.DataProviders.MaterialDataParam()
                {
                    Pid = pageParams.saledetailList[0].PID,
                    BomType = pageParams.saledetailList[0].BomType,
                    Muid = pageParams.saledetailList[0].MUID,
                    Mqty = pageParams.saledetailList[0].MQty,
                    Id = pageParams.saledetailList[0].OrderBillID.Value
                });
            }
            else
            {
                Context["materialdatatable"] = null;
            }

        }

        /// <summary>
        /// Cost choices for the page: ids 1 and 2 always, and id 3 only when classification is not
        /// "0", matching the costtypevalue set in Initialize.
        /// </summary>
        public IHashObjectList GetProfitItemList()
        {
            IHashObjectList costiteamitems = new HashObjectList();
            IHashObject citem = new HashObject();
            citem.Add("costid", 1);
            citem.Add("costname", "库存成本");
            costiteamitems.Add(citem);
            IHashObject bitem = new HashObject();
            bitem.Add("costid", 2);
            bitem.Add("costname", "参考成本");
            costiteamitems.Add(bitem);          
            if (SysDataSetting.ProdcutClassify != "0")
            {
                IHashObject aitem = new HashObject();
                aitem.Add("costid",3);
                aitem.Add("costname", "生产成本");
                costiteamitems.Add(aitem);
            }
            return costiteamitems;
        }
    }
}
