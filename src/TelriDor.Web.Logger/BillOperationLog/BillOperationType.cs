namespace TelriDor.Web.Logger.BillOperationLog
{
    /// <summary>
    /// 操作类型（和Bill_OperateLogInfo的OperateLogTypeItem对应）
    /// </summary>
    public enum BillOperationType
    {
        /// <summary>
        /// 空操作
        /// </summary>
        Empty = -1,
        /// <summary>
        /// 新增
        /// </summary>
        Add = 0,
        /// <summary>
        /// 草稿复制生成的新建单据
        /// </summary>
        DraftCopy = 1,
        /// <summary>
        /// 处理复制生成的新建单据
        /// </summary>
        ProcessCopy = 2,
        /// <summary>
        /// 修改
        /// </summary>
        Modify = 3,
        /// <summary>
        /// 审核
        /// </summary>
        Pass = 4,
        /// <summary>
        /// 批量审核
        /// </summary>
        BatchPass = 5,
        /// <summary>
        /// 处理页修改
        /// </summary>
        ProcessModify = 6,
        /// <summary>
        /// 处理页辅助修改
        /// </summary>
        SupportModify = 7,
        /// <summary>
        /// 自动添加（接单备货时生成的采购订单）
        /// </summary>
        OrderAdd = 8,
        /// <summary>
        /// 自动添加（接单备货时生成的采购订单）
        /// </summary>
        ReplenishmentAdd = 9,
        /// <summary>
        /// 自动生成的交易资料
        /// </summary>
        StockDealAdd = 10,
        /// <summary>
        /// 联系人自动生成的库存账
        /// </summary>
        StockSumAdd = 11,
        /// <summary>
        /// 添加超低预警的商品
        /// </summary>
        StockAlermAdd = 12,
        /// <summary>
        /// 自动生成的交易资料币种汇率
        /// </summary>
        FinalRateAdd = 13,
        /// <summary>
        /// Excel导入生成的新建单据
        /// </summary>
        ExcelImport = 14,
        /// <summary>
        /// 红冲
        /// </summary>
        RedWord = 15,
        /// <summary>
        /// 订单页修改
        /// </summary>
        OrderModify = 16,
        /// <summary>
        /// 单位换算后修改生成的采购订单
        /// </summary>
        SearchOrderModify = 17,
        /// <summary>
        /// 根据原采购订单预警生成的采购订单
        /// </summary>
        OrderAutoAdd = 18,
        /// <summary>
        /// 设置待审核
        /// </summary>
        Auditing = 19,
        /// <summary>
        /// 审核通过
        /// </summary>
        AuditedPass = 20,
        /// <summary>
        /// 审核打回
        /// </summary>
        AuditTurnDown = 21,
        /// <summary>
        /// 反审核
        /// </summary>
        ReverseAudit = 22,
        /// <summary>
        /// 审核自己标记结束
        /// </summary>
        AuditSelfClose = 23,
        /// <summary>
        /// 修改核定数量
        /// </summary>
        ModifyVerifyMQty = 24,
        /// <summary>
        /// 收货订单新单
        /// </summary>
        ConfirmReceiveAdd= 25,
        /// <summary>
        /// The values from 26 to 30 carry no summaries. Their names stand as the only description.
        /// </summary>
        AddByPacketModule = 26,
        AddByExcel = 27,
        AutoPass = 28,
        AllotAutoAdd = 29,
        MRPAutoAdd = 30,
        /// <summary>
        /// 单据导入
        /// </summary>
        BillImport=-989,
        /// <summary>
        /// 批量审核
        /// </summary>
        BatchAuditor=31,
        /// <summary>
        /// 批量删除
        /// </summary>
        BatchDelete=32,
        /// <summary>
        /// 删除
        /// </summary>
        Delete=33,
        /// <summary>
        /// 批量反审核
        /// </summary>
        BatchReverseAuditor=34,
        /// <summary>
        /// 批量生单
        /// </summary>
        BatchGenBill = 35,
        /// <summary>
        /// 单据处理全量修改
        /// </summary>
        AllModify = 36,
        BuyAdd = 37,
        PacketAdd = 38,
        SaleAdd = 39,
        AutoAdd = 40,
        Accept = 41,
        FeedBack = 42,
        Allocate = 43,
        SaleOrderCopy = 44,
        BuyOrderCopy = 45,
        /// <summary>
        /// Values 46 and 47 are unused, as are the values between 49 and 59 and between 74 and 78.
        /// A new member must not reuse a number that is already stored.
        /// </summary>
        UnCheckAdd = 48,

        TaskAutoAdd = 60,
        /// <summary>
        /// 批量提交审核
        /// </summary>
        BatchSubmitAuditor = 61,
        //从活动单同步到生产发放单
        TaskAutoSync = 62,
        //自动生成领料单
        DispatchAutoAdd=63,
        //自动生成交接单
        HandOverAutoAdd=64,
        //生成生产汇报单
        TaskReportAutoAdd=65,
        //生成领料汇报单
        DispatchReportAutoAdd=66,
        //生成交接单汇报单
        HandOverReportAutoAdd=67,


        //终止订单测量
        StopBil = 70,
        //订单终止放弃
        FreeStopBill = 71,
        //终止订单子单测量
        StopDetailBill = 72,
        //单据子订单终止放弃
        FreeStopDetailBill = 73,
        //报损单生成采购订单
        ReportOriginalOrderAutoAdd = 79,
        //报损单生成生产相关单据
        ReportInventoryOrderAutoAdd = 80,
         //发生联动自动生成的订单
        OriginalOrderAutoAdd = 81,
        //发生联动自动生成的生产相关单据
        InventoryOrderAutoAdd = 82,

        /// <summary>
        /// 客户端添加
        /// </summary>
        AddByApp = 83,
        /// <summary>
        /// 客户端审核
        /// </summary>
        AuditByApp = 84,
        /// <summary>
        /// 客户端审核通过
        /// </summary>
        PassByApp = 85,
        /// <summary>
        /// 客户端设置为执行中
        /// </summary>
        AuditingByApp = 86,
        /// <summary>
        /// 客户端删除
        /// </summary>
        DeleteByApp = 87,
        /// <summary>
        /// 客户端修改
        /// </summary>
        ModifyByApp = 88,
        /// <summary>
        /// 客户端交接
        /// </summary>
        HandoverByApp = 89,

        /// <summary>
        /// 根据分拣终检报告生成样检单 
        /// </summary>
        GenPQSendToQC = 200,
        /// <summary>
        /// 生成采购验货报告单
        /// </summary>
        GenQCToBuyBill = 201,
        /// <summary>
        /// 生成采购退货单
        /// </summary>
        GenQCToBuyRejectBill = 202,
        /// <summary>
        /// 生成验货报告单(预送检-采购收货通知单)
        /// </summary>
        GenBuyOrderToBuyBill = 203,
        /// <summary>
        /// 生成采购退货单(预送检-采购收货通知单)
        /// </summary>
        GenBuyQCRejectToBuyOrderBill = 204,
        /// <summary>
        /// 生成分拣终检报告
        /// </summary>
        GenDispatchToPQSendBill = 205,
        /// <summary>
        /// 生成自制品退货单
        /// </summary>
        GenQCToSelfMadeRejectBill=206,
        /// <summary>
        /// 生成完成品入库单
        /// </summary>
        GenQCToSelfMadeReceiveBill=207,
        /// <summary>
        /// 生成完成品材料消耗单
        /// </summary>
        GenSelfMadeTaskToMaterialBill=208,
        /// <summary>
        /// 生成材料消耗回冲单
        /// </summary>
        GenSelfMadeTaskToMaterialBackBill = 209,
        /// <summary>
        /// 生成加工品入库单
        /// </summary>
        GenQCToSubcontractReceiveBill = 210,
        /// <summary>
        /// 生成加工品退货单
        /// </summary>
        GenQCToSubcontractRejectBill = 211,

        // The operations BillOperationLogHandler tells apart; numbers not shown by the project
        终审 = 90,
        正式 = 91,
        快捷单 = 92,
        快捷单快速修改 = 93,
        快捷单修改 = 94,
        修改构建新版本 = 95,
        草稿 = 96,
        保存草稿 = 97,
        正常订单反审核 = 98,
        正式审核反审核 = 99,
        生成订单 = 100,
        修改快捷单号 = 101,
        强制保存 = 102,
        导出 = 103,
        // numbers not shown by the project
        BillApportionDetailIn = 4200,
        BillApportionDetailInOne = 4201,
        // the report pages' bill generation
        生成 = 4300,
        GenPQBill = 4301,
        ReportInsert = 4302,
        销售发货单数量修改 = 4500,
        // bills generated from the self-made profit estimate: a price response (报价单) and a sale
        // order; numbers not shown by the project
        PR_Maker = 4600,
        SO_Add = 4601

    };
}
