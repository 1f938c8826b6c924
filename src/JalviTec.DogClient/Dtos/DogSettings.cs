using System;

namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    ///  狗授权配置
    /// </summary>
    [Serializable]
    public class DogSettings
    {
       
        /// <summary>
        /// Data and Sign travel as a pair, because Sign is verified against Data.
        /// </summary>
        public DogSettings()
        {
        }


        /// <summary>
        /// 授权内容
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// 签名
        /// </summary>
        public string Sign { get; set; }

  
    }

}
