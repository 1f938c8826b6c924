/*
 * Picks the application service for a bill type from the IocInstance container and uses it to
 * build batch-print data. PacketDataPrint casts its int to BillType, lets Resolve find the
 * service, calls BacthPrintBill on it through dynamic binding, and round-trips the result through
 * JSON into HashObject rows. It then hands those rows and the bill type to
 * BacthPrintHelper.ConvertToXml, and turns every failure on that path into an error ResultMsg.
 */
using Galbenia.Web.Script;
using TelriDor;
using TelriDor.Web.CoreModules.Application.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.Buy.BuyBackBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyBill;
using TelriDor.Web.CoreModules.Application.Buy.BuyOrderBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBackBill;
using TelriDor.Web.CoreModules.Application.Sale.RetailBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBackBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleBill;
using TelriDor.Web.CoreModules.Application.Sale.SaleOrderBill;
using TelriDor.Web.CoreModules.UI.Tools.BacthPrint;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Application.SelfMadeReceive;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive;
using TelriDor.Web.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.ReportModules.BillCenter
{
    /// <summary>
    /// 报表服务查找工具
    /// </summary>
    public class ReportServiceContainer
    {
        /// <summary>
        /// 报表服务查找工具
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public static object Resolve(BillType billType)
        {
            // 销售订单 
            if (billType == BillType.SALEORDER_VCHTYPE)
            {
                // Checks run top to bottom and the first match returns; the result is typed
                // object, so callers must cast it or bind dynamically as PacketDataPrint does.
                return IocInstance.Resolve<ISaleOrderBillAppService>();
            }


            // 采购订单
            if (billType == BillType.BUYORDER_VCHTYPE)
            {
                return IocInstance.Resolve<IBuyOrderBillAppService>();
            }

            // 销售开票
            if (billType == BillType.SALE_VCHTYPE)
            {
                return IocInstance.Resolve<ISaleBillAppService>();
            }

            // 采购开票
            if (billType == BillType.BUY_VCHTYPE)
            {
                return IocInstance.Resolve<IBuyBillAppService>();
            }

            // 零售单
            if (billType == BillType.RETAILSALE_VCHTYPE)
            {
                return IocInstance.Resolve<IRetailBillAppService>();
            }

            // 零售单退单
            if (billType == BillType.RetailBackBill)
            {
                return IocInstance.Resolve<IRetailBackBillAppService>();
            }

            // 销售出库
            if (billType == BillType.DeliverySale)
            {
                return IocInstance.Resolve<ISaleBackBillAppService>();
            }

            // 采购入库
            if (billType == BillType.IncomeBuy)
            {
                return IocInstance.Resolve<IBuyBackBillAppService>();
            }

            if (billType == BillType.SELFMADE_RECEIVEBILL_VCHTYPE)
            {
                return IocInstance.Resolve<ISelfMadeReceiveAppService>();
            }

            // 委外收货
            if (billType == BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE)
            {
                return IocInstance.Resolve<ISubcontractReceiveAppService>();
            }

            // Any bill type with no branch above ends here, such as an int cast to BillType that
            // matches none; PacketDataPrint catches this and reports missing data.
            throw new Exception(string.Format("该类型{0}没注册！", billType));
        }

        /// <summary>
        /// 调用打印接口封包数据
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="dtos">单据ID集合</param>
        /// <returns>返回封装数据</returns>
        public static BacthPrintHelper.ResultMsg PacketDataPrint(int billType, BillNumberIdDto dtos)
        {
            try
            {
                // 查询报表服务
                dynamic ReportService = Resolve((BillType)billType);

                // Bound at run time because ReportService is dynamic: a resolved service with no
                // BacthPrintBill accepting dtos throws a RuntimeBinderException, which the catch
                // below handles.
                var url = ReportService.BacthPrintBill(dtos);
                // The contract resolver chosen here decides the key names the HashObject rows
                // carry into ConvertToXml.
                var json = JsonConvert.SerializeObject(url, new JsonSerializerSettings() { ContractResolver = new LowerPropertyNamesContractResolver() });

                List<HashObject> list = new List<HashObject>();
                // The JSON round trip turns whatever BacthPrintBill returned into generic rows; a
                // result that is not a JSON array makes this throw and ends in the catch.
                list = JsonConvert.DeserializeObject<List<HashObject>>(json);
                // A JSON null gives a null list and an empty array gives an empty one; both report
                // missing data without calling ConvertToXml.
                if (list != null && list.Count > 0)
                    return new BacthPrintHelper().ConvertToXml(list, billType);
                else
                    return BacthPrintHelper.ResultMsg.CreateError("数据不存在");
            }
            catch (Exception ex)
            {
                // Same message as the empty case, with the exception text passed as the second
                // argument.
                return BacthPrintHelper.ResultMsg.CreateError("数据不存在", ex.ToString());
            }
        }
    }
}
