/*
 * Serializable parameters for the kit-completion report page. The whole object goes to the product
 * grid provider, and BomLevel and the two initial lists are copied from it into the material grid
 * parameters. It carries filter id strings, the BOM depth, a display filter, IsFirst, request
 * quantities and an initial BomIDS that defaults to empty rather than null.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Manufacture.Core.Domain.StockDoneComputing.Entity;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.Manufacture.Reports.SelfMadeReports.StockDoneCompute
{
    /// <summary>
    /// 库存配套计算参数
    /// </summary>
    [Serializable]
    public class StockDoneComputeParam : TelriDor.Web.Core.Pages.DiyConditionPageBasePamras
    {
        

        public int OperatorID { get; set; }

        /// <summary>
        /// These id lists are plain strings. Nothing here parses or validates them, so any
        /// splitting is left to the code that reads them.
        /// </summary>
        public string SIDS { get; set; }
        public string PIDS { get; set; }
        public string PtypeIDS { get; set; }
        public string BrandIDS { get; set; }
        public string StockTypeIDS { get; set; }
        



        /// <summary>
        /// 计算展开层数，默认为1层，即只取产品的直接下级
        /// </summary>
        public int BomLevel { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 是否是第一次查询
        /// </summary>
        public bool? IsFirst { get; set; }

        /// <summary>
        /// 请求参数
        /// </summary>
        public HashObject QtyObj { get; set; }

        /// <summary>
        /// 完成品Table初始值
        /// </summary>
        public List<StockDoneProduct> StockDoneProduct { get; set; }

        /// <summary>
        /// 物料Table初始值
        /// </summary>
        public List<StockDoneMaterial> StockDoneMaterial { get; set; }

        /// <summary>
        /// 展示哪些数据，显示全部（默认）：0（或者空白），未配套：1，已配套：2，超配套：3
        /// </summary>
        public int ShowData { get; set; }

        /// <summary>
        /// 0本计算，1返回计算
        /// </summary>
        public int RetunBomIDS { get; set; }
        /// <summary>
        /// 产品BOMIDS
        /// </summary>
        public string BomIDS { get; set; } = "";
    }
}
