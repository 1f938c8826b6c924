using Galbenia.AutoMappers;
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.BusinessIni.IniWorkShop.Domain;
using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Application.BusinessIni.IniWorkShop.Dtos
{
    //获取输出实体的属性并映射 结果转小写
    /// <summary>
    /// 工作中心查询输出型实体类
    /// </summary>
    [CreateMapFrom(typeof(IniWorkShopOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniWorkShopOutput
    {
        /// <summary>
        /// Unlike the input, these are not nullable, so a missing value reaches the client as 0
        /// rather than null.
        /// </summary>
        public int PID { get; set; }
        public int WID { get; set; }
        public decimal Qty { get; set; }
        public decimal FloatQty { get; set; }
        public decimal CostPrice { get; set; }
        public decimal CostTotal { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 产品编号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 产地
        /// </summary>
        public string ProducingArea { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string PtypeUnits { get; set; }
        /// <summary>
        /// 保质期天数
        /// </summary>
        public int UsefulLifeDay { get; set; }
        /// <summary>
        /// 明细列表
        /// </summary>
        public List<IniWorkShopDetailOutput> PublicEntity { get; set; }
        /// <summary>
        /// 序列号列表
        /// </summary>
        public List<SerialOutput> SerialOutputEntity { get; set; }
    }

    /// <summary>
    /// 工作中心查询输出型子表实体类
    /// </summary>
    [CreateMapFrom(typeof(IniWorkShopDetailOutputEntity))]
    [EntityClass(LowerCaseKey = true)]
    public class IniWorkShopDetailOutput
    {/// <summary>
    /// 主键
    /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 上层id
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 部门id
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 资源id
        /// </summary>
        public int ItemID { get; set; }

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
        public decimal Qty { get; set; }

        /// <summary>
        /// 未减数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 成本单价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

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
        public decimal BaseQty { get; set; }
        /// <summary>
        /// Kept as text, matching the detail input's hasSerial; the output form is written with a
        /// capital H.
        /// </summary>
        public string HasSerial { get; set; }
    }
    /// <summary>
    /// 序列号实体类
    /// </summary>
    [CreateMapFrom(typeof(SerialOutputEntity))]
    public class SerialOutput
    {/// <summary>
    /// 序列号主键
    /// </summary>
        public int IniGoodsStockQTY_ID { get; set; }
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
    }
}
