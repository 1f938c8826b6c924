using System;
using System.ComponentModel;
using Ac.Model.Accounting;
using SqlSugar;

namespace Models
{ 
    /// <summary>
    /// 凭证分录
    /// </summary>
    [SqlSugar.SugarTable("Ac_Bill_Voucher_Item")]
    [System.Serializable]
    public class Ac_Bill_Voucher_Item_Db : System.BaseDb
    {
        /// <summary>
        /// Comment starts out empty rather than null.
        /// </summary>
        public Ac_Bill_Voucher_Item_Db()
        {
            Comment = string.Empty;
        }
        /// <summary>
        /// 单据主表Id
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 科目Id
        /// </summary>
        public int Aid { get; set; }
        /// <summary>
        /// 往来单位Id
        /// </summary>
        public int Bid { get; set; }

        /// <summary>
        /// 部门Id
        /// </summary>
        public int Did { get; set; }
        /// <summary>
        /// 员工Id
        /// </summary>
        public int Eid { get; set; }
        /// <summary>
        /// 仓库Id
        /// </summary>
        public int Kid { get; set; }
        /// <summary>
        /// 品牌Id
        /// </summary>
        public int Brid { get; set; }
        /// <summary>
        /// 项目Id
        /// </summary>
        public int PrId { get; set; }

        /// <summary>
        /// This is the account set Id.
        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 商品Id
        /// </summary>
        public int Pid { get; set; }
        /// <summary>
        /// 币种Id
        /// </summary>
        public int Cid { get; set; }
        /// <summary>
        /// 汇率
        /// </summary>
        public decimal Rate { get; set; }
        /// <summary>
        /// 单位Id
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
        /// 原币借方金额
        /// </summary>
        public decimal BorrowTotal { get; set; }

        /// <summary>
        /// 原币贷方金额
        /// </summary>
        public decimal LoanTotal { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment { get; set; }
        /// <summary>
        /// 是否借方 0贷方 1借方
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public bool Direction { get; set; }

        /// <summary>
        /// 业务模块原始的金额数值，为非原币非本币，只更新时使用使用。
        /// 由于后端更新原币/本币使用的是计算的方式，数值会出现误差。
        /// 比如：收款单分录录了银行余额是10000，原币本币也都是10000，在使用更改基础资料重算摘要
        /// 银行余额存储的计算方式 ： ==>  原币=原币借方金额-原币贷方金额，按道理来说上面的例子
        /// 经过计算存储下来之后，原币时10000的，但是计算存储下来的数值会是9999.999999998,来源原币及
        /// 本币的存储都是使用原币进行计算得到的，计算的方式不同所得出的结果的精度也会出现这种误差，ps：精度保存三位。
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public decimal Total1 { get; set; }

        /// <summary>
        /// 转账类型: the template row's transfer type, read while the automatic-transfer voucher is built
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public decimal TransferType { get; set; }
    }

    /// <summary>
    /// Display and edit form of a voucher entry line. The lowercase fullname fields hold the names
    /// looked up for the Ids.
    /// </summary>
    [Serializable]
    public class Ac_Bill_Voucher_Item_Dto
    {
        /// <summary>
        /// Text for the auxiliary items. It defaults to empty.
        /// </summary>
        [Description("辅助项")]
        public String Content { get; set; } = string.Empty;
        /// <summary>
        /// Comment starts out empty rather than null.
        /// </summary>
        public Ac_Bill_Voucher_Item_Dto()
        {
            Comment = string.Empty;
        }
        /// <summary>
        /// Id of the line. Mid is the Id of the voucher index that owns it.
        /// </summary>
        public long Id { get; set; }
        public long Mid { get; set; }
        public int Aid { get; set; }
        public int Bid { get; set; }

        public int Did { get; set; }

        public int Eid { get; set; }
        public int Kid { get; set; }
        public int Brid { get; set; }
        public int PrId { get; set; }

        public int Sid { get; set; }

        public int Pid { get; set; }

        public int Cid { get; set; }

        /// <summary>
        /// 汇率
        /// </summary>
        [Description("汇率")]
        public decimal Rate { get; set; }
        public int UnitId { get; set; }

        [Description("数量")]
        public decimal Qty { get; set; }

        [Description("单价")]
        public decimal Price { get; set; }

        /// <summary>
        /// 原币金额
        /// </summary>
        [Description("原币金额")]
        public decimal Total { get; set; }

        /// <summary>
        /// 借方金额
        /// </summary>
        [Description("借方金额")]
        public decimal BorrowTotal { get; set; }


        /// <summary>
        /// 贷方金额
        /// </summary>
        [Description("贷方金额")]
        public decimal LoanTotal { get; set; }

        [Description("摘要")]
        public string Comment { get; set; }

        /// <summary>
        /// 会计科目名称
        /// </summary>
        [Description("会计科目")]
        public string afullname { get; set; }
        public string bfullname { get; set; }

        public string dfullname { get; set; }

        public string efullname { get; set; }
        public string kfullname { get; set; }
        public string brfullname { get; set; }
        public string prfullname { get; set; }
        public string sfullname { get; set; }

        public string pfullname { get; set; }
        /// <summary>
        /// 币种名称
        /// </summary>
        [Description("币种")]
        public string Cidfullname { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [Description("单位")]
        public string PtypeUnitFullName { get; set; }

        /// <summary>
        /// The Y suffix marks the other-currency amounts. The account DTO uses TotalY the same way.
        /// </summary>
        public decimal BorrowTotalY { get; set; }

        public decimal LoanTotalY { get; set; }

        /// <summary>
        /// Period month of the owning voucher.
        /// </summary>
        public int FMonth { get; set; }
    }
}
