using System;

namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 软狗信息
    /// </summary>
    [Serializable]
    public class DogModel
    {
        /// <summary>
        /// 狗号
        /// </summary>
        public string DogNo { get; set; }

        /// <summary>
        /// 验证码
        /// </summary>
        public string RegisterCode { get; set; }
    }
}
