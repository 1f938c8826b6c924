using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.CoreModules.Core.Stocks.StockCheckBill.Domain;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models.Serial;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Application.Stocks.StockCheckBill.Dtos
{
    /// <summary>
    /// Lower-case keys apply, so names like kid and floatuid reach the client unchanged.
    /// </summary>
    [EntityClass(LowerCaseKey = true)]
    [CreateMapFrom(typeof(StockCheckBillDetailOutputEntity))]
    public class StockCheckBillDetailOutput : BillBase_DetailsModel, IBillSerialEntityAgreeOn, IBillDetailsIDAgreeOn
    {
        /// <summary>
        /// 商品方式：内部使用，检查商品存在性
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 换算率
        /// </summary>
        public decimal munitrate { get; set; }

        /// <summary>
        /// 使用兼容品号
        /// </summary>
        public int ifusegoodsnum { get; set; }

        /// <summary>
        /// 成本法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 主数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 0未删除 1已删除
        /// </summary>
        public int Deleted { get; set; }

        /// <summary>
        /// Quantity in the main unit; see munitrate for the conversion.
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 原始辅数量
        /// </summary>
        public decimal FloatQty { get; set; }

        public string GoodsNumber { get; set; }

        public string ProduceDate { get; set; }

        public string ValidDate { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal GoodsCostPrice { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public int GoodsCostOrder { get; set; }

        /// <summary>
        /// 帐面数量
        /// </summary>
        public decimal StockQty { get; set; }

        /// <summary>
        /// 帐面数量（主数量）
        /// </summary>
        public decimal StockMQty { get; set; }

        /// <summary>
        /// 红补单
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        ///  仓库标识
        /// </summary>
        public int kid { get; set; }

        /// <summary>
        /// 账面数量（辅助单位）
        /// </summary>
        public decimal StockFloatQty { get; set; }

        /// <summary>
        /// 货位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 行项目ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 1自制 2外购 3委外 
        /// </summary>
        public int ItemTypeID { get; set; }

        public BillType BillType { get; set; }

        public string Serial { get; set; }

        public int IfSerial { get; set; }

        /// <summary>
        /// Used together with IfSerial when serial columns are set on load.
        /// </summary>
        public int SerialLength { get; set; }

        /// <summary>
        /// 辅助单位系数
        /// </summary>
        public int floatuid { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 加工代码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 附加名称
        /// </summary>
        public string FullName { get; set; }

        public string MunitCode { get; set; }


        public string CargoFullname { get; set; }
        /// <summary>
        /// 计量单位名称
        /// </summary>
        public string Munit { get; set; }

        /// <summary>
        /// 辅计量单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 辅计量单位名称
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 行项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Rate of the floating unit, alongside floatuid.
        /// </summary>
        public decimal FloatUnitRate { get; set; }
        /// <summary>
        /// 商品辅单位信息
        /// </summary>
        public List<CoreModules.Core.Stocks.StockCheckBill.Domain.customassistantunits> CustoMassisTantUnits { get; set; }
    }
}
