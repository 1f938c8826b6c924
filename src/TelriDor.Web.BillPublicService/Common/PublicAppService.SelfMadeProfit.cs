using System;
using System.Collections.Generic;
using System.Linq;
using Galbenia.Web.Script;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.BillPublicService.UserDefine;
using TelriDor.Web.BillPublicService.UserDefine.Dto;
using TelriDor.Web.Config;
using TelriDor.Web.Models;

namespace TelriDor.Web.BillPublicService.Common
{
    /// <summary>
    /// What the self-made profit estimate (its page, app and domain services) asks of the bill
    /// public service
    /// </summary>
    public partial class PublicAppService
    {
        /// <summary>
        /// The estimate's cost price of each product and unit: the first price, in the order the
        /// cost price settings list them (Bill_SelfMadeProfit_CostPriceConfig by ShowOrder, the
        /// SelfMadeProfitCostPriceConfig page), that the product has above zero, with that price's
        /// name as its source. The four current averages are the stock functions the cost lookups
        /// beside this one call, over the setting's warehouses (KIDs), workshops (WIDs) or
        /// subcontractors (SubcontractBIDs), all of them when it names none; the others are the
        /// unit's price columns (Bas_PType_Price; 最近进价 is its RecAmgSTypeBuyPrice). The project
        /// shows no source for 指定供货商最近进价 and 月结存成本均价, so they price nothing. A product
        /// no price is found for is left out of the result.
        /// </summary>
        public List<PtypeCostPriceDto> GetProfitCostPrice(List<PtypeCostPriceDto> dto)
        {
            var result = new List<PtypeCostPriceDto>();
            if (dto == null || dto.Count == 0) return result;
            var priceDot = DigitConfigSetting.GetRountDigit(DigitType.Price);
            using (var db = _dbConnectionFacotry.Create())
            {
                var config = db.Select("SELECT PriceCode, PriceName, KIDs, WIDs, SubcontractBIDs FROM Bill_SelfMadeProfit_CostPriceConfig ORDER BY ShowOrder");
                foreach (var item in dto.GroupBy(a => new { a.PID, a.UID }).Select(a => a.First()))
                {
                    foreach (IHashObject price in config)
                    {
                        var costPrice = ProfitCostPrice(db, price, item.PID, item.UID, priceDot);
                        if (costPrice > 0)
                        {
                            result.Add(new PtypeCostPriceDto { PID = item.PID, UID = item.UID, CostPrice = costPrice, PriceSource = price.GetValue("pricename", "") });
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// One configured price of a product and unit; null where it has none
        /// </summary>
        private static decimal? ProfitCostPrice(IDbContext db, IHashObject price, int pid, int uid, int priceDot)
        {
            string function, ids;
            switch (price.GetValue("pricecode", "").ToLower())
            {
                case "goodscostprice": function = "dbo.F_GetCostingPrice(@pid,@id,1)"; ids = price.GetValue("kids", ""); break;
                case "stockcostprice": function = "dbo.F_GetStockCostPrice(@pid,@id,@dot)"; ids = price.GetValue("kids", ""); break;
                case "workshopcostprice": function = "dbo.F_GetWorkShopStockCostPrice(@pid,@id,@dot)"; ids = price.GetValue("wids", ""); break;
                case "subcontractcostprice": function = "dbo.F_GetSubcontractStockCostPrice(@pid,@id,@dot)"; ids = price.GetValue("subcontractbids", ""); break;
                case "recprice": return ProfitUnitPrice(db, "RecAmgSTypeBuyPrice", pid, uid);
                case "refercostprice":
                case "prebuyprice1":
                case "prebuyprice2":
                case "prebuyprice3":
                case "prebuyprice4":
                case "prebuyprice5": return ProfitUnitPrice(db, price.GetValue("pricecode", ""), pid, uid);
                default: return null;
            }
            var idList = (ids ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).DefaultIfEmpty(0);
            foreach (var id in idList)
            {
                var row = db.SelectFirstRow("SELECT " + function + " AS price", new { pid, id, dot = priceDot });
                var value = row?.GetValue<decimal?>("price", null);
                if (value > 0) return value;
            }
            return null;
        }

        /// <summary>
        /// A price column of the unit's prices (the column one of the fixed names above)
        /// </summary>
        private static decimal? ProfitUnitPrice(IDbContext db, string column, int pid, int uid)
        {
            var row = db.SelectFirstRow("SELECT " + column + " AS price FROM Bas_PType_Price WHERE PID = @pid AND UID = @uid", new { pid, uid });
            return row?.GetValue<decimal?>("price", null);
        }

        /// <summary>
        /// The user-defined columns of a configuration module that are in use (IsUsed) and of the
        /// given data types (a comma list of DataTypeID), as a query copies them by their column
        /// names (UserDefineColumnName)
        /// </summary>
        public IList<UserDefineColumnDto> QueryUserDefineColumnConfig(IDbContext db, int configModuleId, string dataTypeIds, int isUsed)
        {
            var p = new SqlDbParameters();
            p.Add("@ConfigModuleID", configModuleId);
            p.Add("@DataTypeIDs", dataTypeIds);
            p.Add("@IsUsed", isUsed);
            return db.Query<UserDefineColumnDto>(@"SELECT ud.UserDefineColumnName, ud.DefaultName, ud.DataLen, ud.IsUsed
                    FROM dbo.Sys_Column_UserDefine ud
                    WHERE ud.ConfigModuleID = @ConfigModuleID AND ud.IsUsed = @IsUsed AND ud.DataTypeID IN (SELECT a FROM dbo.f_split(@DataTypeIDs, ','))", p, db.Transaction).ToList();
        }

        /// <summary>
        /// Puts a user-defined row's values (BillDIY_Ud1 to Ud32) on a bill row: all of them when
        /// cover, else only those the row read has (not null), so the row keeps its other values
        /// </summary>
        public void PacketDetailUserDefine1(IBillUserDefineDetailsAgreeOn detail, UserDefineBillDetailDto userDefine, bool cover)
        {
            if (detail == null || userDefine == null) return;
            var agreeOn = typeof(IBillUserDefineAgreeOn);
            foreach (var property in agreeOn.GetInterfaces().Append(agreeOn).SelectMany(t => t.GetProperties()))
            {
                var value = typeof(UserDefineBillDetailDto).GetProperty(property.Name)?.GetValue(userDefine);
                if (value != null || cover) property.SetValue(detail, value);
            }
        }

        /// <summary>
        /// A row taken from an order carries the order's code (the row's BillCode) in its remarks,
        /// after a colon where it has remarks, as the sale order's generated purchase orders write
        /// theirs. The row is any bill row with Remarks and BillCode.
        /// </summary>
        public void SetOrderRemarks(dynamic row)
        {
            string remarks = row.Remarks;
            string billCode = row.BillCode;
            row.Remarks = string.IsNullOrWhiteSpace(remarks) ? billCode : remarks + ":" + billCode;
        }

        /// <summary>
        /// 工序 (Bas_Procedure) by its id; null when there is none
        /// </summary>
        public IHashObject GetProcedure(int procedureid)
        {
            using (var db = _dbConnectionFacotry.Create())
            {
                return db.SelectFirstRow("SELECT * FROM Bas_Procedure WHERE ProcedureID = @ProcedureID", new { ProcedureID = procedureid });
            }
        }
    }
}
