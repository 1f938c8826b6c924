/*
 * Holds one generated voucher line's values: warehouse, person, department, business unit, product
 * and currency Ids, rate, quantity, original and local amounts, and a summary with a
 * custom-summary flag.
 */
namespace Ac.Model.Accounting.VoucherCreate
{
    public class LineData
    {
        /// <summary>
        /// 仓库id
        /// </summary>
        public int Sid { get; set; }
        //个人
        public int Eid { get; set; }
        //部门
        public int Did { get; set; }
        //往来单位
        public  int Bid { get; set; }
        //商品
        public  int Pid { get; set; }
        //币种
        public  int Cid { get; set; }
        //汇率
        public  decimal Rate { get; set; }
        //数量
        public  decimal Qty { get; set; }
        //原币金额
        public  decimal NTotal { get; set; }
        //本币金额
        public  decimal Total { get; set; }
        //摘要
        public  string Comment { get; set; }

        public bool UseCustomComment { get; set; }
    }

}
