/*
 * Returns FIFO detail rows mapped from IniStockFIFO_Up_DetailOutputEntity. It has the same members
 * as IniStockFIFO_Up_DetailInput, but every member here is non-nullable, and the EntityClass
 * attribute sets LowerCaseKey to true.
 */
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// 模块结果视图类
    /// </summary>
    [CreateMapFrom(typeof(IniStockFIFO_Up_DetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniStockFIFO_Up_DetailOutput
    {
        public int ID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        public int PID { get; set; }
        public int KID { get; set; }
    }
}
