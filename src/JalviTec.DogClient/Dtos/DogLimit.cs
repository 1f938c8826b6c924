namespace JalviTec.DogClient.Dtos
{
    /// <summary>
    /// 软狗授权限制 
    /// </summary>
    public class DogLimit
    {
        /// <summary>
        /// 账套是否独立授权(0=否,1=是)
        /// </summary>
        public int IsSepAccount { get; set; }

        /// <summary>
        /// 账套用户是否独立跨账套授权
        /// </summary>
        public int IsUserAddRange { get; set; }

        /// <summary>
        /// 账号为admin是否作为普通用户授权(0=否,1=是)
        /// </summary>
        public int IsAdminAsUser { get; set; }
    }
}
