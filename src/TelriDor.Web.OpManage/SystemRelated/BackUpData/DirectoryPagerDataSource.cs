using System;
using System.Data;
using Galbenia.Web.DataSources;

namespace TelriDor.Web.OpManage.SystemRelated.BackUpData
{
    /// <summary>
    /// The folder BackUpDirectory lists.
    /// </summary>
    [Serializable]
    public class DirectoryPageParams : IMemoryQueryParams
    {
        public string Path { get; set; }
    }

    /// <summary>
    /// The folders and files of a path, as DirectoryOperatorHelper tables them.
    /// </summary>
    [Serializable]
    public class DirectoryPagerDataSource : MemoryPagerDataSource<DirectoryPageParams>
    {
        public DirectoryPagerDataSource(DirectoryPageParams queryParams)
        {
            this.queryParams = queryParams;
        }

        protected override DataTable DoQuery()
        {
            return new DirectoryOperatorHelper().GetDataTable(queryParams.Path);
        }
    }
}
