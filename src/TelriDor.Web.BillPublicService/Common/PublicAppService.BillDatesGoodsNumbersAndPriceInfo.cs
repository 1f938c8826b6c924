/*
 * Provides the lookups that bill-entry screens use: cost price, virtual stock, employee, opening
 * bill date, multi-account details, batch-number lists, currencies, unit checks and price-rule
 * order. Most public methods open their own IDbContext from _dbConnectionFacotry and dispose it
 * with a using block. GetWorkShopCostPrice and GetIniBillDate instead take the caller's context,
 * so several lookups can share one connection. The batch-number lookup reads the operator from
 * SessionManager and the expiry switch from UserConfigSetting, and it picks both its stored
 * procedure and its parameter set from the bill type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Dependency;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.DbConnection;
using TelriDor.Web.Config;
using TelriDor.Versions;
using Galbenia.Web.Script;
using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.Models;
using JalviTec.ORM;
using AutoMapper;
using TelriDor.Web.Core;
using System.Data;
using System.Data.SqlClient;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {
        /// <summary>
        /// 获取仓库成本价
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pid"></param>
        /// <param name="wid"></param>
        /// <param name="PriceDot"></param>
        /// <returns></returns>
        public decimal GetWorkShopCostPrice(IDbContext db, int pid, int wid, int PriceDot)
        {
            // Runs the scalar SQL function as a one-column select and takes the first row, or null
            // when no row comes back.
            var record = db.Query("SELECT dbo.F_GetWorkShopStockCostPrice(@pid,@wid,@PriceDot) AS price", new { pid = pid, wid = wid, PriceDot = PriceDot }).FirstOrDefault();
            // When there is no row or the price is null, the method returns 0 instead of passing
            // null to Convert.ToDecimal.
            if (record == null || record.price == null)
            {
                return 0;
            }
            return Convert.ToDecimal(record.price);
        }

        public List<PtypeStockDto> MultGoodsVirtualStockQty(List<PtypeStockDto> ptypeList)
        {
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                // One connection is reused for every item. The call's return value is discarded,
                // so the returned list only reflects what GetVirtrualStockQty sets on each item.
                // An empty list runs no queries and comes back empty.
                foreach (var item in ptypeList)
                {
                    GetVirtrualStockQty(db, item);
                }
            }
            return ptypeList;
        }

        public EmployeeDto GetEmployeeInfo(int eid)
        {
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                // Matches only employees that are not deleted and have sonnum = 0. The column
                // aliases map onto the DTO properties, and the method returns null when nothing
                // matches.
                string strSql = @"SELECT eid,usercode as eusercode,fullname as efullname FROM bas_employee WHERE deleted = 0 AND eid = @eid AND sonnum=0";
                var employeeDto = db.Query<EmployeeDto>(strSql, new { eid = eid }).FirstOrDefault();

                return employeeDto;
            }
        }
        /// <summary>
        /// 获取初始化日期
        /// </summary>
        /// <returns></returns>
        public string GetOneDayBeginData()
        {
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                IHashObject setting = new HashObject();

                // Reads the Fyear and Period settings. Each name is lower-cased as its key, so the
                // later lookup of "period" works whatever case the name is stored in. A duplicate
                // name overwrites the earlier value.
                var sql = "SELECT configname,value FROM sys_userconfig where configName IN('Fyear','Period')";
                db.Select(sql)
                    .ToList()
                    .ForEach(delegate (IHashObject item)
                    {
                        setting[item.GetValue<string>("configname").ToLower()] = item.GetValue<int>("value");
                    });
                // If no Period setting exists, period 0 is passed on.
                return GetIniBillDate(db, setting.GetValue<int>("period", 0));
            }
        }
        public string GetIniBillDate(IDbContext db, int period)
        {
            var sql = " SELECT FBegin FROM Ac_Period WHERE FPeriod = @period ";
            // A missing row becomes an empty HashObject, so the ContainsKey test below handles
            // "period not found" without a null check.
            var record = db.SelectFirstRow(sql, new { period = period }) ?? new HashObject();
            if (!record.ContainsKey("fbegin"))
            {
                // When the period is not found, the method falls back to the latest FEnd over all
                // periods. That value is returned as is, without the one-day step back used below.
                var record1 = db.SelectFirstRow("SELECT MAX(FEnd) AS fend FROM Ac_Period") ?? new HashObject();

                return record1.GetValue<string>("fend");
            }
            DateTime date = record.GetValue<DateTime>("fbegin");
            // Returns the day before the period starts. A period beginning on the first of a month
            // gives the last day of the previous month. The string uses DateTime's default culture
            // format, time part included.
            return date.AddDays(-1).ToString();
        }

        /// <summary>
        /// 获取多账户独立计价数据
        /// </summary>
        /// <returns></returns>
        public List<ATypeDetailEntity> GetMultAtype(long billnumberid, int billtype)
        {
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                MultipleAccountQueryParams queryParams = new MultipleAccountQueryParams();
                queryParams.BillnumberId = billnumberid;
                queryParams.BillType = billtype;
                // A null result from the multi-account service becomes an empty list so that
                // Count() is safe.
                var atypedetailList = multAccountAppService.GetAtypeDetails(db, queryParams) ?? new List<ATypeDetailEntity>();
                if (atypedetailList.Count() > 0)
                {
                    return atypedetailList;
                }
                // An empty result is reported as null, not an empty list, so callers must check
                // for null.
                return null;
            }
        }

        public List<GoodsNumberDto> GetGoodsNumberDataSource(GoodsNumberDto param)
        {
            // Parameters common to all three stored procedures are added first. The branch below
            // adds the ones specific to the bill type.
            SqlDbParameters dbParams = new SqlDbParameters();
            dbParams.Add("@OperatorID", SessionManager.EID);
            dbParams.Add("@PID", param.PID);
            // isgoodsnumber is always sent as 0, and cargoid below is always 0.
            dbParams.Add("@isgoodsnumber", 0);
            dbParams.Add("@billtypeid", (int)param.BillType);
            dbParams.Add("@itemid", param.ItemId);
            dbParams.Add("@iscombined", param.IsCombined);
            dbParams.Add("@SID", param.SID);
            dbParams.Add("@isall", param.IsAll);
            dbParams.Add("@filter", param.Filter);
            int billTypeId = (int)param.BillType;
            // The parameter set must match the stored procedure chosen below. 704/705/710/711 pass
            // WID, 803/804/805/808/809 pass DealBID, and all others pass the stock filters
            // KID/BID/cargoid/wxproperty.
            if (billTypeId == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_LOSS_VCHTYPE)
            {
                dbParams.Add("@WID", param.WID);
            }
            else if (billTypeId == (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE)
            {
                dbParams.Add("@DealBID", param.DealBID);
            }
            else
            {
                dbParams.Add("@KID", param.KID);
                dbParams.Add("@BID", param.BID);
                dbParams.Add("@cargoid", 0);
                dbParams.Add("@wxproperty", param.WxProperty);
            }
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                // The default procedure serves the stock-based bill types. These branches must
                // list the same bill types as the parameter branches above, or a procedure would
                // receive the wrong parameters.
                string strSql = "Web_StockGoodsNumber";
                if (billTypeId == (int)BillType.SELFMADE_MATERIALBACKBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_RECEIVEBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_STOCKCHECKBILL_VCHTYPE || billTypeId == (int)BillType.SELFMADE_LOSS_VCHTYPE)
                {
                    strSql = "Web_WtypeGoodsNumber";
                }
                else if (billTypeId == (int)BillType.SUBCONTRACT_MATERIALBACKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_RECEIVEBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_BACKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_STOCKCHECKBILL_VCHTYPE || billTypeId == (int)BillType.SUBCONTRACT_LOSS_VCHTYPE)
                {
                    strSql = "Web_BtypeGoodsNumber";
                }
                var goodsNumberLists = db.Query<GoodsNumberDto>(strSql, dbParams, null, true, null, CommandType.StoredProcedure);
                // For the listed bill types, a non-empty GoodsNumber narrows the procedure's rows
                // in memory to an exact match. Other bill types ignore GoodsNumber here.
                if ((billTypeId == (int)BillType.SALE_VCHTYPE || billTypeId == (int)BillType.StockCheck_VCHTYPE || billTypeId == (int)BillType.ALLOT_VCHTYPE || billTypeId == (int)BillType.PRICE_ALLOT_VCHTYPE || billTypeId == (int)BillType.STYPE_ALLOTOUT_VCHTYPE || billTypeId == (int)BillType.STYPE_ALLOTIN_VCHTYPE || billTypeId == (int)BillType.PACKET_VCHTYPE) && !string.IsNullOrEmpty(param.GoodsNumber))
                {
                    goodsNumberLists = goodsNumberLists.Select(row => row).Where(row => row.GoodsNumber == param.GoodsNumber);
                }
                // With exactly one row, the batch is checked for expiry. If InvalidGoodsForbidSale
                // is false and ValidDate is earlier than now, the result is null. A ValidDate that
                // DateTime.Parse cannot read throws.
                if (goodsNumberLists != null && goodsNumberLists.Count() == 1)
                {
                    if (!UserConfigSetting.InvalidGoodsForbidSale && !string.IsNullOrEmpty(goodsNumberLists.FirstOrDefault().ValidDate) && DateTime.Parse(goodsNumberLists.FirstOrDefault().ValidDate) < DateTime.Now)
                    {
                        return null;
                    }
                    return goodsNumberLists.ToList();
                }
                else if (goodsNumberLists.Count() > 1)
                {
                    // Several rows are returned without any expiry check, and zero rows give null.
                    return goodsNumberLists.ToList();
                }
                return null;
            }
        }

        /// <summary>
        /// 获取账户币别
        /// </summary>
        /// <returns></returns>
        public List<AcCurrencyDto> GetAccountCurrency()
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                // Returns only currencies that are not deleted, with the highest sysrow first.
                string strSql = @"SELECT cid,usercode,fullname,Sysrow,basistype,rate FROM ac_currency WHERE Deleted = 0 order by sysrow desc";
                var acCurrencyList = db.Query<AcCurrencyDto>(strSql, null);
                return acCurrencyList.ToList();
            }
        }


        public IHashObject CheckPtypeUnit(int pid, int uid)
        {
            using (IDbContext db = _dbConnectionFacotry.Create())
            {
                var dbParams = new SqlDbParameters();
                dbParams.Add("@pid", pid);
                dbParams.Add("@uid", uid);
                // Joins the unit's assist data with its name and code and adds its entry codes
                // from the SQL function. Only units with IsUse = 1 qualify, so a disabled or
                // unknown unit yields null.
                var record = db.SelectFirstRow(@"select pua.*,pu.FullName,pu.UserCode,dbo.F_GetAllEntrycode(@PID,@uid) AS EntryCode 
                        from Bas_PType_Unit_Assist pua inner join Bas_PType_Unit pu on pua.UId=pu.UId where PID=@pid and pu.UId=@uid and IsUse=1", dbParams);
                if (record != null)
                    return record;
                else
                    return null;
            }
        }
        /// <summary>
        /// 获取计价规则
        /// </summary>
        /// <param name="billtype"></param>
        /// <returns></returns>
        public string GetPriceInfo(int billtype)
        {
            int usetype = 1;   //1:报价单\销售发票\销售单\销售退货单(其他单别)，   2：采购发票\采购单\采购退货单(采购类型单别)
            // Bill type ids in this array switch the rule lookup to usetype 2. Any other id keeps
            // usetype 1.
            int[] purchaseypelst = { 204, 185, 34, 301, 161, 6, 144, 145, 146, 400 };
            string rulename = string.Empty;
            if (purchaseypelst.Contains(billtype))
            {
                usetype = 2;
            }
            using (var db = _dbConnectionFacotry.Create())
            {
                // Non-system rules (issys = 0) for the current product tag take priority. System
                // rules are read only when none exist.
                var list = db.Query("select DISTINCT pricetype,priorityorder from Bas_PriceRules_Config where ProductVersion=@pversion and usetype=@type and issys=0 order by priorityorder", new { pversion = VersionInfo.ProductTag.ToString(), type = usetype });
                #region
                if (list.Count() == 0)
                {
                    list = db.Query("select DISTINCT pricetype,priorityorder from Bas_PriceRules_Config where ProductVersion=@pversion and usetype=@type and issys=1 order by priorityorder", new { pversion = VersionInfo.ProductTag.ToString(), type = usetype });
                }
                #endregion
                // Joins the pricetype values with commas in priority order and then removes the
                // trailing comma. For example, rows A then B give "A," and then "A,B". With no
                // rows the result stays an empty string. DISTINCT covers pricetype together with
                // priorityorder, so one pricetype can appear twice if it has two priorities.
                if (list.Count() > 0)
                {
                    foreach (var item in list)
                    {
                        rulename += item.pricetype.ToString() + ",";
                    }
                    rulename = rulename.Remove(rulename.Length - 1);
                }
                return rulename;
            }
        }



    }
}
