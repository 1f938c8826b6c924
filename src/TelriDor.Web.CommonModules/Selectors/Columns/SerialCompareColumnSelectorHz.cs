/*
 * Builds the serial comparison page from two delimited serial strings instead of a database query.
 * Query splits pageParams.Serial and pageParams.StockSerial, merges them into one sorted list and
 * marks, for each serial, which side it came from. Initialize binds that table and sets the same
 * display flags and captions as the database-backed comparison page. The difference is that its
 * batch and date gates come from PublicAppService.AllowDateGoodsnumberCosting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Models;
using System.Data;
using TelriDor.DbConnection;
using TelriDor.Web;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.CommonModules.PageParam.Selectors;
using TelriDor.Web.CommonModules.Selectors;
using TelriDor.Web.Config;
using TelriDor.Web.CommonModules.Selectors.DataProviders;
using TelriDor.Web.BillPublicService.Common;

namespace TelriDor.Web.CommonModules.Selectors.Columns
{
    public class SerialCompareColumnSelectorHz : ParamsPagerController<SerialCompareColumnSelectorPageParam>
    {
        BillType billType;
        public IPublicAppService PublicAppService { get; }

        public SerialCompareColumnSelectorHz()
        {
            // Resolved once per page object and used by Initialize for the batch and date gates.
            PublicAppService = Resolve<IPublicAppService>();
        }

        protected IDbContextFactory DbContextFactory
        {
            get { return IocInstance.Resolve<IDbContextFactory>(); }
        }

        public override void Initialize()
        {
            base.Initialize();
            billType = pageParams.BillType;
            Context["SerialDataSource"] = Query();
            Context["sysCount"] = new SystemConstants().SYSTEM_Count;

            Context["CostPrice"] = UserConfigSetting.Costing == 3;
            // Batch numbers need the caller's flag, the global setting and the service's costing
            // check all to be true.
            Context["IfUseGoodsNumber"] = pageParams.IfUseGoodsNum && UserConfigSetting.IfUseGoodsNumber && PublicAppService.AllowDateGoodsnumberCosting();//是否使用批号判断(使用模式及数量)
            Context["IfUseProduceDate"] = UserConfigSetting.IfUseProduceDate && PublicAppService.AllowDateGoodsnumberCosting();//生产日期生效
            Context["IfUseValidDate"] = UserConfigSetting.IfUseValidDate && PublicAppService.AllowDateGoodsnumberCosting();//是否显示有效期
            Context["IfUseCargoSpace"] = UserConfigSetting.mngcargospace && billType == BillType.SALEORDER_VCHTYPE;//是否控制货位,且为销售订单时
            Context["IfUserFreeCustom"] = pageParams.ItemTypeId != -1 && UserConfigSetting.IsFreeItem;//是否启用辅助核算
            //新增订单判断货位是否有成本价
            Context["IfGoodsCostPrice"] = billType == BillType.SALEORDER_VCHTYPE && pageParams.CostingMethod == (int)ConstantsCosting.CostingMethodType.MethodFive && LimitSetting.LIMIT_CHECKCOSTPRICE;
            Context["usercode"] = pageParams.UserCode;
            Context["fullname"] = pageParams.FullName;
            Context["kfullname"] = pageParams.KFullName;
            Context["cargofullname"] = pageParams.CargoFullName;
            Context["wfullname"] = pageParams.WFullName;
            Context["subcontractbfullname"] = pageParams.SubcontractBFullName;
            Context["itemname"] = pageParams.ItemName;
            Context["goodsnumber"] = pageParams.GoodsNumber;
            Context["producedate"] = pageParams.ProduceDate;
            Context["validdate"] = pageParams.ValidDate;
            Context["costprice"] = pageParams.CostPrice;
            Context["IfCargoFullname"] = UserConfigSetting.mngcargospace && billType == BillType.SALEORDER_VCHTYPE;//是否控制货位,且为销售订单时
            Context["IfKFullname"] = billType == BillType.SALEORDER_VCHTYPE;//是否为销售订单时
            Context["IfWFullname"] = billType == BillType.ProductInbound;  //是否为产品入库时
            Context["IfSubcontractBFullName"] = billType == BillType.SubcontractBuyIn; //是否为委外订加工入库时

            // KID is checked before WID, and the subcontract caption is the fallback when both are
            // zero.
            Context["stockcaption"] = pageParams.KID != 0 ? " 账面库存中" : pageParams.WID != 0 ? "车间库存中" : "委外库存中";
        }

        #region 拆字串查询流水
        protected DataTable Query()
        {
            string prestockserial = pageParams.Serial;
            string stockserial = pageParams.StockSerial;
            // Both strings use the same delimiter character, and empty pieces, such as those left
            // by a trailing delimiter, are dropped.
            List<string> prestockserials = prestockserial.Split(new char[] { 'я' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            List<string> stockserials = stockserial.Split(new char[] { 'я' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            // Taking the union of both lists, removing duplicates and sorting with the default
            // string comparer gives one row per distinct serial.
            List<string> prestockserialsabstockserials = stockserials.Concat(prestockserials).Distinct().OrderBy(s =>
             {
                 return s;
             }).ToList();

            // The columns are added without a type, so every value, including ids and cost price,
            // is stored in the table as text.
            DataTable serialDt = new DataTable();

            serialDt.Columns.Add("cargoid");
            serialDt.Columns.Add("cargofullname");
            serialDt.Columns.Add("itemid");
            serialDt.Columns.Add("itemname");
            serialDt.Columns.Add("goodsnumber");
            serialDt.Columns.Add("producedate");
            serialDt.Columns.Add("validdate");
            serialDt.Columns.Add("serial");
            serialDt.Columns.Add("isstock");
            serialDt.Columns.Add("ischeck");

            serialDt.Columns.Add("isby");
            serialDt.Columns.Add("isbs");
            serialDt.Columns.Add("goodscostprice");

            for (int i = 0; i < prestockserialsabstockserials.Count; i++)
            {
                DataRow newDr = serialDt.NewRow();
                // Cargo, item, batch, date and cost values are the same for every row; only the
                // serial and the four marks vary.
                newDr["cargoid"] = pageParams.CargoId;
                newDr["cargofullname"] = pageParams.CargoFullName;
                newDr["itemid"] = pageParams.ItemId;
                newDr["itemname"] = pageParams.ItemName;
                newDr["goodsnumber"] = pageParams.GoodsNumber;
                newDr["producedate"] = pageParams.ProduceDate;
                newDr["validdate"] = pageParams.ValidDate;
                newDr["serial"] = prestockserialsabstockserials[i];

                // Every merged serial comes from at least one list, so exactly one of the three
                // branches sets the marks. Example: with A and B in Serial and B and C in
                // StockSerial, the rows are A, B and C. B is in both and gets isstock and ischeck;
                // C is stock only and gets isstock and isbs; A is Serial only and gets ischeck and
                // isby.
                if (stockserials.Contains(prestockserialsabstockserials[i]) && prestockserials.Contains(prestockserialsabstockserials[i]))
                {
                    newDr["isstock"] = "√";
                    newDr["ischeck"] = "√";
                    newDr["isby"] = "";
                    newDr["isbs"] = "";
                }
                else if (stockserials.Contains(prestockserialsabstockserials[i]))
                {
                    newDr["isstock"] = "√";
                    newDr["ischeck"] = "";
                    newDr["isby"] = "";
                    newDr["isbs"] = "√";
                }
                else if (prestockserials.Contains(prestockserialsabstockserials[i]))
                {
                    newDr["isstock"] = "";
                    newDr["ischeck"] = "√";
                    newDr["isby"] = "√";
                    newDr["isbs"] = "";
                }

                // goodscostprice repeats the page's CostPrice, the same value placed in the
                // costprice context entry.
                newDr["goodscostprice"] = pageParams.CostPrice;
                serialDt.Rows.Add(newDr);
            }
            return serialDt;
        }
        #endregion
    }
}
