// Stand-in replacement for the SqlSugar library: bulk writes of many entities.
using System.Collections.Generic;

namespace SqlSugar
{
    public interface IFastest<T> where T : class, new()
    {
        int BulkCopy(List<T> datas);
        int BulkUpdate(List<T> datas);
    }
}
