using Galbenia.AutoMappers;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos
{
    /// <summary>
    /// 工作中心子表实体类
    /// </summary>
    [CreateMapTo(typeof(IniWorkShopDetailEntity))]
    public class IniWorkShopDetailInput
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int __rowIndex { get; set; }
        /// <summary>
        /// 主键
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 上层id
        /// </summary>
        public int? PID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public int? WID { get; set; }

        /// <summary>
        /// Like the other ids here, these are nullable, so a field missing from the request stays
        /// null rather than becoming zero.
        /// </summary>
        public int? CargoID { get; set; }

        public string CargoFullName { get; set; }

        /// <summary>
        /// 资源id
        /// </summary>
        public int? ItemID { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 资源编号
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProduceDate { get; set; }

        /// <summary>
        /// 有效期
        /// </summary>
        public string ValidDate { get; set; }

        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal? Qty { get; set; }

        /// <summary>
        /// 未减数量
        /// </summary>
        public decimal? FloatQty { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal? CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? CostTotal { get; set; }
        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }
        /// <summary>
        /// 备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 基本数量
        /// </summary>
        public decimal? BaseQty { get; set; }

        /// <summary>
        /// Kept as text, not a flag, and passed through mapping unchanged.
        /// </summary>
        public string hasSerial { get; set; }
    }
}
