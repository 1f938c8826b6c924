using System;

namespace Ac.Model.BaseInfo
{
    /// <summary>
    /// The UsingType value picks the calculation: 1 skips write-back and 2 performs it.
    /// </summary>
    [Serializable]
    public class UsingTemplate_Dto
    {
        /// <summary>
        /// 账套Sid
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 计算类型：1无回写计算 2有回写计算 
        /// </summary>
        public int UsingType { get; set; }
    }
}
