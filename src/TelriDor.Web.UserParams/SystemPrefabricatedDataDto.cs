/*
 * Carries the module ID string passed as @ConfigModelid to the prefabricated plan query.
 */
namespace TelriDor.Web.UserParams
{
    public class SystemPrefabricatedDataDto
    {
        /// <summary>
        /// 模块ID
        /// </summary>
        public string ConfigModelid
        {
            get;
            set;
        }
    }
}
