/*
 * Table names for base records, kept as string constants so queries and repositories share one
 * spelling. Most base tables (Bas_PType, Bas_SType, Bas_Brand and others) have a matching
 * "_UserDefine" table for custom field values.
 */
namespace TelriDor.Web.BasicConfigModules.Domain.Repositories
{
    public class Constants
    {
        public const string Bas_PTypeTable = "Bas_PType";

        public const string Bas_Employee = "Bas_Employee";

        public const string Bas_Ptype_UserDefine = "Bas_Ptype_UserDefine";

        public const string Bas_EType_UserDefine = "Bas_EType_UserDefine";
        public const string Bas_PriceBillIndex = "Bas_PriceBillIndex";
        public const string Bas_Btype_UserDefine = "Bas_Btype_UserDefine";
        public const string Bas_DepartmentTable = "Bas_Department";
        public const string Bas_DType_UserDefine = "Bas_DType_UserDefine";
        public const string Bas_Stock = "Bas_Stock"; //仓库档案
        public const string Bas_KType_UserDefine = "Bas_KType_UserDefine";
        public const string Bas_CargoType = "Bas_CargoType";

        public const string Bas_AreaType = "Bas_AreaType";
        /// <summary>
        /// AreaDomainService.GetCustomValueDto passes this same table name as a literal, keyed by
        /// ARID.
        /// </summary>
        public const string Bas_ARType_UserDefine = "Bas_ARType_UserDefine";
        public const string Bas_SType = "Bas_SType";
        public const string Bas_SType_UserDefine = "Bas_SType_UserDefine";
        public const string Bas_Brand = "Bas_Brand";
        public const string Bas_Brand_UserDefine = "Bas_Brand_UserDefine";
        public const string Bas_PQItems = "Bas_PQItems";
        public const string Bas_PQItems_UserDefine = "Bas_PQItems_UserDefine";
    }
}
