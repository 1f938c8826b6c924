using System;
namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity
{
    /// <summary>
    /// 基础业务层_基础管理_BOM表_明细表
    /// </summary>
    public class BomDetailEntity : DetailDefine
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// BomID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 材料BOMID
        /// </summary>
        public int PIdBomId { get; set; }

        /// <summary>
        /// 材料编码
        /// </summary>
        public int PId { get; set; }

        /// <summary>
        /// 材料名称规格
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 车间工序编码
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 工序
        /// </summary>
        public string ProcedureFullName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 损失率
        /// </summary>
        public decimal LossRate { get; set; }

        /// <summary>
        /// 应领量
        /// </summary>
        public decimal RequireQty { get; set; }

        /// <summary>
        /// 上级ID
        /// </summary>
        public int ParPId { get; set; }

        /// <summary>
        /// 行序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = "";

        #region --用于传值--
        /// <summary>
        /// Row position for passing values between the grid and the server, kept apart from the
        /// stored fields in its own region. ShowOrder, not this value, is the field labelled as the
        /// row order.
        /// </summary>
        public int __RowIndex { get; set; }
        #endregion
    }

    /// <summary>
    /// 基础明细对象，用于Bom更改由于增加属性而产生库构造问题
    /// </summary>
    public class DetailDefine
    {
        /// <summary>
        /// 自定义变量1
        /// </summary>
        public string DetailUd1 { get; set; }

        /// <summary>
        /// 自定义变量2
        /// </summary>
        public string DetailUd2 { get; set; }

        /// <summary>
        /// 自定义变量3
        /// </summary>
        public string DetailUd3 { get; set; }

        /// <summary>
        /// 自定义变量4
        /// </summary>
        public string DetailUd4 { get; set; }

        /// <summary>
        /// 自定义变量5
        /// </summary>
        public string DetailUd5 { get; set; }

        /// <summary>
        /// 自定义变量6
        /// </summary>
        public string DetailUd6 { get; set; }

        /// <summary>
        /// 自定义变量7
        /// </summary>
        public string DetailUd7 { get; set; }

        /// <summary>
        /// 自定义变量8
        /// </summary>
        public string DetailUd8 { get; set; }

        /// <summary>
        /// 自定义变量9
        /// </summary>
        public string DetailUd9 { get; set; }

        /// <summary>
        /// 自定义变量10
        /// </summary>
        public string DetailUd10 { get; set; }

        /// <summary>
        /// 自定义变量11
        /// </summary>
        public string DetailUd11 { get; set; }

        /// <summary>
        /// 自定义变量12
        /// </summary>
        public string DetailUd12 { get; set; }

        /// <summary>
        /// 自定义变量13
        /// </summary>
        public string DetailUd13 { get; set; }

        /// <summary>
        /// 自定义变量14
        /// </summary>
        public string DetailUd14 { get; set; }

        /// <summary>
        /// 自定义变量15
        /// </summary>
        public string DetailUd15 { get; set; }

        /// <summary>
        /// 自定义变量16
        /// </summary>
        public decimal? DetailUd16 { get; set; }

        /// <summary>
        /// 自定义变量17
        /// </summary>
        public decimal? DetailUd17 { get; set; }

        /// <summary>
        /// 自定义变量18
        /// </summary>
        public decimal? DetailUd18 { get; set; }

        /// <summary>
        /// 自定义变量19
        /// </summary>
        public decimal? DetailUd19 { get; set; }

        /// <summary>
        /// 自定义变量20
        /// </summary>
        public decimal? DetailUd20 { get; set; }

        /// <summary>
        /// 自定义变量21
        /// </summary>
        public decimal? DetailUd21 { get; set; }

        /// <summary>
        /// 自定义变量22
        /// </summary>
        public decimal? DetailUd22 { get; set; }

        /// <summary>
        /// 自定义变量23
        /// </summary>
        public decimal? DetailUd23 { get; set; }

        /// <summary>
        /// 自定义变量24
        /// </summary>
        public decimal? DetailUd24 { get; set; }

        /// <summary>
        /// 自定义变量25
        /// </summary>
        public decimal? DetailUd25 { get; set; }
    }
    /// <summary>
    /// BOM明细区间档表
    /// </summary>
    public class DetailRange
    {
        /// <summary>
        /// BomID
        /// </summary>
        public int BomId { get; set; }
        /// <summary>
        /// BOM明细表ID
        /// </summary>
        public long DetailId { get; set; }
        /// <summary>
        /// 数量min
        /// </summary>
        public Nullable<decimal> RangeMin { get; set; }
        /// <summary>
        /// 数量max
        /// </summary>
        public Nullable<decimal> RangeMax { get; set; }
        /// <summary>
        /// 损耗率文本
        /// </summary>
        public string LossRateStr { get; set; }
        /// <summary>
        /// 损耗率%(浮点8)
        /// </summary>
        public Nullable<decimal> LossRate { get; set; }
        /// <summary>
        /// 行序
        /// </summary>
        public int ShowOrder { get; set; }
    }
}
