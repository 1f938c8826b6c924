using Galbenia.Web.Ajax;
using Galbenia.Web.ORM;
using System;

namespace TelriDor.Web.Models.Bill.StocksModules
{
    /// <summary>
    /// Stock bill line. It adds units, warehouse and item data to the base line's user-defined
    /// slots. Qty is in the base unit, MQty in the main unit and FloatQty in the floating unit.
    /// </summary>
    public class StocksModules_DetailsBaseModel : BillBase_DetailsModel
    {
        #region Field

        /// <summary>
        /// 转换关系
        /// </summary>
        /// <example>
        /// 一箱总共装40支
        /// </example>
        public string ConversionRelationShip { get; set; }
        /// <summary>
        /// 账套编号
        /// </summary>
        public Int32 KID { get; set; }
        /// <summary>
        /// 账套名字
        /// </summary>
        public String KFullname { get; set; }
        /// <summary>
        /// 仓库单据主表ID
        /// 关联仓库(cargoid)最新单据日期
        /// </summary>
        public Int32 PID { get; set; }
        /// <summary>
        /// 存货成本计算方式 (1:先进先出,2: 个别计价,3: 移动平均,4: 月末平均)
        /// </summary>
        public Int32 CostingMethod { get; set; }
        /// <summary>
        /// 单据的仓库关联的计价方式
        /// </summary>
        public String UserCode { get; set; }

        /// <summary>
        /// 单据的仓库关联的计价方式
        /// </summary>
        public String FullName { get; set; }

        /// <summary>
        /// 捆绑描述
        /// </summary>
        public String Remarks { get; set; }

        /// <summary>
        /// 是不是基本计量单位
        /// </summary>
        public Boolean IsBaseUnitID { get; set; }

        /// <summary>
        /// 基本计量单位
        /// </summary>
        public Int32 UID { get; set; }

        /// <summary>
        /// 基本计量单位
        /// </summary>
        public String Unit { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public Decimal Qty { get; set; }

        /// <summary>
        /// 主计量单位
        /// </summary>
        public Int32 MUID { get; set; }
        /// <summary>
        /// 主数量
        /// </summary>
        public Decimal MQty { get; set; }

        /// <summary>
        /// 主单位
        /// </summary>
        public String MUnit { get; set; }

        /// <summary>
        /// 主单位
        /// </summary>
        public String MunitCode { get; set; }

        /// <summary>
        /// 主单位换算率
        /// </summary>
        public Decimal MUnitRate { get; set; }

        /// <summary>
        /// 主单位与基本单位的用述
        /// </summary>
        public String MUnitMsg { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public Int32 FloatUID { get; set; }

        /// <summary>
        /// 系数
        /// </summary>
        public Decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 计量单位描述
        /// </summary>
        public String FloatUnitMsg { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public String FloatUnit { get; set; }

        /// <summary>
        /// 计量换算率
        /// </summary>
        public Decimal FloatQty { get; set; }

        /// <summary>
        /// 仓库编号
        /// </summary>
        public Int32 CargoID { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public String CargoFullName { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public Int32 ItemID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public String ItemName { get; set; }


        /// <summary>
        /// 计量单位组
        /// </summary>
        public Int32 ItemTypeID { get; set; }
        #endregion
    }
}
