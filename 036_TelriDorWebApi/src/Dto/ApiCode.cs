namespace TelriDor.Web.Api.Dto
{
    public enum ApiCode

    {
        /// <summary>
        /// This is default(ApiCode), so a code that is never set reads as NULL, not SUCCESS.
        /// </summary>
        NULL = 0,

        SUCCESS = 1,

        ExceptionError=2,

        AppIdError = 3,

        AppSecretError = 4,

        /// <summary>
        /// From here values are implicit: TokenError is 5 and each following member is one more, up
        /// to GetDtypeInfoException at 38. Inserting or reordering a member renumbers every later
        /// code.
        /// </summary>
        TokenError,

        SignValidateFailed,

        ContentTypeError,

        VersionIsEmpty,

        TimeStampIsEmpty,

        ApiMethodIsEmpty,

        ParseApiMethodFailed,

        ApiMethodNotExists,

        ApiMethodParameterError,

        MethodTypeError,


        ExecuteFailed,

        ContentIsEmpty,

        SignIsEmpty,

        TimeStampFormatError,

        AppIdIsEmpty,

        AppSecretIsEmpty,

        TokenIsEmpty,

        ApiBindingException,

        AllocateTokenException,

        RefreshTokenException,

        TokenExpired,

        /// <summary>
        /// 签名验签失败
        /// </summary>
        GenSignError,

        SavePtypeException,

        SavePtypeFailed,

        GetPtypeInfoException,

        SaveBtypeException,
        SaveBtypeFailed,
        GetBtypeInfoException,

        SaveEtypeException,
        SaveEtypeFailed,
        GetEtypeInfoException,

        SaveDtypeException,
        SaveDtypeFailed,
        /// <summary>
        /// This is 38. Format_Error is pinned at 39, so a member added after this line would share
        /// that value.
        /// </summary>
        GetDtypeInfoException,




        /// <summary>
        /// 加密key获取错误（result值，已实现）
        /// </summary>
        EncryptionContentKey_ERROR = -100,

        /// <summary>
        /// 签名参数错误（result值，已实现）
        /// </summary>
        ArgsError = -101,

        /// <summary>
        /// 签名类型错误（result值，已实现）
        /// </summary>
        SignTypeIsError = -102,

        /// <summary>
        /// 业务异常（result值，已实现）
        /// </summary>
        BusinessException = -103,

        /// <summary>
        /// 数据格式错误
        /// </summary>
        Format_Error = 39,

        /// <summary>
        /// AES密钥错误
        /// </summary>
        AESKey_Error = -105,

    }

}
