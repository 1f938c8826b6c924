using System;

namespace System
{
    /// <summary>
    /// 基础信息搜索条件
    /// </summary>
    [Serializable]
    public class BaseInfoSelecterParams
    {
        /// <summary>
        /// 基础信息类型
        /// </summary>
        public string  Type { get; set; }

        /// <summary>
        /// 是否为多选
        /// </summary>
        public bool IsMultiple { get; set; }

        /// <summary>
        /// 是否存在树
        /// </summary>
        public bool IsTree { get; set; }

        /// <summary>
        /// 搜索关键词
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 是否可点击父节点
        /// </summary>
        public bool SelectParent { get; set; }

        /// <summary>
        /// 深度
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// 父节点id
        /// </summary>
        public string Parid { get; set; }
        /// <summary>
        /// 子节点数
        /// </summary>
        public int Sonnum { get; set; }
        /// <summary>
        /// 账簿SID
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// BillType and Stop are plain ints, so when the client omits them they bind as 0.
        /// </summary>
        public int BillType { get; set; }

        public int Stop { get; set; }
    }
}
