using System;
using System.Collections.Generic;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill.Dto
{
    /// <summary>
    /// 自制规划接口单
    /// </summary>
    public class ApiSelfMadeReceiveinput
    {
        /// <summary>
        /// 计划单编码
        /// </summary>
        public Int64 BillNumberId { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 制单人
        /// </summary>
        public int Maker { get; set; }

        /// <summary>
        /// 默认仓库
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 单据明细数据
        /// </summary>
        public List<ApiSelfMadeReceiveDetailinput> details { get; set; }        


    }

    /// <summary>
    /// 自制规划明细
    /// </summary>
    public class ApiSelfMadeReceiveDetailinput
    {
        /// <summary>
        /// 杂项费用
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 计划单编码
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 相关行唯一标识
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 辅助单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 商品条形码
        /// </summary>
        public string GoodsNumber { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

    }
}
