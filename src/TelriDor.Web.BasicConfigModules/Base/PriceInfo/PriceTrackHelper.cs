/*
 * Static helper for price tracking. Its add, modify, copy, delete and batch methods each resolve
 * an IPriceTackService from BasicConfigModuleDependencyProvider.Default, pass the DTO on unchanged
 * and return the service's integer result. Its other methods work from a price-track kind code, a
 * string from "0" to "9". For that code they give the config flag read from bas_PriceTrackConfig,
 * the detail table name or the summary table name. The three switch methods use the same code
 * list, so supporting a new kind means adding a case to each of them.
 */
using Galbenia.Dependency;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Dtos;
using TelriDor.Web.BasicConfigModules.Base.PriceInfo.Service;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.PriceInfo
{
    public class PriceTrackHelper
    {
        /// <summary>
        /// 派发 服务层
        /// </summary>
        private static IDependencyProvider Dependencies
        {
            // The provider is fetched again on every access, so each call uses whatever Default
            // returns at that moment.
            get { return BasicConfigModuleDependencyProvider.Default; }
        }
        /// <summary>
        /// 新增 或 修改
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public static int AddOrModify(PriceTrackDto dto)
        {
            // The service handle is created inside using and disposed right after the returned
            // value is read; the forwarding methods below all follow this pattern.
            using (var controller = Dependencies.GetService<IPriceTackService>()) return controller.Object.AddOrModify(dto);
        }

        /// <summary>
        /// 复制价格
        /// </summary>
        public static int Copy(PriceTrackCopyDto dto)
        {
            // Copy goes to the same service, and its int result is returned as is.
            using (var controller = Dependencies.GetService<IPriceTackService>()) return controller.Object.Copy(dto);
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static int DelRecord(PriceTrackDto dto)
        {
            using (var controller = Dependencies.GetService<IPriceTackService>()) return controller.Object.DelRecord(dto);
        }


        public static int BatchDel(PriceTrackBatchDelDto dto)
        {
            // Batch delete takes its own DTO type; the helper adds no checks and returns the
            // service's count or status unchanged.
            using (var controller = Dependencies.GetService<IPriceTackService>()) return controller.Object.BatchDel(dto);
        }

        public static int BatchUpdate(PriceTrackBatchUpdateDto dto)
        {
            // Batch update is forwarded the same way, with one service handle per call.
            using (var controller = Dependencies.GetService<IPriceTackService>()) return controller.Object.BatchUpdate(dto);
        }

        /// <summary>
        /// 往来/结算单位 1666
        /// </summary>
        /// <returns></returns>
        public static string GetBtypeValue(string lx)
        {
            string sql = string.Empty;
            // Codes 0, 1, 4 and 6 read the SaleBtypeFlag row, and codes 2, 3, 5, 7, 8 and 9 read
            // BuyBtypeFlag. In SQL the CASE turns a stored -1 into 0, so a flag stored as -1 comes
            // back as "0".
            switch (lx)
            {
                case "0": //销售订单价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                    break;
                case "1": //销售价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                    break;
                case "2": //采购订单价格跟踪
                case "3": //采购价格跟踪 
                case "5": //询价价格跟踪 
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                    break;
                case "4": //报价价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                    break;
                case "6": //发出商品价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'SaleBtypeFlag'";
                    break;
                case "7": //暂估入库价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                    break;
                case "8": //委外加工订单价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                    break;
                case "9": //委外加工发料价格跟踪
                    sql = "SELECT CASE Value WHEN -1 THEN 0 ELSE Value END FROM bas_PriceTrackConfig WHERE Name = 'BuyBtypeFlag'";
                    break;
                // Any other code, including null, leaves sql as an empty string before the query
                // runs.
                default:
                    break;
            }
            // The scalar is read as a string. For example, a stored Value of 1 gives "1" and a
            // stored -1 gives "0". The database context is disposed when the using ends.
            using (var controller = IocInstance.Resolve<IDbContextFactory>().Create()) return controller.ExecuteScalar<string>(sql).ToString();
        }
        /// <summary>
        /// 获取表名
        /// </summary>
        public static string GetPriceTrackTable(string ntype)
        {
            // The variable holds a table name, not SQL. Each code from 0 to 9 maps to one per-kind
            // price-track table, and a null or unknown code falls to default and returns an empty
            // string.
            string sql = string.Empty;
            switch (ntype)
            {
                case "0": //销售订单价格跟踪
                    sql = "bas_PriceTrack_SaleOrder";
                    break;
                case "1": //销售价格跟踪
                    sql = "bas_PriceTrack_Sale";
                    break;
                case "2": //采购订单价格跟踪
                    sql = "bas_PriceTrack_BuyOrder";
                    break;
                case "3": //采购价格跟踪 
                    sql = "bas_PriceTrack_Buy";
                    break;
                case "4": //报价价格跟踪
                    sql = "bas_PriceTrack_Quote";
                    break;
                case "5": //询价价格跟踪
                    sql = "bas_PriceTrack_AskPrice";
                    break;
                case "6": //发出商品价格跟踪
                    sql = "bas_PriceTrack_Send";
                    break;
                case "7": //暂估入库价格跟踪
                    sql = "bas_PriceTrack_Appraisal";
                    break;
                case "8": //委外加工订单价格跟踪
                    sql = "Bas_PriceTrack_SubcontractOrder";
                    break;
                case "9": //委外加工发料价格跟踪
                    sql = "bas_PriceTrack_Subcontract";
                    break;
                default:
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 获取表名
        /// </summary>
        public static string GetPriceTrackTableAll(string ntype)
        {
            // Codes 0 to 7 map to bas_PriceTrack_All_* tables, while 8 and 9 map to the *_Last_*
            // tables. A null or unknown code returns an empty string.
            string sql = string.Empty;
            switch (ntype)
            {
                case "0": //销售订单价格跟踪
                    sql = "bas_PriceTrack_All_SaleOrder";
                    break;
                case "1": //销售价格跟踪
                    sql = "bas_PriceTrack_All_Sale";
                    break;
                case "2": //采购订单价格跟踪
                    sql = "bas_PriceTrack_All_BuyOrder";
                    break;
                case "3": //采购价格跟踪 
                    sql = "bas_PriceTrack_All_Buy";
                    break;
                case "4": //报价价格跟踪
                    sql = "bas_PriceTrack_All_Quote";
                    break;
                case "5": //询价价格跟踪
                    sql = "bas_PriceTrack_All_AskPrice";
                    break;
                case "6": //发出商品价格跟踪
                    sql = "bas_PriceTrack_All_Send";
                    break;
                case "7": //暂估入库价格跟踪
                    sql = "bas_PriceTrack_All_Appraisal";
                    break;
                case "8": //委外加工订单价格跟踪
                    sql = "Bas_PriceTrack_Last_SubcontractOrder";
                    break;
                case "9": //委外加工发料价格跟踪
                    sql = "bas_PriceTrack_Last_Subcontract";
                    break;
                default:
                    break;
            }
            return sql;
        }


    }
}
