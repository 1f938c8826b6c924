using TelriDor.Web.FrameWorks;

namespace TelriDor.Web.Config
{
    /// <summary>
    /// 权限设置的类
    /// </summary>
    public static partial class LimitSetting
    {
        #region 委外入库通知单
        /// <summary>
        /// 委外收货通知单-打开单据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL => GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL);

        /// <summary>
        /// 委外收货通知单-审核
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_PASS => GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_PASS);

        /// <summary>
        /// 委外收货通知单-装载数据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_LOAD => GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_LOAD);

        /// <summary>
        /// 委外收货通知单-打印
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_PRINT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_PRINT);

        /// <summary>
        /// 委外收货通知单-导出EXCEL
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_EXPORT);

        /// <summary>
        /// 委外收货通知单-修改
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_MODIFY =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_MODIFY);

        /// <summary>
        /// 委外收货通知单-查看
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_VIEW);

        /// <summary>
        /// 委外收货通知单-删除
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTRECEIVE_BILL_DELETE =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVE_BILL_DELETE);
        #endregion

        #region 委外退货通知单
        /// <summary>
        /// 委外退货通知单-打开单据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL);

        /// <summary>
        /// 委外退货通知单-审核
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_PASS => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_PASS);

        /// <summary>
        /// 委外退货通知单-装载数据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_LOAD => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_LOAD);

        /// <summary>
        /// 委外退货通知单-打印
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_PRINT);

        /// <summary>
        /// 委外退货通知单-导出EXCEL
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_EXPORT);

        /// <summary>
        /// 委外退货通知单-修改
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_MODIFY => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_MODIFY);

        /// <summary>
        /// 委外退货通知单-查看
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_VIEW => GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_VIEW);

        /// <summary>
        /// 委外退货通知单-删除
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTBACK_BILL_DELETE =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTBACK_BILL_DELETE);
        #endregion

        #region 委外费用结算单
        /// <summary>
        /// 委外费用结算单-打开单据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL => GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL);

        /// <summary>
        /// 委外费用结算单-审核
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_PASS => GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_PASS);

        /// <summary>
        /// 委外费用结算单-装载数据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_LOAD => GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_LOAD);

        /// <summary>
        /// 委外费用结算单-打印
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_PRINT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_PRINT);

        /// <summary>
        /// 委外费用结算单-导出EXCEL
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_EXPORT);

        /// <summary>
        /// 委外费用结算单-修改
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_MODIFY =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_MODIFY);

        /// <summary>
        /// 委外费用结算单-查看
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_VIEW);

        /// <summary>
        /// 委外费用结算单-删除
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTFEEBILL_BILL_DELETE =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTFEEBILL_BILL_DELETE);
        #endregion

        #region 委外费用分摊单
        /// <summary>
        /// 委外费用分摊单-打开单据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL => GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL);

        /// <summary>
        /// 委外费用分摊单-审核
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_PASS => GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_PASS);

        /// <summary>
        /// 委外费用分摊单-装载数据
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_LOAD => GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_LOAD);

        /// <summary>
        /// 委外费用分摊单-打印
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_PRINT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_PRINT);

        /// <summary>
        /// 委外费用分摊单-导出EXCEL
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_EXPORT);

        /// <summary>
        /// 委外费用分摊单-修改
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_MODIFY =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_MODIFY);

        /// <summary>
        /// 委外费用分摊单-查看
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_VIEW =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_VIEW);

        /// <summary>
        /// 委外费用分摊单-删除
        /// </summary>
        /// <returns></returns>
        public static bool LIMIT_SUBCONTRACTSHAREFEE_BILL_DELETE =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTSHAREFEE_BILL_DELETE);
        #endregion

        #region 自制生产任务跟踪表
        /// <summary>
        /// 自制生产任务跟踪表-界面查看权限
        /// </summary>
        public static bool LIMIT_SALEORDERBILLSELFMADETRACK_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SALEORDERBILLSELFMADETRACK_SEARCH);

        /// <summary>
        /// 自制生产任务跟踪表-打印权限
        /// </summary>
        public static bool LIMIT_SALEORDERBILLSELFMADETRACK_PRINT =>
            GetValue(OperatorLimit.LIMIT_SALEORDERBILLSELFMADETRACK_PRINT);

        /// <summary>
        /// 自制生产任务跟踪表-导出Excel权限
        /// </summary>
        public static bool LIMIT_SALEORDERBILLSELFMADETRACK_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SALEORDERBILLSELFMADETRACK_EXPORT);
        #endregion

        #region 自制生产计划查询
        /// <summary>
        /// 自制生产计划查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANLIST_SEARCH => GetValue(OperatorLimit.LIMIT_SELFMADEPLANLIST_SEARCH);

        /// <summary>
        /// 自制生产计划查询-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANLIST_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADEPLANLIST_PRINT);

        /// <summary>
        /// 自制生产计划查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANLIST_EXPORT => GetValue(OperatorLimit.LIMIT_SELFMADEPLANLIST_EXPORT);
        #endregion

        #region 自制生产计划明细查询
        /// <summary>
        /// 自制生产计划明细查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_SELFMADEPLANDETAIL_SEARCH);

        /// <summary>
        /// 自制生产计划明细查询-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADEPLANDETAIL_PRINT);

        /// <summary>
        /// 自制生产计划明细查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADEPLANDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_SELFMADEPLANDETAIL_EXPORT);
        #endregion

        #region 自制生产材料领用
        /// <summary>
        /// 自制生产材料领用-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALLIST_SEARCH => GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALLIST_SEARCH);

        /// <summary>
        /// 自制生产材料领用-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALLIST_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALLIST_PRINT);

        /// <summary>
        /// 自制生产材料领用-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALLIST_EXPORT => GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALLIST_EXPORT);
        #endregion

        #region 自制生产材料领用明细
        /// <summary>
        /// 自制生产材料领用明细-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALDETAIL_SEARCH);

        /// <summary>
        /// 自制生产材料领用明细-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALDETAIL_PRINT);

        /// <summary>
        /// 自制生产材料领用明细-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADEMATERIALDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SELFMADEMATERIALDETAIL_EXPORT);
        #endregion

        #region 自制生产消耗单
        /// <summary>
        /// 自制生产消耗单-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_SEARCH);

        /// <summary>
        /// 自制生产消耗单-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEGOODSCOSTLIST_PRINT =>
            GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_PRINT);

        /// <summary>
        /// 自制生产消耗单-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEGOODSCOSTLIST_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEGOODSCOSTLIST_EXPORT);
        #endregion

        #region 自制生产消耗明细
        /// <summary>
        /// 自制生产消耗明细-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEDETAIL_SEARCH);

        /// <summary>
        /// 自制生产消耗明细-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEDETAIL_PRINT);

        /// <summary>
        /// 自制生产消耗明细-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADERECEIVEDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SELFMADERECEIVEDETAIL_EXPORT);
        #endregion

        #region 车间材料余料查询
        /// <summary>
        /// 车间材料余料查询-界面查看权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALLIST_SEARCH =>
            GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALLIST_SEARCH);

        /// <summary>
        /// 车间材料余料查询-打印权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALLIST_PRINT => GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALLIST_PRINT);

        /// <summary>
        /// 车间材料余料查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALLIST_EXPORT => GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALLIST_EXPORT);
        #endregion

        #region 自制工时费报工查询
        /// <summary>
        /// 自制工时费报工查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADECOSTLIST_SEARCH => GetValue(OperatorLimit.LIMIT_SELFMADECOSTLIST_SEARCH);

        /// <summary>
        /// 自制工时费报工查询-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADECOSTLIST_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADECOSTLIST_PRINT);

        /// <summary>
        /// 自制工时费报工查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADECOSTLIST_EXPORT => GetValue(OperatorLimit.LIMIT_SELFMADECOSTLIST_EXPORT);
        #endregion

        #region 委外生产计划查询
        /// <summary>
        /// 委外生产计划查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANLIST_SEARCH => GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANLIST_SEARCH);

        /// <summary>
        /// 委外生产计划查询-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANLIST_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANLIST_PRINT);

        /// <summary>
        /// 委外生产计划查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANLIST_EXPORT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANLIST_EXPORT);
        #endregion

        #region 委外生产计划明细查询
        /// <summary>
        /// 委外生产计划明细查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANDETAIL_SEARCH);

        /// <summary>
        /// 委外生产计划明细查询-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANDETAIL_PRINT);

        /// <summary>
        /// 委外生产计划明细查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTPLANDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTPLANDETAIL_EXPORT);
        #endregion

        #region 委外生产任务跟踪表查询
        /// <summary>
        /// 委外生产计划明细查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTITEMDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTITEMDETAIL_SEARCH);

        /// <summary>
        /// 委外生产计划明细查询-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTITEMDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTITEMDETAIL_PRINT);

        /// <summary>
        /// 委外生产计划明细查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTITEMDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTITEMDETAIL_EXPORT);
        #endregion

        #region 委外生产任务跟踪表
        /// <summary>
        /// 委外生产任务跟踪表-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKTRACK_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKTRACK_SEARCH);

        /// <summary>
        /// 委外生产任务跟踪表基表-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKTRACK_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKTRACK_PRINT);

        /// <summary>
        /// 委外生产任务跟踪表导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKTRACK_EXPORT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKTRACK_EXPORT);
        #endregion

        #region 委外材料领退清单
        /// <summary>
        /// 委外材料领退清单-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALLIST_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALLIST_SEARCH);

        /// <summary>
        /// 委外材料领退清单-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALLIST_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALLIST_PRINT);

        /// <summary>
        /// 委外材料领退清单-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALLIST_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALLIST_EXPORT);
        #endregion

        #region 委外材料领明细表
        /// <summary>
        /// 委外材料领明细表-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALDETAIL_SEARCH);

        /// <summary>
        /// 委外材料领明细表-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALDETAIL_PRINT);

        /// <summary>
        /// 委外材料领明细表-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTMATERIALDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTMATERIALDETAIL_EXPORT);
        #endregion

        #region 委外入库成本单
        /// <summary>
        /// 委外入库成本单-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTGOODSCOSTLIST_SEARCH);

        /// <summary>
        /// 委外入库成本单-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTGOODSCOSTLIST_PRINT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTGOODSCOSTLIST_PRINT);

        /// <summary>
        /// 委外入库成本单-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTGOODSCOSTLIST_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTGOODSCOSTLIST_EXPORT);
        #endregion

        #region 委外收货明细表
        /// <summary>
        /// 委外收货明细表-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTRECEIVEDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVEDETAIL_SEARCH);

        /// <summary>
        /// 委外收货明细表-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTRECEIVEDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVEDETAIL_PRINT);

        /// <summary>
        /// 委外收货明细表-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTRECEIVEDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTRECEIVEDETAIL_EXPORT);
        #endregion

        #region 自制生产任务单查询
        /// <summary>
        /// 自制生产任务单查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SELFMADETASKDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_SELFMADETASKDETAIL_SEARCH);

        /// <summary>
        /// 自制生产任务单查询-打印权限
        /// </summary>
        public static bool LIMIT_SELFMADETASKDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SELFMADETASKDETAIL_PRINT);

        /// <summary>
        /// 自制生产任务单查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SELFMADETASKDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_SELFMADETASKDETAIL_EXPORT);
        #endregion

        #region 车间材料余料明细查询
        /// <summary>
        /// 车间材料余料明细查询-界面查看权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALDETAIL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALDETAIL_SEARCH);

        /// <summary>
        /// 车间材料余料明细查询-打印权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALDETAIL_PRINT);

        /// <summary>
        /// 车间材料余料明细查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_WORKSHOPMATERIALDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_WORKSHOPMATERIALDETAIL_EXPORT);
        #endregion

        #region 车间商品余量明细查询
        /// <summary>
        /// 车间商品余量明细查询-界面查看权限
        /// </summary>
        public static bool LIMIT_WORKSHOPITEMDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_WORKSHOPITEMDETAIL_SEARCH);

        /// <summary>
        /// 车间商品余量明细查询-打印权限
        /// </summary>
        public static bool LIMIT_WORKSHOPITEMDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_WORKSHOPITEMDETAIL_PRINT);

        /// <summary>
        /// 车间商品余量明细查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_WORKSHOPITEMDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_WORKSHOPITEMDETAIL_EXPORT);
        #endregion

        #region 委外生产任务单查询
        /// <summary>
        /// 委外生产任务单查询-界面查看权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKDETAIL_SEARCH);

        /// <summary>
        /// 委外生产任务单查询-打印权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKDETAIL_PRINT);

        /// <summary>
        /// 委外生产任务单查询-导出Excel权限
        /// </summary>
        public static bool LIMIT_SUBCONTRACTTASKDETAIL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_SUBCONTRACTTASKDETAIL_EXPORT);
        #endregion

        #region 一键下账

        /// <summary>
        /// 一键下账-按钮
        /// </summary>
        public static bool LIMIT_MOVEDATA_WORKSHOP => GetValue(OperatorLimit.LIMIT__MOVEDATA_WORKSHOP);

        #endregion

        #region 车间初始化
        /// <summary>
        /// 车间初始化-1
        /// </summary>
        public static bool LIMIT_INI_WORKSHOPGOODS_SEARCH => GetValue(OperatorLimit.LIMIT_INI_WORKSHOPGOODS_SEARCH);

        /// <summary>
        /// 车间初始化-2
        /// </summary>
        public static bool LIMIT_INI_SUBCONTRACTMATERIAL_SEARCH =>
            GetValue(OperatorLimit.LIMIT_INI_SUBCONTRACTMATERIAL_SEARCH);

        /// <summary>
        /// 车间初始化-1
        /// </summary>
        public static bool LIMIT_INI_WORKSHOPGOODS_PRINT => GetValue(OperatorLimit.LIMIT_INI_WORKSHOPGOODS_PRINT);

        /// <summary>
        /// 车间初始化-2
        /// </summary>
        public static bool LIMIT_INI_SUBCONTRACTMATERIAL_PRINT =>
            GetValue(OperatorLimit.LIMIT_INI_SUBCONTRACTMATERIAL_PRINT);

        /// <summary>
        /// 车间初始化-1
        /// </summary>
        public static bool LIMIT_INI_WORKSHOPGOODS_EXPORT => GetValue(OperatorLimit.LIMIT_INI_WORKSHOPGOODS_EXPORT);

        /// <summary>
        /// 车间初始化-2
        /// </summary>
        public static bool LIMIT_INI_SUBCONTRACTMATERIAL_EXPORT =>
            GetValue(OperatorLimit.LIMIT_INI_SUBCONTRACTMATERIAL_EXPORT);

        /// <summary>
        /// 车间初始化-1
        /// </summary>
        public static bool LIMIT_INI_WORKSHOPGOODS_IMPORT => GetValue(OperatorLimit.LIMIT_INI_WORKSHOPGOODS_IMPORT);

        /// <summary>
        /// 车间初始化-2
        /// </summary>
        public static bool LIMIT_INI_SUBCONTRACTMATERIAL_IMPORT =>
            GetValue(OperatorLimit.LIMIT_INI_SUBCONTRACTMATERIAL_IMPORT);
        #endregion

        #region 标准BOM-审核
        /// <summary>
        /// 标准BOM-审核
        /// </summary>
        public static bool LIMIT_AUDIT_STANDARDBOM => GetValue(OperatorLimit.LIMIT_AUDIT_STANDARDBOM);
        /// <summary>
        /// 订单BOM-审核
        /// </summary>
        public static bool LIMIT_AUDIT_ORDERBOM => GetValue(OperatorLimit.LIMIT_AUDIT_ORDERBOM);

        #endregion


        #region 自制生产计划
        /// <summary>
        /// 自制生产计划-审核权限
        /// </summary>
        public static bool LIMIT_AUDIT_SELFMAKEPLAN => GetValue(OperatorLimit.LIMIT_AUDIT_SELFMAKEPLAN);

        /// <summary>
        /// 自制生产计划-暂停/反暂停权限
        /// </summary>
        public static bool LIMIT_STOP_CANCELSTOP_SELFMAKEPLAN => GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_SELFMAKEPLAN);
        #endregion

        #region MRP运算
        /// <summary>
        /// MRP运算-暂停/反暂停权限
        /// </summary>
        public static bool LIMIT_STOP_CANCELSTOP_MRPCALCULATE => GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_MRPCALCULATE);

        /// <summary>
        /// MRP运算-参数设置权限
        /// </summary>
        public static bool LIMIT_MRPCALCULATE_PARASET => GetValue(OperatorLimit.LIMIT_MRPCALCULATE_PARASET);

        /// <summary>
        /// MRP运算-使用仓库运算权限
        /// </summary>
        public static bool LIMIT_MRPCALCULATE_USESTOCK => GetValue(OperatorLimit.LIMIT_MRPCALCULATE_USESTOCK);

        /// <summary>
        /// MRP运算-指定仓库权限
        /// </summary>
        public static bool LIMIT_MRPCALCULATE_APPOINTSTOCK => GetValue(OperatorLimit.LIMIT_MRPCALCULATE_APPOINTSTOCK);

        /// <summary>
        /// MRP运算-指定车间权限
        /// </summary>
        public static bool LIMIT_MRPCALCULATE_APPOINTWORKSHOP => GetValue(OperatorLimit.LIMIT_MRPCALCULATE_APPOINTWORKSHOP);

        /// <summary>
        /// MRP运算-指定委外商权限
        /// </summary>
        public static bool LIMIT_MRPCALCULATE_APPOINTSUBCONTRACT => GetValue(OperatorLimit.LIMIT_MRPCALCULATE_APPOINTSUBCONTRACT);
        #endregion

        #region 自制生产任务单权限
        /// <summary>
        /// 自制生产任务单权限-审核权限
        /// </summary>
        public static bool LIMIT_AUDIT_MAKETASK => GetValue(OperatorLimit.LIMIT_AUDIT_MAKETASK);

        /// <summary>
        /// 自制生产任务-暂停/反暂停权限
        /// </summary>
        public static bool LIMIT_STOP_CANCELSTOP_MAKETASK => GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_MAKETASK);
        #endregion

        #region 委外生产任务单-权限
        /// <summary>
        /// 委外生产任务单-审核权限
        /// </summary>
        public static bool LIMIT_AUDIT_SUBCONTRACTTASK => GetValue(OperatorLimit.LIMIT_AUDIT_SUBCONTRACTTASK);

        /// <summary>
        /// 委外生产任务单-暂停/反暂停权限
        /// </summary>
        public static bool LIMIT_STOP_CANCELSTOP_SUBCONTRACTASK =>
            GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_SUBCONTRACTASK);
        #endregion

        #region 委外生产计划-权限
        /// <summary>
        /// 委外生产计划审核权限-F
        /// </summary>
        public static bool LIMIT_AUDIT_SUBCONTRACTPLAN => GetValue(OperatorLimit.LIMIT_AUDIT_SUBCONTRACTPLAN);

        /// <summary>
        /// 委外生产计划暂停/反暂停权限 
        /// </summary>
        public static bool LIMIT_STOP_CANCELSTOP_SUBCONTRACPLAN =>
            GetValue(OperatorLimit.LIMIT_STOP_CANCELSTOP_SUBCONTRACPLAN);

        #endregion

        #region 成品初始化权限
        /// <summary>
        /// 成品初始化权限-查询
        /// </summary>
        public static bool LIMIT_INIPRODUCT_SEARCH => GetValue(OperatorLimit.LIMIT_INIPRODUCT_SEARCH);

        /// <summary>
        /// 成品初始化权限-打印
        /// </summary>
        public static bool LIMIT_INIPRODUCT_PRINT => GetValue(OperatorLimit.LIMIT_INIPRODUCT_PRINT);

        /// <summary>
        /// 成品初始化权限-导出
        /// </summary>
        public static bool LIMIT_INIPRODUCT_EXPORT => GetValue(OperatorLimit.LIMIT_INIPRODUCT_EXPORT);

        /// <summary>
        /// 成品初始化权限-导入
        /// </summary>
        public static bool LIMIT_INIPRODUCT_IMPORT => GetValue(OperatorLimit.LIMIT_INIPRODUCT_IMPORT);

        #endregion

        #region 仓库余量明细查询权限
        /// <summary>
        /// 仓库余量明细查询-查询权限
        /// </summary>
        public static bool LIMIT_STOCKITEMDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_STOCKITEMDETAIL_SEARCH);


        /// <summary>
        /// 仓库余量明细查询-打印权限
        /// </summary>
        public static bool LIMIT_STOCKITEMDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_STOCKITEMDETAIL_PRINT);

        /// <summary>
        /// 仓库余量明细查询-导出权限
        /// </summary>
        public static bool LIMIT_STOCKITEMDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_STOCKITEMDETAIL_EXPORT);

        #endregion

        #region App权限
        /// <summary>
        /// APP-施工巡检记录权限
        /// </summary>
        public static bool LIMIT_APP_SHOPINSPECTION_RECORD =>
                GetValue(OperatorLimit.LIMIT_APP_SHOPINSPECTION_RECORD);
        /// <summary>
        /// APP-施工照片记录权限
        /// </summary>
        public static bool LIMIT_APP_TAKEPICTURES_RECORD =>
              GetValue(OperatorLimit.LIMIT_APP_TAKEPICTURES_RECORD);
        /// <summary>
        /// APP-导出图片权限
        /// </summary>
        public static bool LIMIT_APP_EXPORTPICTURE =>
             GetValue(OperatorLimit.LIMIT_APP_EXPORTPICTURE);
        /// <summary>
        /// APP-施工跟踪权限权限
        /// </summary>
        public static bool LIMIT_APP_SHOPTRACE =>
            GetValue(OperatorLimit.LIMIT_APP_SHOPTRACE);
        /// <summary>
        /// APP-图片管理权限权限
        /// </summary>
        public static bool LIMIT_APP_PICTUREMANAGE =>
           GetValue(OperatorLimit.LIMIT_APP_PICTUREMANAGE);
        /// <summary>
        /// APP-我的上门权限权限
        /// </summary>
        public static bool LIMIT_APP_MYSHOP =>
         GetValue(OperatorLimit.LIMIT_APP_MYSHOP);
        /// <summary>
        /// APP-上门记录权限权限
        /// </summary>
        public static bool LIMIT_APP_SHOPRECORD =>
        GetValue(OperatorLimit.LIMIT_APP_SHOPRECORD);
        #endregion

        #region 资金管理
        /// <summary>
        /// 资金管理-银行付款明细表-查询
        /// </summary>
        public static bool LIMIT_BTYPEBANKPAYMONEY_SEARCH
             => GetValue(OperatorLimit.LIMIT_BTYPEBANKPAYMONEY_SEARCH);
        /// <summary>
        /// 资金管理-银行付款明细—表-导出
        /// </summary>
        public static bool LIMIT_BTYPEBANKPAYMONEY_EXPORT
             => GetValue(OperatorLimit.LIMIT_BTYPEBANKPAYMONEY_EXPORT);
        /// <summary>
        /// 资金管理-银行付款明细—表-打印
        /// </summary>
        public static bool LIMIT_BTYPEBANKPAYMONEY_PRINT
             => GetValue(OperatorLimit.LIMIT_BTYPEBANKPAYMONEY_PRINT);
        #endregion 资金管理

        #region 其它
        /// <summary>
        /// 其它修改价格限额
        /// </summary>
        public static bool LIMIT_OTHER_ORDER_MODIFY
                => GetValue(OperatorLimit.LIMIT_OTHER_ORDER_MODIFY);

        /// <summary>
        /// 其它乘修改工价限额
        /// </summary>
        public static bool LIMIT_OTHER_SELFMADESUBCONTRACTPLAN_MODIFY
               => GetValue(OperatorLimit.LIMIT_OTHER_SELFMADESUBCONTRACTPLAN_MODIFY);
        /// <summary>
        /// 其它任务管理 自制任务修改量
        /// </summary>
        public static bool LIMIT_OTHER_SELFMADESUBCONTRACTTASK_MODIFY
                => GetValue(OperatorLimit.LIMIT_OTHER_SELFMADESUBCONTRACTTASK_MODIFY);
        #endregion


        #region 客户对帐汇总表
        /// <summary>
        /// 客户对帐汇总表 - 查询权限
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_SUMMARY_SEARCH
               => GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_SUMMARY_SEARCH);
        /// <summary>
        /// 客户对帐汇总表 -打印权限
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_SUMMARY_PRINT
               => GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_SUMMARY_PRINT);
        /// <summary>
        /// 客户对帐汇总表 -导出权限
        /// </summary>
        public static bool LIMIT_BTYPE_RECONCILIATION_SUMMARY_EXPORT
               => GetValue(OperatorLimit.LIMIT_BTYPE_RECONCILIATION_SUMMARY_EXPORT);
        #endregion
        #region （商品管理）商品多编码
        /// <summary>
        /// 商品多编码 - 查询、导入权限
        /// </summary>
        public static bool LIMIT_PTYPE_MULTICODE_SEARCH_IMPORT
               => GetValue(OperatorLimit.LIMIT_PTYPE_MULTICODE_SEARCH_IMPORT);
        #endregion

        #region 品牌折扣设置-批量导入
        /// <summary>
        /// 品牌折扣设置-批量导入权限
        /// </summary>
        public static bool LIMIT_BRANDDISCOUNTSET_BASE_IMPORT
               => GetValue(OperatorLimit.LIMIT_BRANDDISCOUNTSET_BASE_IMPORT);
        #endregion

        #region 限额销售价必须大于成本价
        /// <summary>
        /// 所有单据的明细中的数据录入时，会触发判断小于就会弹出框提示：“不能输入小于成本价的销售价”。
        /// 此按钮对应能取消此判断：销售价可输入为小于成本价的值。
        /// </summary>
        public static bool LIMIT_CHECKSALEPRICE
               => GetValue(OperatorLimit.LIMIT_CHECKSALEPRICE);
        #endregion
        #region 发票管理
        /// <summary>
        /// 发票调整权限
        /// </summary>
        public static bool LIMIT_BILL_INVOICE_ADJUST
              => GetValue(OperatorLimit.LIMIT_BILL_INVOICE_ADJUST);
        /// <summary>
        /// 反审核时不再校验《填发票量不能大于最大开票量！》
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_SALEINVOICE
              => GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_SALEINVOICE);
        /// <summary>
        /// 采购发票反审核时不再校验《填发票量不能大于最大开票量！》
        /// </summary>
        public static bool LIMIT_AUDIT_REAUDIT_BUYINVOICE
              => GetValue(OperatorLimit.LIMIT_AUDIT_REAUDIT_BUYINVOICE);
        /// <summary>
        /// 销售价小于成本价提示
        /// </summary>
        public static bool LIMIT_SALEPRICE_WITHOUT_COSTPRICELIMIT
              => GetValue(OperatorLimit.LIMIT_SALEPRICE_WITHOUT_COSTPRICELIMIT);
        #endregion

    }

}
