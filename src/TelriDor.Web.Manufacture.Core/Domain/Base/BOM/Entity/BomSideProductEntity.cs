namespace TelriDor.Web.Manufacture.Core.Domain.Base.BOM.Entity
{
    /// <summary>
    /// 基础业务层_基础管理_BOM表_附属产品
    /// </summary>
    public class BomSideProductEntity : BomSideProductDefine
    {
        /// <summary>
        /// Row position used only for passing values between the grid and the server. ShowOrder is
        /// the stored row order for side product lines.
        /// </summary>
        public int __RowIndex { get; set; }

        /// <summary>
        /// 自动ID
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// BomID
        /// </summary>
        public int BomId { get; set; }

        /// <summary>
        /// 半机品编码
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 占比比率
        /// </summary>
        public decimal ShareRate { get; set; }

        /// <summary>
        /// 行序
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
    /// <summary>
    /// 基础业务层_基础管理_BOM表_附属产品自定义字段
    /// </summary>
    public class BomSideProductDefine
    {
        /// <summary>
        /// 自定义变量1
        /// </summary>
        public string SideProductUd1 { get; set; }

        /// <summary>
        /// 自定义变量2
        /// </summary>
        public string SideProductUd2 { get; set; }

        /// <summary>
        /// 自定义变量3
        /// </summary>
        public string SideProductUd3 { get; set; }

        /// <summary>
        /// 自定义变量4
        /// </summary>
        public string SideProductUd4 { get; set; }

        /// <summary>
        /// 自定义变量5
        /// </summary>
        public string SideProductUd5 { get; set; }

        /// <summary>
        /// 自定义变量6
        /// </summary>
        public string SideProductUd6 { get; set; }

        /// <summary>
        /// 自定义变量7
        /// </summary>
        public string SideProductUd7 { get; set; }

        /// <summary>
        /// 自定义变量8
        /// </summary>
        public string SideProductUd8 { get; set; }

        /// <summary>
        /// 自定义变量9
        /// </summary>
        public string SideProductUd9 { get; set; }

        /// <summary>
        /// 自定义变量10
        /// </summary>
        public string SideProductUd10 { get; set; }

        /// <summary>
        /// 自定义变量11
        /// </summary>
        public string SideProductUd11 { get; set; }

        /// <summary>
        /// 自定义变量12
        /// </summary>
        public string SideProductUd12 { get; set; }

        /// <summary>
        /// 自定义变量13
        /// </summary>
        public string SideProductUd13 { get; set; }

        /// <summary>
        /// 自定义变量14
        /// </summary>
        public string SideProductUd14 { get; set; }

        /// <summary>
        /// 自定义变量15
        /// </summary>
        public string SideProductUd15 { get; set; }

        /// <summary>
        /// 自定义变量16
        /// </summary>
        public decimal? SideProductUd16 { get; set; }

        /// <summary>
        /// 自定义变量17
        /// </summary>
        public decimal? SideProductUd17 { get; set; }

        /// <summary>
        /// 自定义变量18
        /// </summary>
        public decimal? SideProductUd18 { get; set; }

        /// <summary>
        /// 自定义变量19
        /// </summary>
        public decimal? SideProductUd19 { get; set; }

        /// <summary>
        /// 自定义变量20
        /// </summary>
        public decimal? SideProductUd20 { get; set; }

        /// <summary>
        /// 自定义变量21
        /// </summary>
        public decimal? SideProductUd21 { get; set; }

        /// <summary>
        /// 自定义变量22
        /// </summary>
        public decimal? SideProductUd22 { get; set; }

        /// <summary>
        /// 自定义变量23
        /// </summary>
        public decimal? SideProductUd23 { get; set; }

        /// <summary>
        /// 自定义变量24
        /// </summary>
        public decimal? SideProductUd24 { get; set; }

        /// <summary>
        /// 自定义变量25
        /// </summary>
        public decimal? SideProductUd25 { get; set; }
    }
}
