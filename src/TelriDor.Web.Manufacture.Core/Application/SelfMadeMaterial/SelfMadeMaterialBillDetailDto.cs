using System;
using AutoMapper;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.Models;
using Galbenia.Web.Ajax;
using System.ComponentModel.DataAnnotations;

namespace TelriDor.Web.Manufacture.Core.Application.SelfMadeMaterial

{
    /// <summary>
    /// 自制件投入 明细Dto对象--Core.Application.SelfMadeMaterialBillDetailDto
    /// 此文件由框架自动生成，请不要直接修改
    /// </summary> \
    [Serializable]
    [EntityClass(LowerCaseKey = true)]
    public class SelfMadeMaterialBillDetailDto: BillBase_DetailsModel, IBillDetailsFloatQtyPropertyAgreeOn, IBillSerialEntityAgreeOn
{                                   
             /// <summary>
        /// 单据类型
        /// </summary>
        public int BillType { get; set; }

        /// <summary>
        /// 任务单单据编号ID
        /// </summary>
        public long TaskBillNumberID { get; set; }

        /// <summary>
        /// 任务单编号
        /// </summary>
        public string TaskBillCode { get; set; }

        /// <summary>
        /// 任务单单据类型
        /// </summary>
        public int TaskBillType { get; set; }

        /// <summary>
        /// 任务单单据ID
        /// </summary>
        public long TaskBillID { get; set; }

        /// <summary>
        /// 原单据编号ID
        /// </summary>
        public long FromBillNumberID { get; set; }

        /// <summary>
        /// 原单据类型
        /// </summary>
        public int FromBillType { get; set; }

        /// <summary>
        /// 原单据ID
        /// </summary>
        public int FromBillID { get; set; }

        /// <summary>
        /// 出入类型：0=期初、2=投入、3=产出、4=返工投入、5=返工产出
        /// </summary>
        public int SelfMadeType { get; set; }

        /// <summary>
        /// 分支机构
        /// </summary>
        public int SID { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        public int PID { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 输出类型:16=商品、20=服务器、68=工序、126=促销品、140=虚拟商品
        /// </summary>
        public int ItemTypeid { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 仓库ID
        /// </summary>
        public int KID { get; set; }

        /// <summary>
        /// 仓库全称
        /// </summary>
        public string KFullName { get; set; }

        /// <summary>
        /// 库位ID
        /// </summary>
        public int CargoID { get; set; }

        /// <summary>
        /// 库位全称
        /// </summary>
        public string CargoFullName { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal CostPrice { get; set; }

        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal CostTotal { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public int WID { get; set; }

        /// <summary>
        /// 供应商全称
        /// </summary>
        public string WFullName { get; set; }

        /// <summary>
        /// 是否采用输入的成本价：0=否、1=是
        /// </summary>
        public bool IsInputCostPrice { get; set; }

        /// <summary>
        /// 输入的成本价
        /// </summary>
        public decimal InputCostPrice { get; set; }

        /// <summary>
        /// 基本+ID
        /// </summary>
        public int UID { get; set; }

        /// <summary>
        /// 基本+
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 辅助+ID
        /// </summary>
        public int MUID { get; set; }

        /// <summary>
        /// 辅助+
        /// </summary>
        public string MUnit { get; set; }

        /// <summary>
        /// 显示用的辅助
        /// </summary>
        public string MUnitMsg { get; set; } = "";

        /// <summary>
        /// 基本+编号
        /// </summary>
        public string MunitCode { get; set; }

        /// <summary>
        /// 是否基本单位ID：0=否、1=是
        /// </summary>
        public bool IsBaseUnitID { get; set; }

        /// <summary>
        /// 辅助单位换算率
        /// </summary>
        public decimal MUnitRate { get; set; }

        /// <summary>
        /// 辅助数量
        /// </summary>
        public decimal MQty { get; set; }

        /// <summary>
        /// 任务数量
        /// </summary>
        public decimal TaskQty { get; set; }

        /// <summary>
        /// 任务辅助数量
        /// </summary>
        public decimal TaskFloatQty { get; set; }

        /// <summary>
        /// 累加数量
        /// </summary>
        public decimal AddQty { get; set; }

        /// <summary>
        /// 累加辅助数量
        /// </summary>
        public decimal AddFloatQty { get; set; }

        /// <summary>
        /// 附件单位+ID
        /// </summary>
        public int FloatUID { get; set; }

        /// <summary>
        /// 附件单位换算率
        /// </summary>
        public decimal FloatUnitRate { get; set; }

        /// <summary>
        /// 附件单位
        /// </summary>
        public string FloatUnit { get; set; }

        /// <summary>
        /// 附件单位数量
        /// </summary>
        public decimal FloatQty { get; set; }

        /// <summary>
        /// 附件单位显示文本
        /// </summary>
        public string FloatUnitMsg { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 商品全称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 货号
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
        /// 红蓝线：0=蓝字、1=红字
        /// </summary>
        public int RedWord { get; set; }

        /// <summary>
        /// 关联产品行ID
        /// </summary>
        public int RelativeProductRowID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string MUserCode { get; set; }

        /// <summary>
        /// 商品全称
        /// </summary>
        public string MFullName { get; set; }

        /// <summary>
        /// 成本核算方式0=先进先出法、1=后进先出法、2=月末一次加权平均法、3=移动平均法、5=个别计价法
        /// </summary>
        public int CostingMethod { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// 是否序列号商品
        /// </summary>
        public int IfSerial { get; set; }

        /// <summary>
        /// 序列号数
        /// </summary>
        public int? SerialLength { get; set; }

        /// <summary>
        /// 备用备注1
        /// </summary>
        public string Remarks1 { get; set; }

        /// <summary>
        /// 备用备注2
        /// </summary>
        public string Remarks2 { get; set; }

        /// <summary>
        /// 材料来源
        /// </summary>
        public string MaterialSource { get; set; }

        /// <summary>
        /// 启用货号
        /// </summary>
        public bool IfUseGoodsNum { get; set; }

        /// <summary>
        /// 是服务
        /// </summary>
        public bool IsService { get; set; }

        /// <summary>
        /// 工序编码
        /// </summary>
        public string ProcedureUsercode { get; set; }

        /// <summary>
        /// 工序全称
        /// </summary>
        public string ProcedureFullname { get; set; }

        /// <summary>
        /// 工序ID
        /// </summary>
        public int ProcedureID { get; set; }

        /// <summary>
        /// 已过账
        /// </summary>
        public bool Draft { get; set; } = true;

        #region 生成领料单时随材料行带过去的栏位
        public string FromBillCode { get; set; }
        public int PaintID { get; set; }
        public int OriginalID { get; set; }
        public int ClassID { get; set; }
        public int MISDefectID { get; set; }
        public int PIdeaID { get; set; }
        public string Seating { get; set; }
        public string Surface { get; set; }
        public string TechCode { get; set; }
        public string TechFullname { get; set; }
        public string TextureType { get; set; }
        public string PaintFullname { get; set; }
        public string PaintDesc { get; set; }
        public string OriginalFullname { get; set; }
        public string ClassFullname { get; set; }
        public string Configuration { get; set; }
        public string DefectPart { get; set; }
        public decimal Price { get; set; }
        public int RelativeRecordRowID { get; set; }
        public int StepID { get; set; }
        public int EmpID { get; set; }
        public int DevicesID { get; set; }
        public string EmpFullName { get; set; }
        public string DevicesFullName { get; set; }
        public decimal GQty { get; set; }
        public decimal TotalPrice { get; set; }
        #endregion
    }
}
