/*
 * Computes cost allocation for a subcontract receipt and supports batch bill generation.
 * CalcMainProductRates makes two passes over the input's Products and Details, both grouped by
 * RelativeProductRowID. The first pass prices ProductType 0 rows from their own ShareRate and
 * records that rate per group. The second pass gives ProductType 1 rows the rest of the same
 * group's material cost. The batch helpers load saved subcontract index rows for a set of bill
 * IDs, then turn generation metadata and parallel error lists into per-bill output records.
 */
using Galbenia.Dependency;
using System.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using TelriDor.Web.Core.Billings;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.LoadBill;
using TelriDor.Web.Manufacture.Core.Application.SubcontractReceive.Dtos.Save;
using TelriDor.DbConnection;
using TelriDor.Web.Models;
using TelriDor.Web.Models.Bill;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Config;
using System.ComponentModel.DataAnnotations;
using SqlSugar;
using JalviTec.ORM;

namespace TelriDor.Web.Manufacture.Core.Application.SubcontractReceive {
	public partial class SubcontractReceiveAppService : BillBaseAppProvider, ISubcontractReceiveAppService, ISaveBillAppProvider<SubcontractReceiveBillIndex_SaveDto>,
		INewBillAppProvider<SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>,
		ILoadBillAppProvider<SubcontractReceiveBillIndex_LoadBillDto, LoadBillInputDto>,
		IAuditBillAppProvider<SubcontractReceiveBillIndex_SaveDto>,
		IPassBillAppProvider {

	private void CalcMainProductRates(SubcontractReceiveBillIndex_SaveDto subcontractReceiveInput)
    {
        // Each distinct RelativeProductRowID among ProductType 0 rows forms one group, and the
        // material Details with the same ID make up its cost.
        List<int> rowIdList = subcontractReceiveInput.Products.Where(t => t.ProductType == 0)
            .Select(t => t.RelativeProductRowID).Distinct().ToList();
        
        // Maps each group ID to the summed ShareRate of its ProductType 0 rows, so the second pass
        // can give that group's ProductType 1 rows the rest up to 100.
        Dictionary<int, decimal> sharedRateAllList = new Dictionary<int, decimal>();
        
        // 执行第一次遍历
        foreach (var rowId in rowIdList)
        {
            var bomProducts = subcontractReceiveInput.Products.Where(t => t.RelativeProductRowID == rowId
            && (t.ProductType == 0)).ToList(); // 是完工单测BOM产品
            
            var productMaterial = subcontractReceiveInput.Details.Where(t => t.RelativeProductRowID == rowId)
                .ToList();

            var productRate = bomProducts.Sum(t => t.ShareRate);

            var costMaterial = productMaterial.Sum(t => t.CostTotal);

            // Example: Details totalling 1000 and ShareRates summing to 60 give 600 for this
            // group's ProductType 0 rows. The result is nullable because CostTotal is, hence the
            // .Value below.
            var sumMaterialCost = costMaterial * (productRate/100m);
            
            
            var sumMaterialCostTotal = sumMaterialCost.Value.ToTotal();

            // When IfTrashInStock is set, rows with FinishType 2 add no quantity, so the cost is
            // split only by the other rows' quantities.
            decimal sumQty = bomProducts.Sum(t => t.FinishType != 2? t.Qty : (subcontractReceiveInput.IfTrashInStock ? 0 : t.Qty)); // 需要是非材料等码的
            
            // This check guards Add against a duplicate key, although rowIdList is already
            // distinct.
            if (!sharedRateAllList.Keys.Contains(rowId))
            {
                sharedRateAllList.Add(rowId, productRate);
            }
            
            // 计算总的材料比例,用于得到比例
            foreach (var item in bomProducts)
            {

                // 材料总价*批次数量占比
                if (sumQty != 0)
                {
                    // Each row gets cost in proportion to its quantity, so 600 over quantities 3
                    // and 7 gives 180 and 420. When sumQty is zero, CostTotal keeps its supplied
                    // value.
                    item.CostTotal = (sumMaterialCostTotal * (item.Qty/sumQty)).ToTotal();
                }
                
                // 总金额=》成本价
                if (item.Qty != 0)
                {
                    // Unit price is the row's cost divided by its quantity, e.g. 180 / 3 = 60;
                    // zero-quantity rows keep their existing price.
                    item.CostPrice = (item.CostTotal / item.Qty)?.ToPrice();
                }
                
            }
        }
        // 执行第二次遍历
        var materialRowIdList = subcontractReceiveInput.Products.Where(t => t.ProductType == 1)
            .Select(t => t.RelativeProductRowID).Distinct().ToList();
        
        foreach (var rowId in materialRowIdList)
        {
            var bomProducts = subcontractReceiveInput.Products.Where(t => t.RelativeProductRowID == rowId
                && (t.ProductType == 1)).ToList(); // 是完工单测BOM产品

            var productMaterial = subcontractReceiveInput.Details.Where(t => t.RelativeProductRowID == rowId)
                .ToList();

            // A group with no ProductType 0 rows gets the full 100 percent; with 60 recorded
            // above, these rows instead share 40 percent of the material cost.
            var totalRate = 100m - (sharedRateAllList.Keys.Contains(rowId)? sharedRateAllList[rowId] : 0);

            var costMaterial = productMaterial.Sum(t => t.CostTotal);

            var sumMaterialCost = costMaterial * (totalRate/100m);
            
            
            var sumMaterialCostTotal = sumMaterialCost.Value.ToTotal();

            decimal sumQty = bomProducts.Sum(t => t.FinishType != 2? t.Qty : (subcontractReceiveInput.IfTrashInStock ? 0 : t.Qty)); // 需要是非材料等码的
            
                
            decimal totalRateOther = 0;
            var index = 1;
            // 计算总的材料比例,用于得到比例
            foreach (var item in bomProducts)
            {
                // The last row takes whatever rate remains, so the rates sum exactly to totalRate
                // despite ToPercentage rounding; 40 percent over quantities 3 and 7 gives 12 and
                // 28. The last row gets this remainder even when sumQty is zero.
                if (index == bomProducts.Count) // 索引
                {
                    item.ShareRate = totalRate - totalRateOther;
                }
                else if (sumQty != 0)
                {
                    item.ShareRate = (totalRate * (item.Qty / sumQty)).ToPercentage(); // 比例
                    totalRateOther += item.ShareRate;
                }

                index++;
                
                // With IfTrashInStock set, FinishType 2 rows end with zero cost, price and rate,
                // overriding the rate assigned just above.
                if (subcontractReceiveInput.IfTrashInStock && item.FinishType == 2) // 等码需要特殊处理
                {
                    item.CostTotal = 0;
                    item.CostPrice = 0;
                    item.ShareRate = 0;
                }
                else
                {
                    // 材料总价*批次数量占比
                    if (sumQty != 0)
                    {
                        // This is the same quantity split as the first pass, now over the
                        // remaining share: 400 over quantities 3 and 7 gives 120 and 280.
                        item.CostTotal = (sumMaterialCostTotal * (item.Qty/sumQty)).ToTotal();
                    }
                    
                    // 总金额=》成本价
                    if (item.Qty != 0)
                    {
                        item.CostPrice = (item.CostTotal / item.Qty)?.ToPrice();
                    }
                }
            }
        }
    }

    
    #region 批量生成/批量审核/生成分录账使用的数据的方法相关
    /// <summary>
    /// 获取批量生成的源单数据
    /// </summary>
    private IEnumerable<BillBatchPassInfoDetail> GetGenSubcontractReceiveBillSavedData(
        IList<long> BillNumberid, BillType billType)
    {
        // The factory is resolved by an empty name, and the connection is disposed when the using
        // block ends.
        using (var conn = IocInstance.Resolve<IDbContextFactory>("").Create())
        {
            var sqlParameters = new SqlDbParameters();
            sqlParameters.Add("@BillType", billType);
            // The IDs travel as one comma-joined string that dbo.f_split turns back into rows for
            // the IN filter, so a single parameter carries any number of IDs.
            sqlParameters.Add("@BillNumberIds", string.Join(",", BillNumberid));
            var result = conn.Query<BillBatchPassInfoDetail>(@"select * from Bill_SubcontractIndex
where BillNumberID in(select t.a from dbo.f_split(@BillNumberIds,',') t) and BillType=@BillType",
                    sqlParameters, null, true);

            return result;
        }
    }

    /// <summary>
    /// 批量生成的结果处理
    /// </summary>
    private List<GenBillOutputPro> GetGenSubcontractReceiveBillResult(object metaData, IList<long> errorBillNumberID, IList<string> errorMsg)
    {
        var listResult = new List<GenBillOutputPro>();
        // metaData must be a List<BatchGenerateMetaData>; any other type makes the as cast yield
        // null and the foreach throw.
        foreach (var obj in metaData as List<BatchGenerateMetaData>)
        {
            GenBillOutputPro output = new GenBillOutputPro();
            // A message already present on the metadata marks this bill as failed, and the error
            // lists are not consulted.
            if (!string.IsNullOrWhiteSpace(obj.Message))
            {
                output.Result = GenBillOutputStatus.Fail;
                output.data = obj.Message;
                listResult.Add(output);
                continue;
            }

            //这里处理错误结果
            if (errorBillNumberID.Count > 0)
            {
                var id = obj.BillNumberID;
                // errorBillNumberID and errorMsg are parallel lists: the bill's position in the
                // first picks its message from the second, provided that index exists.
                var index = errorBillNumberID.IndexOf(id);
                if (index != -1 && errorMsg.Count > index)
                {
                    obj.Message = errorMsg.ElementAt(index);
                }
            }else if (errorMsg.Count>0)
            {
                // When there are no bill IDs to match against, the first error message is applied
                // to every bill.
                obj.Message = errorMsg.FirstOrDefault();
            }

            if (!string.IsNullOrWhiteSpace(obj.Message))
            {
                // A message taken from the error lists is still reported with IsOk and Success,
                // and the message becomes the output's data.
                output.IsOk = true;
                output.Result = GenBillOutputStatus.Success;
                output.data = obj.Message;
            }
            else
            {
                output.IsOk = true;
                // Without any message, the output reports the code of the generated bill.
                output.data = "生成的完工验收单单据编号为:【" + obj.BillCode + "】";
                output.Result = GenBillOutputStatus.Success;
            }
            listResult.Add(output);
        }
        return listResult;
    }
    #endregion

    }
}
