namespace TelriDor.Web.BasicConfigModules.Domain.Services.PublicSerivce.GenerateNewTypeID
{
    /// <summary>
    /// 自动生成编号的类型
    /// </summary>
    public enum GenerateNewTypeID_Type
    {
        /// <summary>
        /// The numeric values are part of the contract; keep them fixed if they are stored or
        /// passed elsewhere.
        /// </summary>
        Btype = 0,
        Ptype = 1,
        Gtype = 2,
    }

    /// <summary>
    ///  自动生成 BTypeID, PTypeID,GTypeID
    /// </summary>
    interface IGenerateNewTypeID
    {
        /// <summary>
        /// Takes the parent id so a new code is generated beneath that parent.
        /// </summary>
        string Gen(string parid);
    }
}
