using TelriDor;
using TelriDor.Web.Models;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadePQSend
{
    /// <summary>
    /// SelfMadePQSendBillDetail Dto 
    /// </summary>
    public class SelfMadePQSendBillDetail_SaveDto
    {
        /// <summary>
        /// 展示序号
        /// </summary>
        public int __RowIndex { get; set; }
                
        /// <summary>
        /// BillNumberId
        /// </summary>
        public long BillNumberId { get; set; }
        
        /// <summary>
        /// BillType
        /// </summary>
        public BillType BillType { get; set; }
                
        /// <summary>
        /// ID
        /// </summary>
        public long ID { get; set; }
        
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        
        /// <summary>
        /// 自制品ID
        /// </summary>
        public int PID { get; set; }
        
        /// <summary>
        /// 自制品名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 自制品编号
        /// </summary>
        public string UserCode { get; set; }
                
        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        
        /// <summary>
        /// 自制品类型
        /// </summary>
        public int PQType { get; set; }
        
        /// <summary>
        /// 自制品配置比例
        /// </summary>
        public decimal PQRatio { get; set; }

        /// <summary>
        /// 巡检产品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 生产批号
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
        /// 换算单位ID
        /// </summary> 
        public int FloatUID { get; set; }

        /// <summary>
        /// 换算系数（计算单位转换为基本单位）
        /// </summary> 
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 颜色 
        /// </summary> 
        public string FloatUnitMsg { get; set; } = "";
        
        /// <summary>
        /// 辅数量
        /// </summary> 
        public decimal FloatQty { get; set; }

        /// <summary>  
        /// 草稿箱数据  
        /// </summary>  
        public bool Draft { get; set; }

        /// <summary>
        /// 下推来源单据BillNumberID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 下推单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 下推单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 下推单据编码
        /// </summary>
        public string FromBillCode { get; set; }

        /// <summary>
        /// 生产任务单BillNumberID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 生产任务单单据编码
        /// </summary>
        public string TaskBillCode { get; set; }
        
        /// <summary>
        /// 生产任务单码ID
        /// </summary>
        public int TaskBillID { get; set; }

        /// <summary>
        /// 生产任务单类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 序号ID
        /// </summary>
        public int ShowOrder { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; } = ""; 

        /// <summary>
        /// 任务单生成送检单时带过来的栏位；GenerateType 是生成方式
        /// </summary>
        public int STID { get; set; }
        public int SID { get; set; }
        public int WSID { get; set; }
        public int WHID { get; set; }
        public int? TaskRebackWHID { get; set; }
        public int GenerateType { get; set; }

     
    }
}
