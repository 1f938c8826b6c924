using System.ComponentModel.DataAnnotations;

namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 获取软狗信息
    /// </summary>
    /// <remarks>
    /// 用于在请求软件狗时传递必要的参数
    /// </remarks>
    public class GetDogModel: IMasterConfiguration
    {
        /// <summary>
        /// 数据库连接字符串（账套库）
        /// </summary>
        /// <remarks>
        /// 指定业务账套的数据库连接字符串
        /// </remarks>
        public string MasterConnectionString { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        /// <remarks>
        /// 用于标识请求软件狗的公司
        /// </remarks>
        public long CompanyID { get; set; }

        /// <summary>
        /// 是否启用SAAS模式
        /// </summary>
        /// <remarks>
        /// 1 表示启用SAAS模式，0 表示不启用
        /// </remarks>
        public int IsSaas { get; set; }
    }
}
