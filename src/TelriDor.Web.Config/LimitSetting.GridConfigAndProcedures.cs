
/*
 * Exposes a long run of read-only static bool flags. Each flag says whether one operation is
 * permitted: restoring or retitling grid columns, handling third-party invoices, importing bills
 * and prices, setting up reports and formulas, and maintaining work groups, procedures, procedure
 * flows, equipment and the self-made production bills and their reports. No flag holds state.
 * Every getter passes one OperatorLimit member to GetValue and returns its answer as it stands. So
 * each read asks afresh, and callers may read the flags in any order and as often as they like.
 */
namespace TelriDor.Web.Config
{

    /// <summary>
    /// 这是内置权限配置，不属于业务员本身权限设置；此类定义的权限属性禁用移到业务员的权限组做配置，会自行覆盖
    /// </summary>
    public static partial class LimitSetting
    {

        #region

        /// <summary>
        /// GridView列配置允许还原
        /// </summary>
        public static bool LIMIT_GRIDCONFIG_VISIBLE_RESTOR
        {
            // No backing field sits behind this property. The value is fetched through GetValue on
            // each read rather than captured once, so a screen that reads it at load and again
            // later gets whatever GetValue returns at each moment.
            get
            {
                // The OperatorLimit member passed here has the same name as the property, and most
                // flags below follow that pattern. Keeping the two names in step means that
                // searching for either one finds the other.
                return GetValue(OperatorLimit.LIMIT_GRIDCONFIG_VISIBLE_RESTOR);
            }
        }

        /// <summary>
        /// GridView列配置允许自定义列标题
        /// </summary>
        public static bool LIMIT_GRIDCONFIG_MODIFYCAPTION
        {
            // Editing column titles is its own key, separate from the restore flag above. A grid
            // can therefore allow one action and refuse the other, because nothing in these
            // getters ties them together.
            get
            {
                return GetValue(OperatorLimit.LIMIT_GRIDCONFIG_MODIFYCAPTION);
            }

        }


        /// <summary>
        /// 允许查看第三方发票单
        /// </summary>
        public static bool LIMIT_ALLOWSEE_THIERINVOICE
        {
            // The property name says SEE, but the key it reads says VIEW. When tracing where this
            // permission is granted, search for LIMIT_ALLOWVIEW_THIERINVOICE, not for a key
            // spelled like the property.
            get { return GetValue(OperatorLimit.LIMIT_ALLOWVIEW_THIERINVOICE); }
        }
        /// <summary>
        /// 允许修改第三方发票单
        /// </summary>
        public static bool LIMIT_ALLOWMODIFY_THIERINVOICE
        {
            // Modifying reads a different key from viewing, and this getter does not consult the
            // view flag. Whether a user needs both before editing is left to whoever reads them.
            get { return GetValue(OperatorLimit.LIMIT_ALLOWMODIFY_THIERINVOICE); }
        }
        /// <summary>
        /// 允许账单批量审核
        /// </summary>
        public static bool LIMIT_BILLBACTHREVIEW
        {
            // Batch review has its own key, apart from the single-bill operations elsewhere. A
            // caller checking this flag learns nothing about the invoice-generation flags that
            // follow.
            get { return GetValue(OperatorLimit.LIMIT_BILLBACTHREVIEW); }
        }
        /// <summary>
        /// 允许账单批量生成发票
        /// </summary>
        public static bool LIMIT_STOPPAYBILL_MAKEINVOICE
        {
            // This flag and the next form a pair with separate keys for the two bill kinds their
            // names point to. Each is answered independently, so allowing invoice generation for
            // one kind does not allow it for the other.
            get { return GetValue(OperatorLimit.LIMIT_STOPPAYBILL_MAKEINVOICE); }
        }
        /// <summary>
        /// 允许收账单批量生成发票
        /// </summary>
        public static bool LIMIT_STOPRECEIVEBILL_MAKEINVOICE
        {
            // This is the second half of the pair above. Its key differs from the previous one
            // only in the bill kind it names.
            get { return GetValue(OperatorLimit.LIMIT_STOPRECEIVEBILL_MAKEINVOICE); }
        }

        /// <summary>
        /// This opens a run of four history view flags covering history, offer, purchase and
        /// enquiry prices, going by their keys. Each maps to its own key and no getter here
        /// combines them. A screen showing several history columns has to read each flag it depends
        /// on.
        /// </summary>
        public static bool LIMIT_PTYPEHISTORYPRICE_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_PTYPEHISTORYPRICE_VIEW); }
        }
        /// <summary>
        /// The offer-price history is answered separately from the general history flag just above.
        /// </summary>
        public static bool LIMIT_PTYPEHISTORYOFFERPRICE_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_PTYPEHISTORYOFFERPRICE_VIEW); }

        }
        /// <summary>
        /// The purchase-price history reads its own key. Granting the offer or general history does
        /// not carry over to it through this code.
        /// </summary>
        public static bool LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_PTYPEHISTORYPURCHASEPRICE_VIEW); }
        }
        /// <summary>
        /// This is the last of the four history flags and reads a key of the same name.
        /// </summary>
        public static bool LIMIT_PTYPEHISTORYENQUIRYPRICE_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_PTYPEHISTORYENQUIRYPRICE_VIEW); }

        }

        /// <summary>
        /// Viewing BOM items whose audit failed is a distinct permission. This getter returns
        /// GetValue's answer for that key alone, with no link to the BOM settings flag further
        /// down.
        /// </summary>
        public static bool LIMIT_BOM_AUDITFAILURE_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_BOM_AUDITFAILURE_VIEW); }
        }

        /// <summary>
        /// The meaning of this flag rests on the OperatorLimit member of the same name. The getter
        /// adds no logic of its own.
        /// </summary>
        public static bool LIMIT_FORECAST_MAOLI
        {
            get { return GetValue(OperatorLimit.LIMIT_FORECAST_MAOLI); }
        }

        /// <summary>
        /// The key covers details of other bills, as the name states. Like its neighbours, it is
        /// read fresh on every access.
        /// </summary>
        public static bool LIMIT_OTHERBILL_DETAIL
        {
            get { return GetValue(OperatorLimit.LIMIT_OTHERBILL_DETAIL); }
        }


        /// <summary>
        /// Query, print and export for material consumption statistics are three separate keys.
        /// Granting query alone leaves print and export as GetValue reports them, because none of
        /// these three getters consults another.
        /// </summary>
        public static bool LIMIT_MATERIALCONSUMPTION_STATISTICS_QUERY
        {
            get { return GetValue(OperatorLimit.LIMIT_MATERIALCONSUMPTION_STATISTICS_QUERY); }
        }
        /// <summary>
        /// Printing the material consumption statistics is answered on its own key. It is
        /// independent of the query flag above.
        /// </summary>
        public static bool LIMIT_MATERIALCONSUMPTION_STATISTICS_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_MATERIALCONSUMPTION_STATISTICS_PRINT); }
        }
        /// <summary>
        /// Export is the third flag of the trio and is likewise answered separately.
        /// </summary>
        public static bool LIMIT_MATERIALCONSUMPTION_STATISTICS_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_MATERIALCONSUMPTION_STATISTICS_EXPORT); }
        }


        /// <summary>
        /// 允许导入价格管理信息
        /// </summary>
        public static bool LIMIT_PRICE_MANAGE_INFO_IMPORT
        {
            // Importing price management information and importing price tracking, on the next
            // flag, are two keys. A caller needs to read the one that matches the import it is
            // about to run.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_MANAGE_INFO_IMPORT); }
        }
        /// <summary>
        /// 允许导入价格跟踪
        /// </summary>
        public static bool LIMIT_PRICE_TRACK_IMPORT
        {
            // This is the price tracking import flag. Like the rest, it is a direct pass-through
            // to GetValue.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_TRACK_IMPORT); }
        }

        /// <summary>
        /// 允许终止生效单据
        /// </summary>
        public static bool LIMIT_DELETE_PASS_BILL
        {
            // The key read here is LIMIT_DELETE_PASS_BILL. That is the name to search for when
            // tracing this permission.
            get { return GetValue(OperatorLimit.LIMIT_DELETE_PASS_BILL); }
        }

        /// <summary>
        /// 允许修改条码打印单据的单价
        /// </summary>
        public static bool LIMIT_ALLOWMODIFY_BARCODEPRINT_UNITPRICE
        {
            // This flag guards unit-price edits on barcode-print bills only. Price changes on
            // other bill types are governed by their own flags, if any.
            get { return GetValue(OperatorLimit.LIMIT_ALLOWMODIFY_BARCODEPRINT_UNITPRICE); }
        }

        /// <summary>
        /// 允许查看本地电脑信息
        /// </summary>
        public static bool LIMIT_LOCALDEVICE_INFO
        {
            // Access to local device information is a single flag with no companion print or
            // export flags in this set.
            get { return GetValue(OperatorLimit.LIMIT_LOCALDEVICE_INFO); }
        }

        /// <summary>
        /// 其它入单允许导入
        /// </summary>
        public static bool LIMIT_OTHERIN_BILL_IMPORT
        {
            // Three bill-type imports follow here: other-in, other-out and inventory. Each has its
            // own key, so allowing one import does not open the others.
            get { return GetValue(OperatorLimit.LIMIT_OTHERIN_BILL_IMPORT); }
        }

        /// <summary>
        /// 其它出单允许导入
        /// </summary>
        public static bool LIMIT_OTHEROUT_BILL_IMPORT
        {
            // The other-out import flag is separate from the other-in flag above.
            get { return GetValue(OperatorLimit.LIMIT_OTHEROUT_BILL_IMPORT); }
        }

        /// <summary>
        /// 盘库单允许导入
        /// </summary>
        public static bool LIMIT_INVENTORY_BILL_IMPORT
        {
            // The inventory bill import is the last of the three and reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_INVENTORY_BILL_IMPORT); }
        }

        /// <summary>
        /// 允许成本校核反写销售价
        /// </summary>
        public static bool LIMIT_CHECKREC_SALE_PRICE

        {
            // This is a one-key permission. The getter does not look at any pricing or import
            // flags around it.
            get { return GetValue(OperatorLimit.LIMIT_CHECKREC_SALE_PRICE); }
        }

        /// <summary>
        /// 允许导入采购需求
        /// </summary>
        public static bool LIMIT_BUY_REQUEST_IMPORT
        {
            // Importing purchase requests and importing enquiries, on the next flag, read
            // different keys.
            get { return GetValue(OperatorLimit.LIMIT_BUY_REQUEST_IMPORT); }
        }

        /// <summary>
        /// 允许询价导入
        /// </summary>
        public static bool LIMIT_ASK_PRICE_IMPORT
        {
            // The enquiry import flag is independent of the purchase-request import above and of
            // the price-response import further down.
            get { return GetValue(OperatorLimit.LIMIT_ASK_PRICE_IMPORT); }
        }

        /// <summary>
        /// 销售毛利统计报表查询
        /// </summary>
        public static bool LIMIT_SALESGROSSPROFITSTATISTICS_SEARCH

        {
            // Search, print and export of the sales gross profit statistics report are three keys.
            // Each getter answers only its own, so a report screen that offers all three actions
            // checks each one.
            get { return GetValue(OperatorLimit.LIMIT_SALESGROSSPROFITSTATISTICS_SEARCH); }
        }
        /// <summary>
        /// 销售毛利统计报表打印
        /// </summary>
        public static bool LIMIT_SALESGROSSPROFITSTATISTICS_PRINT

        {
            // Printing this report is decided by its own key, not by the search flag.
            get { return GetValue(OperatorLimit.LIMIT_SALESGROSSPROFITSTATISTICS_PRINT); }
        }
        /// <summary>
        /// 销售毛利统计报表导出
        /// </summary>
        public static bool LIMIT_SALESGROSSPROFITSTATISTICS_EXPORT

        {
            // Export is the last of the sales gross profit trio and is read independently.
            get { return GetValue(OperatorLimit.LIMIT_SALESGROSSPROFITSTATISTICS_EXPORT); }
        }

        /// <summary>
        /// 允许导入询价回复
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_IMPORT
        {
            // Importing enquiry replies has its own key, separate from the enquiry import and from
            // the stop flag for replies below.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_IMPORT); }
        }
        /// <summary>
        /// 允许复制单据
        /// </summary>
        public static bool LIMIT_ALLOW_COPYBILL
        {
            // The general copy flag and the order-specific copy flags further down read different
            // keys. This getter does not fold them together, so whether copying an order also
            // needs this flag is up to the caller.
            get { return GetValue(OperatorLimit.LIMIT_ALLOW_COPYBILL); }
        }
        /// <summary>
        /// 允许修改采需单据
        /// </summary>
        public static bool LIMIT_MODIFY_REQUESTBILL
        {
            // Modifying purchase-request bills is answered on its own key. It does not depend on
            // the request import flag.
            get { return GetValue(OperatorLimit.LIMIT_MODIFY_REQUESTBILL); }
        }
        /// <summary>
        /// 询价单
        /// </summary>
        public static bool LIMIT_MODIFY_ASKPRICEBILL
        {
            // Modifying enquiry bills reads its own key, separate from the request-bill flag
            // above.
            get { return GetValue(OperatorLimit.LIMIT_MODIFY_ASKPRICEBILL); }
        }
        /// <summary>
        /// 查看生产计划表
        /// </summary>
        public static bool LIMIT_SelfMadePlanSchedule_View
        {
            // This key keeps the mixed-case spelling of the property name. Search for it exactly
            // as written.
            get { return GetValue(OperatorLimit.LIMIT_SelfMadePlanSchedule_View); }
        }
        /// <summary>
        /// 查看生产统计表
        /// </summary>
        public static bool LIMIT_SelfMadeSynthesize_View
        {
            // This is the second mixed-case flag. Its key is distinct from the plan schedule flag
            // above.
            get { return GetValue(OperatorLimit.LIMIT_SelfMadeSynthesize_View); }
        }

        /// <summary>
        /// 终止采需或询价
        /// </summary>
        public static bool LIMIT_BUY_ASKPRICE_STOP
        {
            // A single key governs stopping both requests and enquiries, as its name states.
            // Stopping replies, however, has its own flag next.
            get { return GetValue(OperatorLimit.LIMIT_BUY_ASKPRICE_STOP); }
        }
        /// <summary>
        /// 询价回复单
        /// </summary>
        public static bool LIMIT_PRICE_RESPONSE_STOP
        {
            // Stopping enquiry replies is answered separately from the request and enquiry stop
            // flag above.
            get { return GetValue(OperatorLimit.LIMIT_PRICE_RESPONSE_STOP); }
        }
        /// <summary>
        /// 允许销售订单复制
        /// </summary>
        public static bool LIMIT_ALLOWCOPY_SALEORDER
        {
            // Copying sales orders reads a key of its own, apart from the general copy flag and
            // from the purchase-order copy flag.
            get { return GetValue(OperatorLimit.LIMIT_ALLOWCOPY_SALEORDER); }
        }
        /// <summary>
        /// 允许采购订单复制
        /// </summary>
        public static bool LIMIT_ALLOWCOPY_BUYORDER
        {
            // Copying purchase orders is independent of the sales-order copy flag just above.
            get { return GetValue(OperatorLimit.LIMIT_ALLOWCOPY_BUYORDER); }
        }
        /// <summary>
        /// 快递鸟账号配置
        /// </summary>
        public static bool LIMIT_EXPRESSBIRD_ACCOUNTCONFIG
        {
            // Account configuration for this courier service is a single flag, separate from the
            // courier company archive flags that follow.
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSBIRD_ACCOUNTCONFIG); }
        }


        /// <summary>
        /// 快递公司基础档案查询
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_VIEW
        {
            // The courier company archive has seven flags: view, add, modify, stop, delete, print
            // and export. Each reads its own key, so granting view does not grant any action
            // beyond it.
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_VIEW); }
        }
        /// <summary>
        /// 快递公司基础档案新增
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_ADD
        {
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_ADD); }
        }
        /// <summary>
        /// 快递公司基础档案修改
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_MODIFY); }
        }
        /// <summary>
        /// 快递公司基础档案终止
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_STOP
        {
            // Stopping an archive entry and deleting one, on the next flag, are distinct keys. A
            // user may hold one without the other.
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_STOP); }
        }
        /// <summary>
        /// 快递公司基础档案删除
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_DELETE
        {
            // The delete flag is answered independently of the stop flag above.
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_DELETE); }
        }
        /// <summary>
        /// 快递公司基础档案打印
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_PRINT); }
        }
        /// <summary>
        /// 快递公司基础档案导出
        /// </summary>
        public static bool LIMIT_EXPRESSCMP_BASE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_EXPRESSCMP_BASE_EXPORT); }
        }


        /// <summary>
        /// 价格类型查询
        /// </summary>
        public static bool LIMIT_MEMOPTYPE_SEARCH
        {
            // Price types have search, print and export flags, plus a separate flag for renaming.
            // Each one is read from its own key.
            get { return GetValue(OperatorLimit.LIMIT_MEMOPTYPE_SEARCH); }
        }
        /// <summary>
        /// 价格类型打印
        /// </summary>
        public static bool LIMIT_MEMOPTYPE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_MEMOPTYPE_PRINT); }
        }
        /// <summary>
        /// 价格类型导出
        /// </summary>
        public static bool LIMIT_MEMOPTYPE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_MEMOPTYPE_EXPORT); }
        }
        /// <summary>
        /// 价格类型名称修改权限
        /// </summary>
        public static bool LIMIT_ALLOW_MODIFYPRICENAME
        {
            // Renaming price types is not part of the search, print or export trio. It reads a key
            // of its own.
            get { return GetValue(OperatorLimit.LIMIT_ALLOW_MODIFYPRICENAME); }
        }

        /// <summary>
        /// 报表查询
        /// </summary>
        public static bool LIMIT_REPORTQUERYCONDITION_CONFIG
        {
            // This flag reads LIMIT_REPORTQUERYCONDITION_CONFIG directly.
            get { return GetValue(OperatorLimit.LIMIT_REPORTQUERYCONDITION_CONFIG); }
        }

        /// <summary>
        /// 配置报表查询条件
        /// </summary>
        public static bool LIMIT_REPORT_CUSTOMSETTINGS
        {
            get { return GetValue(OperatorLimit.LIMIT_REPORTQUERYCONDITION_CONFIG); }
        }

        /// <summary>
        /// 配置BOM查询条件
        /// </summary>
        public static bool LIMIT_BOM_CUSTOMSETTINGS
        {
            // The BOM settings flag is separate from the report settings flags above and from the
            // BOM audit view flag earlier.
            get { return GetValue(OperatorLimit.LIMIT_BOM_CUSTOMSETTINGS); }
        }
        /// <summary>
        /// 允许删除单据日志
        /// </summary>
        public static bool LIMIT_DELETE_BILLLOG
        {
            // Deleting bill logs and deleting the log of deleted bills, on the next flag, are two
            // keys. Holding one says nothing about the other.
            get { return GetValue(OperatorLimit.LIMIT_DELETE_BILLLOG); }
        }
        /// <summary>
        /// 允许删除删除单据日志
        /// </summary>
        public static bool LIMIT_DELETEBILLDELETELOG
        {
            // This flag covers only the deletion log, not ordinary bill logs.
            get { return GetValue(OperatorLimit.LIMIT_DELETEBILLDELETELOG); }
        }
        /// <summary>
        /// 报表公式设置
        /// </summary>
        public static bool LIMIT_REPORT_FORMULASET
        {
            // Report formula settings and bill formula settings, on the next flag, read separate
            // keys, so each area can be allowed on its own.
            get { return GetValue(OperatorLimit.LIMIT_REPORT_FORMULASET); }
        }
        /// <summary>
        /// 单据公式设置
        /// </summary>
        public static bool LIMIT_BILL_FORMULASET
        {
            get { return GetValue(OperatorLimit.LIMIT_BILL_FORMULASET); }
        }



        /// <summary>
        /// 工序组基础档案查询
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_VIEW
        {
            // Work groups have nine flags: view, add, modify, add-lower, stop, delete, print,
            // export and import. Each one reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_VIEW); }
        }
        /// <summary>
        /// 工序组基础档案增加
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_ADD
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_ADD); }
        }
        /// <summary>
        /// 工序组基础档案修改
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_MODIFY); }
        }
        /// <summary>
        /// 工序组基础档案增加下级
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_ADDLOWERLIMIT
        {
            // Adding a lower level is a key separate from plain add. A caller that allows one
            // still has to read the other.
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_ADDLOWERLIMIT); }
        }
        /// <summary>
        /// 工序组基础档案终止
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_STOP
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_STOP); }
        }
        /// <summary>
        /// 工序组基础档案删除
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_DELETE); }
        }
        /// <summary>
        /// 工序组基础档案打印
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_PRINT); }
        }
        /// <summary>
        /// 工序组基础档案导出
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_EXPORT); }
        }
        /// <summary>
        /// 工序组基础档案导入
        /// </summary>
        public static bool LIMIT_WORKGROUP_BASE_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_WORKGROUP_BASE_IMPORT); }
        }

        /// <summary>
        /// 工序基础档案查询
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_VIEW
        {
            // Procedures use the same nine-flag set as work groups. The keys are distinct, so
            // rights on work groups do not extend to procedures here.
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_VIEW); }
        }
        /// <summary>
        /// 工序基础档案增加
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_ADD
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_ADD); }
        }
        /// <summary>
        /// 工序基础档案修改
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_MODIFY); }
        }
        /// <summary>
        /// 工序基础档案增加下级
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_ADDLOWERLIMIT
        {
            // The add-lower flag for procedures reads its own key, separate from the procedure add
            // flag.
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_ADDLOWERLIMIT); }
        }
        /// <summary>
        /// 工序基础档案终止
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_STOP
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_STOP); }
        }
        /// <summary>
        /// 工序基础档案删除
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_DELETE); }
        }
        /// <summary>
        /// 工序基础档案打印
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_PRINT); }
        }
        /// <summary>
        /// 工序基础档案导出
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_EXPORT); }
        }
        /// <summary>
        /// 工序基础档案导入
        /// </summary>
        public static bool LIMIT_PROCEDURE_BASE_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDURE_BASE_IMPORT); }
        }

        /// <summary>
        /// 工序流程基础档案查询
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_VIEW
        {
            // Procedure flows have eight flags: view, add, modify, stop, delete, print, export and
            // import. There is no add-lower flag for them.
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_VIEW); }
        }
        /// <summary>
        /// 工序流程基础档案增加
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_ADD
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_ADD); }
        }
        /// <summary>
        /// 工序流程基础档案修改
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_MODIFY); }
        }
        /// <summary>
        /// 工序流程基础档案终止
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_STOP
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_STOP); }
        }
        /// <summary>
        /// 工序流程基础档案删除
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_DELETE); }
        }
        /// <summary>
        /// 工序流程基础档案打印
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_PRINT); }
        }
        /// <summary>
        /// 工序流程基础档案导出
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_EXPORT); }
        }
        /// <summary>
        /// 工序流程基础档案导入
        /// </summary>
        public static bool LIMIT_PROCEDUREFLOW_BASE_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_PROCEDUREFLOW_BASE_IMPORT); }
        }

        /// <summary>
        /// 设备基础档案查询
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_VIEW
        {
            // Equipment has the same nine flags as work groups and procedures, including
            // add-lower, each with its own key.
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_VIEW); }
        }
        /// <summary>
        /// 设备基础档案增加
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_ADD
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_ADD); }
        }
        /// <summary>
        /// 设备基础档案修改
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_MODIFY); }
        }
        /// <summary>
        /// 设备基础档案增加下级
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_ADDLOWERLIMIT
        {
            // The equipment add-lower key is separate from equipment add, just as it is for the
            // other archives.
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_ADDLOWERLIMIT); }
        }
        /// <summary>
        /// 设备基础档案终止
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_STOP
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_STOP); }
        }
        /// <summary>
        /// 设备基础档案删除
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_DELETE); }
        }
        /// <summary>
        /// 设备基础档案打印
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_PRINT); }
        }
        /// <summary>
        /// 设备基础档案导出
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_EXPORT); }
        }
        /// <summary>
        /// 设备基础档案导入
        /// </summary>
        public static bool LIMIT_EQUIPMENT_BASE_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_EQUIPMENT_BASE_IMPORT); }
        }

        /// <summary>
        /// 自制生产派工单
        /// </summary>
        public static bool LIMIT_SELFMADEDISPATCH_BILL
        {
            // The dispatch bill has a bare flag plus print, export, modify, view and delete flags.
            // All six keys are distinct.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL); }
        }
        /// <summary>
        /// Reading the bare dispatch flag above tells nothing about this or the other suffixed
        /// flags, because each getter reads only its own key.
        /// </summary>
        public static bool LIMIT_SELFMADEDISPATCH_BILL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL_PRINT); }
        }
        public static bool LIMIT_SELFMADEDISPATCH_BILL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL_EXPORT); }
        }
        public static bool LIMIT_SELFMADEDISPATCH_BILL_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL_MODIFY); }
        }
        public static bool LIMIT_SELFMADEDISPATCH_BILL_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL_VIEW); }
        }
        public static bool LIMIT_SELFMADEDISPATCH_BILL_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCH_BILL_DELETE); }
        }

        /// <summary>
        /// 自制生产交接单
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVER_BILL
        {
            // The handover bill repeats the dispatch layout: a bare flag and five suffixed flags,
            // each on its own key.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL); }
        }
        public static bool LIMIT_SELFMADEHANDOVER_BILL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL_PRINT); }
        }
        public static bool LIMIT_SELFMADEHANDOVER_BILL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL_EXPORT); }
        }
        public static bool LIMIT_SELFMADEHANDOVER_BILL_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL_MODIFY); }
        }
        public static bool LIMIT_SELFMADEHANDOVER_BILL_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL_VIEW); }
        }
        public static bool LIMIT_SELFMADEHANDOVER_BILL_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVER_BILL_DELETE); }
        }

        /// <summary>
        /// 自制生产汇报单
        /// </summary>
        public static bool LIMIT_SELFMADETICKET_BILL
        {
            // The ticket bill has the same six flags as dispatch and handover, plus an import
            // flag, for seven keys in total.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL); }
        }
        public static bool LIMIT_SELFMADETICKET_BILL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_PRINT); }
        }
        public static bool LIMIT_SELFMADETICKET_BILL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_EXPORT); }
        }
        public static bool LIMIT_SELFMADETICKET_BILL_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_MODIFY); }
        }
        public static bool LIMIT_SELFMADETICKET_BILL_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_VIEW); }
        }
        public static bool LIMIT_SELFMADETICKET_BILL_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_DELETE); }
        }
        /// <summary>
        /// Import exists for ticket bills but not for dispatch or handover bills in this set.
        /// </summary>
        public static bool LIMIT_SELFMADETICKET_BILL_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKET_BILL_IMPORT); }
        }

        /// <summary>
        /// 自制生产派工单明细查询
        /// </summary>
        public static bool LIMIT_SELFMADEDISPATCHDETAIL_SEARCH
        {
            // Search, print and export for the dispatch detail report are three keys. They are
            // separate from the dispatch bill flags above.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCHDETAIL_SEARCH); }
        }
        /// <summary>
        /// 自制生产派工单明细打印
        /// </summary>
        public static bool LIMIT_SELFMADEDISPATCHDETAIL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCHDETAIL_PRINT); }
        }
        /// <summary>
        /// 自制生产派工单明细导出
        /// </summary>
        public static bool LIMIT_SELFMADEDISPATCHDETAIL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEDISPATCHDETAIL_EXPORT); }
        }

        /// <summary>
        /// 自制生产交接单明细查询
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERDETAIL_SEARCH
        {
            // The handover detail report has its own search, print and export trio. It is
            // independent of the handover bill flags.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERDETAIL_SEARCH); }
        }
        /// <summary>
        /// 自制生产交接单明细打印
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERDETAIL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERDETAIL_PRINT); }
        }
        /// <summary>
        /// 自制生产交接单明细导出
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERDETAIL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERDETAIL_EXPORT); }
        }

        /// <summary>
        /// 自制生产交接状态统计表查询
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERSTATUS_SEARCH
        {
            // The handover status report reads three further keys, apart from the handover detail
            // trio.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERSTATUS_SEARCH); }
        }
        /// <summary>
        /// 自制生产交接状态统计表打印
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERSTATUS_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERSTATUS_PRINT); }
        }
        /// <summary>
        /// 自制生产交接状态统计表导出
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERSTATUS_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERSTATUS_EXPORT); }
        }

        /// <summary>
        /// 自制生产交接单明细汇报统计表查询
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERTRACK_SEARCH
        {
            // These keys end in TRACK. Search for that spelling when tracing the handover detail
            // reporting flags.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERTRACK_SEARCH); }
        }
        /// <summary>
        /// 自制生产交接单明细汇报统计表打印
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERTRACK_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERTRACK_PRINT); }
        }
        /// <summary>
        /// 自制生产交接单明细汇报统计表导出
        /// </summary>
        public static bool LIMIT_SELFMADEHANDOVERTRACK_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEHANDOVERTRACK_EXPORT); }
        }

        /// <summary>
        /// 自制生产汇报单明细查询
        /// </summary>
        public static bool LIMIT_SELFMADETICKETLIST_SEARCH
        {
            // The ticket reports use two trios, one with keys ending in LIST and one ending in
            // DETAIL. Match flags to reports by the exact key, not by the suffix alone.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETLIST_SEARCH); }
        }
        /// <summary>
        /// 自制生产汇报单明细打印
        /// </summary>
        public static bool LIMIT_SELFMADETICKETLIST_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETLIST_PRINT); }
        }
        /// <summary>
        /// 自制生产汇报单明细导出
        /// </summary>
        public static bool LIMIT_SELFMADETICKETLIST_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETLIST_EXPORT); }
        }

        /// <summary>
        /// 自制生产汇报单汇总统计表查询
        /// </summary>
        public static bool LIMIT_SELFMADETICKETDETAIL_SEARCH
        {
            // This is the second ticket report trio. Its search, print and export flags are
            // separate from the LIST trio above.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETDETAIL_SEARCH); }
        }
        /// <summary>
        /// 自制生产汇报单汇总统计表打印
        /// </summary>
        public static bool LIMIT_SELFMADETICKETDETAIL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETDETAIL_PRINT); }
        }
        /// <summary>
        /// 自制生产汇报单汇总统计表导出
        /// </summary>
        public static bool LIMIT_SELFMADETICKETDETAIL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADETICKETDETAIL_EXPORT); }
        }


        /// <summary>
        /// 自制生产审核工艺流程
        /// </summary>
        public static bool LIMIT_AUDIT_PROCEDUREFLOW
        {
            // Auditing procedure flows is a key apart from the eight procedure flow archive flags
            // above.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_PROCEDUREFLOW); }
        }

        /// <summary>
        /// 自制生产审核派工单
        /// </summary>
        public static bool LIMIT_AUDIT_SELFMADEDISPATCH
        {
            // Auditing dispatch bills has its own key. It is distinct from both the dispatch
            // modify flag and the stop flag next.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_SELFMADEDISPATCH); }
        }
        public static bool LIMIT_STOP_CANCELSTOP_SELFMADEDISPATCH
        {
            // A single key governs both stopping a dispatch and cancelling that stop, as its name
            // states.
            get { return GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_SELFMADEDISPATCH); }
        }

        /// <summary>
        /// 自制生产审核交接单
        /// </summary>
        public static bool LIMIT_AUDIT_SELFMADEHANDOVER
        {
            // Auditing handover bills reads its own key, separate from the dispatch audit flag.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_SELFMADEHANDOVER); }
        }

        /// <summary>
        /// 自制生产审核汇报单
        /// </summary>
        public static bool LIMIT_AUDIT_SELFMADETICKET
        {
            // Auditing ticket bills is a key distinct from the handover and dispatch audit flags.
            get { return GetValue(OperatorLimit.LIMIT_AUDIT_SELFMADETICKET); }
        }

        /// <summary>
        /// 工序计件自制生产派工单批量修改
        /// </summary>
        public static bool LIMIT_BATCH_MODIFY_PROCEDURESALARY
        {
            // Batch modification of procedure pay is separate from any single-bill modify flag.
            get { return GetValue(OperatorLimit.LIMIT_BATCH_MODIFY_PROCEDURESALARY); }
        }
        /// <summary>
        /// 允许修改其它自制生产派工单
        /// </summary>
        public static bool LIMIT_OTHER_SELFMADEDISPATCH_MODIFY
        {
            // Modifying other dispatch bills reads a different key from
            // LIMIT_SELFMADEDISPATCH_BILL_MODIFY. A caller that must handle both cases reads each
            // flag.
            get { return GetValue(OperatorLimit.LIMIT_OTHER_SELFMADEDISPATCH_MODIFY); }
        }

        /// <summary>
        /// 允许修改其它交接单
        /// </summary>
        public static bool LIMIT_OTHER_SELFMADEHANDOVER_MODIFY
        {
            // This is the handover counterpart of the flag above. It is independent of the
            // handover bill modify flag.
            get { return GetValue(OperatorLimit.LIMIT_OTHER_SELFMADEHANDOVER_MODIFY); }
        }

        /// <summary>
        /// 允许修改其它汇报单
        /// </summary>
        public static bool LIMIT_OTHER_SELFMADETICKET_MODIFY
        {
            // This is the ticket counterpart. It reads a key apart from the ticket bill modify
            // flag.
            get { return GetValue(OperatorLimit.LIMIT_OTHER_SELFMADETICKET_MODIFY); }
        }

        /// <summary>
        /// 工序计件自生产校核单价
        /// </summary>
        public static bool LIMIT_CHECKPROCEDURESALARY
        {
            // Checking procedure unit prices is separate from the batch pay modification flag
            // above.
            get { return GetValue(OperatorLimit.LIMIT_CHECKPROCEDURESALARY); }
        }

        /// <summary>
        /// 自制生产盘点单
        /// </summary>
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL
        {
            // The stock check bill has a bare flag plus print, export, import, modify, view and
            // delete flags. All seven keys are distinct.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_PRINT); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_EXPORT); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_IMPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_IMPORT); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_MODIFY); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_VIEW); }
        }
        public static bool LIMIT_SELFMADESTOCKCHECK_BILL_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADESTOCKCHECK_BILL_DELETE); }
        }

        /// <summary>
        /// 自制生产报损单
        /// </summary>
        public static bool LIMIT_SELFMADELOSS_BILL
        {
            // The loss bill has eight flags: the bare flag, pass, load, print, export, modify,
            // view and delete. Each reads its own key.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL); }
        }
        /// <summary>
        /// 自制生产报损单允许审核
        /// </summary>
        public static bool LIMIT_SELFMADELOSS_BILL_PASS
        {
            // Passing a loss bill is answered apart from modifying it, so a user may edit without
            // approving, or the reverse.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_PASS); }
        }
        /// <summary>
        /// 自制生产报损单允许下推
        /// </summary>
        public static bool LIMIT_SELFMADELOSS_BILL_LOAD
        {
            // The load flag is independent of the pass flag above. This getter does not require
            // the bill to be passed.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_LOAD); }
        }
        public static bool LIMIT_SELFMADELOSS_BILL_PRINT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_PRINT); }
        }
        public static bool LIMIT_SELFMADELOSS_BILL_EXPORT
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_EXPORT); }
        }
        public static bool LIMIT_SELFMADELOSS_BILL_MODIFY
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_MODIFY); }
        }
        public static bool LIMIT_SELFMADELOSS_BILL_VIEW
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_VIEW); }
        }
        public static bool LIMIT_SELFMADELOSS_BILL_DELETE
        {
            get { return GetValue(OperatorLimit.LIMIT_SELFMADELOSS_BILL_DELETE); }
        }

        /// <summary>
        /// 自制生产溢余单
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL
        {
            // The overflow bill has only two flags: the bare flag and pass. Each reads its own
            // key.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL); }
        }
        /// <summary>
        /// 自制生产溢余单允许审核
        /// </summary>
        public static bool LIMIT_SELFMADEOVERFLOW_BILL_PASS
        {
            // Passing overflow bills reads a key distinct from passing loss bills.
            get { return GetValue(OperatorLimit.LIMIT_SELFMADEOVERFLOW_BILL_PASS); }
        }
        #endregion
    }
}
