/*
 * Defines the API's result and error codes as one int-backed enum, grouped into ranges. NULL is 0
 * and SUCCESS is 1. A run from 2 to 39 covers request, token, signing and save failures. Negative
 * codes run from -100 to -105, and a separate block runs from 4700 to 4721.
 */
namespace TelriDor.Web.Api.Dto
{
    public enum ApiCode

    {
        /// <summary>
        /// Zero is the default value of any ApiCode that is never assigned, so an unset code reads
        /// as NULL rather than SUCCESS.
        /// </summary>
        NULL = 0,

        SUCCESS = 1,

        ExceptionError=2,

        AppIdError = 3,

        AppSecretError = 4,

        /// <summary>
        /// From here on, members have no explicit value, so each one is one more than the member
        /// before it: TokenError is 5, GenSignError is 26, and GetDtypeInfoException is 38.
        /// Inserting a member inside this run shifts every later value.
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
        /// This member lands on 38, so the explicit Format_Error = 39 follows it without overlap. A
        /// new member added here without a value would also get 39 and share it with Format_Error.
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

        // numbers not shown by the project
        ERROR = 4700,
        /// <summary>
        /// These codes are numbered consecutively from 4701 in declaration order, so the digits in
        /// a name do not match its value: FXAPI0003 is 4702.
        /// </summary>
        FXAPI0001 = 4701,
        FXAPI0003 = 4702,
        FXAPI0005 = 4703,
        FXAPI0006 = 4704,
        FXAPI0008 = 4705,
        FXAPI0009 = 4706,
        FXAPI0010 = 4707,
        FXAPI0016 = 4708,
        FXAPI0017 = 4709,
        FXAPI0018 = 4710,
        FXAPI0019 = 4711,
        FXAPI0020 = 4712,
        FXAPI0022 = 4713,
        FXAPI0024 = 4714,
        FXAPI0101 = 4715,
        FXAPI0102 = 4716,
        FXAPI0105 = 4717,
        FXAPI1004 = 4718,
        FXAPIX000 = 4719,
        FXIVK0000 = 4720,
        TOKEN_ISSUE_FAIL = 4721,

    }

}
