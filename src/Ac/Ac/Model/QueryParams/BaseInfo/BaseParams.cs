using Models;
using System;

namespace Ac.Model.QueryParams.BaseInfo
{
    /// <summary>
    /// 资产负债表、利润表参数
    /// </summary>
    [Serializable]
    public class AnnualValanceParsms
    {
        /// <summary>
        /// 截至日期
        /// </summary>
        public DateTime AcSelectDate { get; set; }

        /// <summary>
        /// 出纳年度
        /// </summary>
        public  short CashierYear { get; set; }

        /// <summary>
        /// 出纳月份
        /// </summary>        
        public byte CashierMonth { get; set; }
    }

    /// <summary>
    ///  会计科目表单编辑参数
    /// </summary>
    [Serializable]
    public class AcBasAccountEditParams
    {
        /// <summary>
        /// 读取或编辑 0添加 1编辑
        /// </summary>
        public int operationtype { get; set; }

        /// <summary>
        /// 1余 2损益
        /// </summary>
        public int actype { get; set; }

        /// <summary>
        /// 1资产 2负债 3共同 4净资产 5损益
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 级次
        /// </summary>
        public int leveal { get; set; }

        /// <summary>
        /// 当前选中的科目id
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 编辑时的编码（补偿机制）
        /// </summary>
        public string curusercode { get; set; }

        /// <summary>
        /// 系统ID （系统科目此级不允许改）
        /// </summary>
        public bool issys { get; set; }

        /// <summary>
        /// 科目借贷方向
        /// </summary>
        public bool direction { get; set; }
    }

    /// <summary>
    /// 常用会计凭证分录 参数对象
    /// </summary>
    [Serializable]
    public class BasCommonVoucherItemParsms: Ac_Bas_Common_Voucher_Item_Dto
    {
        /// <summary>
        ///  户码
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 科目名称
        /// </summary>
        public string afullname { get; set; }

        /// <summary>
        /// 方向

        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 是否有外币
        /// </summary>
        public bool ValidCurrency { get; set; }

        /// <summary>
        /// 科目币种类型

        /// </summary>
        public int ValidCid { get; set; }

        /// <summary>
        /// 是否有数量

        /// </summary>
        public bool ValidQty { get; set; }


        /// <summary>
        /// 往来单位
        /// </summary>
        public bool CheckBtype { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public bool CheckDepartment { get; set; }

        /// <summary>
        /// 职员
        /// </summary>
        public bool CheckEmployee { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public bool CheckStock { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public bool CheckBrand { get; set; }

        /// <summary>
        /// 项目
        /// </summary>
        public bool CheckProject { get; set; }

        /// <summary>
        /// 供应商
        /// </summary>
        public bool CheckStype { get; set; }

        /// <summary>
        /// 商品
        /// </summary>
        public bool CheckPtype { get; set; }

        /// <summary>
        /// 是否已设置摘要
        /// </summary>
        public bool ValidContent { get; set; }

        /// <summary>
        /// 外币可编辑
        /// </summary>
        public bool EditCurrency { get; set; }

        /// <summary>
        /// 单位可编辑
        /// </summary>
        public bool EditUnit { get; set; }

        /// <summary>
        /// 表格行类型 2表示系统分割行标记
        /// </summary>
        public int RowType { get; set; }
    }
}
