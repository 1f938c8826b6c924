/*
 * Maps Ac_User_Limit table rows via SqlSugar, each row pairing an EId with a LimitId.
 */
using Ac.Model.Enum;
using SqlSugar;
using System;

namespace Ac.Model.User
{
    [Serializable]
    [SugarTable("Ac_User_Limit")]
    public class Ac_User_Limit_Db
    {
        public int EId { get; set; }

        public int LimitId { get; set; }
    }
}
