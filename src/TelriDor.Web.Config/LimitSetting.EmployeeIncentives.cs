using Newtonsoft.Json;

namespace TelriDor.Web.Config
{
	/// <summary>
	/// 权限
	/// </summary>
	public static partial class LimitSetting
	{
		/// 
		/// 序时账查看序时账固定资产折旧事项
		/// 
		public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_VIEW => GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_VIEW);

		/// 
		/// 序时账查看序时账调价
		/// 
		public static bool LIMIT_CHANGE_PRICE_VIEW => GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_VIEW);

		/// 
		/// 序时账查看序时账账户资信
		/// 
		public static bool LIMIT_ACCOUNT_CREDENCE_VIEW => GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_VIEW);

		/// 
		/// 序时账查看序时账买入股权
		/// 
		public static bool LIMIT_BUY_SHAREFEE_VIEW => GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_VIEW);

		/// 
		/// 序时账查看序时账卖出股权
		/// 
		public static bool LIMIT_SALE_SHAREFEE_VIEW => GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_VIEW);

		/// 
		/// 序时账删除序时账报销
		/// 
		public static bool LIMIT_EXPENSE_DELETE => GetValue(OperatorLimit.LIMIT_EXPENSE_DELETE);

		/// 
		/// 序时账删除序时账付款
		/// 
		public static bool LIMIT_CASH_EXPENSE_DELETE => GetValue(OperatorLimit.LIMIT_CASH_EXPENSE_DELETE);

		/// 
		/// 序时账删除序时账收款
		/// 
		public static bool LIMIT_OTHER_INCOME_DELETE => GetValue(OperatorLimit.LIMIT_OTHER_INCOME_DELETE);

		/// 
		/// 序时账删除序时账费用发生
		/// 
		public static bool LIMIT_EXPENSE_HAPPEN_DELETE => GetValue(OperatorLimit.LIMIT_EXPENSE_HAPPEN_DELETE);

		/// 
		/// 序时账删除序时账费用结转
		/// 
		public static bool LIMIT_EXPENSE_ALLOCATE_DELETE => GetValue(OperatorLimit.LIMIT_EXPENSE_ALLOCATE_DELETE);

		/// 
		/// 序时账删除序时账固定资产买入
		/// 
		public static bool LIMIT_FIXED_BUY_ITEMS_DELETE => GetValue(OperatorLimit.LIMIT_FIXED_BUY_ITEMS_DELETE);

		/// 
		/// 序时账删除序时账固定资产卖出
		/// 
		public static bool LIMIT_FIXED_SALE_ITEMS_DELETE => GetValue(OperatorLimit.LIMIT_FIXED_SALE_ITEMS_DELETE);

		/// 
		/// 序时账删除序时账固定资产折旧事项
		/// 
		public static bool LIMIT_FIXED_DEPRECIATION_ITEMS_DELETE => GetValue(OperatorLimit.LIMIT_FIXED_DEPRECIATION_ITEMS_DELETE);

		/// 
		/// 序时账删除序时账调价
		/// 
		public static bool LIMIT_CHANGE_PRICE_DELETE => GetValue(OperatorLimit.LIMIT_CHANGE_PRICE_DELETE);

		/// 
		/// 序时账删除序时账账户资信
		/// 
		public static bool LIMIT_ACCOUNT_CREDENCE_DELETE => GetValue(OperatorLimit.LIMIT_ACCOUNT_CREDENCE_DELETE);

		/// 
		/// 序时账删除序时账买入股权
		/// 
		public static bool LIMIT_BUY_SHAREFEE_DELETE => GetValue(OperatorLimit.LIMIT_BUY_SHAREFEE_DELETE);

		/// 
		/// 序时账删除序时账卖出股权
		/// 
		public static bool LIMIT_SALE_SHAREFEE_DELETE => GetValue(OperatorLimit.LIMIT_SALE_SHAREFEE_DELETE);

		/// 
		/// 查账查询员工借款核算设置
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_SET_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_SET_SEARCH);

		/// 
		/// 查账查询员工借款信息维护
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_SEARCH);

		/// 
		/// 查账查询员工借款信息明细查询
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_RULE_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_RULE_SEARCH);

		/// 
		/// 查账查询员工借款查迹线索借款
		/// 
		public static bool LIMIT_EMPLOYEELIFT_REFERENCE_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEELIFT_REFERENCE_SEARCH);

		/// 
		/// 查账查询账套接口
		/// 
		public static bool LIMIT_ACCOUNT_INTERFACE_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_INTERFACE_SEARCH);

		/// 
		/// 查账查询账套接口文件下载
		/// 
		public static bool LIMIT_ACCOUNT_INTERFACE_FILE_DOWNLOAD_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_INTERFACE_FILE_DOWNLOAD_SEARCH);

		/// 
		/// 查账查询收入明细表
		/// 
		public static bool LIMIT_INCOME_SEARCH => GetValue(OperatorLimit.LIMIT_INCOME_SEARCH);

		/// 
		/// 查账查询个人收入明细表
		/// 
		public static bool LIMIT_EMPLOYEE_INCOME_SEARCH => GetValue(OperatorLimit.LIMIT_EMPLOYEE_INCOME_SEARCH);

		/// 
		/// 查账查询费用明细表
		/// 
		public static bool LIMIT_EXPENSE_SEARCH => GetValue(OperatorLimit.LIMIT_EXPENSE_SEARCH);

		/// 
		/// 查账查询个人费用明细表
		/// 
		public static bool IMIT_EMPLOYEE_EXPENSE_SEARCH => GetValue(OperatorLimit.IMIT_EMPLOYEE_EXPENSE_SEARCH);

		/// 
		/// 查账查询业务类型费用统计表
		/// 
		public static bool IMIT_BTYPE_EXPENSE_SEARCH => GetValue(OperatorLimit.IMIT_BTYPE_EXPENSE_SEARCH);

		/// 
		/// 查账查询费用结转明细表
		/// 
		public static bool LIMIT_ALLOCATE_EXPENSE_SEARCH => GetValue(OperatorLimit.LIMIT_ALLOCATE_EXPENSE_SEARCH);

		/// 
		/// 查账查询现金银行日报表
		/// 
		public static bool LIMIT_CASH_BANK_SEARCH => GetValue(OperatorLimit.LIMIT_CASH_BANK_SEARCH);

		/// 
		/// 查账查询利润表
		/// 
		public static bool LIMIT_PROFIT_SEARCH => GetValue(OperatorLimit.LIMIT_PROFIT_SEARCH);

		/// 
		/// 查账查询资产负债表
		/// 
		public static bool LIMIT_ASSET_SEARCH => GetValue(OperatorLimit.LIMIT_ASSET_SEARCH);

		/// 
		/// 查账查询员工业绩提成汇总
		/// 
		public static bool LIMIT_EMPINC_SEARCH => GetValue(OperatorLimit.LIMIT_EMPINC_SEARCH);

		/// 
		/// 查账查询区域费用统计表
		/// 
		public static bool IMIT_AREA_EXPENSE_SEARCH => GetValue(OperatorLimit.IMIT_AREA_EXPENSE_SEARCH);

		/// 
		/// 查账查询业务类型经营分析表
		/// 
		public static bool LIMIT_BTYPE_BUSSINESS_ANALYZE_SEARCH => GetValue(OperatorLimit.LIMIT_BTYPE_BUSSINESS_ANALYZE_SEARCH);

		/// 
		/// 查账查询部门收入统计表
		/// 
		public static bool LIMIT_INCOME_DEPARTMENT_SEARCH => GetValue(OperatorLimit.LIMIT_INCOME_DEPARTMENT_SEARCH);

		/// 
		/// 查账查询部门费用统计表
		/// 
		public static bool LIMIT_DEPARTMENT_EXPENSE_SEARCH => GetValue(OperatorLimit.LIMIT_DEPARTMENT_EXPENSE_SEARCH);

		/// 
		/// 查账查询部门已收未付报表
		/// 
		public static bool LIMIT_DEPARTMENT_GAHTERING_PAY_SEARCH => GetValue(OperatorLimit.LIMIT_DEPARTMENT_GAHTERING_PAY_SEARCH);

		/// 
		/// 查账查询科目现金银行日记账
		/// 
		public static bool LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_SEARCH);

		/// 
		/// 查账查询业绩分配
		/// 
		public static bool LIMIT_YEJI_ALLOCATION_SEARCH => GetValue(OperatorLimit.LIMIT_YEJI_ALLOCATION_SEARCH);

		/// 
		/// 查账查询合同金额统计
		/// 
		public static bool LIMIT_YEJI_INCOME_SUM_SEARCH => GetValue(OperatorLimit.LIMIT_YEJI_INCOME_SUM_SEARCH);

		/// 
		/// 查账查询激励分配表
		/// 
		public static bool LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_SEARCH => GetValue(OperatorLimit.LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_SEARCH);

		/// 
		/// 查账查询业绩提成
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSION_SEARCH => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSION_SEARCH);

		/// 
		/// 查账打印员工借款核算设置
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_SET_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_SET_PRINT);

		/// 
		/// 查账打印员工借款信息维护
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_PRINT);

		/// 
		/// 查账打印员工借款信息明细查询
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_RULE_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_RULE_PRINT);

		/// 
		/// 查账打印员工借款查迹线索借款
		/// 
		public static bool LIMIT_EMPLOYEELIFT_REFERENCE_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEELIFT_REFERENCE_PRINT);

		/// 
		/// 查账打印账套接口
		/// 
		public static bool LIMIT_ACCOUNT_INTERFACE_PRINT => GetValue(OperatorLimit.LIMIT_ACCOUNT_INTERFACE_PRINT);

		/// 
		/// 查账打印收入明细表
		/// 
		public static bool LIMIT_INCOME_PRINT => GetValue(OperatorLimit.LIMIT_INCOME_PRINT);

		/// 
		/// 查账打印个人收入明细表
		/// 
		public static bool LIMIT_EMPLOYEE_INCOME_PRINT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_INCOME_PRINT);

		/// 
		/// 查账打印费用明细表
		/// 
		public static bool LIMIT_EXPENSE_SEARCH_PRINT => GetValue(OperatorLimit.LIMIT_EXPENSE_SEARCH_PRINT);

		/// 
		/// 查账打印个人费用明细表
		/// 
		public static bool IMIT_EMPLOYEE_EXPENSE_PRINT => GetValue(OperatorLimit.IMIT_EMPLOYEE_EXPENSE_PRINT);

		/// 
		/// 查账打印业务类型费用统计表
		/// 
		public static bool IMIT_BTYPE_EXPENSE_PRINT => GetValue(OperatorLimit.IMIT_BTYPE_EXPENSE_PRINT);

		/// 
		/// 查账打印费用结转明细表
		/// 
		public static bool LIMIT_ALLOCATE_EXPENSE_PRINT => GetValue(OperatorLimit.LIMIT_ALLOCATE_EXPENSE_PRINT);

		/// 
		/// 查账打印现金银行日报表
		/// 
		public static bool LIMIT_CASH_BANK_PRINT => GetValue(OperatorLimit.LIMIT_CASH_BANK_PRINT);

		/// 
		/// 查账打印利润表
		/// 
		public static bool LIMIT_PROFIT_PRINT => GetValue(OperatorLimit.LIMIT_PROFIT_PRINT);

		/// 
		/// 查账打印资产负债表
		/// 
		public static bool LIMIT_ASSET_PRINT => GetValue(OperatorLimit.LIMIT_ASSET_PRINT);

		/// 
		/// 查账打印员工业绩提成汇总
		/// 
		public static bool LIMIT_EMPINC_PRINT => GetValue(OperatorLimit.LIMIT_EMPINC_PRINT);

		/// 
		/// 查账打印区域费用统计表
		/// 
		public static bool IMIT_AREA_EXPENSE_PRINT => GetValue(OperatorLimit.IMIT_AREA_EXPENSE_PRINT);

		/// 
		/// 查账打印业务类型经营分析表
		/// 
		public static bool LIMIT_BTYPE_BUSSINESS_ANALYZE_PRINT => GetValue(OperatorLimit.LIMIT_BTYPE_BUSSINESS_ANALYZE_PRINT);

		/// 
		/// 查账打印部门收入统计表
		/// 
		public static bool LIMIT_INCOME_DEPARTMENT_PRINT => GetValue(OperatorLimit.LIMIT_INCOME_DEPARTMENT_PRINT);

		/// 
		/// 查账打印部门费用统计表
		/// 
		public static bool LIMIT_DEPARTMENT_EXPENSE_PRINT => GetValue(OperatorLimit.LIMIT_DEPARTMENT_EXPENSE_PRINT);

		/// 
		/// 查账打印部门已收未付报表
		/// 
		public static bool LIMIT_DEPARTMENT_GAHTERING_PAY_PRINT => GetValue(OperatorLimit.LIMIT_DEPARTMENT_GAHTERING_PAY_PRINT);

		/// 
		/// 查账打印科目现金银行日记账
		/// 
		public static bool LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_PRINT => GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_PRINT);

		/// 
		/// 查账打印业绩分配
		/// 
		public static bool LIMIT_YEJI_ALLOCATION_PRINT => GetValue(OperatorLimit.LIMIT_YEJI_ALLOCATION_PRINT);

		/// 
		/// 查账打印合同金额统计
		/// 
		public static bool LIMIT_YEJI_INCOME_SUM_PRINT => GetValue(OperatorLimit.LIMIT_YEJI_INCOME_SUM_PRINT);

		/// 
		/// 查账打印激励分配表
		/// 
		public static bool LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_PRINT);

		/// 
		/// 查账打印业绩提成
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSION_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSION_PRINT);

		/// 
		/// 查账导出员工借款核算设置
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_SET_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_SET_EXPORT);

		/// 
		/// 查账导出员工借款信息维护
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_EXPORT);

		/// 
		/// 查账导出员工借款信息明细查询
		/// 
		public static bool LIMIT_EMPLOYEE_LIFT_RULE_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_LIFT_RULE_EXPORT);

		/// 
		/// 查账导出员工借款查迹线索借款
		/// 
		public static bool LIMIT_EMPLOYEELIFT_REFERENCE_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEELIFT_REFERENCE_EXPORT);

		/// 
		/// 查账导出账套接口
		/// 
		public static bool LIMIT_ACCOUNT_INTERFACE_EXPORT => GetValue(OperatorLimit.LIMIT_ACCOUNT_INTERFACE_EXPORT);

		/// 
		/// 查账导出收入明细表
		/// 
		public static bool LIMIT_INCOME_EXPORT => GetValue(OperatorLimit.LIMIT_INCOME_EXPORT);

		/// 
		/// 查账导出个人收入明细表
		/// 
		public static bool LIMIT_EMPLOYEE_INCOME_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_INCOME_EXPORT);

		/// 
		/// 查账导出费用明细表
		/// 
		public static bool LIMIT_EXPENSE_SEARCH_EXPORT => GetValue(OperatorLimit.LIMIT_EXPENSE_SEARCH_EXPORT);

		/// 
		/// 查账导出个人费用明细表
		/// 
		public static bool LIMIT_EMPLOYEE_EXPENSE_EXPORT => GetValue(OperatorLimit.LIMIT_EMPLOYEE_EXPENSE_EXPORT);

		/// 
		/// 查账导出业务类型费用统计表
		/// 
		public static bool LIMIT_BTYPE_EXPENSE_EXPORT => GetValue(OperatorLimit.LIMIT_BTYPE_EXPENSE_EXPORT);

		/// 
		/// 查账导出费用结转明细表
		/// 
		public static bool LIMIT_ALLOCATE_EXPENSE_EXPORT => GetValue(OperatorLimit.LIMIT_ALLOCATE_EXPENSE_EXPORT);

		/// 
		/// 查账导出现金银行日报表
		/// 
		public static bool LIMIT_CASH_BANK_EXPORT => GetValue(OperatorLimit.LIMIT_CASH_BANK_EXPORT);

		/// 
		/// 查账导出利润表
		/// 
		public static bool LIMIT_PROFIT_EXPORT => GetValue(OperatorLimit.LIMIT_PROFIT_EXPORT);

		/// 
		/// 查账导出资产负债表
		/// 
		public static bool LIMIT_ASSET_EXPORT => GetValue(OperatorLimit.LIMIT_ASSET_EXPORT);

		/// 
		/// 查账导出员工业绩提成汇总
		/// 
		public static bool LIMIT_EMPINC_EXPORT => GetValue(OperatorLimit.LIMIT_EMPINC_EXPORT);

		/// 
		/// 查账导出区域费用统计表
		/// 
		public static bool LIMIT_AREA_EXPENSE_EXPORT => GetValue(OperatorLimit.LIMIT_AREA_EXPENSE_EXPORT);

		/// 
		/// 查账导出业务类型经营分析表
		/// 
		public static bool LIMIT_BTYPE_BUSSINESS_ANALYZE_EXPORT => GetValue(OperatorLimit.LIMIT_BTYPE_BUSSINESS_ANALYZE_EXPORT);

		/// 
		/// 查账导出部门收入统计表
		/// 
		public static bool LIMIT_INCOME_DEPARTMENT_EXPORT => GetValue(OperatorLimit.LIMIT_INCOME_DEPARTMENT_EXPORT);

		/// 
		/// 查账导出部门费用统计表
		/// 
		public static bool LIMIT_DEPARTMENT_EXPENSE_EXPORT => GetValue(OperatorLimit.LIMIT_DEPARTMENT_EXPENSE_EXPORT);

		/// 
		/// 查账导出部门已收未付报表
		/// 
		public static bool LIMIT_DEPARTMENT_GAHTERING_PAY_EXPORT => GetValue(OperatorLimit.LIMIT_DEPARTMENT_GAHTERING_PAY_EXPORT);

		/// 
		/// 查账导出科目现金银行日记账
		/// 
		public static bool LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_EXPORT => GetValue(OperatorLimit.LIMIT_ACCOUNT_CASHBANK_DAIRY_REPORT_EXPORT);

		/// 
		/// 查账导出业绩分配
		/// 
		public static bool LIMIT_YEJI_ALLOCATION_EXPORT => GetValue(OperatorLimit.LIMIT_YEJI_ALLOCATION_EXPORT);

		/// 
		/// 查账导出合同金额统计
		/// 
		public static bool LIMIT_YEJI_INCOME_SUM_EXPORT => GetValue(OperatorLimit.LIMIT_YEJI_INCOME_SUM_EXPORT);

		/// 
		/// 查账导出激励分配表
		/// 
		public static bool LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_PERFORMANCE_ALLOTMENT_EXPORT);

		/// 
		/// 查账导出业绩提成
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSION_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSION_EXPORT);

		/// 
		/// 激励查看部门提成比例划分表
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_VIEW => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_VIEW);

		/// 
		/// 激励查看科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_VIEW => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_VIEW);

		/// 
		/// 激励查看提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_VIEW => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_VIEW);

		/// 
		/// 激励查看提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_VIEW => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_VIEW);

		/// 
		/// 激励查看提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_VIEW => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_VIEW);

		/// 
		/// 激励新增部门提成比例划分表
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_ADD);

		/// 
		/// 激励新增部门提成划分方案
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_ADD);

		/// 
		/// 激励新增科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_ADD);

		/// 
		/// 激励新增提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_ADD);

		/// 
		/// 激励新增提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_ADD);

		/// 
		/// 激励新增提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_ADD => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_ADD);

		/// 
		/// 激励修改部门提成划分方案
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_MODIFY => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_MODIFY);

		/// 
		/// 激励修改科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_MODIFY => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_MODIFY);

		/// 
		/// 激励修改提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_MODIFY => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_MODIFY);

		/// 
		/// 激励修改提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_MODIFY => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_MODIFY);

		/// 
		/// 激励修改提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_MODIFY => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_MODIFY);

		/// 
		/// 激励删除部门提成比例划分表
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_DELETE);

		/// 
		/// 激励删除部门提成划分方案
		/// 
		public static bool LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_BUSINESSLEVEL_EMPLOYEE_DELETE);

		/// 
		/// 激励删除科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_DELETE);

		/// 
		/// 激励删除提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_DELETE);

		/// 
		/// 激励删除提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_DELETE);

		/// 
		/// 激励删除提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_DELETE => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_DELETE);

		/// 
		/// 激励审核科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_AUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_AUDIT);

		/// 
		/// 激励审核提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_AUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_AUDIT);

		/// 
		/// 激励审核提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_AUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_AUDIT);

		/// 
		/// 激励反审核科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_REAUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_REAUDIT);

		/// 
		/// 激励反审核提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_REAUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_REAUDIT);

		/// 
		/// 激励反审核提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_REAUDIT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_REAUDIT);

		/// 
		/// 激励停用科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_STOP => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_STOP);

		/// 
		/// 激励停用提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_STOP => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_STOP);

		/// 
		/// 激励停用提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_STOP => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_STOP);

		/// 
		/// 激励启用科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_START => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_START);

		/// 
		/// 激励启用提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_START => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_START);

		/// 
		/// 激励启用提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_START => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_START);

		/// 
		/// 激励打印科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_PRINT);

		/// 
		/// 激励打印提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_PRINT);

		/// 
		/// 激励打印提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_PRINT);

		/// 
		/// 激励打印提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_PRINT => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_PRINT);

		/// 
		/// 激励导出科目发放比例表
		/// 
		public static bool LIMIT_INCENTIVE_ACCOUNT_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCOUNT_EXPORT);

		/// 
		/// 激励导出提成规则按方案
		/// 
		public static bool LIMIT_INCENTIVE_ACCORDINGPLAN_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_ACCORDINGPLAN_EXPORT);

		/// 
		/// 激励导出提成规则按方案按员工
		/// 
		public static bool LIMIT_INCENTIVE_COMMISSIONSCHEME_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_COMMISSIONSCHEME_EXPORT);

		/// 
		/// 激励导出提成账单
		/// 
		public static bool LIMIT_INCENTIVE_BILL_EXPORT => GetValue(OperatorLimit.LIMIT_INCENTIVE_BILL_EXPORT);

		/// 
		/// 财务查看凭证单
		/// 
		public static bool LIMIT_VOURCH_BILL => GetValue(OperatorLimit.LIMIT_VOURCH_BILL);

		/// 
		/// 财务查看多栏账单
		/// 
		public static bool LIMIT_MULTICOLUMN_LEDGER_BILL => GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_BILL);

		/// 
		/// 财务打印凭证单
		/// 
		public static bool LIMIT_VOURCH_PRINT => GetValue(OperatorLimit.LIMIT_VOURCH_PRINT);

		/// 
		/// 财务打印多栏账单
		/// 
		public static bool LIMIT_MULTICOLUMN_LEDGER_PRINT => GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_PRINT);

		/// 
		/// 财务导出凭证单
		/// 
		public static bool LIMIT_VOURCH_EXPORT => GetValue(OperatorLimit.LIMIT_VOURCH_EXPORT);

		/// 
		/// 财务导出多栏账单
		/// 
		public static bool LIMIT_MULTICOLUMN_LEDGER_EXPORT => GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_EXPORT);

		/// 
		/// 财务查询凭证
		/// 
		public static bool LIMIT_VOURCH_BILL_SEARCH => GetValue(OperatorLimit.LIMIT_VOURCH_BILL_SEARCH);

		/// 
		/// 财务查询日记账
		/// 
		public static bool LIMIT_CASHMONEY_SEARCH => GetValue(OperatorLimit.LIMIT_CASHMONEY_SEARCH);

		/// 
		/// 财务查询总账
		/// 
		public static bool LIMIT_GENERAL_LEDGER_SEARCH => GetValue(OperatorLimit.LIMIT_GENERAL_LEDGER_SEARCH);

		/// 
		/// 财务查询明细账
		/// 
		public static bool LIMIT_DETAIL_LEDGER_SEARCH => GetValue(OperatorLimit.LIMIT_DETAIL_LEDGER_SEARCH);

		/// 
		/// 财务查询项目总账
		/// 
		public static bool LIMIT_PROJECT_GENERAL_LEDGER_SEARCH => GetValue(OperatorLimit.LIMIT_PROJECT_GENERAL_LEDGER_SEARCH);

		/// 
		/// 财务查询项目明细账
		/// 
		public static bool LIMIT_PROJECT_DETAIL_LEDGER_SEARCH => GetValue(OperatorLimit.LIMIT_PROJECT_DETAIL_LEDGER_SEARCH);

		/// 
		/// 财务查询多栏账
		/// 
		public static bool LIMIT_MULTICOLUMN_LEDGER_SEARCH => GetValue(OperatorLimit.LIMIT_MULTICOLUMN_LEDGER_SEARCH);

		/// 
		/// 财务查询科目汇总表
		/// 
		public static bool LIMIT_ACCOUNT_GATHER_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_GATHER_SEARCH);

		/// 
		/// 财务查询科目余额表
		/// 
		public static bool LIMIT_ACCOUNT_BALANCE_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_SEARCH);

		/// 
		/// 财务查询科目余额汇总表
		/// 
		public static bool LIMIT_ACCOUNT_BALANCE_SUM_SEARCH => GetValue(OperatorLimit.LIMIT_ACCOUNT_BALANCE_SUM_SEARCH);

		/// 
		/// 财务查询项目余额表
		/// 
		public static bool LIMIT_PROJECT_BALANCE_SEARCH => GetValue(OperatorLimit.LIMIT_PROJECT_BALANCE_SEARCH);

		/// 
		/// 财务查询多项目组合余额表
		/// 
		public static bool LIMIT_PROJECT_COMBINATION_SEARCH => GetValue(OperatorLimit.LIMIT_PROJECT_COMBINATION_SEARCH);

		/// 
		/// 财务查询终结调账明细表
		/// 
		public static bool LIMIT_TERMINAL_ADJUST_SEARCH => GetValue(OperatorLimit.LIMIT_TERMINAL_ADJUST_SEARCH);

		/// 
		/// 财务查询结转损益
		/// 
		public static bool LIMIT_CARRY_PROFIT_SEARCH => GetValue(OperatorLimit.LIMIT_CARRY_PROFIT_SEARCH);
	}
}
