/*
 * A plain data holder, with no logic, for one account's initial figures: the account id, its
 * direction and accounting-info id, then decimal year and initial amounts.
 */
namespace Ac.Model.Report.Init
{
    public class FinanceInitDto
    {
        /// <summary>
        /// 科目id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        public bool Direction { get; set; }

        /// <summary>
        /// 核算信息Id
        /// </summary>
        public int Cid { get; set; }

        public int BaseInfoId { get; set; }

        /// <summary>
        /// Each year amount has a twin whose name ends in Y. The two are set separately, and
        /// nothing here keeps them in step.
        /// </summary>
        public decimal YearTotal { get; set; }

        public decimal YearTotalY { get; set; }

        public decimal YearBorrow { get; set; }

        public decimal YearBorrowY { get; set; }

        public decimal YearLoan { get; set; }

        public decimal YearLoanY { get; set; }

        public decimal IniQty { get; set; }

        public decimal IniTotal { get; set; }

        public decimal IniTotalY { get; set; }

        public decimal IniPrice { get; set; }
    }
}
