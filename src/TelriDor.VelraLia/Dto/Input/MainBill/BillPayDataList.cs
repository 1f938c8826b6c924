namespace TelriDor.VelraLia.Dto.Input.MainBill
{
    /// <summary>
    /// Payment row submitted with the bill. DataType says whether it is normal money, prepaid funds
    /// or rebate money.
    /// </summary>
    public class BillPayDataList
    {
        /// <summary>
        /// 单据ID
        /// </summary>
        public string AppBillID
        {
            get;
            set;
        }

        /// <summary>
        /// 行序号
        /// </summary>
        public string RowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 数据类型(0:正常资金,1:预收金额,2:返利金额)
        /// </summary>
        public string DataType
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string VipID
        {
            get;
            set;
        }

        /// <summary>
        /// 会员卡卡号
        /// </summary>
        public string VipCardCode
        {
            get;
            set;
        }

        /// <summary>
        /// 参数ID
        /// </summary>
        public string AID
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型ID
        /// </summary>
        public string ATypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型编码
        /// </summary>
        public string ATypeCode
        {
            get;
            set;
        }

        /// <summary>
        /// 参数类型名称
        /// </summary>
        public string ATypeName
        {
            get;
            set;
        }

        /// <summary>
        /// 付款金额
        /// </summary>
        public string Total
        {
            // Total and NTotal are text amounts; no check against the head's PayTotal is made
            // here.
            get;
            set;
        }

        /// <summary>
        /// 付款内部结算金额
        /// </summary>
        public string NTotal
        {
            get;
            set;
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Comment
        {
            get;
            set;
        }
    }
}
