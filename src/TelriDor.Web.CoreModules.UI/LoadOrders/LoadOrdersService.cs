/*
 * Answers the page's request to pull selected orders into a bill. It loads the orders through
 * IPublicAppService, forces one KID onto every order, optionally fills each detail line with stock
 * quantities, and adds VIP card data in one case. The service is resolved on each call with the
 * request's IsIni flag. Any exception is logged and reported in the result's Code and Msg instead
 * of being thrown.
 */
using TelriDor.Web.BillPublicService.Auditing;
using TelriDor.Web.BillPublicService.Common;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Logger.BillOperationLog;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;

namespace TelriDor.Web.CoreModules.UI.LoadOrders
{
    /// <summary>
    /// 调货订单服务器端实现
    /// </summary>
    public class LoadOrdersService : WebService
    {
        # region 接口实现

        /// <summary>
        /// 加载调货订单中的所有调货信息
        /// </summary>
        /// <param name="inParams">输入参数</param>
        /// <returns>订单调货信息</returns>
        [WebMethod(ReadOnlySession = true, NeedLogin = true)]
        public LoadOrderBill_ResultInfoDto LoadOrderBill(LoadOrderBill_InParamsDto inParams)
        {
            var returnData = new LoadOrderBill_ResultInfoDto();

            try
            {
                // Resolved per request so that the service's period-start setting matches
                // inParams.IsIni.
                var publicService = IocInstance.ResolveArgs<IPublicAppService>(new { isIni = inParams.IsIni });

                //获取订单中货品信息
                var ordersBill = publicService.LoadOrderBill(inParams.SelectItems, inParams.OrdersBillType) ?? new List<OrderBillDto>();

                // A null result was already replaced by an empty list, so both cases return an
                // empty OrdersBill with no error.
                if (ordersBill.Count <= 0)
                {
                    returnData.OrdersBill = new List<OrderBillDto>();
                    return returnData;
                }

                //基于表头的参数
                var ismulstock = MulStockSetting.GetIsMulStock(inParams.BillType); //是否为多仓

                //获取订单中的表头信息
                var kid = GetKidHeaer(inParams);

                var orderBillDto = ordersBill[0];
                // The header KID wins, and the first order's KID applies only when the header
                // value is zero or less. For example, header kid 0 and first order KID 5 give 5
                // for every order, and with multi-stock off for every detail as well.
                if (kid <= 0)
                {
                    kid = orderBillDto.KID;
                }

                //重新给订单中检查主机构和库存来源
                foreach (var item in ordersBill)
                {
                    // The order's SID is kept as the stock source for each detail query below.
                    var tempSID = item.SID;

                    item.KID = kid;

                    foreach (var detail in item.Details)
                    {
                        PtypeStockDto reData = new PtypeStockDto();

                        if (!ismulstock)
                        {
                            detail.KID = kid;    //如果不开多仓时，调单的来源门店就是该单的结算机构
                        }

                        // Each detail is queried alone in a one-item list, so the stock service is
                        // called once per detail line.
                        if (inParams.HasAccountqty)
                        {
                            List<PtypeStockDto> param = new List<PtypeStockDto>();

                            reData.KID = detail.KID;
                            reData.PID = detail.PID;
                            reData.ItemID = detail.ItemID;
                            reData.SID = tempSID;
                            reData.GoodsNumber = detail.GoodsNumber;
                            reData.GoodsCostPrice = detail.GoodsCostPrice;
                            reData.BaseUnitID = detail.IsBaseUnitID ? 1 : 0;
                            reData.MUID = detail.MUID;
                            reData.ProduceDate = detail.ProduceDate.FormatDateCN_DefaultEmpty();
                            reData.ValidDate = detail.ValidDate.FormatDateCN_DefaultEmpty();
                            reData.CargoID = detail.CargoID;
                            reData.BillType = inParams.BillType;

                            param.Add(reData);

                            // Only the first returned row is read, and its quantities overwrite
                            // the detail's stock fields.
                            var temp = publicService.MultGoodsStocksQTYAndVirtualStockQty(param, false).FirstOrDefault();

                            detail.AccountQTY = temp.AccountQTY;//账面数量
                            detail.FactQTY = temp.FactQTY;//实际数量
                            detail.FloatStockQTY = temp.FloatStockQTY;//实库存（不包括非畅销品）
                            detail.AccountFloatQTY = temp.AccountFloatQTY;//细单位账面库存
                            detail.SaleUnitQTY = temp.SaleUnitQTY;//续单位转换量

                            detail.BuyUnitQTY = temp.BuyUnitQTY;
                            detail.StockUnitQTY = temp.StockUnitQTY;
                            detail.VirtualStockQTY = temp.VirtualStockQTY;
                        }
                    }
                }

                //返回的数据
                var aid = orderBillDto.AID; //订单结算机构
                var vipId = orderBillDto.VIPID; //订单会员卡信息

                // VIP card data is fetched only when the first order's AID equals 34; otherwise
                // VipCardInfo is not set here.
                if (aid == 34)
                {
                    returnData.VipCardInfo = publicService.GetBillVIPInfo(vipId);
                }

                returnData.OrdersBill = ordersBill;

                return returnData;
            }
            catch (Exception exc)
            {
                // The log id is put into Msg so the message can be matched to its log entry.
                // OrdersBill is not assigned on this path.
                string logID = IocInstance.Log.Error(exc);
                returnData.Code = "ERROR";
                returnData.Msg = string.Format("调单异常。LogID={0}", logID);
                return returnData;
            }
        }

        /// <summary>
        /// Reads kid from the header data the page sends and returns 0 when it is missing.
        /// </summary>
        private int GetKidHeaer(LoadOrderBill_InParamsDto dto)
        {
            return dto.FormIndexData.GetValue<int>("kid", 0);//检测表头缓存是否为最新数据
        }
        #endregion 接口实现
    }
}
