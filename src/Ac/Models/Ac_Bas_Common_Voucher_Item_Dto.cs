/*
 * Carries a voucher detail line between layers. It holds every column of
 * Ac_Bas_Common_Voucher_Item_Db, an explicit long Id, and string names that sit beside the ids,
 * such as bfullname for Bid and pfullname for Pid. None of these name fields, nor Content, exists
 * on the Db entity. A Dto filled only from the entity's columns therefore leaves the names null.
 * The type has no constructor arguments, so all of its fields are set one by one.
 */
using System;
using SqlSugar;

namespace Models
{
    /// <summary>
    /// 会计收据明细
    /// </summary>
    [Serializable]
    public class Ac_Bas_Common_Voucher_Item_Dto  
    {
        /// <summary>
        /// The property initializer runs before the constructor body, so Content is already an
        /// empty string when the constructor sets Comment.
        /// </summary>
        public string Content { set; get; } = string.Empty;
        /// <summary>
        /// Only Comment is cleared here; bfullname through pfullname stay null until assigned, so
        /// code that shows them must allow for null.
        /// </summary>
        public Ac_Bas_Common_Voucher_Item_Dto()
        {
            Comment = string.Empty;
        }
        /// <summary>
        /// ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 相关联的收据ID
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 科目ID
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public int Bid { get; set; }
        /// <summary>
        /// 部门ID
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 职员ID
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 仓库ID
        /// </summary>
        public int Kid { get; set; }
        /// <summary>
        /// 条码ID
        /// </summary>
        public int Brid { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int PrId { get; set; }
        /// <summary>
        /// 帐套ID
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 币别
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public int UnitId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// 借方金额(外币)
        /// </summary>
        public decimal BorrowTotal { get; set; }
        /// <summary>
        /// 贷方金额(外币)
        /// </summary>
        public decimal LoanTotal { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 往来单位
        /// </summary>
        public string bfullname { get; set; }
        /// <summary>
        /// 部门
        /// </summary>
        public string dfullname { get; set; }
        /// <summary>
        /// 职员
        /// </summary>
        public string efullname { get; set; }
        /// <summary>
        /// 仓库
        /// </summary>
        public string kfullname { get; set; }
        /// <summary>
        /// 条码
        /// </summary>
        public string brfullname { get; set; }
        /// <summary>
        /// 项目
        /// </summary>
        public string prfullname { get; set; }
        /// <summary>
        /// 帐套
        /// </summary>
        public string sfullname { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public string pfullname { get; set; }
    }
}
