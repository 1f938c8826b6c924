/*
 * Plain serializable description of the operator behind a request: management-side login,
 * super-administrator flag, and login user id.
 */
using System;

#nullable disable
namespace GartaDor.SDK
{
    [Serializable]
    public class OperatorInfo 
    {
        /// <summary>
        /// 是否管理端登录
        /// </summary>
        public bool IsLoginOpManage { get; set; }

        /// <summary>
        /// 是否超管
        /// </summary>
        public bool IsSys { get; set; }
        /// <summary>
        /// 当前处理者登录UserID
        /// </summary>
        public int UserID { get; set; }
        public OperatorInfo()
        {
        }
    }
}
