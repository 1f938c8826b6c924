using System;
using System.Runtime.CompilerServices;

namespace Ac.Model.S3.Enum
{
    /// <summary>
    /// 基础信息类型
    /// </summary>
    public enum BaseInfoType
    {
        /// <summary>
        /// Values are not consecutive; 5 to 8 and 10 are unused, so cast from stored numbers only
        /// to listed values.
        /// </summary>
        Ptype = 1,
        Btype = 2,
        Etype = 3,
        Ktype = 4,
        Dtype = 9,
        Stype = 11,
        /// <summary>
        /// 部门: the department filter of the asset lists (Did columns)
        /// </summary>
        Department = Dtype,
        /// <summary>
        /// The names the ledger services pass for the voucher item columns: Bid the trading
        /// unit, Pid the product, Did the department, Eid the employee.
        /// </summary>
        Ac_Cus = Btype,
        供应商客户 = Btype,
        业务伙伴 = Btype,
        Ac_Pro = Ptype,
        项目 = Ptype,
        Ac_Dep = Dtype,
        部门 = Dtype,
        Ac_EmpId = Etype,
        员工 = Etype,
        Employee = Etype,
        Customer = Btype
    }

    /// <summary>
    /// 基础信息类型
    /// </summary>
    public enum BillBaseInfoType
    {
        /// <summary>
        /// No explicit values, so each member's number is its position; inserting a member shifts
        /// every one after it.
        /// </summary>
        Ptype,
        //商品入出库款额 
        DealType,
        Btype,
        /// <summary>
        /// 收付款方式
        /// </summary>
        BSubType,
        /// <summary>
        /// 预收付款方式
        /// </summary>
        DealSubType, 
        Etype,
        KtypeOut, 
        KtypeIn,
        KtypePrice,
        Dtype,
        Stype, 
        WorkShop,
        // 其他出入库
        OtherInOutType,

        /// <summary>
        /// The names VoucherBusinessBillListService gives the columns it fills: BID the trading
        /// unit, EID the employee, DID the department, the workshop and the other in/out type.
        /// </summary>
        供应商 = Btype,
        操作人 = Etype,
        制单人 = Dtype,
        部门 = WorkShop,
        资源 = OtherInOutType,

        /// <summary>
        /// The names BusinessBillVoucherImportService gives the head columns: DealBID the dealing
        /// unit, EID, KOutID, KInID, the price adjustment's KID, DID and the business kind.
        /// </summary>
        Dealer = DealType,
        Emp = Etype,
        Wh = KtypeOut,
        InWh = KtypeIn,
        Kid = KtypePrice,
        Dep = Dtype,
        BusinessType = OtherInOutType,
        // numbers not shown by the project (the subcontractor and its storehouse, which the
        // head name lookup leaves as they are)
        Subcontracting = 13,
        SubcontractingWh = 14,
    }
}
