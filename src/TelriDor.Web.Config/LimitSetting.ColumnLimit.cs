/*
 * Provides one read-only boolean per viewable column: the code and the name of products, brands,
 * warehouses, business partners, staff, departments, workshops, storage locations, areas,
 * currencies, processes, work groups and equipment. Every getter passes its own OperatorLimit key
 * to GetValue and returns that result unchanged. This part of the class keeps no state of its own.
 * Each read calls GetValue again, so two reads of one flag are two separate lookups.
 */
namespace TelriDor.Web.Config
{
    public static partial class LimitSetting
    {
        #region 基本信息列权限
        /// <summary>
        /// 往来单位名称 查看
        /// </summary>
        public static bool LIMIT_BTYPE_NAME_VIEV
        {
            // This flag and LIMITCOLUMN_BTYPE_NAME_VIEV have the same summary but pass different
            // OperatorLimit keys. They are two separate checks, and a caller cannot read one in
            // place of the other.
            get { return GetValue(OperatorLimit.LIMIT_BTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 商品编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_PTYPE_CODE_VIEV
        {
            // Throughout this region, the code column and the name column have separate keys.
            // Being allowed to see a product's code says nothing about its name, so a grid that
            // shows both must read both flags.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PTYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 商品名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_PTYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 商品品牌编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_PTYPEBRAND_CODE_VIEV
        {
            // Brand flags have their own keys, apart from the product flags above. Viewing product
            // columns does not imply viewing brand columns.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PTYPEBRAND_CODE_VIEV); }
        }
        /// <summary>
        /// 商品品牌名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_PTYPEBRAND_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PTYPEBRAND_NAME_VIEV); }
        }
        /// <summary>
        /// 仓库编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_KTYPE_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_KTYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 仓库名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_KTYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_KTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 往来单位编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_BTYPE_CODE_VIEV
        {
            // The partner code flag uses the LIMITCOLUMN_ prefix. Only its name counterpart below
            // has a twin under the LIMIT_ prefix.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_BTYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 往来单位名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_BTYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_BTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 职员编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_ETYPE_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_ETYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 职员名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_ETYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_ETYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 部门编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_DTYPE_CODE_VIEV
        {
            // Department and staff flags are independent. Hiding staff columns leaves department
            // columns governed only by these two keys.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_DTYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 部门名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_DTYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_DTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 车间编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_WTYPE_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_WTYPE_CODE_VIEV); }
        }
        /// <summary>
        /// 车间名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_WTYPE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_WTYPE_NAME_VIEV); }
        }
        /// <summary>
        /// 货位编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_CARGO_CODE_VIEV
        {
            // Storage location columns are checked apart from the warehouse flags. A screen that
            // lists locations under a warehouse needs both pairs.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_CARGO_CODE_VIEV); }
        }
        /// <summary>
        /// 货位名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_CARGO_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_CARGO_NAME_VIEV); }
        }
        /// <summary>
        /// 地区编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_AREA_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_AREA_CODE_VIEV); }
        }
        /// <summary>
        /// 地区名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_AREA_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_AREA_NAME_VIEV); }
        }
        /// <summary>
        /// 币种编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_CURRENCY_CODE_VIEV
        {
            // Currency code and name follow the same pairing. Each getter returns only its own
            // key's result.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_CURRENCY_CODE_VIEV); }
        }
        /// <summary>
        /// 币种名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_CURRENCY_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_CURRENCY_NAME_VIEV); }
        }
        /// <summary>
        /// 工序编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_PROCEDURE_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PROCEDURE_CODE_VIEV); }
        }
        /// <summary>
        /// 工序名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_PROCEDURE_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_PROCEDURE_NAME_VIEV); }
        }
        /// <summary>
        /// 工作组编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_WORKGROUP_CODE_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_WORKGROUP_CODE_VIEV); }
        }
        /// <summary>
        /// 工作组名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_WORKGROUP_NAME_VIEV
        {
            get { return GetValue(OperatorLimit.LIMITCOLUMN_WORKGROUP_NAME_VIEV); }
        }
        /// <summary>
        /// 设备编号 查看
        /// </summary>
        public static bool LIMITCOLUMN_EQUIPMEN_CODE_VIEV
        {
            // The getter names the OperatorLimit member directly. If either side is renamed alone,
            // the build breaks.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_EQUIPMEN_CODE_VIEV); }
        }
        /// <summary>
        /// 设备名称 查看
        /// </summary>
        public static bool LIMITCOLUMN_EQUIPMEN_NAME_VIEV
        {
            // A new column flag added to this region follows the same pattern: a static getter
            // with no setter that passes the matching OperatorLimit key to GetValue. No value can
            // be assigned through this class.
            get { return GetValue(OperatorLimit.LIMITCOLUMN_EQUIPMEN_NAME_VIEV); }
        }

        #endregion
    }
}
