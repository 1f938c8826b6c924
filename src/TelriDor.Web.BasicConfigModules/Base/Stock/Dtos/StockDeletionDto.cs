/*
 * Carries a stock deletion request: the ids to delete, a type id and a child-deletion flag,
 * stamped on creation with the local time and the configured user type id.
 */
namespace TelriDor.Web.BasicConfigModules.Base.Stock.Dtos
{
    using System.Collections.Generic;
    public class StockDeletionDto
    {
        public List<string> DeletedIds { get; set; }
        public string TypeID { get; set; }
        public int IfDeleteSon { get; set; }
        public System.DateTime DeleteTime { get; set; } = System.DateTime.Now;
        public string UserId { get; set; } = TelriDor.Web.Config.UserInfoSetting.UserTypeID;
    }
}
