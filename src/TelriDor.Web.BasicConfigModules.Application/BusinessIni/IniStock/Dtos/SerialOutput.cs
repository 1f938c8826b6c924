/*
 * One serial-number row with two remark fields, mapped from SerialOutputEntity; unlike the other
 * output types here, it has no lower-case-key attribute.
 */
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniStock.Domain;
using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniStock.Dtos
{
    /// <summary>
    /// 模块结果视图类
    /// </summary>
    [CreateMapFrom(typeof(SerialOutputEntity))]
    public class SerialOutput
    {
        public int IniGoodsStockQTY_ID { get; set; }
        public string Serial { get; set; }
        public string Remarks1 { get; set; }
        public string Remarks2 { get; set; }
    }
}
