/*
 * Flat read model of one item record; EntityClass with LowerCaseKey makes its keys lowercase when
 * serialized.
 */
using Galbenia.Web.Ajax;
using TelriDor.Web.BasicConfigModules.Domain.Model.Ac_Items;
using TelriDor.Web.FrameWorks.Dtos;
using System;

namespace TelriDor.Web.BasicConfigModules.Application.Dto.Ac_Items
{
    [EntityClass(LowerCaseKey = true)]
    public class ApiAc_ItemsModel
    {
        public int AId { get; set; }
        public string TypeID { get; set; }
        public string Parid { get; set; }
        public int Level { get; set; }
        public string UserCode { get; set; }
        public string FullName { get; set; }
        public string PyCode { get; set; }
        public string Name { get; set; }
        public string Comment { get; set; }
        public string CreateBank { get; set; }
        public int IsBank { get; set; }
        public string TypeName { get; set; }
        public int Type { get; set; }
        public int Itemtype { get; set; }
        public int ObjectId { get; set; }
        public string ObjUserCode { get; set; }
        public string ObjFullName { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        public string BankType { get; set; } = "";
        /// <summary>
        /// Filled from SessionManager.EID each time an instance is created, so it is the operator
        /// of the session at that moment.
        /// </summary>
        public int OperatorId { get; set; } = SessionManager.EID;
        public int Deleted { get; set; }
    }
}
