/*
 * Serializable operator record with two flags and a user id, which default to false and 0.
 */
using System;


namespace JalviTec.DogClient.Dtos
{

    /// <summary>
    /// 操作员信息
    /// </summary>
 
    [Serializable]
    public  class OperatorInfo
    {
        public bool IsLoginOpManage { get; set; }

        public bool IsSys { get; set; }

        ///<summary>
        ///用户id 
        /// </summary>
        public int UserID { get; set; }
    }
}
