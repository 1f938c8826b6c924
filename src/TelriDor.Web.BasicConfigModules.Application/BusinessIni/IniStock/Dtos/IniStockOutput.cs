/*
 * Header of an initial-stock bill, returned by IniStockAppService.LoadBill after mapping from
 * IniStockOutputEntity with lower-case keys. Beside the product's totals and descriptive fields it
 * carries four nested lists for FIFO_1 lines, FIFO_Up lines, detail lines and serial lines. Each
 * list has its own output type with its own source mapping.
 */
using System.Collections.Generic;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// 模块结果视图类
    /// </summary>
    [CreateMapFrom(typeof(IniStockOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniStockOutput
    {
        /// <summary>
        /// PID and KID are the pair LoadBill takes and the pair Save sends to Web_CheckInfo.
        /// </summary>
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public string FullName { get; set; }
        public string UserCode { get; set; }
        public string ProducingArea { get; set; }
        public string PtypeUnits { get; set; }
        /// <summary>
        /// Present on output only; the input has no matching field.
        /// </summary>
        public int UsefulLifeDay { get; set; }
        /// <summary>
        /// The lists are not initialised here, so each stays null unless the mapping fills it.
        /// </summary>
        public List<IniStockFIFO_1DetailOutput> FIFO_1_Detail { get; set; }
        public List<IniStockFIFO_Up_DetailOutput> FIFO_Up_Detail { get; set; }
        public List<IniStockDetailOutput> PublicEntity { get; set; }
        
       /// <summary>
       /// Serial lines for the stock, each linked by IniGoodsStockQTY_ID.
       /// </summary>
       public List<SerialOutput> SerialOutputEntity { get; set; }
    }
}
