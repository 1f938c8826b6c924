/*
 * Holds the fields used when saving an account item, plus a small pair of typeid and flag for
 * start, stop or delete requests.
 */
using TelriDor.Web.BasicConfigModules.Domain.BaseModel;

namespace TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items
{
    public class SaveAcItemsEntity : AggregateRoot
    {
        public int AId { get; set; }
        public string Parid { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string PyCode { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public int IsBank { get; set; }
        public string TypeName { get; set; }
        public int Type { get; set; }
        public bool Deleted { get; set; }
        public int? ObjectId { get; set; }
        /// <summary>
        /// CreateBank and BankType default to empty strings, not null.
        /// </summary>
        public string CreateBank { get; set; } = "";
        public string BankType { get; set; } = "";
        public decimal FeeRate { get; set; }
        /// <summary>
        /// Filled from SessionManager.EID when the object is constructed, so it keeps the session
        /// value of that moment unless it is overwritten.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;
    }
    public class StartOrStopOrDeleteEntity
    {
        public string Typeid { get; set; }
        public int IsStart { get; set; }
    }
}
