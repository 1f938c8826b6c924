/*
 * Holds process-wide concurrent caches shared by all MyCustomClassMapper instances: table names
 * keyed by lower-cased type name, and ignored-column lists keyed by type name.
 */
namespace TelriDor.Web.FrameWorks.DapperExtensions
{
    using System.Collections.Generic;
    using System.Collections.Concurrent;

    public static class MyCustomClassMapperCache
    {
        // Fields
        public static ConcurrentDictionary<string, string> tableItems = new ConcurrentDictionary<string, string>();

        public static ConcurrentDictionary<string, List<ColumnMapper>> ignoreColumnItems = new ConcurrentDictionary<string, List<ColumnMapper>>();
    }


}
