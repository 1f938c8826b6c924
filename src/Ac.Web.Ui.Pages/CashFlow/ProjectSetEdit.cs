/*
 * Edits one cash-flow project and its account links. Initialize builds the form object. For modify
 * or copy-add it loads the index row and joins its item rows into comma-separated code and id
 * strings for each side. It also suggests the next code for new entries and sets the title and
 * save permission. Save validates, then in one transaction writes the index row and rebuilds every
 * item row by parsing those id strings, committing or rolling back. Initialize produces the same
 * comma format that Save consumes.
 */
using System;
using System.Text.RegularExpressions;
using Ac.Business.Core.Extension;
using Ac.Model.Asset;
using Galbenia;
using Galbenia.Web;
using Galbenia.Web.Script;
using System.Collections.Generic;
using Ac.Model.Enum;
using SqlSugar;
using Ac.Business.Core.Bill;
using System.Linq;
using Ac.Model.CashFlow;
using Galbenia.Web.Ajax;

namespace Ac.Web.Ui.Pages.CashFlow
{
    public class ProjectSetEdit : PageController<Ac_Report_Cash_Project_Index_Dto>
    {
        /// <summary>
        /// 页面初始化
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // This object stays empty for NewAdd, so the form opens blank unless a record is
            // loaded below.
            Ac_Report_Cash_Project_Index_Dto obj = new Ac_Report_Cash_Project_Index_Dto();
            if(pageParams.OperationType == OperationType.Modify || pageParams.OperationType == OperationType.CopyAdd)
            {
                obj = DbManger.Queryable<Ac_Report_Cash_Project_Index_Db>().First(p => p.Id == pageParams.Id)
               .Mapping<Ac_Report_Cash_Project_Index_Dto>();
                var items = DbManger.GetList<Ac_Report_Cash_Project_Item_Db>(p => p.Mid == obj.Id);
                // SetFullName writes into UserCode here, so each item's UserCode holds the account
                // display text rather than its stored value.
                items.SetFullName(p => p.Aid, p => p.UserCode, BasType.Atype);
                foreach (var item in items)
                {
                    // Type 1 items feed the Borrow fields and Type 2 items feed the Loan fields.
                    // Each value gets a comma in front, so ids 5 and 8 give ",5,8".
                    if (item.Type == 1)
                    {
                        obj.BorrowFullName += "," + item.UserCode;
                        obj.BorrowAid += "," + item.Aid;
                    }
                    if (item.Type == 2)
                    {
                        obj.LoanFullName += "," + item.UserCode;
                        obj.LoanAid += "," + item.Aid;
                    }
                }
                if (!obj.BorrowFullName.IsNullOrEmpty())
                {
                    // Substring(1) strips the leading comma, turning ",5,8" into "5,8". The id
                    // string is trimmed under the name check because both are always appended
                    // together.
                    obj.BorrowFullName = obj.BorrowFullName.Substring(1);
                    obj.BorrowAid = obj.BorrowAid.Substring(1);
                }
                if (!obj.LoanFullName.IsNullOrEmpty())
                {
                    obj.LoanFullName = obj.LoanFullName.Substring(1);
                    obj.LoanAid = obj.LoanAid.Substring(1);
                }
            }

            #region 设置预设值
            // A code is suggested with EndAddOne only when the page is not modifying and a code
            // was passed in.
            if ((pageParams.OperationType != OperationType.Modify) && !pageParams.UserCode.IsNullOrEmpty())
            {
                obj.UserCode = pageParams.UserCode.EndAddOne();
            }
            Context["obj"] = obj;
            #endregion
            
            var limit = false;
            // The array is indexed by the OperationType value, so slot 0 is blank and each later
            // slot is the title for one operation kind.
            var Titles = new string[] {"","空白新增","复制新增","修改"};

            // Any other operation type leaves limit false, so saving is not offered.
            if (pageParams.OperationType == OperationType.NewAdd || pageParams.OperationType == OperationType.CopyAdd)
            {
                limit = UserPermission.Limit_Flow_Project_Set_Add;
            }
            else if (pageParams.OperationType == OperationType.Modify)
            {
                limit = UserPermission.Limit_Flow_Project_Set_Update;
            }
            Context["Limit_Save"] = limit;
            Context["Title"] = Titles[(int)pageParams.OperationType];
        }

        #region Ajax
        [WebMethod]
        public ObjResult<bool> Save(Ac_Report_Cash_Project_Index_Dto par)
        {
            // Permission follows the record itself: a positive Id means update, otherwise add,
            // whatever way the page was opened.
            var allowed = par.Id > 0 ? UserPermission.Limit_Flow_Project_Set_Update : UserPermission.Limit_Flow_Project_Set_Add;
            if (!allowed)
            {
                return ObjResult<bool>.Error("没有操作权限，不能保存！");
            }
            var check = Check(par);
            if (!check.IsNullOrEmpty())
            {
                return ObjResult<bool>.Error(check);
            }
            var model = par.Mapping<Ac_Report_Cash_Project_Index_Db>();
            // Index and item rows are always written with Sid 2, and Check looks for duplicate
            // codes only among rows with that Sid.
            model.Sid = 2;

            try
            {
                DbManger.Ado.BeginTran();
                if (model.Id > 0)
                {
                    model.EditFill();
                    // AccumulateTotal is left out of the update so the stored total is kept. The
                    // items are then deleted and rebuilt below rather than merged.
                    DbManger.UpdateableIgnoreColumns<Ac_Report_Cash_Project_Index_Db>(model, p => p.AccumulateTotal);
                    DbManger.Deleteable<Ac_Report_Cash_Project_Item_Db>(p => p.Mid == model.Id);
                }
                else
                {
                    model.AddFill();
                    model.AccumulateTotal = 0;
                    DbManger.Insertable<Ac_Report_Cash_Project_Index_Db>(model);
                }
                var items = new List<Ac_Report_Cash_Project_Item_Db>();

                if (!par.BorrowAid.IsNullOrEmpty())
                {
                    foreach (var item in par.BorrowAid.Split(','))
                    {
                        // int.Parse throws on any non-numeric piece, such as the empty entry in
                        // "5,,8", and the catch then undoes everything. Each row gets a new id and
                        // copies the index row's Direction.
                        items.Add(new Ac_Report_Cash_Project_Item_Db { Id = IdTools.NextId(), Aid = int.Parse(item),Mid = model.Id, 
                            Direction = model.Direction,Sid = 2,  Type = 1, UserCode = string.Empty});
                    }
                }

                if (!par.LoanAid.IsNullOrEmpty())
                {
                    foreach (var item in par.LoanAid.Split(','))
                    {
                        items.Add(new Ac_Report_Cash_Project_Item_Db { Id = IdTools.NextId(), Aid = int.Parse(item), Mid = model.Id, 
                            Direction = model.Direction, Sid = 2, Type = 2, UserCode = string.Empty});
                    }
                }
                DbManger.InsertableList<Ac_Report_Cash_Project_Item_Db>(items);
                DbManger.Ado.CommitTran();
            }
            catch (Exception e)
            {
                // Rolling back means the index change and the item deletion never persist without
                // the new items. The error is returned as a message instead of being thrown.
                DbManger.Ado.RollbackTran();
                return new ObjResult<bool>(string.Format("保存失败:{0}", e.Message));
            }
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// 检查编码
        /// </summary>
        /// <param name="par"></param>
        private string Check(Ac_Report_Cash_Project_Index_Dto par)
        {
            // The pattern allows zero to ten digits, so an empty code passes this check. A null
            // UserCode makes Regex.IsMatch throw.
            if (!Regex.IsMatch(par.UserCode, @"^\d{0,10}$"))
            {
                return "项目编码只能全部是数字，请确认!";
            }

            // When editing, the record's own row is excluded, so keeping its current code does not
            // count as a duplicate.
            if (DbManger.Queryable<Ac_Report_Cash_Project_Index_Db>().Where(p => p.Sid == 2).WhereIF(par.Id > 0,p=>p.Id != par.Id)
                .Any(p=>p.UserCode == par.UserCode))
            {
                return "当前使用项目编码已存在，不能保存，请修改！";
            }

            return string.Empty;
        }
        #endregion
    }
}
