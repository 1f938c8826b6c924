using System;
using Ac.Model.Attr;

namespace Ac.Model.System.Excel.Entity
{
    /// <summary>
    /// 会计科目导入Dto
    /// </summary>
    [Serializable]
    public class Ac_Bas_Finance_Init_Import_Dto : ImportExportBase
    {
        /// <summary>
        /// 科目编号
        /// </summary>
        [Column("科目编号", TextAlign.Left)]
        public string UserCode { get; set; } = string.Empty;
        /// <summary>
        /// 币种名称
        /// </summary>
        [Column("币种名称", TextAlign.Left)]
        public string CidName { get; set; } = string.Empty;
        /// <summary>
        /// 年初余额
        /// </summary>
        [Column("年初余额", TextAlign.Right)]
        public string YearTotalY { get; set; } = string.Empty;
        /// <summary>
        /// 本年累计借方发生额
        /// </summary>
        [Column("本年累计借方发生额", TextAlign.Right)]
        public string YearBorrowY { get; set; } = string.Empty;
        /// <summary>
        /// 本年累计贷方发生额
        /// </summary>
        [Column("本年累计贷方发生额", TextAlign.Right)]
        public string YearLoanY { get; set; } = string.Empty;
        /// <summary>
        /// 期初余额
        /// </summary>
        [Column("期初余额", TextAlign.Right)]
        public string IniTotalY { get; set; } = string.Empty;
        /// <summary>
        /// 实际损益发生额
        /// </summary>
        [Column("实际损益发生额", TextAlign.Right)]
        public string PlTotalY { get; set; } = string.Empty;
        /// <summary>
        /// 期初数量
        /// </summary>
        [Column("期初数量", TextAlign.Right)]
        public string IniQty { get; set; } = string.Empty;

        /// <summary>
        /// 往来单位编号
        /// </summary>
        [Column("往来单位编号", TextAlign.Left)]
        public string Bfullname { get; set; } = string.Empty;

        /// <summary>
        /// 职员编号
        /// </summary>
        [Column("职员编号", TextAlign.Left)]
        public string Efullname { get; set; } = string.Empty;

        /// <summary>
        /// 部门编号
        /// </summary>
        [Column("部门编号", TextAlign.Left)]
        public string Dfullname { get; set; } = string.Empty;

        /// <summary>
        /// 商品编号
        /// </summary>
        [Column("商品编号", TextAlign.Left)]
        public string Pfullname { get; set; } = string.Empty;

    }

}
