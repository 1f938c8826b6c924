/*
 * Loads and saves a transfer template, which is made of an index row, detail items and formula
 * rows. Initialize puts a model in Context["obj"]. For copy-add the model is fresh; for modify and
 * audit it is the stored index with its items, and the formula rows also go to the client as
 * dataFormula. Save runs Verify first and stops on any message. It then assigns ids, links items
 * and formula rows to the index, and writes everything in one transaction. On update, all stored
 * items and formula rows are replaced.
 */
using Ac.Business.Core.Extension;
using Ac.IBusiness.Accounting.IntelligentTransfer;
using Ac.Model;
using Ac.Model.Accounting.IntelligentTransfer;
using Ac.Web.Core;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Ajax;
using Galbenia.Web.Script;
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using Enum = Ac.Model.Enum;

namespace Ac.Web.Ui.Pages.Accounting.IntelligentTransfer
{
    public class IntelligentTransferEdit : PageController<EditBaseDto>
    {
        public override void Initialize()
        {
            base.Initialize();

            Context.SetGridColumnDataSource(SourceType.AccountingRulesMaintenance);
            DataBind();
        }

        private void DataBind()
        {
            Ac_Bas_End_Transfer_Edit_Dto model = new Ac_Bas_End_Transfer_Edit_Dto();
            // Copy-add starts from an empty model with Type 1 and IsAxiliaryTransfer true. Any
            // operation type other than CopyAdd, Modify or Audit leaves the empty model as it is.
            if (pageParams.OperationType == Enum.OperationType.CopyAdd) //复制
            {
                model.Type = 1;//新增
                model.IsAxiliaryTransfer = true;
            }
            else if (pageParams.OperationType == Enum.OperationType.Modify || pageParams.OperationType == Enum.OperationType.Audit)
            {
                // Modify and Audit load by pageParams.Id. A missing template, or one with no
                // detail items, stops the page through CustomError.Check with a message.
                model = DbManger.Queryable<Ac_Bas_End_Transfer_Index_Db>().First(p => p.Id == pageParams.Id).Mapping<Ac_Bas_End_Transfer_Edit_Dto>();
                CustomError.Check(model == null, "未找到模板！");

                model.Details = DbManger.GetList<Ac_Bas_End_Transfer_Item_Db>(p => p.Mid == model.Id).MappingList<Ac_Bas_End_Transfer_Item_Dto>();
                CustomError.Check(model.Details.Count == 0, "未找到模板明细！");

                // Fills each item's FullName from its Aid using the Atype base data. Rows whose
                // transfer type is Formula get a SetFormula text.
                model.Details.SetFullName(s => s.Aid, s => s.FullName, BasType.Atype);
                model.Details.ForEach(x =>
                {
                    if (x.TransferType == Enum.IntelligentTransfer.TransferTypeEnum.Formula)
                        x.SetFormula = "设置";
                });


                // Formula rows are fetched by Mid, the template id, so all formula rows of the
                // template come back together, and they go to the client context.
                List<Ac_Bas_End_Transfer_Item_Formula_Dto> dataFormula = DbManger.GetList<Ac_Bas_End_Transfer_Item_Formula_Db>(p => p.Mid == model.Id).MappingList<Ac_Bas_End_Transfer_Item_Formula_Dto>();
                dataFormula.SetFullName(s => s.Aid, s => s.FullName, BasType.Atype);
                AddClientContext("dataFormula", dataFormula, true);
            }

            // Context["obj"] is set on every path, including copy-add.
            Context["obj"] = model;
        }

        [WebMethod]
        public ObjResult<bool> Save(Ac_Bas_End_Transfer_Edit_Dto par)
        {
            string outMessage = Verify(par);
            if (!outMessage.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(outMessage);
            }

            // An Id of zero or less means a new template: the mapped index row gets a fresh id and
            // creation stamps. Otherwise it gets modification stamps.
            bool add = par.Id <= 0;

            Ac_Bas_End_Transfer_Index_Db index = par.Mapping<Ac_Bas_End_Transfer_Index_Db>();
            if (add)
            {
                index.Id = IdTools.NextId();
                index.CreateDate = DateTime.Now;
                index.CreateId = LoginUserInfo.UserID;
            }
            else
            {
                index.ModifyDate = DateTime.Now;
                index.ModifyId = LoginUserInfo.UserID;
            }
            // Sid is forced to 2 on the index, the items and the linked formula rows. A null
            // Comment becomes an empty string on the index and the items.
            index.Sid = 2;
            index.Comment = index.Comment ?? string.Empty;
            par.Details.ForEach(row =>
            {
                row.Mid = index.Id;
                // Every item gets a new id even on update. The transaction below deletes the
                // stored items by Mid before inserting these.
                row.Id = IdTools.NextId();
                row.Comment = row.Comment ?? string.Empty;
                row.Sid = 2;
                if (row.TransferType == Enum.IntelligentTransfer.TransferTypeEnum.Formula)
                {
                    // Formula rows are matched to their item by RowGuid and take the item's new id
                    // as ItemId. Verify has already ensured that each Formula item has at least
                    // one matching row.
                    foreach (var x in par.DetailsFormula.Where(p => p.RowGuid == row.RowGuid))
                    {
                        x.Mid = index.Id;
                        x.ItemId = row.Id;
                        x.Id = IdTools.NextId();
                        x.Sid = 2;
                    }
                }
            });

            // Mapping happens after the loop, so the database rows carry the ids and Mid values
            // just assigned.
            List<Ac_Bas_End_Transfer_Item_Db> listItem = par.Details.MappingList<Ac_Bas_End_Transfer_Item_Db>();
            List<Ac_Bas_End_Transfer_Item_Formula_Db> listFormula = par.DetailsFormula.MappingList<Ac_Bas_End_Transfer_Item_Formula_Db>();

            // Writing the index, removing the old items and formulas, and inserting the new ones
            // all share one transaction. Any exception rolls back and returns the exception
            // message as an error result.
            try
            {
                DbManger.BizDb.Ado.BeginTran();
                if (add)
                {
                    DbManger.Insertable(index);
                }
                else
                {
                    DbManger.Deleteable<Ac_Bas_End_Transfer_Item_Db>(p => p.Mid == index.Id);
                    DbManger.Deleteable<Ac_Bas_End_Transfer_Item_Formula_Db>(p => p.Mid == index.Id);
                    DbManger.Updateable(index);
                }

                DbManger.InsertableList(listItem);
                DbManger.InsertableList(listFormula);
                DbManger.BizDb.Ado.CommitTran();
            }
            catch (Exception ee)
            {
                DbManger.BizDb.Ado.RollbackTran();
                return ObjResult<bool>.Error($"保存失败:{ee.Message}");
            }

            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 保存校验
        /// </summary>
        private string Verify(Ac_Bas_End_Transfer_Edit_Dto par)
        {
            // UserCode must be unique among templates. On update, the template's own row is
            // excluded by Id.
            var query = Expressionable.Create<Ac_Bas_End_Transfer_Index_Db>().AndIF(par.Id > 0, p => p.Id != par.Id).And(p => p.UserCode == par.UserCode);
            //判断模板编号是否已存在
            bool exists = DbManger.Queryable<Ac_Bas_End_Transfer_Index_Db>().Any(query.ToExpression());
            if (exists)
            {
                return $"模板编号【{par.UserCode}】已存在，不能保存！";
            }

            // Loads the accounts referenced by items and formula rows that are not stopped, keyed
            // by Id. Missing or stopped accounts are therefore exactly those absent from this
            // dictionary.
            string check = string.Empty;
            //判断明细会计科目是否可用
            var dicAtype = DbManger.Queryable<Ac_Bas_Account_Db>()
                .Where(p => par.Details.Select(s => s.Aid).Union(par.DetailsFormula.Select(s => s.Aid)).Contains(p.Id) && p.IsStop == false).Select(p => new Ac_Bas_Account_Dto { Id = p.Id, SonNum = p.SonNum, ValidCurrency = p.ValidCurrency, ValidCid = p.ValidCid, IsStop = p.IsStop })
                .ToList()
                .ToDictionary(p => p.Id, p => p);

            // Names come from items whose Aid is not in the dictionary, with duplicates removed.
            // An empty list leaves the message at its base length, and the check passes.
            check = $"明细会计科目【{string.Join("，", par.Details.Where(p => !dicAtype.Keys.Contains(p.Aid)).Select(p => p.FullName).Distinct())}】信息不存在或以停用，请检查！";
            if (check.Length > 22)//22特指以上会计科目名字为空时的长度
            {
                return check;
            }

            check = $"转结公式会计科目【{string.Join("，", par.DetailsFormula.Where(p => !dicAtype.Keys.Contains(p.Aid)).Select(p => p.FullName).Distinct())}】信息不存在或以停用，请检查！";
            if (check.Length > 24)//24特指以上会计科目名字为空时的长度
            {
                return check;
            }

            // row counts from 1 so that messages name the line. The first failing item ends the
            // check.
            int row = 0;
            foreach (var x in par.Details)
            {
                row++;
                //判断明细会计科目是否可用
                var item = dicAtype[x.Aid];

                // An account with SonNum above 0 is rejected for detail items.
                if (item.SonNum > 0)
                {
                    return $"第{row}行明细会计科目【{x.FullName}】不是子类科目！";
                }

                //判断币种
                if (item.ValidCurrency && (item.ValidCid != 9999 && item.ValidCid != x.Cid))
                {
                    return $"第{row}行明细会计科目【{x.FullName}】不支持当前币种！";
                }

                // Currency rule: with ValidCurrency set, the item's Cid must equal ValidCid unless
                // ValidCid is 9999; without it, only Cid 1 passes. Example: ValidCurrency true and
                // ValidCid 3 accepts Cid 3 but rejects Cid 1.
                if (!item.ValidCurrency && (x.Cid != 1))
                {
                    return $"第{row}行明细会计科目【{x.FullName}】不支持当前币种！";
                }

                //判断转结方式为公式时，公式是否已存在
                if (x.TransferType == Enum.IntelligentTransfer.TransferTypeEnum.Formula)
                {
                    // A Formula item needs a non-empty RowGuid and at least one formula row with
                    // the same RowGuid.
                    if (x.RowGuid.IsNullOrEmpty())
                    {
                        return $"第{row}行明细未设置公式！";
                    }

                    if (!par.DetailsFormula.Any(p => p.RowGuid == x.RowGuid))
                    {
                        return $"第{row}行明细未设置公式！";
                    }
                }
            }


            // null means every check passed. Save treats null or empty as success.
            return null;
        }
    }




}
