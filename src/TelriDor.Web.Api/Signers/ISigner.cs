namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// 签名工具接口
    /// </summary>
    public interface ISigner
    {
        string SignerName();

        string SignerVersion();

        /// <summary>
        /// Takes Dto.ApiParameter. OpenApiSigners.ISigner has the same name but takes Galbenia's
        /// ApiParameter.
        /// </summary>
        string Sign(string content, Dto.ApiParameter parameter);

        bool CheckSign(string sign, string content, Dto.ApiParameter parameter);
    }
}
