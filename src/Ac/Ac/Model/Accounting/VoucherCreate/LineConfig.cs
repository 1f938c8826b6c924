/*
 * Holds the settings of one voucher template entry: its entry Id, a fixed account Id and code, the
 * debit/credit direction, and flags for currency, quantity and which auxiliary items to check.
 * Subclasses add an Id string for their own source. The three constructors differ only in how they
 * set the flags.
 */
namespace Ac.Model.Accounting.VoucherCreate
{
    public class LineConfig
    {
        /// <summary>
        /// Leaves every bool false, Mid, Aid and ValidCid zero, and the strings null.
        /// </summary>
        public LineConfig()
        {

        }
        /// <summary>
        /// 辅助核算项设置部分检查默认开启
        /// </summary>
        /// <param name="IsAllowCheckAll"></param>
        public LineConfig(bool IsAllowCheckAll)
        {
            // Whatever IsAllowCheckAll holds, the same values are set: warehouse check off;
            // business unit, department, person, product, quantity and currency on. Direction
            // stays false, which its comment reads as credit.
            CheckStype = false;
            CheckBtype = true;
            CheckDepartment = true;
            CheckEmployee = true;
            CheckPtype = true;
            ValidQty = true;
            ValidCurrency = true;
        }

        /// <summary>
        /// Each argument goes to the same-named property. The parameter order is not the property
        /// order, so positional callers must follow this signature.
        /// </summary>
        public LineConfig(bool direction, bool validCurrency, bool validQty, bool checkBtype, bool checkDepartment, bool checkEmployee, bool checkPtype, bool checkStype)
        {
            Direction = direction;
            CheckStype = checkStype;
            CheckBtype = checkBtype;
            CheckDepartment = checkDepartment;
            CheckEmployee = checkEmployee;
            CheckPtype = checkPtype;
            ValidQty = validQty;
            ValidCurrency = validCurrency;
        }

        /// <summary>
        /// 凭证模板分录ID
        /// </summary>
        public long Mid { get; set; }
        /// <summary>
        /// 固定科目 科目Id
        /// </summary>
        public int Aid { get; set; }

        /// <summary>
        /// 固定科目 用户编码
        /// </summary>
        public string UserCode { set; get; }


        /// <summary>
        /// 借方 True 贷方 False
        /// </summary>
        public bool Direction { get; set; }

        //科目币种
        public bool ValidCurrency { get; set; }
        //科目币种编码
        public int ValidCid { get; set; }

        /// <summary>
        /// 生成数量
        /// </summary>
        public bool ValidQty { get; set; }

        /// <summary>
        /// 检查往来单位-往来单位
        /// </summary>
        public bool CheckBtype { get; set; }

        /// <summary>
        /// 检查往来单位-部门
        /// </summary>
        public bool CheckDepartment { get; set; }

        /// <summary>
        /// 检查往来单位-个人
        /// </summary>
        public bool CheckEmployee { get; set; }

        /// <summary>
        /// 检查往来单位-商品
        /// </summary>
        public bool CheckPtype { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public bool CheckStype { get; set; }

        public string OtherData { get; set; }

    }
}
