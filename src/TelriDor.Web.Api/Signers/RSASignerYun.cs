namespace TelriDor.Web.Api.Signers
{
    /// <summary>
    /// RSA2 签名 of the Yun gateway's calls (IsSaas 999): the same keys and check as RSASigner.
    /// </summary>
    public class RSASignerYun : RSASigner
    {
        public override string SignerName()
        {
            return "yun_RSA2";
        }
    }
}
