using SqlSugar;
using System;

namespace Tallenex.Model.Asset
{
    /// <summary>
    /// 资产减少单据
    /// </summary>
    [Serializable]
    [SugarTable("Ac_Bill_Asset_Decrease_Index")]
    public class Ac_Bill_Asset_Decrease_Index_Db : BasicsDb
    {
        /// <summary>
        /// ModifyDate and BookDate start as null, so a new bill has no booking date until it is
        /// posted. Comment starts as empty. BillState keeps its default of 0, which means edit.
        /// </summary>
        public Ac_Bill_Asset_Decrease_Index_Db()
        {
            this.ModifyDate = null;
            this.BookDate = null;
            this.Comment = string.Empty;
        }
        #region 状态跟踪字段
        /// <summary>
        /// 单据状态
        /// 0  编辑
        /// 1  审核
        /// 2  记账
        /// </summary>
        public Byte BillState { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public Int32 Sid { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public Int32 EId { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Int32 DId { get; set; }

        /// <summary>
        /// 减少日期
        /// </summary>
        public DateTime DecreaseDate { get; set; }

        /// <summary>
        /// 资产变动类型
        /// </summary>
        public Int64 ChangeTypeId { get; set; }

        /// <summary>
        /// 结算单位
        /// </summary>
        public Int32 SettlementId { get; set; }

        /// <summary>
        /// 往来科目
        /// </summary>
        public Int32 DealingsAid { get; set; }

        /// <summary>
        /// 清理科目
        /// </summary>
        public Int32 ClearAid { get; set; }

        /// <summary>
        /// 残值科目
        /// </summary>
        public Int32 ResidualAid { get; set; }

        /// <summary>
        /// 结转科目
        /// </summary>
        public Int32 ClearOtherAid { get; set; }

        #endregion

        #region 审核人，记账人等开始
        /// <summary>
        /// 记账日期
        /// </summary>
        public DateTime? BookDate { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public Int32 CreateId { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public Int32 ModifyId { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        public Int32 BookId { get; set; }
        #endregion


        #region 映射的字段
        /// <summary>
        /// 摘要
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 清理费用合计
        /// </summary>
        public Decimal ClearTotal { get; set; }

        /// <summary>
        /// 残值收入合计
        /// </summary>
        public Decimal ResidualTotal { get; set; }

        /// <summary>
        /// 进项税转出合计
        /// </summary>
        public Decimal TaxTotal { get; set; }

        /// <summary>
        /// 结算金额合计
        /// </summary>
        public Decimal SettlementTotal { get; set; }
        #endregion

    }

    /// <summary>
    /// 资产减少传输对象
    /// </summary>
    [Serializable]
    public class Ac_Bill_Asset_Decrease_Index_Dto
    {
        /// <summary>
        /// Declared by hand because this DTO does not inherit BasicsDb. The two date-string
        /// properties below return null when their date is null.
        /// </summary>
        public Int64 Id { get; set; }
        #region 状态跟踪字段
        /// <summary>
        /// 单据状态
        /// 0  编辑
        /// 1  审核
        /// 2  记账
        /// </summary>
        public Byte BillState { get; set; }
        /// <summary>
        /// 序号
        /// </summary>
        public Int32 Sid { get; set; }

        /// <summary>
        /// 经手人
        /// </summary>
        public Int32 EId { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        public Int32 DId { get; set; }

        /// <summary>
        /// 减少日期
        /// </summary>
        public DateTime DecreaseDate { get; set; }

        /// <summary>
        /// 资产变动类型
        /// </summary>
        public Int64 ChangeTypeId { get; set; }

        /// <summary>
        /// 结算单位
        /// </summary>
        public Int32 SettlementId { get; set; }

        /// <summary>
        /// 往来科目
        /// </summary>
        public Int32 DealingsAid { get; set; }

        /// <summary>
        /// 清理科目
        /// </summary>
        public Int32 ClearAid { get; set; }

        /// <summary>
        /// 残值科目
        /// </summary>
        public Int32 ResidualAid { get; set; }

        /// <summary>
        /// 结转科目
        /// </summary>
        public Int32 ClearOtherAid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        #endregion

        #region 审核人，记账人等开始
        /// <summary>
        /// 记账日期
        /// </summary>
        public DateTime? BookDate { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public Int32 CreateId { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public Int32 ModifyId { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        public Int32 BookId { get; set; }
        #endregion

        #region 映射的字段
        /// <summary>
        /// 摘要
        /// </summary>
        public String Comment { get; set; }

        /// <summary>
        /// 清理费用合计
        /// </summary>
        public Decimal ClearTotal { get; set; }

        /// <summary>
        /// 残值收入合计
        /// </summary>
        public Decimal ResidualTotal { get; set; }

        /// <summary>
        /// 进项税转出合计
        /// </summary>
        public Decimal TaxTotal { get; set; }

        /// <summary>
        /// 结算金额合计
        /// </summary>
        public Decimal SettlementTotal { get; set; }
        #endregion


        #region 外键的字段
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DFullName { get; set; }
        /// <summary>
        /// 经手人
        /// </summary>
        public string EFullName { get; set; }
        /// <summary>
        /// 资产变动类型
        /// </summary>
        public string ChangeTypeFullName { get; set; }
        /// <summary>
        /// 结算单位
        /// </summary>
        public string DealingsFullName { get; set; }
        /// <summary>
        /// 清理科目
        /// </summary>
        public string ClearFullName { get; set; }
        /// <summary>
        /// 残值科目
        /// </summary>
        public string ResidualFullName { get; set; }
        /// <summary>
        /// 结转科目
        /// </summary>
        public string ClearOtherFullName { get; set; }
        /// <summary>
        /// 往来科目
        /// </summary>
        public string SettlementFullName { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyName { get; set; }
        /// <summary>
        /// 记账人
        /// </summary>
        public string BookName { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public string ModifyDateStr { get { return this.ModifyDate?.ToString("yyyy-MM-dd HH:mm:ss"); } }

        /// <summary>
        /// 记账时间
        /// </summary>
        public string BookDateStr { get { return this.BookDate?.ToString("yyyy-MM-dd HH:mm:ss"); } }

        #endregion



        #region 用于凭证生成
        /// <summary>
        /// 凭证类型
        /// </summary>
        public int VoucherNo { get; set; }

        /// <summary>
        /// 凭证id
        /// </summary>
        public long VoucherId { get; set; }
        /// <summary>
        /// 协作参与状态 0取消  1参与协作
        /// </summary>
        public int IsJoinBusiness { get; set; }


        #endregion



    }
}
