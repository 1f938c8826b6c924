/*
 * Lists tables, each with its key column in the EnumDescription attribute. The members set no
 * values, so they number from 0 in declaration order, and inserting or reordering members shifts
 * every stored number after that point.
 */
namespace TelriDor.Web.Models
{
    /// <summary>
    /// TableWithKey是Table与_ID的组合,其Table需要具备PID值,_ID为对应表ID
    /// </summary>
    public enum TableWithKey
    {
        [EnumDescription("pid")]
        Bas_Ptype,

        [EnumDescription("eid")]
        Bas_Employee,

        /// <summary>
        /// Assist and user-define tables reuse their main table's key column, so several members
        /// share eid, bid, did or kid.
        /// </summary>
        [EnumDescription("eid")]
        Bas_Employee_Assist,

        [EnumDescription("did")]
        Bas_Department,

        [EnumDescription("bid")]
        Bas_BType_Assist,

        [EnumDescription("bid")]
        Bas_BType,

        [EnumDescription("bid")]
        Bas_BType_LinkMan,

        [EnumDescription("kid")]
        Bas_Stock,

        [EnumDescription("sid")]
        Bas_SType,

        [EnumDescription("bid")]
        Bas_BType_UserDefine,

        /// <summary>
        /// Bas_DType_UserDefine takes the department key did, not a key named after its own table.
        /// </summary>
        [EnumDescription("did")]
        Bas_DType_UserDefine,

        [EnumDescription("eid")]
        Bas_EType_UserDefine,

        [EnumDescription("kid")]
        Bas_KType_UserDefine
    }
}
