using TelriDor.Web.BillPublicService.MultipleAccount;
using TelriDor.Web.CommonModules.Validation.UserParam.Dto.Entity;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Auditing;
using System;
using System.Collections.Generic;

namespace TelriDor.Web.CoreModules.Core.Stocks.LoseBill.Domain
{
    /// <summary>
    /// 报损单实体
    /// </summary>
    public class LoseBillEntity
    {
        /// <summary>
        /// 单据编号ID
        /// </summary>
        public long BillNumberId { get; set; }
        /// <summary>
        /// 业务日期
        /// <para>单据生成日期</para>
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 单据编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public BillType BillType { get; set; }
        /// <summary>
        /// 往来单位客户对方 ID
        /// </summary>
        public int BID { get; set; }
        /// <summary>
        /// 经办人 ID
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 部门 ID
        /// </summary>
        public int EID { get; set; }
        /// <summary>
        /// 转入仓库 SID
        /// </summary>
        public int KInID { get; set; }
        /// <summary>
        /// 仓库 SID
        /// </summary>
        public int KOutID { get; set; }
        /// <summary>
        /// 员工 ID
        /// </summary>
        public int DID { get; set; }
        /// <summary>
        /// 商品出库对应的仓库ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 制单人
        /// <para>销售人员 ID、工作人员 ID </para>
        /// </summary>
        public int Maker { get; set; }
        /// <summary>
        /// 审核人 ID
        /// </summary>
        public int Reviser { get; set; }
        /// <summary>
        /// 过账人 ID
        /// </summary>
        public int Poster { get; set; }
        /// <summary>
        /// 审核人名称
        /// </summary>
        public string ReviserName { get; set; }
        /// <summary>
        /// 过账人名称
        /// </summary>
        public string PosterName { get; set; }
        /// <summary>
        /// 单据实际创建日期
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 审核时间
        /// </summary>
        public DateTime CheckTime { get; set; }
        /// <summary>
        /// 复核时间
        /// </summary>
        public DateTime PostTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalQty { get; set; }
        /// <summary>
        /// 会计期间
        /// </summary>
        public int Period { get; set; }
        /// <summary>
        /// 摘要
        /// </summary>
        public string Explain { get; set; }
        /// <summary>
        /// 批注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 红冲原因
        /// </summary>
        public string RedReason { get; set; }
        /// <summary>
        /// 草稿
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 单据审核状态
        /// </summary>
        public IfAuditStatus IfAudit { get; set; }
        /// <summary>
        /// 红字 0 蓝字 1 红字
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 收发类别
        /// </summary>
        public int OtherInOutType { get; set; }
        /// <summary>
        /// 多帐套id
        /// </summary>
        public int ATID { get; set; }
        /// <summary>
        /// 往来账ID
        /// </summary>
        public int ARAPACID { get; set; }
        /// <summary>
        /// 是否核销
        /// </summary>
        public int WriteOff { get; set; }
        /// <summary>
        /// 核销日期
        /// </summary>
        public DateTime WriteOffDate { get; set; }
        /// <summary>
        /// 是否启用商品管理
        /// </summary>
        public bool IfCargo { get; set; }
        /// <summary>
        /// 多账套信息
        /// </summary>
        public List<ATypeDetailEntity> MultAType { get; set; }
        /// <summary>
        /// 报损单详情
        /// </summary>
        public List<LoseBillDetailEntity> Details { get; set; }
        /// <summary>
        /// 表头自定义字段内容
        /// </summary>
        public UserDefineBillIndexEntity UserDefineIndex { get; set; }
        /// <summary>
        /// 表身自定义字段集合
        /// </summary>
        public List<UserDefineBillDetailEntity> UserDefineDetail { get; set; }
        /// <summary>
        /// 是否需要跳过检查虚仓库存
        /// </summary>
        public bool SkipVirtualStock { get; set; }
        /// <summary>
        /// 是否跳过成本库存
        /// </summary>
        public bool SkipCostPrice { get; set; }
        /// <summary>
        /// 查看时附件列表
        /// </summary>
        public string FileIDList { get; set; }
        /// <summary>
        /// 导入类型
        /// <para>-999：非导入</para>
        /// <para>-5030：根据其他出库单导入</para>
        /// </summary>
        public int ImportType { get; set; } = -999;
    }
}
