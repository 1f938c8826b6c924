namespace Ac.Model.S3.Enum
{
    /// <summary>
    /// The ERP bill an accounting bill goes on to: the asset decrease bill's receivable increase
    /// bill (116, as its service records it).
    /// </summary>
    public enum NextBillType
    {
        AssetDecrease = 116
    }

    /// <summary>
    /// The code of the ERP SDK's answers (SdkResult.Code): 200 is success.
    /// </summary>
    public enum OpenApiCode
    {
        Success = 200
    }
}
