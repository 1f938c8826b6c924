
/*
 * Exposes operator permission checks as static bool properties, each returning GetValue for the
 * OperatorLimit member of the same name. This part covers delete, print, export and import rights
 * on base data, and search, print, export and import rights on opening-balance records. It also
 * covers the system settings menu. GetValue is defined in another part of the partial class, so
 * every property depends on it and on OperatorLimit keeping members that match these names. The
 * set of actions differs by data type, so a type without a given property has no key read for that
 * action here.
 */
namespace TelriDor.Web.Config
{
	public static partial class LimitSetting
	{
       #region 基础数据
        #region 存货
        /// <summary>
        /// The permission check for every operator action lives in this class. Each property hands
        /// its own same-named OperatorLimit key to GetValue and returns the result unchanged. The
        /// getters keep no cache or state, so every read calls GetValue again and reflects whatever
        /// it reads at that moment. Read the property each time a decision is made rather than
        /// storing the result in a long-lived field.
        /// </summary>
        public static bool LIMIT_STOCK_BASE_DELETE
		{
			get
			{
				// The property name and the OperatorLimit member must stay identical. Renaming
				// only one side would point a check at a different permission without any compile
				// error.
				return GetValue(OperatorLimit.LIMIT_STOCK_BASE_DELETE);
			}
		}
		#endregion

		#region 仓库
		/// <summary>
		/// Warehouses have delete, print, export and import keys here, one of several types with
		/// all four.
		/// </summary>
		public static bool LIMIT_DEPOSITORY_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_DELETE);
			}
		}
		#endregion

        #region 资金账户
        /// <summary>
        /// Funds accounts have delete, print and export keys but no import key here.
        /// </summary>
        public static bool LIMIT_FUNDS_BASE_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_DELETE);
            }
        }
        #endregion

        #region 其他收入账户
		/// <summary>
		/// Other income accounts follow the same three-key pattern as funds accounts.
		/// </summary>
		public static bool LIMIT_OTHER_INCOME_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_DELETE);
			}
		}
		#endregion

        #region 其他费用账户
        /// <summary>
        /// Other expense accounts likewise have no import key.
        /// </summary>
        public static bool LIMIT_EXPENSE_BASE_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_DELETE);
            }
        }
        #endregion

        #region 凭证字
        /// <summary>
        /// Voucher words have delete, print and export keys, with no import key read for them.
        /// </summary>
        public static bool LIMIT_VOUCHER_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_DELETE);
			}
		}
		#endregion

        #region 币种
        /// <summary>
        /// Currency is the only finance-related type here that also has an import key.
        /// </summary>
        public static bool LIMIT_CURRENCY_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_DELETE);
			}
		}
		#endregion

        #region 记账方向
        /// <summary>
        /// Balance-direction data has delete, print and export keys.
        /// </summary>
        public static bool LIMIT_BALANCETYPE_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_DELETE);
			}
		}
		#endregion

        #region 现金流量  
        /// <summary>
        /// Cash-flow data has the same delete, print and export set.
        /// </summary>
        public static bool LIMIT_CASHFLOW_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_DELETE);
			}
		}
		#endregion

		#region 科目模板
		/// <summary>
		/// Audit templates have only this delete key here, with no print, export or import check
		/// read for them.
		/// </summary>
		public static bool LIMIT_AUDITTEMPLATE_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_AUDITTEMPLATE_BASE_DELETE);
			}
		}
		#endregion

		#region 核算项目
		/// <summary>
		/// Assist check items also have only a delete key here.
		/// </summary>
		public static bool LIMIT_ASSISTCHECKITEMS_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMS_BASE_DELETE);
			}
		}
		#endregion

		#region 核算项目相关联的资料
		/// <summary>
		/// The data linked to assist check items reads its own key, separate from
		/// LIMIT_ASSISTCHECKITEMS_BASE_DELETE.
		/// </summary>
		public static bool LIMIT_ASSISTCHECKITEMSDETAIL_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_ASSISTCHECKITEMSDETAIL_BASE_DELETE);
			}

		}
		#endregion

		/// <summary>
		/// This account delete check sits outside any region. It uses its own key, separate from
		/// the check-account deletes below.
		/// </summary>
		public static bool LIMIT_ACCOUNT_BASE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_ACCOUNT_BASE_DELETE);
			}
		}

        #region 核算科目
        /// <summary>
        /// Single-level and multi-level check accounts use two separate keys. Granting one does not
        /// grant the other.
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_DELETE);
			}
		}
		#endregion

        #region 多级核算科目
        /// <summary>
        /// The multi-level delete key has no print or export counterpart. Print and export use the
        /// single LIMIT_CHECK_ACCOUNT keys.
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_MULTLEVEL_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_MULTLEVEL_DELETE);
			}
		}
		#endregion

        #region 收支项目
        /// <summary>
        /// The ZC, FZ and ALL keys each guard their own fixed-data group. Each action (delete,
        /// print, export, import) has its own key per group.
        /// </summary>
        public static bool LIMIT_FIXED_ZC_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_DELETE);
            }
        }
        #endregion

        #region 辅助属性
        /// <summary>
        /// The FZ group has delete, print and export keys but, unlike ALL, no import key.
        /// </summary>
        public static bool LIMIT_FIXED_FZ_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_DELETE);
            }
        }
        #endregion

        #region 综合信息
        /// <summary>
        /// ALL is the only fixed-data group that also has an import key.
        /// </summary>
        public static bool LIMIT_FIXED_ALL_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_DELETE);
            }
        }
        #endregion

        #region 公共货品
        /// <summary>
        /// Common goods have delete, print, export and import keys.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_COM_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_DELETE);
			}
		}
		#endregion

		#region 公共费用
		/// <summary>
		/// Common expenses have the same four keys as common goods.
		/// </summary>
		public static bool LIMIT_COMMON_EXPANDCOM_EXP_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_DELETE);
			}
		}
		#endregion

		#region 自定义文本
		/// <summary>
		/// Custom text has all four action keys, plus the separate CLASSIFY key below.
		/// </summary>
		public static bool LIMIT_TEXT_CUSTOM_BASE_DELETE
		{
			get
			{
                return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_DELETE);
			}
		}
		#endregion

        #region 自定义文本——分类
        /// <summary>
        /// This key ends in CLASSIFY rather than DELETE, even though it sits among the delete
        /// checks. Callers need this exact name.
        /// </summary>
        public static bool LIMIT_TEXT_CUSTOM_BASE_CLASSIFY
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_CLASSIFY);
            }
        }
        #endregion

        #region 单据费用
        /// <summary>
        /// Bill carriage data has delete, print and export keys but no import key.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_DELETE);
			}
		}
        #endregion

        #region 单据库存类型
        /// <summary>
        /// Inventory types have delete, print and export keys and no import key.
        /// </summary>
        public static bool LIMIT_INVENTORYTYPE_BASE_DELETE
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_DELETE);
            }
        }
        #endregion

        #region 商品资料
        /// <summary>
        /// Print permissions begin here. They are independent of the delete keys above, so an
        /// operator may print data they cannot delete.
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_PRINT);
			}
		}
		#endregion

		#region 商品单位
		/// <summary>
		/// Goods, units and categories each have their own print key, so these are three separate
		/// checks.
		/// </summary>
		public static bool LIMIT_PTYPE_UNIT_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_PRINT);
			}
		}
		#endregion

		#region 商品分类
		/// <summary>
		/// Goods categories have print, export and import keys; there is no category delete key
		/// here.
		/// </summary>
		public static bool LIMIT_PTYPE_CATEGORY_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_PRINT);
			}
		}
		#endregion

		#region 客户资料
		/// <summary>
		/// Clients, like suppliers below, have print, export and import keys but no delete key
		/// here.
		/// </summary>
		public static bool LIMIT_CLIENT_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_PRINT);
			}
		}
		#endregion

		#region 供应商资料
		public static bool LIMIT_SUPPLY_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_PRINT);
			}
		}
		#endregion

		#region 商品属性
		/// <summary>
		/// STYPE has print and export keys but no import key here.
		/// </summary>
		public static bool LIMIT_STYPE_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_STYPE_BASE_PRINT);
			}
		}
		#endregion

		#region 地区定义
		/// <summary>
		/// Areas, departments and employees each have print, export and import keys, with no delete
		/// key here.
		/// </summary>
		public static bool LIMIT_AREA_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_AREA_BASE_PRINT);
			}
		}
		#endregion

		#region 部门定义
		public static bool LIMIT_DEPARTMENT_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_PRINT);
			}
		}
		#endregion

		#region 职员定义
		public static bool LIMIT_EMPLOYEE_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_PRINT);
			}
		}
		#endregion

		#region 库存商品
		/// <summary>
		/// Stock print is a separate key from LIMIT_STOCK_BASE_DELETE above.
		/// </summary>
		public static bool LIMIT_STOCK_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_STOCK_BASE_PRINT);
			}
		}
		#endregion

		#region 仓库
		public static bool LIMIT_DEPOSITORY_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_PRINT);
			}
		}
		#endregion

        #region 资金账户
        public static bool LIMIT_FUNDS_BASE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_PRINT);
            }
        }
        #endregion

        #region 其他收入账户
		public static bool LIMIT_OTHER_INCOME_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_PRINT);
			}
		}
		#endregion

        #region 其他费用账户
        public static bool LIMIT_EXPENSE_BASE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_PRINT);
            }
        }
        #endregion

        #region 凭证字
        public static bool LIMIT_VOUCHER_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_PRINT);
			}
		}
		#endregion

        #region 币种
        public static bool LIMIT_CURRENCY_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_PRINT);
			}
		}
		#endregion

        #region 记账方向
        public static bool LIMIT_BALANCETYPE_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_PRINT);
			}
		}
		#endregion

        #region 现金流量
        public static bool LIMIT_CASHFLOW_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_PRINT);
			}
		}
		#endregion

        #region 核算科目
        /// <summary>
        /// Check-account print has a single key, with no multi-level variant.
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_PRINT);
			}
		}
		#endregion

        #region 收支项目
        public static bool LIMIT_FIXED_ZC_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_PRINT);
            }
        }
        #endregion

        #region 辅助属性
        public static bool LIMIT_FIXED_FZ_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_PRINT);
            }
        }
        #endregion

        #region 综合信息
        public static bool LIMIT_FIXED_ALL_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_PRINT);
            }
        }
        #endregion

        /// <summary>
        /// These print checks have no region of their own. They still follow the same
        /// one-key-per-property rule.
        /// </summary>
        public static bool LIMIT_COMMON_EXPANDCOM_COM_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_PRINT);
			}
		}

		/// <summary>
		/// This reads the EXP member, the common-expense counterpart of the COM print key just
		/// above.
		/// </summary>
		public static bool LIMIT_COMMON_EXPANDCOM_EXP_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_PRINT);
			}
		}

        #region 自定义文本
        public static bool LIMIT_TEXT_CUSTOM_BASE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_PRINT);
			}
		}
		#endregion


		/// <summary>
		/// Bill carriage print also sits outside any region.
		/// </summary>
		public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_PRINT);
			}
		}

        #region 单据库存类型
        public static bool LIMIT_INVENTORYTYPE_BASE_PRINT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_PRINT);
            }
        }
        #endregion

        #region 商品资料
        /// <summary>
        /// Export permissions begin here. Each type of master data has its own export key, separate
        /// from print.
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_EXPORT);
			}
		}
		#endregion 

		#region 商品单位
		/// <summary>
		/// Export keys follow the same types as the print keys above, in nearly the same order.
		/// </summary>
		public static bool LIMIT_PTYPE_UNIT_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_EXPORT);
			}
		}
		#endregion

		#region 商品分类
		public static bool LIMIT_PTYPE_CATEGORY_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_EXPORT);
			}
		}
		#endregion

		#region 客户资料
		public static bool LIMIT_CLIENT_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_EXPORT);
			}
		}
		#endregion

		#region 供应商资料
		public static bool LIMIT_SUPPLY_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_EXPORT);
			}
		}
		#endregion

		#region 商品属性
		public static bool LIMIT_STYPE_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_STYPE_BASE_EXPORT);
			}
		}
		#endregion

		#region 地区定义
		public static bool LIMIT_AREA_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_AREA_BASE_EXPORT);
			}
		}
		#endregion

		#region 部门定义
		public static bool LIMIT_DEPARTMENT_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_EXPORT);
			}
		}
		#endregion

		#region 职员定义
		public static bool LIMIT_EMPLOYEE_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_EXPORT);
			}
		}
		#endregion

		#region 库存商品
		public static bool LIMIT_STOCK_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_STOCK_BASE_EXPORT);
			}
		}
		#endregion

		#region 仓库
		public static bool LIMIT_DEPOSITORY_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_EXPORT);
			}
		}
		#endregion

        #region 资金账户
        public static bool LIMIT_FUNDS_BASE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FUNDS_BASE_EXPORT);
            }
        }
        #endregion

        #region 其他收入账户
		public static bool LIMIT_OTHER_INCOME_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_OTHER_INCOME_BASE_EXPORT);
			}
		}
		#endregion

        #region 其他费用账户
        public static bool LIMIT_EXPENSE_BASE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_EXPENSE_BASE_EXPORT);
            }
        }
        #endregion

        #region 凭证字
        public static bool LIMIT_VOUCHER_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_VOUCHER_BASE_EXPORT);
			}
		}
		#endregion

        #region 币种
        public static bool LIMIT_CURRENCY_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_EXPORT);
			}
		}
		#endregion

        #region 记账方向
        public static bool LIMIT_BALANCETYPE_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_BALANCETYPE_BASE_EXPORT);
			}
		}
		#endregion

        #region 现金流量
        public static bool LIMIT_CASHFLOW_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CASHFLOW_BASE_EXPORT);
			}
		}
		#endregion

        #region 核算科目
        /// <summary>
        /// As with print, check-account export has no multi-level variant.
        /// </summary>
        public static bool LIMIT_CHECK_ACCOUNT_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CHECK_ACCOUNT_EXPORT);
			}
		}
		#endregion

        #region 收支项目
        public static bool LIMIT_FIXED_ZC_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ZC_EXPORT);
            }
        }
        #endregion

        #region 辅助属性
        public static bool LIMIT_FIXED_FZ_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_FZ_EXPORT);
            }
        }
        #endregion

        #region 综合信息
        public static bool LIMIT_FIXED_ALL_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_EXPORT);
            }
        }
        #endregion

        #region 公共货品
        public static bool LIMIT_COMMON_EXPANDCOM_COM_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_EXPORT);
			}
		}
		#endregion

		#region 公共费用
		public static bool LIMIT_COMMON_EXPANDCOM_EXP_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_EXPORT);
			}
		}
		#endregion

		#region 自定义文本
		public static bool LIMIT_TEXT_CUSTOM_BASE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_EXPORT);
			}
		}
		#endregion

		#region 公共费用 单据费用
		/// <summary>
		/// The region title names common and bill expenses together, but the key read is the
		/// CARRIAGE one.
		/// </summary>
		public static bool LIMIT_COMMON_EXPANDCOM_CARRIAGE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_CARRIAGE_EXPORT);
			}
		}
		#endregion

        #region 单据库存类型
        /// <summary>
        /// Inventory types end the export keys, and no inventory-type import key follows.
        /// </summary>
        public static bool LIMIT_INVENTORYTYPE_BASE_EXPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_INVENTORYTYPE_BASE_EXPORT);
            }
        }
        #endregion

        #region 商品资料
        /// <summary>
        /// Import permissions begin here. Import is granted per type and covers fewer types than
        /// export, so do not assume every exportable type is importable.
        /// </summary>
        public static bool LIMIT_PTYPE_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_BASE_IMPORT);
			}
		}
		#endregion

		#region 商品分类
		/// <summary>
		/// Goods categories can be imported, although no category delete key exists here.
		/// </summary>
		public static bool LIMIT_PTYPE_CATEGORY_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_CATEGORY_IMPORT);
			}
		}
		#endregion

		#region 客户资料
		public static bool LIMIT_CLIENT_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CLIENT_BASE_IMPORT);
			}
		}
		#endregion

		#region 商品单位
		/// <summary>
		/// Unit import appears after client import, unlike the print and export order; the order of
		/// properties has no effect on which key is read.
		/// </summary>
		public static bool LIMIT_PTYPE_UNIT_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_UNIT_IMPORT);
			}
		}
		#endregion

		#region 商品品牌
		/// <summary>
		/// Brand appears only as an import key. There is no brand delete, print or export check in
		/// this class.
		/// </summary>
		public static bool LIMIT_PTYPEBRAND_BASE_IMPORT
		{

			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPEBRAND_BASE_IMPORT);
			}

		}
		#endregion

		#region 供应商资料
		public static bool LIMIT_SUPPLY_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_SUPPLY_BASE_IMPORT);
			}
		}
		#endregion

		#region 币种
		public static bool LIMIT_CURRENCY_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_CURRENCY_BASE_IMPORT);
			}
		}
		#endregion

        #region 综合信息
        /// <summary>
        /// Among the fixed-data groups only ALL is importable; ZC and FZ have no import key.
        /// </summary>
        public static bool LIMIT_FIXED_ALL_IMPORT
        {
            get
            {
                return GetValue(OperatorLimit.LIMIT_FIXED_ALL_IMPORT);
            }
        }
        #endregion

        #region 公共货品
        public static bool LIMIT_COMMON_EXPANDCOM_COM_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_COM_IMPORT);
			}
		}
		#endregion

		#region 公共费用
		public static bool LIMIT_COMMON_EXPANDCOM_EXP_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_COMMON_EXPANDCOM_EXP_IMPORT);
			}
		}
		#endregion

		#region 自定义文本
		/// <summary>
		/// Custom text import reads the BASE key; the CLASSIFY key above is separate.
		/// </summary>
		public static bool LIMIT_TEXT_CUSTOM_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_TEXT_CUSTOM_BASE_IMPORT);
			}
		}
		#endregion

		#region 地区定义
		public static bool LIMIT_AREA_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_AREA_BASE_IMPORT);
			}
		}
		#endregion

		#region 部门定义
		public static bool LIMIT_DEPARTMENT_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPARTMENT_BASE_IMPORT);
			}
		}
		#endregion

		#region 职员定义
		public static bool LIMIT_EMPLOYEE_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_EMPLOYEE_BASE_IMPORT);
			}
		}
		#endregion

		#region 库存商品
		/// <summary>
		/// Stock and warehouse imports end the base-data permissions.
		/// </summary>
		public static bool LIMIT_STOCK_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_STOCK_BASE_IMPORT);
			}
		}
		#endregion

		#region 仓库
		public static bool LIMIT_DEPOSITORY_BASE_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_DEPOSITORY_BASE_IMPORT);
			}
		}
		#endregion
        #endregion

        #region 单据
        /// <summary>
        /// This barcode search check is placed before the first opening-balance region, but it uses
        /// a PTYPE key rather than an INI key.
        /// </summary>
        public static bool LIMIT_PTYPE_MULTICODE_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULTICODE_SEARCH);
			}
		}
        #region 商品资料
		/// <summary>
		/// The INI keys cover opening-balance records. Although this region shares its title with
		/// the goods master-data region above, it reads a different key, so the two permissions are
		/// granted separately.
		/// </summary>
		public static bool LIMIT_INI_GOODS_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_GOODS_SEARCH);
			}
		}
        #endregion
        #region 实物资料
		/// <summary>
		/// Physical goods use ENTITYGOODS keys, distinct from the GOODS keys above.
		/// </summary>
		public static bool LIMIT_INI_ENTITYGOODS_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ENTITYGOODS_SEARCH);
			}
		}
        #endregion
        #region 应收
		/// <summary>
		/// Receivables and payables each read their own key.
		/// </summary>
		public static bool LIMIT_INI_AR_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AR_SEARCH);
			}
		}
        #endregion
        #region 应付
		public static bool LIMIT_INI_AP_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AP_SEARCH);
			}
		}
        #endregion
        #region 委托代销调入
		/// <summary>
		/// Commission stock has separate keys for the WT (incoming) and ST (outgoing) directions.
		/// Each direction needs its own grant.
		/// </summary>
		public static bool LIMIT_INI_COMMISSION_STOCK_WT_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_WT_SEARCH);
			}
		}
        #endregion
        #region 委托代销调出
		public static bool LIMIT_INI_COMMISSION_STOCK_ST_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_ST_SEARCH);
			}
		}
        #endregion
        #region 借贷
		/// <summary>
		/// Lending records have search, print and export keys but no import key.
		/// </summary>
		public static bool LIMIT_INI_LEND_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_LEND_SEARCH);
			}
		}
        #endregion
        #region 往来商品库存
		/// <summary>
		/// WX goods-stock records have all four actions: search, print, export and import.
		/// </summary>
		public static bool LIMIT_INI_WX_GOODSSTOCKS_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_WX_GOODSSTOCKS_SEARCH);
			}
		}
        #endregion
        #region 暂收暂付
		/// <summary>
		/// ZW records also have all four actions.
		/// </summary>
		public static bool LIMIT_INI_ZW_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ZW_SEARCH);
			}
		}
        #endregion
        #region 其它往来业务
		/// <summary>
		/// Other business records have search, print and export keys only.
		/// </summary>
		public static bool LIMIT_INI_OTHER_BUSSINESS_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_OTHER_BUSSINESS_SEARCH);
			}
		}
        #endregion
        #region 银行
		/// <summary>
		/// Bank and account records each have search, print and export keys but no import key.
		/// </summary>
		public static bool LIMIT_INI_BANK_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BANK_SEARCH);
			}
		}
        #endregion
        #region 账户
		public static bool LIMIT_INI_ACCOUNT_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ACCOUNT_SEARCH);
			}
		}
        #endregion
        #region 应收票据查询
		/// <summary>
		/// The bill-query key and the bill-transfer key below are distinct. Bill transfer has
		/// search and import keys but no print or export key in this class.
		/// </summary>
		public static bool LIMIT_INI_BILL_QUERY_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BILL_QUERY_SEARCH);
			}
		}
        #endregion
        #region 票据流转
		/// <summary>
		/// Apart from this search key, bill transfer has only LIMIT_INI_BILL_IMPORT further down.
		/// </summary>
		public static bool LIMIT_INI_BILL_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BILL_SEARCH);
			}
		}
        #endregion
        #region 内部往来
		/// <summary>
		/// Internal current-account records have search, print and export keys.
		/// </summary>
		public static bool LIMIT_INI_INNERAR_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_INNERAR_SEARCH);
			}
		}
        #endregion
        #region 入库合格证
		/// <summary>
		/// STOCKAGE records have search, print and export keys and no import key.
		/// </summary>
		public static bool LIMIT_INI_STOCKAGE_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_STOCKAGE_SEARCH);
			}
		}
        #endregion
        #region 商品辅助属性信息
		/// <summary>
		/// This property uses a PTYPE key but is grouped with the opening-balance searches. The
		/// same pattern repeats for print and export.
		/// </summary>
		public static bool LIMIT_PTYPE_MULUNITINFO_SEARCH
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULUNITINFO_SEARCH);
			}
		}
        #endregion

        #region 商品条码
		/// <summary>
		/// Print checks for opening-balance records begin here, again one key per record type.
		/// </summary>
		public static bool LIMIT_PTYPE_MULTICODE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULTICODE_PRINT);
			}
		}
        #endregion
        #region 商品资料
		/// <summary>
		/// The print keys repeat the search list except for bill transfer, which has no print key.
		/// </summary>
		public static bool LIMIT_INI_GOODS_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_GOODS_PRINT);
			}
		}
        #endregion
        #region 实物资料
		public static bool LIMIT_INI_ENTITYGOODS_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ENTITYGOODS_PRINT);
			}
		}
        #endregion
        #region 应收
		public static bool LIMIT_INI_AR_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AR_PRINT);
			}
		}
        #endregion
        #region 应付
		public static bool LIMIT_INI_AP_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AP_PRINT);
			}
		}
        #endregion
        #region 委托代销调入
		public static bool LIMIT_INI_COMMISSION_STOCK_WT_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_WT_PRINT);
			}
		}
        #endregion
        #region 委托代销调出
		public static bool LIMIT_INI_COMMISSION_STOCK_ST_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_ST_PRINT);
			}
		}
        #endregion
        #region 借贷
		public static bool LIMIT_INI_LEND_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_LEND_PRINT);
			}
		}
        #endregion
        #region 往来商品库存
		public static bool LIMIT_INI_WX_GOODSSTOCKS_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_WX_GOODSSTOCKS_PRINT);
			}
		}
        #endregion
        #region 暂收暂付
		public static bool LIMIT_INI_ZW_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ZW_PRINT);
			}
		}
        #endregion
        #region 其它往来业务
		public static bool LIMIT_INI_OTHER_BUSSINESS_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_OTHER_BUSSINESS_PRINT);
			}
		}
        #endregion
        #region 银行
		public static bool LIMIT_INI_BANK_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BANK_PRINT);
			}
		}
        #endregion
        #region 账户
		public static bool LIMIT_INI_ACCOUNT_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ACCOUNT_PRINT);
			}
		}
        #endregion
        #region 应收票据查询
		/// <summary>
		/// Bill query print reads the BILL_QUERY key, not the bill-transfer key.
		/// </summary>
		public static bool LIMIT_INI_BILL_QUERY_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BILL_QUERY_PRINT);
			}
		}
        #endregion
        #region 内部往来
		public static bool LIMIT_INI_INNERAR_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_INNERAR_PRINT);
			}
		}
        #endregion
        #region 入库合格证
		public static bool LIMIT_INI_STOCKAGE_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_STOCKAGE_PRINT);
			}
		}
        #endregion
        #region 商品辅助属性信息
		/// <summary>
		/// MULUNITINFO print closes the print group and is placed here like its search key.
		/// </summary>
		public static bool LIMIT_PTYPE_MULUNITINFO_PRINT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULUNITINFO_PRINT);
			}
		}
        #endregion

        /// <summary>
        /// Export checks for opening-balance records begin here. The barcode export key is placed
        /// ahead of them without a region.
        /// </summary>
        public static bool LIMIT_PTYPE_MULTICODE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULTICODE_EXPORT);
			}
		}
        #region 商品资料
		/// <summary>
		/// The export keys follow the same list and order as the print keys.
		/// </summary>
		public static bool LIMIT_INI_GOODS_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_GOODS_EXPORT);
			}
		}
        #endregion
        #region 实物资料
		public static bool LIMIT_INI_ENTITYGOODS_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ENTITYGOODS_EXPORT);
			}
		}
        #endregion
        #region 应收
		public static bool LIMIT_INI_AR_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AR_EXPORT);
			}
		}
        #endregion
        #region 应付
		public static bool LIMIT_INI_AP_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_AP_EXPORT);
			}
		}
        #endregion
        #region 委托代销调入
		public static bool LIMIT_INI_COMMISSION_STOCK_WT_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_WT_EXPORT);
			}
		}
        #endregion
        #region 委托代销调出
		public static bool LIMIT_INI_COMMISSION_STOCK_ST_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_ST_EXPORT);
			}
		}
        #endregion
        #region 借贷
		public static bool LIMIT_INI_LEND_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_LEND_EXPORT);
			}
		}
        #endregion
        #region 往来商品库存
		public static bool LIMIT_INI_WX_GOODSSTOCKS_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_WX_GOODSSTOCKS_EXPORT);
			}
		}
        #endregion
        #region 暂收暂付
		public static bool LIMIT_INI_ZW_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ZW_EXPORT);
			}
		}
        #endregion
        #region 其它往来业务
		public static bool LIMIT_INI_OTHER_BUSSINESS_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_OTHER_BUSSINESS_EXPORT);
			}
		}
        #endregion
        #region 银行
		public static bool LIMIT_INI_BANK_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BANK_EXPORT);
			}
		}
        #endregion
        #region 账户
		public static bool LIMIT_INI_ACCOUNT_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ACCOUNT_EXPORT);
			}
		}
        #endregion
        #region 应收票据查询
		/// <summary>
		/// Bill query export again uses its own key; bill transfer has no export key.
		/// </summary>
		public static bool LIMIT_INI_BILL_QUERY_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BILL_QUERY_EXPORT);
			}
		}
        #endregion
        #region 内部往来
		public static bool LIMIT_INI_INNERAR_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_INNERAR_EXPORT);
			}
		}
        #endregion
        #region 入库合格证
		public static bool LIMIT_INI_STOCKAGE_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_STOCKAGE_EXPORT);
			}
		}
        #endregion
        #region 商品辅助属性信息
		/// <summary>
		/// MULUNITINFO export ends the export group.
		/// </summary>
		public static bool LIMIT_PTYPE_MULUNITINFO_EXPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PTYPE_MULUNITINFO_EXPORT);
			}
		}
        #endregion

        #region 商品资料
		/// <summary>
		/// Only some opening-balance types have an import key. Receivables, payables, lending,
		/// banks and accounts have none here.
		/// </summary>
		public static bool LIMIT_INI_GOODS_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_GOODS_IMPORT);
			}
		}
        #endregion
        #region 实物资料
		public static bool LIMIT_INI_ENTITYGOODS_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ENTITYGOODS_IMPORT);
			}
		}
        #endregion
        #region 委托代销调入
		/// <summary>
		/// Both commission stock directions, WT and ST, have import keys.
		/// </summary>
		public static bool LIMIT_INI_COMMISSION_STOCK_WT_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_WT_IMPORT);
			}
		}
        #endregion
        #region 委托代销调出
		public static bool LIMIT_INI_COMMISSION_STOCK_ST_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_COMMISSION_STOCK_ST_IMPORT);
			}
		}
        #endregion
        #region 往来商品库存
		public static bool LIMIT_INI_WX_GOODSSTOCKS_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_WX_GOODSSTOCKS_IMPORT);
			}
		}
        #endregion
        #region 暂收暂付
		public static bool LIMIT_INI_ZW_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_ZW_IMPORT);
			}
		}
        #endregion
        #region 票据流转
		/// <summary>
		/// Bill transfer has only search and import keys, while bill query has no import key.
		/// </summary>
		public static bool LIMIT_INI_BILL_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_INI_BILL_IMPORT);
			}
		}
        #endregion
		#endregion

		///设置菜单 开始/////////////////////////////////////////////////////////////////////////////

		#region 账套管理
		public static bool LIMIT_SYSTEM_CREATE_ACCOUNT
		{
			// This is the account-set creation check, the first of the system menu permissions.
			get
			{
				return GetValue(OperatorLimit.LIMIT_SYSTEM_CREATE_ACCOUNT);
			}
		}
		#endregion

		#region 公司系统设置
		public static bool LIMIT_SYSTEM_CONFIGURATION
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_SYSTEM_CONFIGURATION);
			}

		}
		#endregion

		#region 历史数据导入
		/// <summary>
		/// Importing and clearing historical data are two separate keys. Holding one does not allow
		/// the other.
		/// </summary>
		public static bool LIMIT_PREDATA_IMPORT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PREDATA_IMPORT);
			}
		}
		#endregion

		#region 历史数据清除
		public static bool LIMIT_PREDATA_DELETE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_PREDATA_DELETE);
			}
		}
		#endregion

		#region 系统数据重建
		public static bool LIMIT_SYSTEM_REBULID
		{
			get
			{
				// System data rebuild reads its own key, apart from both historical-data keys.
				return GetValue(OperatorLimit.LIMIT_SYSTEM_REBULID);
			}
		}
		#endregion

        #region 操作员权限
		/// <summary>
		/// This key controls access to operator permission management itself. An operator who has
		/// it can change the settings that every other property here reports.
		/// </summary>
		public static bool LIMIT_OPERATOR_LIMIT
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_OPERATOR_LIMIT);
			}
		}
		#endregion

        #region 操作日志
		public static bool LIMIT_OPERATE_LOG
		{
			get
			{
				// Viewing the operation log is a separate key from operator permission management
				// above.
				return GetValue(OperatorLimit.LIMIT_OPERATE_LOG);
			}
		}
		#endregion

        #region 操作员登入
		public static bool LIMIT_OPERATOR_LOGIN
		{
			get
			{
				// Operator login reads its own key, distinct from LIMIT_OPERATOR_LIMIT.
				return GetValue(OperatorLimit.LIMIT_OPERATOR_LOGIN);
			}
		}
		#endregion

        #region 单据审核级次查看
		public static bool LIMIT_BILL_AUDIT_SET_VIEW
		{
			get
			{
				// Viewing bill audit levels has a view key, and no key for changing them is read
				// here.
				return GetValue(OperatorLimit.LIMIT_BILL_AUDIT_SET_VIEW);
			}
		}
		#endregion

        #region 单据编码设置
		public static bool LIMIT_BILLCODE_SET
		{
			get
			{
				// Bill code settings have a single key here, with no separate view key.
				return GetValue(OperatorLimit.LIMIT_BILLCODE_SET);
			}
		}
		#endregion

        #region 月结
		/// <summary>
		/// Month-end and year-end closing are guarded separately. Granting month-end does not imply
		/// year-end.
		/// </summary>
		public static bool LIMIT_MONTH_BALANCE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_MONTH_BALANCE);
			}
		}
		#endregion

        #region 年结
		public static bool LIMIT_YEAR_BALANCE
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_YEAR_BALANCE);
			}
		}
		#endregion

        #region 版本信息
		public static bool LIMIT_VERSION_INFO
		{
			get
			{
				// Version info and the function map are each behind their own key.
				return GetValue(OperatorLimit.LIMIT_VERSION_INFO);
			}
		}
		#endregion

        #region 功能一览
		public static bool LIMIT_FUNCTION_MAP
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_FUNCTION_MAP);
			}
		}
		#endregion

        #region 公司信息
		/// <summary>
		/// Company information is a separate key from the company system configuration key above.
		/// </summary>
		public static bool LIMIT_OWN_INFO
		{
			get
			{
				return GetValue(OperatorLimit.LIMIT_OWN_INFO);
			}
		}
		#endregion
	}
}
