/*
 * Maps Sys_SysData table rows via SqlSugar: a numbered entry with a name, a string value and a
 * comment.
 */
using System;
using SqlSugar;

namespace Ac.Model.S3
{
    [Serializable]
    [SugarTable("Sys_SysData")]
    public class S3_Sys_SysData
    {
        public int SubNo { get; set; }
        public string SubName { get; set; }
        public string SubValue { get; set; }
        public string SubComment { get; set; }
    }
}
