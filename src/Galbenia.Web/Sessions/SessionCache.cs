/*
 * Passes its options straight to MemoryDistributedCache and adds nothing, so stored sessions are
 * not shared with other processes.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace Galbenia.Web.Sessions
{
    /// <summary>
    /// 会话数据的存储（本进程内存）
    /// </summary>
    public class SessionCache : MemoryDistributedCache
    {
        public SessionCache(IOptions<MemoryDistributedCacheOptions> options) : base(options)
        {
        }
    }
}
