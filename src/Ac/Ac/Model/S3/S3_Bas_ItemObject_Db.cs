/*
 * Maps Bas_ItemObject table rows via SqlSugar, one Int32 property per column: id, aid, sid and
 * objectid.
 */
using System;
using SqlSugar;

namespace Ac.Model.S3
{
    [Serializable]
    [SugarTable("Bas_ItemObject")]
    public class S3_Bas_ItemObject_Db
    {
        public Int32 id { get; set; }
        public Int32 aid { get; set; }
        public Int32 sid { get; set; }
        public Int32 objectid { get; set; }
    }

}
