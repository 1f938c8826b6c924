using System;

namespace Ac.Model.Enum
{
    /// <summary>
    /// These values are not the same as the numbers in OperationType, where Modify is 3 and Delete
    /// is 4.
    /// </summary>
    [Serializable]
    public enum BillOperationType
    {
        None = 0,
        NewAdd = 1,
        Modify = 2,
        Delete = 3
    }
}

namespace Ac.Model.Enum.Bill
{
    /// <summary>
    /// The values say which way to step when moving from one bill to the next.
    /// </summary>
    [Serializable]
    public enum BillQuery
    {
        None = 0,
        First = 1,
        Pre = 2,
        Next = 3,
        Last = 4
    }

    [Serializable]
    public enum BillRedState
    {
        None = 0,
        Original = 1,
        Red = 2
    }

    [Serializable]
    public enum BillReviewedState
    {
        /// <summary>
        /// The member name is spelled Reviewe, and code refers to it by that name.
        /// </summary>
        Draft = 0,
        Reviewe = 1,

        /// <summary>
        /// Not reviewed: the voucher bill page's name for Draft
        /// </summary>
        None = Draft
    }

    /// <summary>
    /// Where a voucher or its link to a bill (Ac_Bill_Voucher_Relation.SourceType) came from.
    /// </summary>
    public enum BillSourceType
    {
        /// <summary>
        /// 业务单据生成凭证 (the relation rows the bill-import queries read with SourceType = 1)
        /// </summary>
        ERP推单 = 1,

        /// <summary>
        /// 资产单据生成凭证: the asset bills' vouchers and relations (SourceType = 5 in the
        /// asset entry/decrease list SQL and in AssetChangeEditService)
        /// </summary>
        AssetImpairment = 5,

        /// <summary>
        /// 计提折旧生成凭证 (VoucherService refuses to discard SourceType 6, the generated
        /// depreciation vouchers)
        /// </summary>
        Assets = 6,

        /// <summary>
        /// 自动转账生成凭证 (SourceType = 8 with DataId the transfer template in IntelligentTransferList)
        /// </summary>
        VoucherTransferMend = 8,

        /// <summary>
        /// The asset decrease bill's vouchers: 5, as the decrease list deletes them
        /// </summary>
        BillAssetDecrease = 5,

        /// <summary>
        /// 期末调汇生成凭证; numbers not shown by the project (0-3, 5, 6, 10 and 20 are taken)
        /// </summary>
        FinanceRateAdjust = 21
    }

    [Serializable]
    public enum BillSignState
    {
        None = 0,
        Sign = 1
    }

    /// <summary>
    /// Each state has a pair of actions in VoucherOperation that set it and undo it, for example
    /// Error and ErrorCancel.
    /// </summary>
    [Serializable]
    public enum BillState
    {
        Draft = 0,
        Error = 1,
        Discard = 2,
        Book = 3,

        /// <summary>
        /// The states the journal's voucher audit step leaves out; numbers not shown by the project
        /// </summary>
        CancelSigned = 4,
        CancelAudit = 5,

        /// <summary>
        /// The asset bills' states: saved 1, posted 2, as the asset entry bill's service writes them
        /// </summary>
        Audit = 1,
        Posting = 2,

        /// <summary>
        /// A new voucher's state (the voucher bill page's copy): Draft
        /// </summary>
        Create = Draft
    }

 

    /// <summary>
    /// The numbers are bill type codes, grouped by module, such as 6600 to 6699 for assets and 7000
    /// upward for cash and bank, so new members should fall inside their module's range.
    /// </summary>
    public enum BillType
    {
        /// <summary>
        /// 记账凭证
        /// </summary>
        Voucher = 1,

        /// <summary>
        /// 现金日记账: the voucher service reads the cashier start date by it as the period set id,
        /// which is 2 wherever else that date is read
        /// </summary>
        现金日记账 = 2,

        /// <summary>
        /// 采购退货单 (the ERP's bill code 6)
        /// </summary>
        采购退货单 = 6,

        /// <summary>
        /// 销售退货单 (the ERP's bill code 45)
        /// </summary>
        销售退货单 = 45,

        /// <summary>
        /// 付款单 (the ERP's bill code 66, which the business-bill import page checks)
        /// </summary>
        GatheringBill = 66,

        /// <summary>
        /// 库存调整: no bill code for it is found in the project; 9000 is taken by no ERP bill.
        /// </summary>
        库存调整 = 9000,

        /// <summary>
        /// 出纳日记账: also the byte source type of vouchers made from journal entries, so it stays
        /// below 256 and off the voucher source types the code writes (0-6, 8, 10, 11, 20, 21);
        /// numbers not shown by the project
        /// </summary>
        出纳日记账 = 7,


 
        //资产   6600-6699
 

        /// <summary>
        /// 资产入账单（固定资产采购、在建资产转入单）6610
        /// </summary>
        AssetEntryBill = 6610,

        /// <summary>
        /// 资产减值准备提取单
        /// </summary>
        ImpairmentProvisionBill = 6630,

        /// <summary>
        /// 资产清理报废单
        /// </summary>
        AssetDecreaseBill = 6640,

        /// <summary>
        /// 资产转换单（资产类型发生转换：增加 减少 原值变化  折旧变化  调出地点 责任人 明细账(房产)转其他账 折旧提取方式变化）
        /// </summary>
        AssetChangeBill = 6650,
        AssetChange = 6650,
        /// <summary>
        /// 现金银行账模块
        /// </summary>
        CashierAccount = 7000,

        /// <summary>
        /// 银行对账单维护
        /// </summary>
        CashierAccountBill = 7010,
        /// <summary>
        /// 银行对账单查询
        /// </summary>
        CashierAccountBillList = 7020,
        /// <summary>
        /// 银行未达账查询
        /// </summary>
        CashierBankReconciliationList = 7030,
        /// <summary>
        /// 银行存款余额调节表查询
        /// </summary>
        CashierBankBalanceTablel = 7040,


    }

    /// <summary>
    /// The numbers may be stored with vouchers, so existing values must not be renumbered.
    /// </summary>
    [Serializable]
    public enum BillVoucherType
    {
        /// <summary>
        /// 记账
        /// </summary>
        Remember = 1, // 记账凭证

        /// <summary>
        /// 收款
        /// </summary>
        Collect = 2,

        /// <summary>
        /// 付款
        /// </summary>
        Pay = 3,

        /// <summary>
        /// 转账
        /// </summary>
        Turn = 4,

        /// <summary>
        /// The names the asset services give the vouchers they make: the voucher word 记, the
        /// default of VocherNoCodeDto.Type.
        /// </summary>
        Normal = Remember,
        Credit = Remember,
        Original = Remember,

        /// <summary>
        /// 结转损益: the carry-forward voucher of the month-end close, a transfer (转) voucher
        /// </summary>
        结转损益 = Turn,

        /// <summary>
        /// 记 (ji), the word a new voucher on the voucher bill page takes: Remember
        /// </summary>
        JVoucher = Remember,

        /// <summary>
        /// The asset bills' vouchers are written as the depreciation voucher is (Original); Auto and
        /// Manual also tell the decrease bill's voucher step a posting from the list's batch voucher
        /// </summary>
        Dispose = Remember,
        Auto = Remember,
        // numbers not shown by the project
        Manual = 5
    }

    /// <summary>
    /// What an asset voucher stands on: its source (5 for the asset bills' vouchers, as the entry
    /// and decrease lists delete them) and the bill its relation row names.
    /// </summary>
    public enum BillIndexItemType
    {
        Asset = 5,
        AssetEntryBill = BillType.AssetEntryBill
    }

    /// <summary>
    /// Operations come in pairs, with the odd value doing an action and the next even value undoing
    /// it, except Red at 11, which has no undo.
    /// </summary>
    public enum VoucherOperation
    {
        /// <summary>
        /// 标记错误
        /// </summary>
        Error = 1,

        /// <summary>
        /// 取消错误
        /// </summary>
        ErrorCancel = 2,

        /// <summary>
        /// 作废
        /// </summary>
        Discard = 3,

        /// <summary>
        /// 取消作废
        /// </summary>
        DiscardCancel = 4,

        /// <summary>
        /// 审核
        /// </summary>
        Reviewed = 5,

        /// <summary>
        /// 撤销审核
        /// </summary>
        ReviewedCancel = 6,

        /// <summary>
        /// 签字
        /// </summary>
        Sign = 7,

        /// <summary>
        /// 撤销签字
        /// </summary>
        SignCancel = 8,

        /// <summary>
        /// 记账
        /// </summary>
        Book = 9,

        /// <summary>
        /// 取消记账
        /// </summary>
        BookCancel = 10,

        /// <summary>
        /// 标红
        /// </summary>
        Red = 11,

        /// <summary>
        /// The voucher bill page's names: 审核 (Reviewed), 撤销审核 (ReviewedCancel), 取消记账 (BookCancel),
        /// as the voucher list's BatchUpdateStatus checks the same permissions for them
        /// </summary>
        Audit = Reviewed,
        AuditReverse = ReviewedCancel,
        BookReverse = BookCancel
    }
}
