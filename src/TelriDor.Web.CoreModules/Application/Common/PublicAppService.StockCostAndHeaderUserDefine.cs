/*
 * Part of the shared public service. It reads stock cost prices, price-rule prices, a stock's
 * default cargo location, a stock's negative-stock flag and a product's useful-life days, and it
 * deletes Bill_SES rows. Each public method opens its own connection from _dbConnectionFacotry
 * inside a using block, so no connection or state is shared between calls. The private
 * NewBillGetHeaderUserDefine compares a new bill header with an earlier one. For each related
 * reference that is unchanged it copies the header's user-defined display fields, and otherwise it
 * hands the header to QueryBillUserDefineDataProvider for recomputation. CheckBillTypeModel sorts
 * numeric bill types into three category strings.
 */
using Galbenia.Dependency;
using Galbenia.Extensions;
using Galbenia.Web.Script;
using System;
using System.Data;
using System.Linq;
using TelriDor.DbConnection;
using Galbenia.Core;
using Galbenia;
using TelriDor.Web.BillPublicService.DTO;
using TelriDor.Web.Models;
using TelriDor.Web.CoreModules.Application.Common.Dtos;
using TelriDor.Web.CoreModules.Application.DTO;
using TelriDor.Web.CoreModules.Application.BusinessForm.BillAuditDb;
using TelriDor.Web.Caches;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.Config;

namespace TelriDor.Web.CoreModules.Application.Common
{
    /// <summary>
    /// 公共服务
    /// </summary>
    public partial class PublicAppService: IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取库存单价根据商品ID，仓位ID，允许小数点的位数
        /// </summary>
        /// <param name="pid">商品ID</param>
        /// <param name="kid">仓位ID</param>
        /// <param name="PriceDot">允许小数点的位数</param>
        /// <returns>库存单价</returns>
        public decimal GetStockCostPrice(int pid, int kid,int PriceDot)
        {
            // The connection lives only for this one scalar query and is disposed when the method
            // returns.
            using (var db = _dbConnectionFacotry.Create())
            {
                // Costing is done by the database function F_GetStockCostPrice; PriceDot is passed
                // through so the function can apply the decimal places.
                var sql = "SELECT dbo.F_GetStockCostPrice(@pid,@kid,@PriceDot) AS price";
                var price = db.Query(sql, new { pid = pid, kid = kid, PriceDot = PriceDot }).FirstOrDefault();
                // -1 is returned when there is no row or the function yields NULL, so callers can
                // tell "no cost available" apart from a real cost of 0.
                if (price == null || price.price == null) return -1;
                return Convert.ToDecimal(price.price);
            }
        }
        /// <summary>
        /// 根据价格方案计算单价并返回价格行
        /// </summary>
        /// <param name="obj">价格参数：商品id、单据类型、商品单位、单位转换率、供应商id、客户id、仓位id、员工id、卡类型、往来单位组</param>
        /// <returns>最优惠价格对应的单价行</returns>
        public IHashObject GetRowPriceFormPriceRule(IHashObject obj)
        {

            // Each key is read from the hash object as is. Whatever the caller leaves out is
            // whatever the IHashObject indexer yields for a missing key.
            using (var db = _dbConnectionFacotry.Create())
            {
                // The thirteen parameters map one-to-one onto the inputs of the
                // Web_GetPriceByPriceRuleID stored procedure. They are matched by name, so the
                // order of the Add calls does not matter.
                var param = new SqlDbParameters();
                param.Add("@pid", obj["pid"]);
                param.Add("@iscombined", obj["iscombined"]);
                param.Add("@freeid", obj["freeid"]);
                param.Add("@unitrate", obj["unitrate"]);
                param.Add("@unitid", obj["unitid"]);
                param.Add("@sid", obj["sid"]);
                param.Add("@cid", obj["cid"]);
                param.Add("@kid", obj["kid"]);
                param.Add("@eid", obj["eid"]);
                param.Add("@vipcardtypeid", obj["vipcardtypeid"]);
                param.Add("@dealbid", obj["dealbid"]);
                param.Add("@bid", obj["bid"]);
                param.Add("@billtype", obj["billtype"]);
                // Only the first row of the procedure's result is used. Any further rows are
                // dropped.
                var price = db.Query("Web_GetPriceByPriceRuleID", param, commandType: CommandType.StoredProcedure).FirstOrDefault();
                // The branch returns the first row when there is one and null when the procedure
                // returned no rows.
                if (price != null)
                {
                    return price;
                }
                else
                {
                    return null;
                }

               
            }

            

        }

        /// <summary>
        /// Bill types are matched by their integer value against three fixed lists. The lists share
        /// no values, so checking them in order gives at most one match.
        /// </summary>
        private string CheckBillTypeModel(BillType billType)
        {
            //1检验单据类型-采购，采购订单、采购退货，验货单
            if (new int[] {
                34, 161, 6, 144, 145, 146, 147, 185,
                204, 301, 126, 163, 400, 401, 404, 418 }.Contains((int)billType))
            {
                return "buy";
            }

            //3 检验单据类型 销售、销售退货
            if (new int[] {
                11, 160, 45, 140, 141, 142, 143, 305, 184, 300,
                139, 162, 215, 402, 403, 405, 313, 12, 46, 419 }.Contains((int)billType))
            {
                return "sale";
            }

            //4-2检验单据类型 仓位调拨、商品拆卸/组装
            if (new int[] {
                17, 21, 187, 188, 202, 201, 9, 306, 14, 16, 420 }.Contains((int)billType))
            {
                return "stock";
            }
            // A bill type that is in none of the lists gets an empty string, not an exception.
            return string.Empty;
             
        }

        /// <summary>
        /// 新增单据头取不同表的自定义属性
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="oldBillHeader"></param>
        /// <param name="newBillHeader"></param>
        private void NewBillGetHeaderUserDefine(BillType billType, BillHeaderDto oldBillHeader, BillHeaderDto newBillHeader)
        {
            //获取相关表
            QueryRelativeBaseInfoProvider provider = new QueryRelativeBaseInfoProvider();
             // The provider's result is not used here. Only configModuleID decides whether the
             // method goes on, and its value is later copied into the query.
             var queryRelativeBaseInfo = provider.GetRelativeBaseInfoByBillType(billType, out int configModuleID);

            //没有设置相关表的业务不进行查询
            if (configModuleID == 0) return;

            // When the header has no department, handler, trading unit, logistics unit or
            // warehouse ID set, there is nothing to look up. BID is nullable, so both null and 0
            // count as "not set".
            if ((newBillHeader.DID == 0 && newBillHeader.EID == 0 && newBillHeader.DealBID == 0)
                && (newBillHeader.BID == null || newBillHeader.BID == 0) && newBillHeader.KID == 0 && newBillHeader.KOutID == 0 && newBillHeader.KInID == 0
                ) return;

            //是否重算
            bool reCalculate = false;

            //组装参数
            QueryRelativeBaseInfoDto queryDto = new QueryRelativeBaseInfoDto();
            // With no earlier header there is nothing to copy, so every display field has to be
            // recomputed.
            if (oldBillHeader == null)
            {
                reCalculate = true;
            }
            else
            {
                //往来单位
                if (newBillHeader.DealBID > 0)
                {
                    // An unchanged trading unit keeps fields Ud39–Ud42 from the old header, and a
                    // changed one forces recomputation. When DealBID is 0, this group neither
                    // copies nor sets the flag.
                    if (newBillHeader.DealBID == oldBillHeader.DealBID)
                    {
                        newBillHeader.BillDisplay_Ud39 = oldBillHeader.BillDisplay_Ud39;
                        newBillHeader.BillDisplay_Ud40 = oldBillHeader.BillDisplay_Ud40;
                        newBillHeader.BillDisplay_Ud41 = oldBillHeader.BillDisplay_Ud41;
                        newBillHeader.BillDisplay_Ud42 = oldBillHeader.BillDisplay_Ud42;
                    }
                    else
                    {
                        reCalculate = true;
                    }
                }

                //物流
                if (newBillHeader.BID != null && newBillHeader.BID > 0)
                {
                    // Logistics works the same way with Ud43–Ud45. It compares the nullable BID,
                    // and a null BID skips the group.
                    if (newBillHeader.BID == oldBillHeader.BID)
                    {
                        newBillHeader.BillDisplay_Ud43 = oldBillHeader.BillDisplay_Ud43;
                        newBillHeader.BillDisplay_Ud44 = oldBillHeader.BillDisplay_Ud44;
                        newBillHeader.BillDisplay_Ud45 = oldBillHeader.BillDisplay_Ud45;
                    }
                    else
                    {
                        reCalculate = true;
                    }
                }

                //经手人
                if (newBillHeader.EID > 0)
               {
                    // An unchanged handler (EID) keeps Ud33–Ud35.
                    if (newBillHeader.EID == oldBillHeader.EID)
                    {
                        // 保留原始值
                        newBillHeader.BillDisplay_Ud33 = oldBillHeader.BillDisplay_Ud33;
                        newBillHeader.BillDisplay_Ud34 = oldBillHeader.BillDisplay_Ud34;
                        newBillHeader.BillDisplay_Ud35 = oldBillHeader.BillDisplay_Ud35;
                    }
                    else
                    {
                        // 重新计算
                        reCalculate = true;
                    }
                }
                //部门
                if (newBillHeader.DID > 0)
                {
                    // An unchanged department (DID) keeps Ud36–Ud38.
                    if (newBillHeader.DID == oldBillHeader.DID)
                    {
                        // 保留原始值
                        newBillHeader.BillDisplay_Ud36 = oldBillHeader.BillDisplay_Ud36;
                        newBillHeader.BillDisplay_Ud37 = oldBillHeader.BillDisplay_Ud37;
                        newBillHeader.BillDisplay_Ud38 = oldBillHeader.BillDisplay_Ud38;
                    }
                    else
                    {
                        // 重新计算
                        reCalculate = true;
                    }
                }

                //仓库
                int[] whBillTypes = new int[] { 57, 183, 300, 301, 306 };
                //入库仓库
                int[] inKBillTypes = new int[] { 14, 34, 45, 160, 201, 215 };
                //出库仓库
                int[] outKBillTypes = new int[] { 6, 9, 11, 17, 21, 161, 202, 305 };

                // The bill type decides which warehouse ID is compared: KID, KInID or KOutID. All
                // three write to the same fields, Ud46–Ud48. The three arrays share no values, so
                // at most one branch runs. A bill type in none of them neither copies nor triggers
                // a recompute for warehouses.
                if (Array.IndexOf(whBillTypes, (int)billType) > -1)
                {
                    if (newBillHeader.KID > 0)
                    {
                        if (newBillHeader.KID == oldBillHeader.KID)
                        {
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            reCalculate = true;
                        }
                    }
                }
                if (Array.IndexOf(inKBillTypes, (int)billType) > -1)
                {
                    if (newBillHeader.KInID > 0)
                    {
                        if (newBillHeader.KInID == oldBillHeader.KInID)
                        {
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            reCalculate = true;
                        }
                    }
                }
                if (Array.IndexOf(outKBillTypes, (int)billType) > -1)
                {
                    if (newBillHeader.KOutID > 0)
                    {
                        if (newBillHeader.KOutID == oldBillHeader.KOutID)
                        {
                            newBillHeader.BillDisplay_Ud46 = oldBillHeader.BillDisplay_Ud46;
                            newBillHeader.BillDisplay_Ud47 = oldBillHeader.BillDisplay_Ud47;
                            newBillHeader.BillDisplay_Ud48 = oldBillHeader.BillDisplay_Ud48;
                        }
                        else
                        {
                            reCalculate = true;
                        }
                    }
                }
            }
            
            // The BillMemoryBtype setting forces the provider call even when every compared ID
            // matches. In that case the fields just copied from the old header are passed on with
            // the rest of newBillHeader.
            if (reCalculate || UserConfigSetting.BillMemoryBtype)
            {
                // A null BID is sent as 0.
                queryDto.BId = newBillHeader.BID ?? 0;
                queryDto.BillnumberId = newBillHeader.BillNumberId;
                queryDto.BillType = newBillHeader.BillType;
                queryDto.ConfigModuleID = configModuleID;
                queryDto.DealBId = newBillHeader.DealBID;
                queryDto.DetailPart = 0;
                queryDto.DId = newBillHeader.DID;
                queryDto.EId = newBillHeader.EID;
                // The first positive ID wins, in the order KID, KOutID, KInID. For example, KID=0,
                // KOutID=5 and KInID=8 give KId=5. If none is positive, KId is 0.
                queryDto.KId = newBillHeader.KID > 0 ? newBillHeader.KID: newBillHeader.KOutID > 0 ? newBillHeader.KOutID: newBillHeader.KInID >0 ? newBillHeader.KInID:0;

                QueryBillUserDefineDataProvider userDefinedAssist = new QueryBillUserDefineDataProvider();
                // The provider gets both the query and the header object itself, so it can write
                // the recomputed values straight onto newBillHeader.
                userDefinedAssist.SetUserDefineIndexRelativeBaseInfo(queryDto, newBillHeader);
            }
        }

        /// <summary>
        /// 获取指定仓位及其默认货位
        /// </summary>
        /// <param name="kid">仓位ID</param>
        /// <returns>仓位及默认货位</returns>
        public CargoStockDto GetStockAndDefaultCargo(int kid)
        {
            // The INNER JOIN keeps only cargo rows flagged IsDefault = 1. A stock with no default
            // cargo gives no row, and the method returns null. If there are several defaults, TOP
            // 1 without an ORDER BY returns any one of them.
            var sql = @"SELECT TOP 1 k.KID
		                        ,k.FullName as kfullname
		                        ,c.CargoID
		                        ,c.FullName as CargoFullName
                                FROM Bas_Stock k
                                 INNER JOIN Bas_CargoType c ON k.KID = c.KID AND c.IsDefault = 1
                            WHERE k.KID = @kid;";

            using (var db = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@kid", kid);
                return db.Query<CargoStockDto>(sql, param).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取指定仓位的可负库存
        /// </summary>
        /// <param name="kid">仓位ID</param>
        /// <returns>是否允许负库存</returns>
        public bool GetStockAllowNegativeStock(int kid)
        {
            // This reads one column for one stock ID and returns no extra columns.
            var sql = @"SELECT  k.AllowNegativeStock
                                FROM Bas_Stock k                                 
                            WHERE k.KID = @kid;";

            using (var db = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@kid", kid);
                // When no Bas_Stock row matches kid, FirstOrDefault gives false for bool, so an
                // unknown stock reads as "negative stock not allowed".
                return db.Query<bool>(sql, param).FirstOrDefault();
            }
        }
        /// <summary>
        /// 根据单据ID删除Bill_SES记录
        /// </summary>
        /// <param name="billguid">单据ID</param>
        /// <returns>删除结果</returns>
        public int deletePrintBill(int billguid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@billguid", billguid);
                // Execute returns the number of rows deleted, not an ID. The result is 0 when no
                // Bill_SES row has this billguid and can be more than 1 if several do.
                var id = db.Execute("delete from  Bill_SES WHERE billguid=@billguid", param);
                return id;
            }
        }
        /// <summary>
        /// 根据id获取商品的保质期
        /// </summary>
        /// <param name="pid">商品id</param>
        /// <returns>商品的保质期</returns>
        public int GetPtypeUsefullifeday(int pid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                var param = new SqlDbParameters();
                param.Add("@pid", pid);
                // Only the first row is read. With no matching product, obj is null and the method
                // falls through to return 0.
                var obj = db.SelectFirstRow("SELECT UsefulLifeDay FROM Bas_PType WHERE PID=@PID", param);
                // GetValue returns the column as an int and falls back to 0, so a product with no
                // row and one with a zero value look the same to callers.
                if (obj != null) return obj.GetValue<int>("usefullifeday", 0);
                return 0;
            }
        }

    }
}
