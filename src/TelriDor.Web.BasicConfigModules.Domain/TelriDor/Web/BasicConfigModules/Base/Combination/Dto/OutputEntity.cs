using System.Collections.Generic;

namespace TelriDor.Web.BasicConfigModules.Base.Combination.Dto
{
    /// <summary>
    /// 组合品设置[输出]实体
    /// </summary>
    public class CombinationProductSetOutputEntity
    {
        /// <summary>
        /// 商品ID[融合视图中返回的ID还是商品ID]
        /// </summary>
        public int CombinModelID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int CombinPID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 操作员ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 操作员名称
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 员工码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 组合品计量单位名称
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 是否多码
        /// </summary>
        public bool IsMultipleEntryCode { get; set; }
        /// <summary>
        /// 组合品商品表相关ID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 组合品明细
        /// </summary>
        public List<CombinationProductSetDetailOutputEntity> Details { get; set; }
    }

    /// <summary>
    /// 组合品设置详情[输出]
    /// </summary>
    public class CombinationProductSetDetailOutputEntity
    {

        /// <summary>
        /// 列表ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品资料--商品基础资料--商品编码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 商品名称--商品资料--商品基础资料--商品名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int UID { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 组合品明细--数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 组合品明细--价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 组合品明细--金额
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 附加子项ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 附加子项
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string Standard { get; set; }
        /// <summary>
        /// 员工码
        /// </summary>
        public string EntryCode { get; set; }
        /// <summary>
        /// 多码
        /// </summary>
        public string MultEntryCode { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
