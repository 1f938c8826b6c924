/*
 * Carries a module configuration ID and a column ID together as one plain data object with
 * settable integer properties.
 */
namespace TelriDor.Web.UserParams.Tool
{
    public  class ConfigModuleIDAndColumnIDDto
    {
        /// <summary>
        /// 模块配置ID
        /// </summary>
        public int ConfigModuleID { get; set; }
        /// <summary>
        /// 列ID
        /// </summary>
        public int ColumnID { get; set; }
        /// <summary>
        /// The constructor does nothing, so both IDs stay 0 until they are assigned.
        /// </summary>
        public ConfigModuleIDAndColumnIDDto()
        {

        }
    }
}
