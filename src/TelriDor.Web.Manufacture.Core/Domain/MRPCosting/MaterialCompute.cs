using TelriDor.DbConnection;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Manufacture.Core.Domain.MRPCosting.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Domain.MRPCosting
{
    public class MaterialCompute
    {
        /// <summary>
        /// 日志组件
        /// </summary>
        public ILogger Logger { get; set; } = IocInstance.Log;

        #region field
        
        private readonly IUserIdentifier _userIdentifier;
        private readonly IDbContextFactory _dbfactory;

        #endregion

        #region Construct

        public MaterialCompute(IUserIdentifier userIdentifier, IDbContextFactory dbfactory)
        {
            _userIdentifier = userIdentifier;
            _dbfactory = dbfactory;
        }

        #endregion

        #region 计算物料

        /// <summary>
        /// 根据指定订单物料展开等级计算物料
        /// </summary>
        /// <param name="configInput">MRP计算参数</param>
        /// <param name="result">待需求物料信息List</param>
        /// <returns>需求物料信息List</returns>
        public List<MRPReportBillEntity> GenerateMaterial(MRPCostingConfig configInput, List<MRPReportBillEntity> result)
        {
            if (result == null || result.Count() <= 0)
            {
                return new List<MRPReportBillEntity>();
            }
            List<MRPReportBillEntity> mList = new List<MRPReportBillEntity>();
            foreach (var item in result)
            {
                mList.Add(item.Clone());
            }
            foreach (var item in result)
            {
                int bomid = 0;
                if (1 <= configInput.ExpandLevel)
                {
                    GenerateMaterialCore(1, item, configInput, ref mList, ref bomid);
                }
                foreach (var m in mList)
                {
                    if (m.Level == 0 && m.DetailID == item.DetailID && m.ParDetailID == item.ParDetailID)
                    {
                        m.BOMID = bomid;
                    }
                }
            }
            return mList;
        }

        /// <summary>
        /// 根据指定订单物料展开等级计算物料入口
        /// </summary>
        /// <param name="level"></param>
        /// <param name="billinfo"></param>
        /// <param name="configInput"></param>
        /// <param name="materials"></param>
        /// <param name="bomid"></param>
        public void GenerateMaterialCore(int level, MRPReportBillEntity billinfo, MRPCostingConfig configInput, ref List<MRPReportBillEntity> materials, ref int bomid)
        {
            #region <<检查必须输入项
            if (level > configInput.ExpandLevel)
            {
                return;
            }
            #endregion

            #region <<变量定义及初始值

            AvailableStockCompute availablecompute = new AvailableStockCompute(_userIdentifier, _dbfactory);
            List<MRPReportBillEntity> list = new List<MRPReportBillEntity>();
            bool hassub = false;
            int maxdetailid = materials.OrderByDescending(i => i.DetailID).FirstOrDefault().DetailID + 1;
            #endregion

            if (configInput.IfUseMaterial)
            {
                #region << 1.计算替代料

                List<MRPReportBillEntity> list0 = new List<MRPReportBillEntity>();
                //1替代料
                list0 = GetSubstituteMaterials(configInput.KIDs, billinfo.BOMID, billinfo.BOMType, billinfo.PID, billinfo.RequireQty, billinfo.FromBillnumberID, billinfo.FromBillType, billinfo.FromBillID);
                if (list0 != null && list0.Count() > 0)
                {
                    foreach (var item in list0)
                    {
                        item.FromBillnumberID = billinfo.FromBillnumberID;
                        item.FromBillType = billinfo.FromBillType;
                        item.FromBillID = billinfo.FromBillID;
                        item.FromBillCode = billinfo.FromBillCode;
                        item.Level = billinfo.Level;
                        item.MaterialFullName = billinfo.FullName;
                        item.MaterialUserCode = billinfo.UserCode;
                        item.MaterialQty = billinfo.RequireQty;
                        item.DetailID = maxdetailid++;
                        item.ParDetailID = billinfo.ParDetailID;
                        item.RequireDate = billinfo.RequireDate;
                        item.ItemID = billinfo.ItemID;
                        item.ItemName = billinfo.ItemName;
                        item.ComputeBillRequireDate = billinfo.ComputeBillRequireDate;
                    }

                    list0 = availablecompute.ComputeAvailableStock(configInput, list0);

                    list0 = availablecompute.ReComputeAvailableStock(configInput, list0, materials);

                    #region << 计算物料

                    if (list0.Count() > 0)
                    {
                        List<MRPReportBillEntity> list1 = list0.OrderBy(r => r.Priority).ToList();
                        foreach (var p in list1)
                        {
                            p.RequireQty = p.Qty - p.AvailableQty;
                        }
                        for (int i = 0; i < list1.Count(); i++)
                        {
                            var p = list1[i];
                            if (p.RequireQty <= decimal.Zero)
                            {
                                p.RequireQty = decimal.Zero;

                                //添加物料
                                materials.Add(p);

                                hassub = true;

                                break;
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }

            if (!hassub)
            {
                maxdetailid = materials.OrderByDescending(i => i.DetailID).FirstOrDefault().DetailID + 1;

                #region << 2.下级BOM

                //2标准BOM或订单BOM
                //BOM类型：BOM 和订单BOM
                if (billinfo.BOMType == BOMType.OrderBOM)//订单BOM
                {
                    list = GetOrderBomMaterials(level,
                        billinfo.DetailID,
                        billinfo.PID,
                        billinfo.RequireQty,
                        billinfo.FromBillnumberID,
                        billinfo.FromBillType,
                        billinfo.FromBillID,
                        billinfo.RequireDate,
                        billinfo.ComputeBillRequireDate,
                        billinfo.BOMID,
                        maxdetailid,
                        billinfo.BOMDetailID,
                        billinfo.ItemID,
                        billinfo.ItemName,
                        configInput.IfUseMaterialItem);
                }
                else
                {
                    list = GetStandardBomMaterials(configInput.KIDs,
                        level,
                        billinfo.DetailID,
                        billinfo.PID,
                        billinfo.RequireQty,
                        billinfo.RequireDate,
                        billinfo.ComputeBillRequireDate,
                        billinfo.FromBillnumberID,
                        billinfo.FromBillType,
                        billinfo.FromBillID,
                        maxdetailid,
                        billinfo.ItemID,
                        billinfo.ItemName,
                        configInput.IfUseMaterialItem);
                }

                if (list == null || list.Count() == 0)
                {
#if DEBUG
                    Logger.Debug(string.Format("没有找到物料编号：{0} bomid:{1} bomtype：{2}", billinfo.PUserCode, billinfo.BOMID, billinfo.BOMType));
#endif
                    return;
                }

                if (level == 1 && list != null && list.Count > 0)
                {
                    bomid = list[0].BOMID;
                }

                list = availablecompute.ComputeAvailableStock(configInput, list);

                list = availablecompute.ReComputeAvailableStock(configInput, list, materials);

                foreach (var p in list)
                {
                    p.RequireQty = p.Qty - p.AvailableQty <= decimal.Zero ? decimal.Zero : p.Qty - p.AvailableQty;
                }

                #region 计算物料
                if (list.Where(p => p.RequireQty > decimal.Zero).Count() == 0)
                {
#if DEBUG
                    Logger.Debug(string.Format("没有找到物料编号：{0} bomid:{1} bomtype：{2}展开下级失败", billinfo.PUserCode, billinfo.BOMID, billinfo.BOMType));
#endif
                    materials.AddRange(list);
                    return;
                }
                else
                {
                    materials.AddRange(list);

                    list = list.Where(i => i.RequireQty > decimal.Zero).ToList();
                    foreach (var m in list)
                    {
                        //递归BOM分解
                        GenerateMaterialCore(level + 1, m, configInput, ref materials, ref bomid);
                    }
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region private function

        /// <summary>
        /// 获得标准bom下级物料
        /// </summary>
        /// <param name="level"></param>
        /// <param name="pardetailid"></param>
        /// <param name="parpid"></param>
        /// <param name="parqty"></param>
        /// <param name="requiredate"></param>
        /// <param name="frombillnumberid"></param>
        /// <param name="frombilltype"></param>
        /// <param name="frombillid"></param>
        /// <param name="maxdetailid"></param>
        /// <returns></returns>
        private List<MRPReportBillEntity> GetStandardBomMaterials(string kids, int level, int pardetailid, int parpid, decimal parqty, DateTime requiredate, DateTime computebillrequiredate, string frombillnumberid, string frombilltype, string frombillid, int maxdetailid, long itemid, string itemname, bool ifusematerialitem)
        {
            List<MRPReportBillEntity> list = new List<MRPReportBillEntity>();
            using (var conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    SqlDbParameters par = new SqlDbParameters();
                    par.Add("@kids", kids);
                    par.Add("@level", level);
                    par.Add("@pardetailid", pardetailid);
                    par.Add("@parpid", parpid);
                    par.Add("@parqty", parqty);
                    par.Add("@requiredate", requiredate);
                    par.Add("@frombillnumberid", frombillnumberid);
                    par.Add("@frombilltype", frombilltype);
                    par.Add("@frombillid", frombillid);
                    par.Add("@itemid", itemid);
                    par.Add("@itemname", itemname);
                    par.Add("@ifusematerialitem", ifusematerialitem);
                    list = conn.Query<MRPReportBillEntity>("Gp_MRP_GetStandardBomMaterials", par, commandType: CommandType.StoredProcedure).ToList();
                    foreach (var m in list)
                    {
                        m.DetailID = maxdetailid++;
                        m.ComputeBillRequireDate = computebillrequiredate;
                    }
                }
                catch (Exception ex)
                {
                    var errorid = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                    throw;
                }
            }
            return list;
        }

        /// <summary>
        /// 获得订单bom下级物料
        /// </summary>
        /// <param name="level"></param>
        /// <param name="pardetailid"></param>
        /// <param name="parpid"></param>
        /// <param name="parqty"></param>
        /// <param name="requiredate"></param>
        /// <param name="frombillnumberid"></param>
        /// <param name="frombilltype"></param>
        /// <param name="frombillid"></param>
        /// <param name="maxdetailid"></param>
        /// <returns></returns>
        private List<MRPReportBillEntity> GetOrderBomMaterials(int level, int pardetailid, int parpid, decimal parqty, string frombillnumberid, string frombilltype, string frombillid, DateTime requiredate, DateTime computebillrequiredate, long bomid, int maxdetailid, long bomdetailid, long itemid, string itemname, bool ifusematerialitem)
        {
            List<MRPReportBillEntity> list = new List<MRPReportBillEntity>();
            using (var conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    SqlDbParameters par = new SqlDbParameters();
                    par.Add("@bomdetailid", bomdetailid);
                    par.Add("@level", level);
                    par.Add("@pardetailid", pardetailid);
                    par.Add("@parpid", parpid);
                    par.Add("@parqty", parqty);
                    par.Add("@frombillnumberid", frombillnumberid);
                    par.Add("@frombilltype", frombilltype);
                    par.Add("@frombillid", frombillid);
                    par.Add("@requiredate", requiredate);
                    par.Add("@bomid", bomid);
                    par.Add("@itemid", itemid);
                    par.Add("@itemname", itemname);
                    par.Add("@ifusematerialitem", ifusematerialitem);
                    list = conn.Query<MRPReportBillEntity>("Gp_MRP_GetOrderBomMaterials", par, commandType: CommandType.StoredProcedure).ToList();
                    foreach (var m in list)
                    {
                        m.DetailID = maxdetailid++;
                        m.ComputeBillRequireDate = computebillrequiredate;
                    }
                }
                catch (Exception ex)
                {
                    var errorid = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                    throw;
                }
            }
            return list;
        }

        /// <summary>
        /// 获得替代料
        /// </summary>
        /// <param name="bomid"></param>
        /// <param name="bomtype"></param>
        /// <param name="pid"></param>
        /// <param name="requireqty"></param>
        /// <param name="frombillnumberid"></param>
        /// <param name="frombilltype"></param>
        /// <param name="frombillid"></param>
        /// <returns></returns>
        private List<MRPReportBillEntity> GetSubstituteMaterials(string kids, int bomid, BOMType bomtype, int pid, decimal requireqty, string frombillnumberid, string frombilltype, string frombillid)
        {
            List<MRPReportBillEntity> list = new List<MRPReportBillEntity>();
            using (var conn = _dbfactory.CreateModuleConn_BasicComponents(_userIdentifier.TenantId, ComponentInBasicComponents.MRPCompute))
            {
                try
                {
                    SqlDbParameters par = new SqlDbParameters();
                    par.Add("@kids", kids);
                    par.Add("@bomid", bomid);
                    par.Add("@bomtype", bomtype);
                    par.Add("@pid", pid);
                    par.Add("@qty", requireqty);
                    par.Add("@frombillnumberid", frombillnumberid);
                    par.Add("@frombilltype", frombilltype);
                    par.Add("@frombillid", frombillid);
                    list = conn.Query<MRPReportBillEntity>("Gp_MRP_GetSubstituteMaterials", par, commandType: CommandType.StoredProcedure).ToList();
                }
                catch (Exception ex)
                {
                    var errorid = Logger.Error(ex);
                    Logger.Error(string.Format("MRP计算异常！异常ID：{0}", errorid));
                }
            }
            return list;
        }
        #endregion
    }
}
