/*
 * Builds an unsaved draft of a self-made completion receive bill from a dispatch bill. It loads
 * the dispatch detail rows as receive data and fills header fields from a new bill header and from
 * the dispatch bill itself. When no row has a warehouse and exactly one stock exists, it fills
 * that stock in. It then splits material cost over the product rows and assigns a bill code and a
 * comment. Rows are grouped by product through RelativeProductRowID, and each share rate recorded
 * by the first allocation pass sets what remains for the second pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

using Galbenia.Dependency;


using TelriDor.Web.Caches;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using AutoMapper;
using TelriDor.Web.Config;
using TelriDor.Repository;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.FrameWorks.Runtime.Validation.Licenses;
using TelriDor.Web.CoreModules.UI;
using TelriDor.Web.CoreModules.Application;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.Save;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeDispatch.Dtos.LoadBill;




namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive
{
    /// <summary>
    /// 完成验收  
    /// </summary>
    public partial class SelfMadeReceiveAppService : BillBaseAppProvider, ISelfMadeReceiveAppService
    {
        /// <summary>
        /// 完成验收按派工单生成完工验收单
        /// </summary>
        /// <param name="billnumberID"></param>
        /// <param name="DetailIDs"></param>
        /// <param name="DispatchBillCode"></param>
        /// <returns></returns>
        public SelfMadeReceiveBillIndex_LoadBillDto GenSelfMadeReceiveBillByDispatch(string billnumberID, string DetailIDs, string DispatchBillCode)
        {
            // The new header supplies only the bill date and maker fields for the draft; the
            // selected dispatch rows come from LoadDispatchBill.
            BillHeaderDto newbillheader = PublicAppService.NewBill(BillType.SELFMADE_RECEIVEBILL_VCHTYPE);
            SelfMadeReceiveBillIndex_LoadBillDto selfMadeReceiveBillData = LoadDispatchBill(billnumberID, DetailIDs);
            selfMadeReceiveBillData.BillDate = newbillheader.BillDate;
            selfMadeReceiveBillData.Draft = true;
            selfMadeReceiveBillData.ImportType = -591; //来源于派工单            
            selfMadeReceiveBillData.IfGetLastMatr = 0;//是否自动抓取上次系统计算成本值为是
            selfMadeReceiveBillData.IsNormalCost = 0;//是否按标准成本制单为否
            selfMadeReceiveBillData.Maker = newbillheader.Maker;
            selfMadeReceiveBillData.MakerName = newbillheader.MakerName;

            InitLoadBillDto(selfMadeReceiveBillData, true);

            // Rows with the same PID get the same RelativeProductRowID, numbered by first
            // appearance; for PIDs 5, 7, 5 the rows get 0, 1, 0. Both allocation passes below
            // group rows and materials by this value.
            IEnumerable<int> allproducts = selfMadeReceiveBillData.products.Select(item => item.PID).Distinct();//同一成品不同行数批号处理
            int k = 0;
            foreach (int taskbillid in allproducts)
            {
                foreach (var t in selfMadeReceiveBillData.products.Where(item => item.PID == taskbillid).ToList())
                {
                    t.RelativeProductRowID = k;
                }
                k++;
            }

            ISelfMadeBillManager bill = IocInstance.Resolve<ISelfMadeBillManager>();

            // long.Parse throws if billnumberID is not numeric; the dispatch bill is loaded again
            // here to copy its employee, department and explanation.
            LoadBillInputDto input = new LoadBillInputDto() { BillNumberID = long.Parse(billnumberID), BillType = BillType.SELFMADE_DISPATCHBILL_VCHTYPE };

            SelfMadeDispatchBillIndex_LoadBillDto dispatchbill = bill.LoadBill<SelfMadeDispatchBillIndex_LoadBillDto, LoadBillInputDto>(new DefaultLoadBillObjectMapper<LoadBillInputDto>(input, BillType.SELFMADE_DISPATCHBILL_VCHTYPE));

            selfMadeReceiveBillData.EID = dispatchbill.EID;
            selfMadeReceiveBillData.EFullName = dispatchbill.EFullName;
            selfMadeReceiveBillData.DID = dispatchbill.DID;
            selfMadeReceiveBillData.DFullName = dispatchbill.DFullName;
            selfMadeReceiveBillData.Explain = dispatchbill.Explain;

            IList<StockDto> stocks = null;
            //仓库问题调整            
            StockDto onlyStock = null;
            CargoStockDto onlyStockDefaultCargo = null;

            // Stocks are queried only when no product row has a warehouse name, so rows that
            // already have a warehouse are never overwritten.
            if (selfMadeReceiveBillData.products.Where(i => !string.IsNullOrWhiteSpace(i.KFullName)).Count() <= 0)
            {
                stocks = PublicAppService.QueryStock();
            }

            // A default stock is used only when exactly one stock is returned; with zero or
            // several, the warehouse stays empty.
            if (stocks != null && stocks.Count == 1)
            {
                onlyStock = stocks.FirstOrDefault();
                onlyStockDefaultCargo = PublicAppService.GetDefaultCargo(onlyStock.Kid);
            }

            selfMadeReceiveBillData.products.ForEach(product =>
            {

                if (String.IsNullOrWhiteSpace(product.KFullName) && stocks != null && stocks.Count == 1)
                {
                    product.KID = onlyStock.Kid;
                    product.KFullName = onlyStock.Kfullname;
                    product.CargoId = onlyStockDefaultCargo.CargoID;
                    product.CargoFullName = onlyStockDefaultCargo.CargoFullName;
                }
            });


            #region 分摊成本逻辑

            // First pass covers rows with TaskBillID above zero; rows with TaskBillID of exactly
            // zero are handled by neither pass.
            IList<int> allrelativeproducrowids = selfMadeReceiveBillData.products.Where(item => item.TaskBillID > 0).Select(item => item.RelativeProductRowID).Distinct().ToList();

            Dictionary<int, decimal> productrowidrate = new Dictionary<int, decimal>();

            foreach (int relativeproductrowid in allrelativeproducrowids)
            {
                #region 分摊比例以及金额处理

                IList<SelfMadeReceiveBill_Product_LoadBillDto> items = selfMadeReceiveBillData.products.Where(p => p.RelativeProductRowID == relativeproductrowid).ToList();
                IList<SelfMadeReceiveBill_Material_LoadBillDto> materialitems = selfMadeReceiveBillData.details.Where(m => m.RelativeProductRowID == relativeproductrowid).ToList();

                // The summed share rate of the group is also stored per group below, so the second
                // pass can give the main rows the remaining percentage.
                decimal shareratio = items.Sum(i => i.ShareRate);

                // The group's cost comes from material CostTotal times the summed share
                // percentage. For example, material CostTotal 200 with rates 10 and 20 gives 200
                // × 0.30 = 60.
                decimal materialtotal = (materialitems.Sum(i => i.CostTotal) * (shareratio / 100)).ToTotal();

                // Group cost is split by quantity. For example, materialtotal 60 over quantities 2
                // and 4 gives totals 20 and 40 and price 10 for each.
                decimal totaltemp = items.Sum(i => i.Qty);

                if (!productrowidrate.Keys.Contains(relativeproductrowid))
                    productrowidrate.Add(relativeproductrowid, shareratio);

                foreach (var item in items)
                {
                    item.ProcedureType = 1;

                    if (totaltemp != 0)
                        item.Total = DigitConfigExtension.ToTotal(materialtotal * (item.Qty / totaltemp));
                    if (item.Qty != 0)
                        item.Price = DigitConfigExtension.ToPrice(item.Total / item.Qty);

                    // Find returns the first row in the whole list with this RelativeProductRowID,
                    // so every row in the group takes its main product, WID and WFullName from
                    // that row.
                    SelfMadeReceiveBill_Product_LoadBillDto mainproduct = selfMadeReceiveBillData.products.Find(p => p.RelativeProductRowID == item.RelativeProductRowID);
                    if (mainproduct != null)
                    {
                        item.MainProductPID = mainproduct.PID;
                        item.WID = mainproduct.WID;
                        item.WFullName = mainproduct.WFullName;
                    }
                    item.SelfMadeType = mainproduct.SelfMadeType;
                    item.GoodsNumber = "";
                }

                #endregion

            }

            // Second pass covers rows with TaskBillID below zero and receives whatever share the
            // first pass did not take for the same group.
            IList<int> allrelativeproducrowids1 = selfMadeReceiveBillData.products.Where(item => item.TaskBillID < 0).Select(item => item.RelativeProductRowID).Distinct().ToList();

            foreach (int relativeproductrowid in allrelativeproducrowids1)
            {
                #region 分摊比例以及金额处理

               
                IList<SelfMadeReceiveBill_Product_LoadBillDto> items = selfMadeReceiveBillData.products.Where(p => p.RelativeProductRowID == relativeproductrowid).ToList();
                IList<SelfMadeReceiveBill_Material_LoadBillDto> materialitems = selfMadeReceiveBillData.details.Where(m => m.RelativeProductRowID == relativeproductrowid).ToList();
                decimal totaltemp = items.Sum(i => i.Qty);
                // A group with no first-pass rate gets 100; one whose rates summed to 30 gets 70,
                // so material CostTotal 200 gives materialtotal 140.
                decimal materialratio = new decimal(100) - (productrowidrate.Keys.Contains(relativeproductrowid) ? productrowidrate[relativeproductrowid] : 0);
                // materialtotal is taken before the loop below rescales CostTotal, so it uses the
                // material cost as loaded.
                decimal materialtotal = (materialitems.Sum(i => i.CostTotal) * (materialratio / 100)).ToTotal();

                foreach (var detitem in materialitems)
                {
                    // Material quantities and cost are scaled to the group's receive quantity;
                    // group quantity 6 with ProductQty 3 gives factor 2, turning MQty 4 into 8.
                    decimal tmp = totaltemp / detitem.ProductQty;

                    detitem.MQty = (detitem.MQty * tmp).ToQty();
                    detitem.Qty = (detitem.Qty * tmp).ToQty();
                    detitem.CostTotal = (detitem.CostTotal * tmp).ToTotal();
                    // The float unit rate is recomputed from the scaled Qty only when both the
                    // float quantity and the existing rate are non-zero.
                    if (detitem.FloatQty != 0 && detitem.FloatUnitRate != 0)
                        detitem.FloatUnitRate = (detitem.Qty / detitem.FloatQty).ToTranslateRateDecimal();

                }

                foreach (var item in items)
                {
                    // Each row's share rate is the remaining percentage split by quantity; 70 over
                    // quantities 2 and 4 gives about 23.33 and 46.67 before rounding.
                    if (totaltemp != 0)
                        item.ShareRate = (materialratio * (item.Qty / totaltemp)).ToPercentage();
                    item.MainProductPID = item.PID;

                    //完工料废
                    if (selfMadeReceiveBillData.IfTrashInStock == 1 && item.FinishType == 2)
                    {
                        item.Total = 0;
                        item.Price = 0;
                        item.ShareRate = 0;
                        continue;
                    }

                    if (totaltemp != 0)
                        item.Total = DigitConfigExtension.ToTotal(materialtotal * (item.Qty / totaltemp));
                    if (item.Qty != 0)
                        item.Price = DigitConfigExtension.ToPrice(item.Total / item.Qty);

                }

                #endregion

            }

            #endregion

            // The code request is built from the assembled bill, then its type and date are set to
            // the receive bill type and the new header date.
            BillCodeDto billCodeData = AutoMapperExtension.MapTo<SelfMadeReceiveBillIndex_LoadBillDto, BillCodeDto>(selfMadeReceiveBillData);

            billCodeData.BillType = BillType.SELFMADE_RECEIVEBILL_VCHTYPE;

            billCodeData.BillDate = newbillheader.BillDate;

            selfMadeReceiveBillData.BillCode = PublicAppService.GetBillCode(billCodeData);

            // The comment names the dispatch bill code, the first product row's name and the
            // maker; with no product rows it is left as loaded.
            if (selfMadeReceiveBillData.products != null && selfMadeReceiveBillData.products.Count > 0)
            {
                selfMadeReceiveBillData.Comment = string.Format("由派工单【{0}】生成【{1}】完工验收单：{2}", dispatchbill.BillCode, selfMadeReceiveBillData.products.FirstOrDefault().FullName, newbillheader.MakerName);
            }

            return selfMadeReceiveBillData;
        }

    }
}
