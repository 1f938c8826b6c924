/*
 * Serializable request parameters for a data transfer save. It extends PageBaseParams with the IDs
 * to move, the table name and the parent path, plus target, code and level fields used by the
 * newer form of the transfer.
 */
using Galbenia.Web.Script;
using TelriDor.Web.Core.Pages;
using System;

namespace TelriDor.Web.BasicConfigModules.Base.DataTransfer.Dtos
{
    [Serializable]
    public class DataTransferSaveDto : PageBaseParams
    {
        public string TypeIDs { get; set; }
        public string DbName { get; set; }
        public string ParID { get; set; }

        public int ID { get; set; }

        //新版资料转移
        public int TagID { get; set; }//资料转移目标Id
        public string CodeName { get; set; }
        public string LevelName { get; set; }
        public string t { get; set; }
    }

}
