namespace Ac.Business.TypeS.BasicSet
{
    /// <summary>
    /// 重构系统: the fixed-asset step
    /// </summary>
    public partial class SystemReconstructionService
    {
        /// <summary>
        /// 处理固定资产: vouchers made by the asset bills (SourceType 5) and by depreciation runs
        /// (SourceType 6) are bill-made vouchers, so they go with the bill-made vouchers of
        /// RetainBillCreateVoucher, the same way: those with BillState 3 are kept. The asset cards stay.
        /// </summary>
        private void HandlingAssets()
        {
            if (!buildParams.RetainBillCreateVoucher)
            {
                sql += @"
                TRUNCATE TABLE #TempId
                INSERT INTO #TempId  ( id )
                SELECT Id FROM Ac_Bill_Voucher_Index WHERE SourceType IN (5,6) AND BillState != 3
                DELETE Ac_Bill_Voucher_Index WHERE ID IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Item WHERE Mid IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Relation WHERE VoucherId IN (SELECT Id FROM #TempId);
                DELETE Ac_Bill_Voucher_Distribution WHERE VoucherId IN (SELECT Id FROM #TempId); ";
            }
        }
    }
}
