namespace TelriDor.Web.Logins.Validation
{
    // ReSharper disable once InconsistentNaming
    public interface ILoginValidationBase
    {
        #region 执行
        /// <summary>
        /// 执行
        /// </summary>
        void Excute(string connectionString, long eId, string userName, object obj = null);
        #endregion
    }
}
