/*
 * Maps OperatorLimit members to static read-only bool properties: each property is an expression
 * body that passes the OperatorLimit member with exactly its own name to GetValue and returns the
 * result. Nothing is stored, so every read makes a fresh GetValue call, and these properties need
 * no setup or call order. Regions only group the flags by business area and by action suffix
 * (_BILL, _PASS, _LOAD, _PRINT, _EXPORT, _MODIFY, _VIEW, _DELETE, _SEARCH). The
 * LIMIT_<stem>_<suffix> naming keeps every name unique.
 */
using TelriDor.Web.Caches;

namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {

        #region 历史记录

        /// <summary>
        /// When you copy a line to add a flag, change both names. A property whose name differs
        /// from the member it passes still compiles, but it returns the other flag's value.
        /// </summary>
        public static bool LIMIT_FIXED_HISTORY_EXPORT => GetValue(OperatorLimit.LIMIT_FIXED_HISTORY_EXPORT);

        #endregion
        #region 盘点单

        /// <summary>
        /// An expression-bodied property with no setter can't be assigned. To get a different
        /// answer you have to change what GetValue reads, not the property. All declarations of the
        /// partial class LimitSetting share one set of member names, so a duplicate property name
        /// anywhere in the class fails to compile.
        /// </summary>
        public static bool LIMIT_FIXED_INVENTORYBILL_EXPORT => GetValue(OperatorLimit.LIMIT_FIXED_INVENTORYBILL_EXPORT);

        #endregion

        #region 会员基本信息
        #region 会员积分冲正
        /// <summary>
        /// The compiler ignores nested regions; they only fold code in the editor. Moving a
        /// property between regions never changes which flag it reads.
        /// </summary>
        public static bool LIMIT_VIP_JFCL_BILL => GetValue(OperatorLimit.LIMIT_VIP_JFCL_BILL);
        #endregion
        #region 会员消费退账
        /// <summary>
        /// No flag here refers to another. Code that needs two abilities, say a bill and its _PASS,
        /// must read both properties, because one being true says nothing about the other.
        /// </summary>
        public static bool LIMIT_VIP_XFTZ_BILL => GetValue(OperatorLimit.LIMIT_VIP_XFTZ_BILL);
        #endregion
        #region 会员充值
        /// <summary>
        /// From here through the delete group, each non-batch region holds a LIMIT_VIPCZ_ flag
        /// followed by the LIMIT_CENTCHANGE_ flag with the same suffix. That gives eight pairs in
        /// all (BILL, PASS, LOAD, PRINT, EXPORT, MODIFY, VIEW, DELETE), so the two families list
        /// the same suffixes side by side.
        /// </summary>
        public static bool LIMIT_VIPCZ_BILL => GetValue(OperatorLimit.LIMIT_VIPCZ_BILL);

        /// <summary>
        /// LIMIT_CENTCHANGE_ names do not contain VIPCZ. A text search on LIMIT_VIPCZ_ therefore
        /// finds only one half of each pair, and both prefixes must be searched to see every
        /// charging-related flag.
        /// </summary>
        public static bool LIMIT_CENTCHANGE_BILL => GetValue(OperatorLimit.LIMIT_CENTCHANGE_BILL);
        #endregion
        #region 批量会员充值
        /// <summary>
        /// The batch family puts _BATCH_ before the suffix, so LIMIT_VIPCZ_BATCH_BILL stands apart
        /// from LIMIT_VIPCZ_BILL, and each batch flag sits in a region of its own. No
        /// LIMIT_CENTCHANGE_BATCH_ flag is declared among these properties.
        /// </summary>
        public static bool LIMIT_VIPCZ_BATCH_BILL => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_BILL);
        #endregion
        #region 充值业务/记录
        /// <summary>
        /// Each read costs one GetValue call. If code checks the same flag repeatedly, for example
        /// while rendering a list, and needs one consistent answer for the whole pass, it should
        /// read the flag once into a local.
        /// </summary>
        public static bool LIMIT_VIPCZ_PASS => GetValue(OperatorLimit.LIMIT_VIPCZ_PASS);

        public static bool LIMIT_CENTCHANGE_PASS => GetValue(OperatorLimit.LIMIT_CENTCHANGE_PASS);
        #endregion
        #region 批量充值业务/记录
        public static bool LIMIT_VIPCZ_BATCH_PASS => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_PASS);
        #endregion
        #region 装载充值申请单
        /// <summary>
        /// In every bill family, LOAD comes between PASS and PRINT. The processing-bill block
        /// further down keeps the same suffix order, which makes the two blocks easy to compare
        /// line by line.
        /// </summary>
        public static bool LIMIT_VIPCZ_LOAD => GetValue(OperatorLimit.LIMIT_VIPCZ_LOAD);

        public static bool LIMIT_CENTCHANGE_LOAD => GetValue(OperatorLimit.LIMIT_CENTCHANGE_LOAD);
        #endregion
        #region 装载批量充值申请单
        public static bool LIMIT_VIPCZ_BATCH_LOAD => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_LOAD);
        #endregion
        #region 打印子页面（充值）
        /// <summary>
        /// LIMIT_VIPCZ_PRINT belongs to the charge bill. The print flag under the charge-query
        /// heading is LIMIT_VIPCZ_SEARCH_PRINT, which puts _SEARCH_ in the middle because the plain
        /// name is already taken here.
        /// </summary>
        public static bool LIMIT_VIPCZ_PRINT => GetValue(OperatorLimit.LIMIT_VIPCZ_PRINT);

        public static bool LIMIT_CENTCHANGE_PRINT => GetValue(OperatorLimit.LIMIT_CENTCHANGE_PRINT);
        #endregion
        #region 打印子页面（批量充值）
        public static bool LIMIT_VIPCZ_BATCH_PRINT => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_PRINT);
        #endregion
        #region 导出子页面（充值）
        /// <summary>
        /// This export flag is also distinct from LIMIT_VIPCZ_SEARCH_EXPORT further down. Picking
        /// the wrong one of the two reads a different OperatorLimit key with no compile error.
        /// </summary>
        public static bool LIMIT_VIPCZ_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCZ_EXPORT);

        public static bool LIMIT_CENTCHANGE_EXPORT => GetValue(OperatorLimit.LIMIT_CENTCHANGE_EXPORT);
        #endregion
        #region 导出子页面（批量充值）
        public static bool LIMIT_VIPCZ_BATCH_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_EXPORT);
        #endregion
        #region 修改子页面（充值）
        public static bool LIMIT_VIPCZ_MODIFY => GetValue(OperatorLimit.LIMIT_VIPCZ_MODIFY);

        public static bool LIMIT_CENTCHANGE_MODIFY => GetValue(OperatorLimit.LIMIT_CENTCHANGE_MODIFY);
        #endregion
        #region 修改子页面（批量充值）
        public static bool LIMIT_VIPCZ_BATCH_MODIFY => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_MODIFY);
        #endregion
        #region 查看子页面（充值）
        public static bool LIMIT_VIPCZ_VIEW => GetValue(OperatorLimit.LIMIT_VIPCZ_VIEW);

        public static bool LIMIT_CENTCHANGE_VIEW => GetValue(OperatorLimit.LIMIT_CENTCHANGE_VIEW);
        #endregion
        #region 查看子页面（批量充值）
        public static bool LIMIT_VIPCZ_BATCH_VIEW => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_VIEW);
        #endregion
        #region 删除子页面（充值）
        public static bool LIMIT_VIPCZ_DELETE => GetValue(OperatorLimit.LIMIT_VIPCZ_DELETE);
        public static bool LIMIT_CENTCHANGE_DELETE => GetValue(OperatorLimit.LIMIT_CENTCHANGE_DELETE);
        #endregion
        #region 删除子页面（批量充值）
        public static bool LIMIT_VIPCZ_BATCH_DELETE => GetValue(OperatorLimit.LIMIT_VIPCZ_BATCH_DELETE);
        #endregion
        #region 查询（商品折扣标志管理）
        /// <summary>
        /// The member block now switches to per-screen flags: fifteen _SEARCH flags first, then a
        /// _PRINT run and an _EXPORT run. Those two runs cover thirteen of the same screens in the
        /// same order; neither includes LIMIT_VIPCARD_TYPE_SET or the NIVP_PARAMETERSET screen.
        /// </summary>
        public static bool LIMIT_VIPGOODSSIGN_MANAGE_SEARCH => GetValue(OperatorLimit.LIMIT_VIPGOODSSIGN_MANAGE_SEARCH);
        #endregion
        #region 查询（积分设置）
        public static bool LIMIT_VIPJFSET_MANAGE_SEARCH => GetValue(OperatorLimit.LIMIT_VIPJFSET_MANAGE_SEARCH);
        #endregion
        #region 查询（卡类型管理）
        public static bool LIMIT_VIPCARD_TYPE_MANAGE_SEARCH => GetValue(OperatorLimit.LIMIT_VIPCARD_TYPE_MANAGE_SEARCH);
        #endregion
        #region 查询（设置类型）
        /// <summary>
        /// This name ends in _SET rather than _SEARCH. Scanning these properties for the _SEARCH
        /// suffix will therefore miss it, even though it sits inside the search run.
        /// </summary>
        public static bool LIMIT_VIPCARD_TYPE_SET => GetValue(OperatorLimit.LIMIT_VIPCARD_TYPE_SET);
        #endregion
        #region 查询（设置开卡）
        public static bool LIMIT_VIPCARDSET_SEARCH => GetValue(OperatorLimit.LIMIT_VIPCARDSET_SEARCH);
        #endregion
        #region 查询（储值卡初始化）
        public static bool LIMIT_VIP_INI_STORED_SEARCH => GetValue(OperatorLimit.LIMIT_VIP_INI_STORED_SEARCH);
        #endregion
        #region 查询（会员次卡查询）
        public static bool LIMIT_VIPCARD_CONSUME_MANAGE_SEARCH => GetValue(OperatorLimit.LIMIT_VIPCARD_CONSUME_MANAGE_SEARCH);
        #endregion
        #region 查询（会员状态查询）
        public static bool LIMIT_NVIP_VIPDETAIL_SEARCH => GetValue(OperatorLimit.LIMIT_NVIP_VIPDETAIL_SEARCH);
        #endregion
        #region 查询（充值查询）
        /// <summary>
        /// LIMIT_VIPCZ_SEARCH shares the LIMIT_VIPCZ_ prefix with the charge bill flags above. Code
        /// or tooling that matches LIMIT_VIPCZ_ by prefix also picks up this screen's search, print
        /// and export keys.
        /// </summary>
        public static bool LIMIT_VIPCZ_SEARCH => GetValue(OperatorLimit.LIMIT_VIPCZ_SEARCH);
        #endregion
        #region 查询（积分兑换查询）
        public static bool LIMIT_JFDHCX_SEARCH => GetValue(OperatorLimit.LIMIT_JFDHCX_SEARCH);
        #endregion
        #region 查询（会员参数设置）
        /// <summary>
        /// NIVP in this name and NVIP in nearby names are different spellings that resolve to
        /// different OperatorLimit members. Each must be kept exactly as written for the property
        /// to read its own key.
        /// </summary>
        public static bool LIMIT_NIVP_PARAMETERSET_SEARCH => GetValue(OperatorLimit.LIMIT_NIVP_PARAMETERSET_SEARCH);
        #endregion
        #region 查询（会员变更类型查询）
        public static bool LIMIT_NIVP_CHANGE_TYPE_SEARCH => GetValue(OperatorLimit.LIMIT_NIVP_CHANGE_TYPE_SEARCH);
        #endregion
        #region 查询（会员变更类型查询）
        /// <summary>
        /// The region heading above this property plays no part in the lookup. Only the member name
        /// passed to GetValue selects which flag is read.
        /// </summary>
        public static bool LIMIT_EMPLOYEE_DISCARID_SUM_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEE_DISCARID_SUM_SEARCH);
        #endregion
        #region 查询（会员新增统计）
        public static bool LIMIT_NVIP_SALEINFO_SUM_SEARCH => GetValue(OperatorLimit.LIMIT_NVIP_SALEINFO_SUM_SEARCH);
        #endregion
        #region 查询（会员生日信息）
        public static bool LIMIT_NVIP_BIRTHDAY_SEARCH => GetValue(OperatorLimit.LIMIT_NVIP_BIRTHDAY_SEARCH);
        #endregion
        #region 打印（商品折扣标志管理）
        /// <summary>
        /// Most print names in this run are the matching search name with _SEARCH replaced by
        /// _PRINT. For example, LIMIT_JFDHCX_SEARCH becomes LIMIT_JFDHCX_PRINT, and
        /// LIMIT_NVIP_BIRTHDAY_SEARCH becomes LIMIT_NVIP_BIRTHDAY_PRINT.
        /// </summary>
        public static bool LIMIT_VIPGOODSSIGN_MANAGE_PRINT => GetValue(OperatorLimit.LIMIT_VIPGOODSSIGN_MANAGE_PRINT);
        #endregion
        #region 打印（积分设置）
        public static bool LIMIT_VIPJFSET_MANAGE_PRINT => GetValue(OperatorLimit.LIMIT_VIPJFSET_MANAGE_PRINT);
        #endregion
        #region 打印（卡类型管理）
        public static bool LIMIT_VIPCARD_TYPE_MANAGE_PRINT => GetValue(OperatorLimit.LIMIT_VIPCARD_TYPE_MANAGE_PRINT);
        #endregion
        #region 打印（设置开卡）
        public static bool LIMIT_VIPCARDSET_PRINT => GetValue(OperatorLimit.LIMIT_VIPCARDSET_PRINT);
        #endregion
        #region 打印（储值卡初始化）
        public static bool LIMIT_VIP_INI_STORED_PRINT => GetValue(OperatorLimit.LIMIT_VIP_INI_STORED_PRINT);
        #endregion
        #region 打印（会员次卡查询）
        public static bool LIMIT_VIPCARD_CONSUME_MANAGE_PRINT => GetValue(OperatorLimit.LIMIT_VIPCARD_CONSUME_MANAGE_PRINT);
        #endregion
        #region 打印（会员状态查询）
        public static bool LIMIT_NVIP_VIPDETAIL_PRINT => GetValue(OperatorLimit.LIMIT_NVIP_VIPDETAIL_PRINT);
        #endregion
        #region 打印（充值查询）
        /// <summary>
        /// This is the one name in the print run where _PRINT is added after _SEARCH rather than
        /// replacing it. The plain LIMIT_VIPCZ_PRINT already names the charge bill flag.
        /// </summary>
        public static bool LIMIT_VIPCZ_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_VIPCZ_SEARCH_PRINT);
        #endregion
        #region 打印（积分兑换查询）
        public static bool LIMIT_JFDHCX_PRINT => GetValue(OperatorLimit.LIMIT_JFDHCX_PRINT);
        #endregion
        #region 打印（会员变更类型查询）
        public static bool LIMIT_NIVP_CHANGE_TYPE_PRINT => GetValue(OperatorLimit.LIMIT_NIVP_CHANGE_TYPE_PRINT);
        #endregion
        #region 打印（会员变更类型查询）
        public static bool LIMIT_EMPLOYEE_DISCARID_SUM_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_DISCARID_SUM_PRINT);
        #endregion
        #region 打印（会员新增统计）
        public static bool LIMIT_NVIP_SALEINFO_SUM_PRINT => GetValue(OperatorLimit.LIMIT_NVIP_SALEINFO_SUM_PRINT);
        #endregion
        #region 打印（会员生日信息）
        public static bool LIMIT_NVIP_BIRTHDAY_PRINT => GetValue(OperatorLimit.LIMIT_NVIP_BIRTHDAY_PRINT);
        #endregion
        #region 导出（商品折扣标志管理）
        /// <summary>
        /// The export run lists the same thirteen screens as the print run, in the same order, and
        /// follows the same naming rule. Its single exception is LIMIT_VIPCZ_SEARCH_EXPORT, which
        /// mirrors LIMIT_VIPCZ_SEARCH_PRINT.
        /// </summary>
        public static bool LIMIT_VIPGOODSSIGN_MANAGE_EXPORT => GetValue(OperatorLimit.LIMIT_VIPGOODSSIGN_MANAGE_EXPORT);
        #endregion
        #region 导出（积分设置）
        public static bool LIMIT_VIPJFSET_MANAGE_EXPORT => GetValue(OperatorLimit.LIMIT_VIPJFSET_MANAGE_EXPORT);
        #endregion
        #region 导出（卡类型管理）
        public static bool LIMIT_VIPCARD_TYPE_MANAGE_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCARD_TYPE_MANAGE_EXPORT);
        #endregion
        #region 导出（设置开卡）
        public static bool LIMIT_VIPCARDSET_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCARDSET_EXPORT);
        #endregion
        #region 导出（储值卡初始化）
        public static bool LIMIT_VIP_INI_STORED_EXPORT => GetValue(OperatorLimit.LIMIT_VIP_INI_STORED_EXPORT);
        #endregion
        #region 导出（会员次卡查询）
        public static bool LIMIT_VIPCARD_CONSUME_MANAGE_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCARD_CONSUME_MANAGE_EXPORT);
        #endregion
        #region 导出（会员状态查询）
        public static bool LIMIT_NVIP_VIPDETAIL_EXPORT => GetValue(OperatorLimit.LIMIT_NVIP_VIPDETAIL_EXPORT);
        #endregion
        #region 导出（充值查询）
        public static bool LIMIT_VIPCZ_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_VIPCZ_SEARCH_EXPORT);
        #endregion
        #region 导出（积分兑换查询）
        public static bool LIMIT_JFDHCX_EXPORT => GetValue(OperatorLimit.LIMIT_JFDHCX_EXPORT);
        #endregion
        #region 导出（会员变更类型查询）
        public static bool LIMIT_NIVP_CHANGE_TYPE_EXPORT => GetValue(OperatorLimit.LIMIT_NIVP_CHANGE_TYPE_EXPORT);
        #endregion
        #region 导出（会员变更类型查询）
        public static bool LIMIT_EMPLOYEE_DISCARID_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_DISCARID_SUM_EXPORT);
        #endregion
        #region 导出（会员新增统计）
        public static bool LIMIT_NVIP_SALEINFO_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_NVIP_SALEINFO_SUM_EXPORT);
        #endregion
        #region 导出（会员生日信息）
        public static bool LIMIT_NVIP_BIRTHDAY_EXPORT => GetValue(OperatorLimit.LIMIT_NVIP_BIRTHDAY_EXPORT);
        #endregion
        #endregion
        #region 加工切配业务

        #region 加工申请单
        /// <summary>
        /// This block declares twelve _BILL flags. Eleven are bill kinds (ENGAGE, SELF, GETBACK,
        /// REPLACE, SEND, SENDBACK, CALL, GOTO, IN, OUT, MOVE), and the twelfth is CALLBACK.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_BILL => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_BILL);
        #endregion
        #region 加工生产单
        public static bool LIMIT_WX_SELF_BILL => GetValue(OperatorLimit.LIMIT_WX_SELF_BILL);
        #endregion
        #region 加工倒挂单
        public static bool LIMIT_WX_GETBACK_BILL => GetValue(OperatorLimit.LIMIT_WX_GETBACK_BILL);
        #endregion
        #region 加工组装单
        public static bool LIMIT_WX_REPLACE_BILL => GetValue(OperatorLimit.LIMIT_WX_REPLACE_BILL);
        #endregion
        #region 加工发货单
        public static bool LIMIT_WX_SEND_BILL => GetValue(OperatorLimit.LIMIT_WX_SEND_BILL);
        #endregion
        #region 加工退货发货单
        public static bool LIMIT_WX_SENDBACK_BILL => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_BILL);
        #endregion
        #region 加工叫货单
        public static bool LIMIT_WX_CALL_BILL => GetValue(OperatorLimit.LIMIT_WX_CALL_BILL);
        #endregion
        #region 加工配货单
        public static bool LIMIT_WX_GOTO_BILL => GetValue(OperatorLimit.LIMIT_WX_GOTO_BILL);
        #endregion
        #region 加工报损单
        public static bool LIMIT_WX_IN_BILL => GetValue(OperatorLimit.LIMIT_WX_IN_BILL);
        #endregion
        #region 加工报溢单
        public static bool LIMIT_WX_OUT_BILL => GetValue(OperatorLimit.LIMIT_WX_OUT_BILL);
        #endregion
        #region 调出申请单
        public static bool LIMIT_WX_MOVE_BILL => GetValue(OperatorLimit.LIMIT_WX_MOVE_BILL);
        #endregion
        #region 要货单处理
        /// <summary>
        /// CALLBACK appears only with _BILL. None of the PASS through DELETE runs below include it,
        /// so it has no other action flag among these properties.
        /// </summary>
        public static bool LIMIT_WX_CALLBACK_BILL => GetValue(OperatorLimit.LIMIT_WX_CALLBACK_BILL);
        #endregion 


        #region 加工申请单审核
        /// <summary>
        /// Each run that follows (PASS, LOAD, PRINT, EXPORT, MODIFY, VIEW, DELETE) repeats the
        /// eleven kinds in the _BILL run's order. Any kind's flag is therefore
        /// LIMIT_WX_&lt;kind&gt;_&lt;action&gt;; for example, SENDBACK with LOAD gives
        /// LIMIT_WX_SENDBACK_LOAD.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_PASS => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_PASS);
        #endregion
        #region 加工生产单审核
        public static bool LIMIT_WX_SELF_PASS => GetValue(OperatorLimit.LIMIT_WX_SELF_PASS);
        #endregion
        #region 加工倒挂单审核
        public static bool LIMIT_WX_GETBACK_PASS => GetValue(OperatorLimit.LIMIT_WX_GETBACK_PASS);
        #endregion
        #region 加工组装单审核
        public static bool LIMIT_WX_REPLACE_PASS => GetValue(OperatorLimit.LIMIT_WX_REPLACE_PASS);
        #endregion
        #region 加工发货单审核
        public static bool LIMIT_WX_SEND_PASS => GetValue(OperatorLimit.LIMIT_WX_SEND_PASS);
        #endregion
        #region 加工退货发货单审核
        public static bool LIMIT_WX_SENDBACK_PASS => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_PASS);
        #endregion
        #region 加工叫货单审核
        public static bool LIMIT_WX_CALL_PASS => GetValue(OperatorLimit.LIMIT_WX_CALL_PASS);
        #endregion
        #region 加工配货单审核
        public static bool LIMIT_WX_GOTO_PASS => GetValue(OperatorLimit.LIMIT_WX_GOTO_PASS);
        #endregion
        #region 加工报损单审核
        public static bool LIMIT_WX_IN_PASS => GetValue(OperatorLimit.LIMIT_WX_IN_PASS);
        #endregion
        #region 加工报溢单审核
        public static bool LIMIT_WX_OUT_PASS => GetValue(OperatorLimit.LIMIT_WX_OUT_PASS);
        #endregion
        #region 调出申请单审核
        public static bool LIMIT_WX_MOVE_PASS => GetValue(OperatorLimit.LIMIT_WX_MOVE_PASS);
        #endregion

        #region 加工申请单装载
        /// <summary>
        /// The run order here, BILL, PASS, LOAD, PRINT, EXPORT, MODIFY, VIEW, DELETE, matches the
        /// charging flags above. A missing entry shows up as a gap when the runs are laid side by
        /// side.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_LOAD => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_LOAD);
        #endregion
        #region 加工生产单装载
        public static bool LIMIT_WX_SELF_LOAD => GetValue(OperatorLimit.LIMIT_WX_SELF_LOAD);
        #endregion
        #region 加工倒挂单装载
        public static bool LIMIT_WX_GETBACK_LOAD => GetValue(OperatorLimit.LIMIT_WX_GETBACK_LOAD);
        #endregion
        #region 加工组装单装载
        public static bool LIMIT_WX_REPLACE_LOAD => GetValue(OperatorLimit.LIMIT_WX_REPLACE_LOAD);
        #endregion
        #region 加工发货单装载
        public static bool LIMIT_WX_SEND_LOAD => GetValue(OperatorLimit.LIMIT_WX_SEND_LOAD);
        #endregion
        #region 加工退货发货单装载
        public static bool LIMIT_WX_SENDBACK_LOAD => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_LOAD);
        #endregion
        #region 加工叫货单装载
        public static bool LIMIT_WX_CALL_LOAD => GetValue(OperatorLimit.LIMIT_WX_CALL_LOAD);
        #endregion
        #region 加工配货单装载
        public static bool LIMIT_WX_GOTO_LOAD => GetValue(OperatorLimit.LIMIT_WX_GOTO_LOAD);
        #endregion
        #region 加工报损单装载
        public static bool LIMIT_WX_IN_LOAD => GetValue(OperatorLimit.LIMIT_WX_IN_LOAD);
        #endregion
        #region 加工报溢单装载
        public static bool LIMIT_WX_OUT_LOAD => GetValue(OperatorLimit.LIMIT_WX_OUT_LOAD);
        #endregion
        #region 调出申请单装载
        public static bool LIMIT_WX_MOVE_LOAD => GetValue(OperatorLimit.LIMIT_WX_MOVE_LOAD);
        #endregion


        #region 加工申请单打印
        /// <summary>
        /// Processing-bill print flags use the bare kind stem, as in LIMIT_WX_ENGAGE_PRINT and
        /// LIMIT_WX_SEND_PRINT. The report block below reuses the ENGAGE and SEND stems, so it
        /// cannot use these names.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_PRINT => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_PRINT);
        #endregion
        #region 加工生产单打印
        public static bool LIMIT_WX_SELF_PRINT => GetValue(OperatorLimit.LIMIT_WX_SELF_PRINT);
        #endregion
        #region 加工倒挂单打印
        public static bool LIMIT_WX_GETBACK_PRINT => GetValue(OperatorLimit.LIMIT_WX_GETBACK_PRINT);
        #endregion
        #region 加工组装单打印
        public static bool LIMIT_WX_REPLACE_PRINT => GetValue(OperatorLimit.LIMIT_WX_REPLACE_PRINT);
        #endregion
        #region 加工发货单打印
        public static bool LIMIT_WX_SEND_PRINT => GetValue(OperatorLimit.LIMIT_WX_SEND_PRINT);
        #endregion
        #region 加工退货发货单打印
        public static bool LIMIT_WX_SENDBACK_PRINT => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_PRINT);
        #endregion
        #region 加工叫货单打印
        public static bool LIMIT_WX_CALL_PRINT => GetValue(OperatorLimit.LIMIT_WX_CALL_PRINT);
        #endregion
        #region 加工配货单打印
        public static bool LIMIT_WX_GOTO_PRINT => GetValue(OperatorLimit.LIMIT_WX_GOTO_PRINT);
        #endregion
        #region 加工报损单打印
        public static bool LIMIT_WX_IN_PRINT => GetValue(OperatorLimit.LIMIT_WX_IN_PRINT);
        #endregion
        #region 加工报溢单打印
        public static bool LIMIT_WX_OUT_PRINT => GetValue(OperatorLimit.LIMIT_WX_OUT_PRINT);
        #endregion
        #region 调出申请单打印
        public static bool LIMIT_WX_MOVE_PRINT => GetValue(OperatorLimit.LIMIT_WX_MOVE_PRINT);
        #endregion

        #region 加工申请单导出
        public static bool LIMIT_WX_ENGAGE_EXPORT => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_EXPORT);
        #endregion
        #region 加工生产单导出
        public static bool LIMIT_WX_SELF_EXPORT => GetValue(OperatorLimit.LIMIT_WX_SELF_EXPORT);
        #endregion
        #region 加工倒挂单导出
        public static bool LIMIT_WX_GETBACK_EXPORT => GetValue(OperatorLimit.LIMIT_WX_GETBACK_EXPORT);
        #endregion
        #region 加工组装单导出
        public static bool LIMIT_WX_REPLACE_EXPORT => GetValue(OperatorLimit.LIMIT_WX_REPLACE_EXPORT);
        #endregion
        #region 加工发货单导出
        public static bool LIMIT_WX_SEND_EXPORT => GetValue(OperatorLimit.LIMIT_WX_SEND_EXPORT);
        #endregion
        #region 加工退货发货单导出
        public static bool LIMIT_WX_SENDBACK_EXPORT => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_EXPORT);
        #endregion
        #region 加工叫货单导出
        public static bool LIMIT_WX_CALL_EXPORT => GetValue(OperatorLimit.LIMIT_WX_CALL_EXPORT);
        #endregion
        #region 加工配货单导出
        public static bool LIMIT_WX_GOTO_EXPORT => GetValue(OperatorLimit.LIMIT_WX_GOTO_EXPORT);
        #endregion
        #region 加工报损单导出
        public static bool LIMIT_WX_IN_EXPORT => GetValue(OperatorLimit.LIMIT_WX_IN_EXPORT);
        #endregion
        #region 加工报溢单导出
        public static bool LIMIT_WX_OUT_EXPORT => GetValue(OperatorLimit.LIMIT_WX_OUT_EXPORT);
        #endregion
        #region 调出申请单导出
        public static bool LIMIT_WX_MOVE_EXPORT => GetValue(OperatorLimit.LIMIT_WX_MOVE_EXPORT);
        #endregion

        #region 加工申请单修改
        public static bool LIMIT_WX_ENGAGE_MODIFY => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_MODIFY);
        #endregion
        #region 加工生产单修改
        public static bool LIMIT_WX_SELF_MODIFY => GetValue(OperatorLimit.LIMIT_WX_SELF_MODIFY);
        #endregion
        #region 加工倒挂单修改
        public static bool LIMIT_WX_GETBACK_MODIFY => GetValue(OperatorLimit.LIMIT_WX_GETBACK_MODIFY);
        #endregion
        #region 加工组装单修改
        public static bool LIMIT_WX_REPLACE_MODIFY => GetValue(OperatorLimit.LIMIT_WX_REPLACE_MODIFY);
        #endregion
        #region 加工发货单修改
        public static bool LIMIT_WX_SEND_MODIFY => GetValue(OperatorLimit.LIMIT_WX_SEND_MODIFY);
        #endregion
        #region 加工退货发货单修改
        public static bool LIMIT_WX_SENDBACK_MODIFY => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_MODIFY);
        #endregion
        #region 加工叫货单修改
        public static bool LIMIT_WX_CALL_MODIFY => GetValue(OperatorLimit.LIMIT_WX_CALL_MODIFY);
        #endregion
        #region 加工配货单修改
        public static bool LIMIT_WX_GOTO_MODIFY => GetValue(OperatorLimit.LIMIT_WX_GOTO_MODIFY);
        #endregion
        #region 加工报损单修改
        public static bool LIMIT_WX_IN_MODIFY => GetValue(OperatorLimit.LIMIT_WX_IN_MODIFY);
        #endregion
        #region 加工报溢单修改
        public static bool LIMIT_WX_OUT_MODIFY => GetValue(OperatorLimit.LIMIT_WX_OUT_MODIFY);
        #endregion
        #region 调出申请单修改
        public static bool LIMIT_WX_MOVE_MODIFY => GetValue(OperatorLimit.LIMIT_WX_MOVE_MODIFY);
        #endregion

        #region 加工申请单查看
        public static bool LIMIT_WX_ENGAGE_VIEW => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_VIEW);
        #endregion
        #region 加工生产单查看
        public static bool LIMIT_WX_SELF_VIEW => GetValue(OperatorLimit.LIMIT_WX_SELF_VIEW);
        #endregion
        #region 加工倒挂单查看
        public static bool LIMIT_WX_GETBACK_VIEW => GetValue(OperatorLimit.LIMIT_WX_GETBACK_VIEW);
        #endregion
        #region 加工组装单查看
        public static bool LIMIT_WX_REPLACE_VIEW => GetValue(OperatorLimit.LIMIT_WX_REPLACE_VIEW);
        #endregion
        #region 加工发货单查看
        public static bool LIMIT_WX_SEND_VIEW => GetValue(OperatorLimit.LIMIT_WX_SEND_VIEW);
        #endregion
        #region 加工退货发货单查看
        public static bool LIMIT_WX_SENDBACK_VIEW => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_VIEW);
        #endregion
        #region 加工叫货单查看
        public static bool LIMIT_WX_CALL_VIEW => GetValue(OperatorLimit.LIMIT_WX_CALL_VIEW);
        #endregion
        #region 加工配货单查看
        public static bool LIMIT_WX_GOTO_VIEW => GetValue(OperatorLimit.LIMIT_WX_GOTO_VIEW);
        #endregion
        #region 加工报损单查看
        public static bool LIMIT_WX_IN_VIEW => GetValue(OperatorLimit.LIMIT_WX_IN_VIEW);
        #endregion
        #region 加工报溢单查看
        public static bool LIMIT_WX_OUT_VIEW => GetValue(OperatorLimit.LIMIT_WX_OUT_VIEW);
        #endregion
        #region 调出申请单查看
        public static bool LIMIT_WX_MOVE_VIEW => GetValue(OperatorLimit.LIMIT_WX_MOVE_VIEW);
        #endregion

        #region 加工申请单删除
        /// <summary>
        /// With the DELETE run, the block holds seventy-seven per-kind flags (eleven kinds times
        /// seven actions) plus the twelve _BILL flags, eighty-nine in total.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_DELETE => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_DELETE);
        #endregion
        #region 加工生产单删除
        public static bool LIMIT_WX_SELF_DELETE => GetValue(OperatorLimit.LIMIT_WX_SELF_DELETE);
        #endregion
        #region 加工倒挂单删除
        public static bool LIMIT_WX_GETBACK_DELETE => GetValue(OperatorLimit.LIMIT_WX_GETBACK_DELETE);
        #endregion
        #region 加工组装单删除
        public static bool LIMIT_WX_REPLACE_DELETE => GetValue(OperatorLimit.LIMIT_WX_REPLACE_DELETE);
        #endregion
        #region 加工发货单删除
        public static bool LIMIT_WX_SEND_DELETE => GetValue(OperatorLimit.LIMIT_WX_SEND_DELETE);
        #endregion
        #region 加工退货发货单删除
        public static bool LIMIT_WX_SENDBACK_DELETE => GetValue(OperatorLimit.LIMIT_WX_SENDBACK_DELETE);
        #endregion
        #region 加工叫货单删除
        public static bool LIMIT_WX_CALL_DELETE => GetValue(OperatorLimit.LIMIT_WX_CALL_DELETE);
        #endregion
        #region 加工配货单删除
        public static bool LIMIT_WX_GOTO_DELETE => GetValue(OperatorLimit.LIMIT_WX_GOTO_DELETE);
        #endregion
        #region 加工报损单删除
        public static bool LIMIT_WX_IN_DELETE => GetValue(OperatorLimit.LIMIT_WX_IN_DELETE);
        #endregion
        #region 加工报溢单删除
        public static bool LIMIT_WX_OUT_DELETE => GetValue(OperatorLimit.LIMIT_WX_OUT_DELETE);
        #endregion
        #region 调出申请单删除
        public static bool LIMIT_WX_MOVE_DELETE => GetValue(OperatorLimit.LIMIT_WX_MOVE_DELETE);
        #endregion

        #endregion

        #region 加工切配报表管理

        #region 加工损益查询按钮
        /// <summary>
        /// The report block declares nine _SEARCH flags: BUG, GOOSSTOCKS, DISTRIBUTING, JXC,
        /// ENGAGE, SEND, ACCOUNT, SEND_ACCOUNT and PTYPE_BX. Each gets a _PRINT flag in the same
        /// order further down.
        /// </summary>
        public static bool LIMIT_WX_BUG_SEARCH => GetValue(OperatorLimit.LIMIT_WX_BUG_SEARCH);
        #endregion
        #region 加工配货验收表按钮
        public static bool LIMIT_WX_GOOSSTOCKS_SEARCH => GetValue(OperatorLimit.LIMIT_WX_GOOSSTOCKS_SEARCH);
        #endregion
        #region 加工配送验收表按钮
        public static bool LIMIT_WX_DISTRIBUTING_SEARCH => GetValue(OperatorLimit.LIMIT_WX_DISTRIBUTING_SEARCH);
        #endregion
        #region 加工进销存报表按钮
        public static bool LIMIT_WX_JXC_SEARCH => GetValue(OperatorLimit.LIMIT_WX_JXC_SEARCH);
        #endregion
        #region 委托加工汇总表按钮
        /// <summary>
        /// LIMIT_WX_ENGAGE_SEARCH shares its stem with the bill flags such as LIMIT_WX_ENGAGE_BILL
        /// and differs from them only in its suffix. Choosing the wrong suffix silently reads the
        /// bill's key instead of the report's.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_SEARCH => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_SEARCH);
        #endregion
        #region 加工销售汇总表按钮
        public static bool LIMIT_WX_SEND_SEARCH => GetValue(OperatorLimit.LIMIT_WX_SEND_SEARCH);
        #endregion
        #region 加工往来对账表按钮
        public static bool LIMIT_WX_ACCOUNT_SEARCH => GetValue(OperatorLimit.LIMIT_WX_ACCOUNT_SEARCH);
        #endregion
        #region 加工调入对账表按钮
        /// <summary>
        /// LIMIT_WX_SEND_ACCOUNT_SEARCH and LIMIT_WX_ACCOUNT_SEARCH are distinct keys. Because the
        /// first also starts with LIMIT_WX_SEND_, a prefix match on that string catches send bill,
        /// send report and send-account flags together.
        /// </summary>
        public static bool LIMIT_WX_SEND_ACCOUNT_SEARCH => GetValue(OperatorLimit.LIMIT_WX_SEND_ACCOUNT_SEARCH);
        #endregion
        #region 报溢报缺查询按钮
        public static bool LIMIT_WX_PTYPE_BX_SEARCH => GetValue(OperatorLimit.LIMIT_WX_PTYPE_BX_SEARCH);
        #endregion



        #region 加工损益查询打印
        public static bool LIMIT_WX_BUG_PRINT => GetValue(OperatorLimit.LIMIT_WX_BUG_PRINT);
        #endregion
        #region 加工配货验收表打印
        public static bool LIMIT_WX_GOOSSTOCKS_PRINT => GetValue(OperatorLimit.LIMIT_WX_GOOSSTOCKS_PRINT);
        #endregion
        #region 加工配送验收表打印
        public static bool LIMIT_WX_DISTRIBUTING_PRINT => GetValue(OperatorLimit.LIMIT_WX_DISTRIBUTING_PRINT);
        #endregion
        #region 加工进销存报表打印
        public static bool LIMIT_WX_JXC_PRINT => GetValue(OperatorLimit.LIMIT_WX_JXC_PRINT);
        #endregion
        #region 委托加工汇总表打印
        /// <summary>
        /// Report print flags normally drop _SEARCH, but this one and LIMIT_WX_SEND_SEARCH_PRINT
        /// keep it. The plain LIMIT_WX_ENGAGE_PRINT and LIMIT_WX_SEND_PRINT already name bill print
        /// flags.
        /// </summary>
        public static bool LIMIT_WX_ENGAGE_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_WX_ENGAGE_SEARCH_PRINT);
        #endregion
        #region 加工销售汇总表打印
        public static bool LIMIT_WX_SEND_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_WX_SEND_SEARCH_PRINT);
        #endregion
        #region 加工往来对账表打印
        public static bool LIMIT_WX_ACCOUNT_PRINT => GetValue(OperatorLimit.LIMIT_WX_ACCOUNT_PRINT);
        #endregion
        #region 加工调入对账表打印
        public static bool LIMIT_WX_SEND_ACCOUNT_PRINT => GetValue(OperatorLimit.LIMIT_WX_SEND_ACCOUNT_PRINT);
        #endregion
        #region 报溢报缺查询打印
        public static bool LIMIT_WX_PTYPE_BX_PRINT => GetValue(OperatorLimit.LIMIT_WX_PTYPE_BX_PRINT);
        #endregion


        #region 加工损益查询导出
        /// <summary>
        /// Only two report export flags are declared, for BUG and GOOSSTOCKS. Each property names
        /// its key directly, so adding another compiles only if OperatorLimit has a member with
        /// exactly that name.
        /// </summary>
        public static bool LIMIT_WX_BUG_EXPORT => GetValue(OperatorLimit.LIMIT_WX_BUG_EXPORT);
        #endregion
        #region 加工配货验收表导出
        public static bool LIMIT_WX_GOOSSTOCKS_EXPORT => GetValue(OperatorLimit.LIMIT_WX_GOOSSTOCKS_EXPORT);
        #endregion
        #endregion

    }
}
