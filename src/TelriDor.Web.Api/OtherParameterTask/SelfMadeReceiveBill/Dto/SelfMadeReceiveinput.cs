using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelriDor.Web.Api.OtherParameterTask.SelfMadeReceiveBill.Dto
{
    /// <summary>
    /// 自制领料单参数
    /// </summary>
    public class SelfMadeReceiveinput
    {
        /// <summary>
        /// 单据内码
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 业务员ID
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 转入仓库
        /// </summary>
        public int KID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<SelfMadeReceiveDetailinput> details { get; set; }
    }

    /// <summary>
    /// 自制领料单明细参数
    /// </summary>
    public class SelfMadeReceiveDetailinput
    {
        /// <summary>
        /// 其他费用
        /// </summary>
        public decimal OtherFee { get; set; }
        /// <summary>
        /// 单据内码
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 生产任务明细id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }        
    }
}
