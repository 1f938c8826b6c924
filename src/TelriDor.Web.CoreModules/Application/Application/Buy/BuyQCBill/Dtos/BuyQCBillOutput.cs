using System;
using System.Collections.Generic;
using Galbenia.Web.Ajax;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using SqlSugar;
using static Castle.MicroKernel.ModelBuilder.Descriptors.InterceptorDescriptor;

namespace TelriDor.Web.CoreModules.Application.Application.Buy.BuyQCBill.Dtos
{
    /// <summary>
    /// 修改时获取的返回值
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCBillOutput : BillBase_IndexModel, INewBillResponse, IBillIndexAgreeOn
    {
        /// <summary>
        /// Header returned when a bill is loaded for editing. LowerCaseKey in EntityClass controls
        /// how its keys are cased when serialized.
        /// </summary>
        public int WithFile { get; set; }
        /// <summary>
        /// 使用完状态
        /// </summary>
        public int IsRejectBillRefer { get; set; }


        /// <summary>
        /// 分支机构ID
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 经手人ID
        /// </summary>
        public int EID { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public int DID { get; set; }

        /// <summary>
        /// 往来单位类别 0-客户往来 1-供应商往来
        /// </summary>
        public int DealBID { get; set; }
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string DealBName { get; set; }

        /// <summary>
        /// 审核状态 1-审核通过 0-未审核
        /// </summary>
        public int IfAudit { get; set; }

        /// <summary>
        /// 子表明细集合
        /// </summary>
        public List<BuyQCBillDetail> Details { get; set; }
        /// <summary>
        /// 不合格品明细集合
        /// </summary>
        public List<BuyQCFailBillDetail> QCFailDetails { get; set; }
        /// <summary>
        /// 检验项目明细集合
        /// </summary>
        public List<BuyQCItemsDetail> QCItemsDetails { get; set; }

        /// <summary>
        /// 已经3.0 表格缺省+业务类型
        /// </summary>
        public int GridType { get; set; }

        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string EFullName { get; set; }

        /// <summary>
        /// 部门姓名
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 分支机构姓名
        /// </summary>
        public string SFullName { get; set; }

        /// <summary>
        /// 导入标识
        /// -999=不是导入， 1=边走边做 2=走完 
        /// </summary>
        public int ImportType { get; set; } = -999;

        /// <summary>
        /// 草稿状态 1-草稿 0-非草稿
        /// </summary>
        public bool Draft { get; set; } // by 2022年8月29日 15:07:40

        /// <summary>
        /// Lower-case names such as remarks line up with the lower-case keys of
        /// EntityClass(LowerCaseKey = true).
        /// </summary>
        public string remarks { get; set; }

        public string AuditorName { get; set; }
        /// <summary>
        /// 是否使用完单据
        /// </summary>
        public bool IsBillRefer { get; set; }

    }

    /// <summary>
    /// 采购检验单单身
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCBillDetail : BillBase_DetailsModel, IPtypeEntityAgreeOn_Int
    {

        /// <summary>
        /// 使用状态
        /// </summary>
        public bool IsRejectBillRefer { get; set; }

        /// <summary>
        /// Rate for the received-plan auxiliary unit, kept apart from floatunitrate on the same
        /// line.
        /// </summary>
        public decimal PQReachFloatUnitRate { get; set; }

        public string BillCode { get; set; }
        /// <summary>
        /// 采用上层单据订单的编号
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据订单的ID
        /// </summary>
        public int OrderBillID { get; set; }
        /// <summary>
        /// 采用上层单据订单的类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 批号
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
        /// 采用上层单据的编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据的Id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 采用上层单据的类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 采用上层单据的单号
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 使用状态 0-未使用 1-使用一次
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红黑  0:红  1:黑
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 品名ID（ptype表的id）
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 料号（ptype表的UserCode）
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 品名（ptype表的FullName）
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 计价方式
        /// </summary>
        public int CostingMethod { get; set; }
        /// <summary>
        /// 是否序列号管理
        /// </summary>
        public int IfSerial { get; set; }
        /// <summary>
        /// 序列号长度
        /// </summary>
        public int SerialLength { get; set; }
        /// <summary>
        /// 是否是服务性物料 true=是,false=不是
        /// </summary>
        public bool IsService { get; set; }
        /// <summary>
        /// 指定批次必填
        /// </summary>
        public bool IfUseGoodsNum { get; set; }
        /// <summary>
        /// 物料分类ID
        /// </summary>
        public int ItemTypeID { get; set; }
        /// <summary>
        /// 物料ID
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string munit { get; set; }
        /// <summary>
        /// 采购通知单明细中没有的模型属性（增加属性需要注意）
        /// </summary>
        public decimal? buymqty { get; set; }
        /// <summary>
        /// 收料通知单明细中没有的模型属性（增加属性需要注意）
        /// </summary>
        public decimal? pqreachqty { get; set; }
        /// <summary>
        /// 辅数量单位
        /// </summary>
        public string floatunit { get; set; }
        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 采购通知单明细中没有的模型属性（增加属性需要注意）
        /// </summary>
        public decimal? buyfloatqty { get; set; }
        /// <summary>
        /// 收料通知单明细中没有的模型属性（增加属性需要注意）
        /// </summary>
        public decimal? pqreachfloatqty { get; set; }
        /// <summary>
        /// 收料通知单  1允许溢出 2禁止溢出
        /// </summary>
        public int pqtype { get; set; }
        /// <summary>
        /// 收料通知单  溢出比例%
        /// </summary>
        public decimal pqratio { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal qty { get; set; }
        /// <summary>
        /// 合格数
        /// </summary>
        public decimal qualifiedqty { get; set; }
        /// <summary>
        /// 不合格数
        /// </summary>
        public decimal failqty { get; set; }
        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal floatqty { get; set; }
        /// <summary>
        /// 辅单位转换率
        /// </summary>
        public decimal floatunitrate { get; set; }
        /// <summary>
        /// 合格辅数量
        /// </summary>
        public decimal qualifiedfloatqty { get; set; }
        /// <summary>
        /// 不合格辅数量
        /// </summary>
        public decimal? failfloatqty { get; set; }
        /// <summary>
        /// 已经送检数量
        /// </summary>
        public decimal? reachqty { get; set; }
        /// <summary>
        /// 已经送检辅数量
        /// </summary>
        public decimal reachfloatqty { get; set; }

        /// <summary>
        /// 采购通知单Code
        /// </summary>
        public string buypqbillcode { get; set; }

        /// <summary>
        /// 关联ID - 上游绑定使用的相对值
        /// </summary>
        public string RelativeRowID { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// 折扣  by 2021年6月24日 09:36:34
        /// </summary>
        public decimal discount { get; set; }
        /// <summary>
        /// 是否使用完单据
        /// </summary>
        public bool IsBillRefer { get; set; }

    }

    /// <summary>
    /// 不合格品种类明细  采购检验_不合格品种类1 by 2021/07/16 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCFailBillDetail : BillBase_DetailsModel
    {
        /// <summary>
        /// Nullable int, while discount on this class is decimal?, so the two values are held as
        /// different types.
        /// </summary>
        public int? OldDiscount { get; set; }//  by 2021年6月16日 18:12:12


        /// <summary>
        /// 关联ID - 上游绑定使用的相对值
        /// </summary>
        public string RelativeRowID { get; set; }

        public string BillCode { get; set; }
        /// <summary>
        /// 采用上层单据订单的编号
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据订单的ID
        /// </summary>
        public int OrderBillID { get; set; }
        /// <summary>
        /// 采用上层单据订单的类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 采用上层单据的编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据的Id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 采用上层单据的类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 采用上层单据的单号
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 使用状态 0-未使用 1-使用一次
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红黑  0:红  1:黑
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 品名ID（ptype表的id）
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 料号（ptype表的UserCode）
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 品名（ptype表的FullName）
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal qty { get; set; }
        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal floatqty { get; set; }
        /// <summary>
        /// 不良品种类
        /// </summary>
        public int failtype { get; set; }
        /// <summary>
        /// 折扣率
        /// </summary>
        public decimal? discount { get; set; }
        /// <summary>
        /// 特采原因and处理结果
        /// </summary>
        public string failresult { get; set; }
        /// <summary>
        /// 已经送检数量
        /// </summary>
        public decimal reachqty { get; set; }
        /// <summary>
        /// 已经送检辅数量
        /// </summary>
        public decimal reachfloatqty { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remarks { get; set; }
        /// <summary>
        /// 辅单位ID
        /// </summary>
        public int FloatUID { get; set; }
        /// <summary>
        /// 辅单位转换率
        /// </summary>
        public string FloatUnitRate { get; set; }
        /// <summary>
        /// 采购通知单Code
        /// </summary>
        public string buypqbillcode { get; set; }
        /// <summary>
        /// 是否使用完单据
        /// </summary>
        public bool IsBillRefer { get; set; }
    }

    /// <summary>
    /// 检验项目明细 采购检验_检验项目明细1 by 2021/07/16 
    /// </summary>
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class BuyQCItemsDetail : BillBase_DetailsModel
    {

        /// <summary>
        /// 关联ID - 上游绑定使用的相对值
        /// </summary>
        public string RelativeRowID { get; set; }

        public string BillCode { get; set; }
        /// <summary>
        /// 采用上层单据订单的编号
        /// </summary>
        public long OrderBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据订单的ID
        /// </summary>
        public int OrderBillID { get; set; }
        /// <summary>
        /// 采用上层单据订单的类型
        /// </summary>
        public int OrderBillType { get; set; }
        /// <summary>
        /// 采用上层单据的编号
        /// </summary>
        public long FromBillNumberID { get; set; }
        /// <summary>
        /// 采用上层单据的Id
        /// </summary>
        public int FromBillID { get; set; }
        /// <summary>
        /// 采用上层单据的类型
        /// </summary>
        public int FromBillType { get; set; }
        /// <summary>
        /// 采用上层单据的单号
        /// </summary>
        public string FromBillCode { get; set; }
        /// <summary>
        /// 来源检验员
        /// </summary>
        public int PQID { get; set; }
        /// <summary>
        /// 使用状态 0-未使用 1-使用一次
        /// </summary>
        public bool Draft { get; set; }
        /// <summary>
        /// 红黑  0:红  1:黑
        /// </summary>
        public int RedWord { get; set; }
        /// <summary>
        /// 品名Id（员工表的id）
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 员工料号
        /// </summary>
        public string PQUsercode { get; set; }
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string PQFullname { get; set; }
        /// <summary>
        /// 检验员Id员工表的Id
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 检验员姓名
        /// </summary>
        public string EFullname { get; set; }
        /// <summary>
        /// 检验员Id员工表的Id
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 检验员姓名
        /// </summary>
        public string DFullname { get; set; }
        /// <summary>
        /// Base-unit quantity for the inspection item. Its companion auxiliary quantity is
        /// floatqty.
        /// </summary>
        public decimal qty { get; set; }
        /// <summary>
        /// 辅数量
        /// </summary>
        public decimal floatqty { get; set; }
        /// <summary>
        /// 合格数
        /// </summary>
        public decimal qualifiedqty { get; set; }
        /// <summary>
        /// 不合格数
        /// </summary>
        public decimal failqty { get; set; }
        /// <summary>
        /// 合格辅数量
        /// </summary>
        public decimal qualifiedfloatqty { get; set; }
        /// <summary>
        /// 不合格辅数量
        /// </summary>
        public decimal failfloatqty { get; set; }
        /// <summary>
        /// 不良原因和处理结果
        /// </summary>
        public string failresult { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remarks { get; set; }
        /// <summary>
        /// 料号
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }
        /// <summary>
        /// 是否使用完单据
        /// </summary>
        public bool IsBillRefer { get; set; }

        public string PQNorm { get; set; }
    }
}
