using System;

namespace TelriDor.Web.OpManage
{
    /// <summary>
    /// Base of the data the operations management's pages submit.
    /// </summary>
    [Serializable]
    public abstract class OpManageDto
    {
    }
}
