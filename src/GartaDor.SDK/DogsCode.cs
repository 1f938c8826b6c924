/*
 * Error codes for the licence dog operations. All values are negative, running from -1001 to
 * -1008. Each code carries its display text in an EnumDescription attribute, so the text is looked
 * up from the enum value rather than kept in a separate table.
 */
using TelriDor;

namespace GartaDor.SDK
{
    /// <summary>
    /// 软件狗相关的错误码，说明由EnumDescription给出
    /// </summary>
    public enum DogsCode
    {
        [EnumDescription("参数错误")]
        ARGS_ERROR = -1001,
        [EnumDescription("参数不能为空")]
        MSG_NULL = -1002,
        [EnumDescription("数据库连接失败")]
        CONNECTION_ERROR = -1003,
        [EnumDescription("无法连接授权服务器，请检查网络")]
        DOG_SERVER_NETWORKS_ERROR = -1004,
        [EnumDescription("授权服务器返回错误")]
        DOG_SERVER_CONTENT_ERROR = -1005,
        [EnumDescription("授权内容解密为空")]
        CONTENT_DENCRYPT_EMPTY = -1006,
        [EnumDescription("本地更新软件狗信息失败")]
        PROGRAM_LOCAL_UPDATEDOGINFO_ERROR = -1007,
        [EnumDescription("SaaS产品必须指定公司")]
        Saas_Not_CompanyID = -1008
    }
}
