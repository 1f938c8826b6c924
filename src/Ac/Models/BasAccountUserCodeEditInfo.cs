using System;

namespace Models
{
    /// <summary>
    /// 修改科目UserCode之前的必备数据结构
    /// </summary>
    [System.Serializable]
    public class BasAccountUserCodeEditInfo
    {
        /// <summary>
        /// Account Id and level, together with the code lengths needed to rewrite the codes of
        /// child accounts.
        /// </summary>
        public int Id { get; set; }
        public int Leveal { get; set; }

        /// <summary>
        /// 修改之前的科目UserCode长度
        /// </summary>
        public int curLength { get; set; }

        /// <summary>
        /// 修改之前父级的科目UserCode长度
        /// </summary>
        public int upLenght { get; set; }

        /// <summary>
        /// 级次长度
        /// </summary>
        public int length { get; set; }

        /// <summary>
        /// ,修改的科目的UserCode
        /// </summary>
        public string UserCode { get; set; }

        /// <summary>
        /// 修改之前科目的UserCode
        /// </summary>
        public string ParUserCode { get; set; }

        /// <summary>
        /// 操作类型 1为修改，2为添加，3为删除
        /// </summary>
        public int operationtype { get; set; }

        /// <summary>
        /// 科目类型  2不是系统科目，要改变长度
        /// 1系统科目，不改变长度
        /// </summary>
        public int actype { get; set; }
        /// <summary>
        /// 科目类别
        /// </summary>
        public int Kmtype { get; set; }

        /// <summary>
        /// OldUserCode is the code before the edit. issys marks a system account.
        /// </summary>
        public string OldUserCode { get; set; }
        public bool issys { get; set; }
    }
}
