using Ac.Model.Enum.Asset;
using System;
using Ac.Model.Enum;
namespace Ac.Model.QueryParams.Asset
{
    /// <summary>
    /// 资产变更单列表查询参数
    /// </summary>
    [Serializable]
    public class AssetChangeListQueryParams
    {
        /// <summary>
        /// 起始变更日
        /// </summary>
        public DateTime ChangeDateStart { get; set; }

        /// <summary>
        /// 截止变更日
        /// </summary>
        public DateTime ChangeDateEnd { get; set; }

        /// <summary>
        /// 单据代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 单据名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 部门ID
        /// </summary>
        public string IdDepartment { get; set; } = string.Empty;

        /// <summary>
        /// 变更类型
        /// </summary>
        public byte ChangeType { get; set; }
    }

    /// <summary>
    /// 资产减少单列表请求参数
    /// </summary>
    [Serializable]
    public class AssetDecreaseListQueryParams
    {
        /// <summary>
        /// 起始减少日期
        /// </summary>
        public DateTime DecreaseDateStart { get; set; }

        /// <summary>
        /// 截至减少日期
        /// </summary>
        public DateTime DecreaseDateEnd { get; set; }

        /// <summary>
        /// 单据代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 单据名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 减少方式
        /// </summary>
        public string IdsChangeType { get; set; } = string.Empty;

        /// <summary>
        /// 经手人
        /// </summary>
        public string IdsEmployee { get; set; } = string.Empty;

        /// <summary>
        /// 单据状态
        /// </summary>
        public int BillState { get; set; }
    }

    /// <summary>
    /// 资产入库单列表查询参数
    /// </summary>
    [Serializable]
    public class AssetEntryListQueryParams
    {
        /// <summary>
        /// 起始过账日
        /// </summary>
        public DateTime PostingDateStart { get; set; }

        /// <summary>
        /// 截至过账日
        /// </summary>
        public DateTime PostingDateEnd { get; set; }

        /// <summary>
        ///  单据代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        ///  单据名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        ///  入库来源
        /// </summary>
        public string IdsSettlement { get; set; } = string.Empty;

        /// <summary>
        ///  经手人
        /// </summary>
        public string IdsEmployee { get; set; } = string.Empty;

        /// <summary>
        ///  单据状态
        /// </summary>
        public int BillState { get; set; }

        /// <summary>
        /// 凭证状态
        /// </summary>
        public int CreateVoucher { get; set; }

        /// <summary>
        /// 业务流程
        /// </summary>
        public int JoinBusiness { get; set; }
    }

    /// <summary>
    /// 资产入库批量编辑参数
    /// </summary>
    [Serializable]
    public class AssetEntryBillEditParams: InfoEditParams
    {
        /// <summary>
        /// 数据来源（新增时的选择来源）1期初录入（对接老系统的资产录入） 2购置等方式录入
        /// </summary>
        public int DataSources { get; set; }

        /// <summary>
        /// IDs
        /// </summary>
        public long[] Ids { get; set; }
    }

    /// <summary>
    /// 资产对象列表查询
    /// </summary>
    [Serializable]
    public class AssetListQueryParams
    {
        /// <summary>
        /// 资产入库日查询
        /// </summary>
        public DateTime PostingDateStart { get; set; }

        /// <summary>
        /// 截至过账日
        /// </summary>
        public DateTime PostingDateEnd { get; set; }

        /// <summary>
        ///  资产代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        ///  资产名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 使用部门id
        /// </summary>
        public string IdDepartment { get; set; } = string.Empty;

        /// <summary>
        /// 资产类别id
        /// </summary>
        public string IdClass { get; set; } = string.Empty;

        /// <summary>
        /// 资产状态
        /// </summary>
        public AssetStateType AssetState { get; set; }

        /// <summary>
        ///  状态
        /// </summary>
        public int BillState { get; set; }
    }


    /// <summary>
    /// 资产类型列表

    /// </summary>
    [Serializable]
    public class AssetClassListQueryParams
    {
        /// <summary>

        /// 套账编码

        /// </summary>
        public int Sid { get; set; }
        /// <summary>
        /// 代码
        /// </summary>
        public string UserCode { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// 折旧方式
        /// </summary>
        public DepreciationType DepreciationType { get; set; }
    }

    /// <summary>
    /// 资产查询对象
    /// </summary>
    [Serializable]
    public class AssetSelectQueryParams
    {
        /// <summary>
        /// 起始过账日
        /// </summary>
        public DateTime PostingDateStart { get; set; }

        /// <summary>
        /// 截至过账日
        /// </summary>
        public DateTime PostingDateEnd { get; set; }

        /// <summary>
        ///  包含名称/编码/助记码/条码
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 使用部门id
        /// </summary>
        public string IdDepartment { get; set; } = string.Empty;

        /// <summary>
        /// 条码不为空
        /// </summary>
        public bool BarCodeNotNull { get; set; }
    }

    /// <summary>
    /// 资产减值准备列表查询参数
    /// </summary>
    [Serializable]
    public class ImpairmentProvisionListQueryParams
    {
        /// <summary>
        /// 起始资产减值日
        /// </summary>
        public DateTime ImpairmentDateStart { get; set; }

        /// <summary>
        /// 截止资产减值日
        /// </summary>
        public DateTime ImpairmentDateEnd { get; set; }

        /// <summary>
        /// 单据代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 单据名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;
    }

    /// <summary>
    /// 折旧计算表列表查询
    /// </summary>
    [Serializable]
    public class DepreciationScheduleListQueryParams
    {
        /// <summary>
        /// 开始日
        /// </summary>
        public DateTime DateStart { get; set; }

        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime DateEnd { get; set; }

        /// <summary>
        /// 开始过账日、截止过账日: the begin and end days when set; null lets the service take the period's
        /// </summary>
        public DateTime? BeginPostingDate => DateStart == default ? (DateTime?)null : DateStart;
        public DateTime? EndPostingDate => DateEnd == default ? (DateTime?)null : DateEnd;

        /// <summary>
        /// 套账编码
        /// </summary>
        public int Sid { get; set; }

        /// <summary>
        /// 折旧年份
        /// </summary>
        public short FYear { get; set; }

        /// <summary>
        /// 折旧月份
        /// </summary>
        public byte FMonth { get; set; }

        /// <summary>
        /// 单据代码
        /// </summary>
        public string UserCode { get; set; } = string.Empty;

        /// <summary>
        /// 单据名称
        /// </summary>
        public string FullName { get; set; } = string.Empty;

        /// <summary>
        /// 资产状态
        /// </summary>
        public AssetStateType AssetState { get; set; }

        /// <summary>
        /// 使用部门
        /// </summary>
        public string IdDepartment { get; set; } = string.Empty;

        /// <summary>
        /// 资产类别
        /// </summary>
        public string IdClass { get; set; } = string.Empty;
    }

}
