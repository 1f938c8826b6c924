/*
 * Holds a name and a primary key name, both plain strings with no default.
 */
namespace TelriDor.Web.Models.BaseInfoCache
{
    public class BaseCacheConfig
    {
        public string Name { get; set; }

        public string PrimaryKey { get; set; }
    }
}
