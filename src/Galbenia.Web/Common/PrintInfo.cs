using Galbenia.Web.Script;

namespace Galbenia.Web.Common
{
    /// <summary>
    /// One run of the print client: the copies it printed and exported, and the parameters the
    /// page handed it (bill type, bill ids and codes, print type...).
    /// </summary>
    public class PrintInfo
    {
        public IHashObject ClientParams { get; set; }

        public int PrintTimes { get; set; }

        public int ExportTimes { get; set; }
    }
}
