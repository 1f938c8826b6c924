using System;
using System.Collections.Generic;
using TelriDor.Web.FrameWorks;
using TelriDor.DbConnection;
using Galbenia.Dependency;
using TelriDor.Web.Models;
using TelriDor.Web.Logger;
using Castle.MicroKernel.Registration;
using JalviTec.ORM;
using TelriDor.Repository;
using System.Data.SqlClient;
using System.Data.Common;
using Galbenia.Web.Script;

namespace TelriDor.Web.BillPublicService.Costing
{
    /// <summary>
    /// 公共成本计算入参
    /// </summary>
    public class CostingInput
    {
        /// <summary>
        /// 操作人员
        /// </summary>
        public string OperatorID { get; set; }
        /// <summary>
        /// 需进行成本计算的单据ID
        /// </summary>
        public  List<CostingBillInfo> CostingBillInfos { get; set; } = new List<CostingBillInfo>();
        /// <summary>
        /// 需计算成本的产品ID
        /// </summary>
        public List<CostingPIDInfo> CostingPIDInfos { get; set; } = new List<CostingPIDInfo>();
        /// <summary>
        /// 指定进行成本计算的日期。一般情况传入DateTime.Now（服务器当前日期）。
        /// </summary>
        public  DateTime CalculateDate { get; set; }
        /// <summary>
        /// 当前账套ID
        /// </summary>
        public int SID { get; set; }
        /// <summary>
        /// 是否自动期末：1-计算并生成期末数据 0-仅作计算不产生期末数据
        /// </summary>
        public int IfMonthEnd { get; set; } = 0;
        /// <summary>
        /// 是否自动结转损益业务类型
        /// </summary>
        public int IfYearProc { get; set; } = 0;
        /// <summary>
        /// 是否自动自动冻结 
        /// </summary>
        public int IfAutoFreeze { get; set; } = 0;
        /// <summary>
        /// 是否自动月结 
        /// </summary>
        public int IfAutoMonthProc { get; set; } = 0;
        /// <summary>
        /// 是否开始 
        /// </summary>
        public int IfStart { get; set; } = 0;
        /// <summary>
        /// 成本计算依据的日期
        /// </summary>
        public string BillDate { get; set; }
        /// <summary>
        /// 计算模式 (寄售 非寄售 全部)
        /// </summary>
        public int WorkPeriod { get; set; }
        /// <summary>
        /// 计算模式  (0:先期末后成本 1:先成本后期末)
        /// </summary>
        public int ComputeMode { get; set; }
        /// <summary>
        /// Selects the costing method in CostingCompute.Compute: 0, 2 or 4. Other values give an
        /// empty method name.
        /// </summary>
        public int Costing { get; set; } = 0;


        /// <summary>
        /// Fields, not properties, so they are skipped by anything that only maps properties.
        /// </summary>
        public string connectionString = string.Empty;
        /// <summary>
        /// Any value above 0 makes dealThread.Start treat a request with IfStart of 0 as started.
        /// </summary>
        public int CostingProgress = 0;

        /// <summary>
        /// Defaults match the fallbacks used when the digit settings row has no value.
        /// CostingCompute.Compute overwrites them with the configured values.
        /// </summary>
        public int QtyDigit = 4;
        public int PriceDigit = 8;
        public int TotalDigit = 2;
        /// <summary>
        /// Not read by any of the costing classes here.
        /// </summary>
        public CostingInputType CostingInputType { get; set; }
    }

    public class CostingPIDInfo
    {
        /// <summary>
        /// 产品PID
        /// </summary>
        public int PID { get; set; }
        /// <summary>
        /// 产品类别ID
        /// </summary>
        public string PTypeID { get; set; }
    }

    /// <summary>
    /// KID pairs with PID as the key of a returned cost price. CostPriceSource is kept as text.
    /// </summary>
    public class ReturnCostPrice
    {
        public int PID { get; set; }
        public int KID { get; set; }
        public decimal CostPrice { get; set; }
        public string CostPriceSource { get; set; }
    }

    public class CostingBillInfo
    {
           /// <summary>
        /// 单据ID
        /// </summary>
       public long  BillNumberID { get; set; }
        /// <summary>
      /// 单据类型
      /// </summary>
        public BillType  BillType { get; set; }
    }
}
