using Galbenia.Web.Script;

namespace TelriDor
{
    /// <summary>
    /// Supplies extra data for a session. Additional() resolves it from Galbenia.App on every call.
    /// </summary>
    public interface ITelriDorSessionAdditional
    {
        IHashObject Query(ITelriDorSession session);
    }
}
