/*
 * Serializable parameters for the material grid provider in the kit-completion report. When
 * StockDoneCompute.Initialize builds it, only BomLevel and the initial product and material lists
 * are set. OperatorID, ComputeMode and IsFirst keep their defaults there: 0, 0 (no kit
 * computation, per its own comment) and null.
 */
using TelriDor.Web.Core.Pages;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    /// <summary>
    /// 库存配套计算查询物料数据参数
    /// </summary>
    [Serializable]
    public class StockDoneComputeMaterialParam : DiyConditionPageBasePamras
    {
  

        public int OperatorID { get; set; }

        /// <summary>
        /// 完成品Table初始值
        /// </summary>
        public List<StockDoneProduct> StockDoneProduct { get; set; }

        /// <summary>
        /// 计算展开层数，默认为1层，即只取产品的直接下级
        /// </summary>
        public int BomLevel { get; set; }

        /// <summary>
        /// 物料Table初始值
        /// </summary>
        public List<StockDoneMaterial> StockDoneMaterial { get; set; }

        /// <summary>
        /// 配套计划算方式结果表，0代表不计算配套，1代表在途配套，2代表在库配套，3代表在途+在库配套。  
        /// </summary>
        public int ComputeMode { get; set; }

        /// <summary>
        /// 是否是第一次查询
        /// </summary>
        public bool? IsFirst { get; set; }
    }
    
}
