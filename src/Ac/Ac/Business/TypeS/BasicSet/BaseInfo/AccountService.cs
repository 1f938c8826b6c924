/*
 * Looks up and maintains accounting-subject records and moves references from one subject to
 * another. ClassifyUpdate builds one T-SQL batch that rewrites each listed subject column from the
 * parent id to the son id, and runs it in a single call. Get and GetAccountUserCode expand six- or
 * eight-character codes to the stored width, using the segment lengths from the cached financial
 * settings. GetAccountFirstChild can reuse that expansion before it queries the first leaf subject
 * under a code. HasAccount only checks whether any subject exists for a set.
 */
using System;
using System.Linq;
using System.Text;
using Ac.Core;
using Ac.Core.Cache;
using Ac.IBusiness.BasicSet.BaseInfo;
using Ac.Model.System;
using Models;
using System.Collections.Generic;

namespace Ac.Business.TypeS.BasicSet.BaseInfo
{
    public class AccountService : IAccountService
    {
        public void ClassifyUpdate(int parentId, int sonId)
        {
            // Tables whose Aid column points at a subject; each gets the same guarded UPDATE
            // below. For parentId 101 and sonId 205, every row with Aid = 101 becomes Aid = 205.
            string[] tablenames = new string[] {
                "Ac_Bas_Finance_Init",
                "Ac_Bas_Finance_Init_Item",
                "Ac_Bas_Finance_Init_History",
                "Ac_Bas_Finance_Init_Item_History",
                "Ac_Bas_Template_Voucher_Item",
                "Ac_Bill_Voucher_Item",
                "Ac_Bill_Voucher_Item_History",
                "Ac_Bas_Common_Voucher_Item",
                "Ac_Bas_Cashier_Account",
                "Ac_Bill_Cashier_Journal"
            };

            // All statements are collected here and run as one command at the end, so nothing is
            // written until the asset columns have been appended too.
            var s = new StringBuilder(2000);

            foreach (var tableName in tablenames)
            {
                s.AppendLine($@" IF EXISTS(SELECT TOP 1 1 FROM {tableName} WHERE Aid = {parentId} )
                 BEGIN  UPDATE {tableName} SET Aid = {sonId} WHERE Aid = {parentId}  END ");
            }


            // These tables hold subject ids in columns with their own names rather than Aid, so
            // each column is written out with the same IF EXISTS guard.
            s.AppendLine($@"
             IF EXISTS(SELECT TOP 1 1 FROM Bas_ptypestocktype WHERE gainitemid = {parentId}  )
             BEGIN UPDATE Bas_ptypestocktype SET gainitemid = {sonId} WHERE gainitemid = {parentId}   END
             IF EXISTS(SELECT TOP 1 1 FROM Bas_ptypestocktype WHERE costitemid = {parentId}  )
             BEGIN UPDATE Bas_ptypestocktype SET costitemid = {sonId} WHERE costitemid = {parentId}   END
             IF EXISTS(SELECT TOP 1 1 FROM Bas_ptypestocktype WHERE accountitemid = {parentId}  )
             BEGIN UPDATE Bas_ptypestocktype SET accountitemid = {sonId} WHERE accountitemid = {parentId}   END
 
             IF EXISTS(SELECT TOP 1 1 FROM Sys_OtherInOutType WHERE ACINID = {parentId}  )
             BEGIN UPDATE Sys_OtherInOutType SET ACINID = {sonId} WHERE ACINID = {parentId}   END
             IF EXISTS(SELECT TOP 1 1 FROM Sys_OtherInOutType WHERE ACOUTID = {parentId}  )
             BEGIN UPDATE Sys_OtherInOutType SET ACOUTID = {sonId} WHERE ACOUTID = {parentId}   END
 
             IF EXISTS(SELECT TOP 1 1 FROM Sys_BusinessType WHERE ACID = {parentId}  )
             BEGIN UPDATE Sys_BusinessType SET ACID = {sonId} WHERE ACID = {parentId}   END
 
             IF EXISTS(SELECT TOP 1 1 FROM Sys_ExpensesType WHERE ACID = {parentId}  )
             BEGIN UPDATE Sys_ExpensesType SET ACID = {sonId} WHERE ACID = {parentId}   END
 
             IF EXISTS(SELECT TOP 1 1 FROM bas_itemobject WHERE objectid = {parentId}  )
             BEGIN UPDATE bas_itemobject SET objectid = {sonId} WHERE objectid = {parentId}   END");


            #region 资产账户处理
            {
                // Maps each asset table to the columns in it that hold a subject id; adding a
                // table or column here is enough to include it in the rewrite.
                var dict = new Dictionary<string, string[]>();
                dict.Add("Ac_Bas_Asset_Index", new string[] { "AssetAid", "DepreciationAid", "AllocationAid", "ImpairmentAid", "TaxAid" });
                dict.Add("Ac_Bas_Asset_Class", new string[] { "AssetAid", "DepreciationAid", "AllocationAid", "TaxAid" });
                dict.Add("Ac_Bas_Asset_Change_Type", new string[] { "ChangeAid", "ClearAid", "ResidualAid" });
                dict.Add("Ac_Bill_Asset_Entry_Index", new string[] { "PayAid" });
                dict.Add("Ac_Bill_Asset_Decrease_Index", new string[] { "DealingsAid", "ClearAid", "ResidualAid" });
                dict.Add("Ac_Bill_Asset_Change", new string[] { "AllocationAidOld", "AllocationAid" });
                dict.Add("Ac_Bill_Asset_Impairment_Provision", new string[] { "ImpairmentOtherAid", "ImpairmentAid" });

                foreach (var item in dict)
                {
                    foreach (var column in item.Value)
                    {
                        s.AppendLine($@" IF EXISTS(SELECT TOP 1 1 FROM {item.Key} WHERE {column} = {parentId} )
                 BEGIN  UPDATE {item.Key} SET {column} = {sonId} WHERE {column} = {parentId}  END ");
                    }
                }

                // Runs every appended statement, the fixed ones and the asset ones, in a single
                // database call.
                DbManger.Ado.ExecuteCommand(s.ToString());
            }
            #endregion

        }

        /// <summary>
        /// Expands the code the same way GetAccountUserCode does, then returns the Sid 2 subject
        /// with exactly that code. It can be limited to leaf subjects (SonNum 0) and to subjects
        /// that are not stopped. Four-character codes skip the settings lookup.
        /// </summary>
        public Ac_Bas_Account_Dto Get(string userCode, bool isQueryParentNode, bool isQueryStop)
        {
            int lengh = userCode.Length;
            Ac_Sys_Finacial_Setting par = null;
            if (lengh != 4)
            {
                par = CacheFinancialParameterSetting.Data;
            }


            if (lengh == 6)
            {
                // Example: with NumberLength2 = 3, "100201" becomes "1002" + "001" = "1002001".
                // PadLeft never shortens, so with a setting of 2 or less the code stays as given.
                userCode = userCode.Substring(0, 4) + userCode.Substring(4).PadLeft(par.NumberLength2, '0');
            }
            else if (lengh == 8)
            {
                // Eight characters split as 4 + 2 + 2; with both lengths set to 3, "10020101"
                // becomes "1002001001".
                userCode = userCode.Substring(0, 4) + userCode.Substring(4, 2).PadLeft(par.NumberLength2, '0') + userCode.Substring(6).PadLeft(par.NumberLength3, '0');
            }
            else if (lengh != 4)
            {
                throw new Exception("预制科目编号错误");
            }

            var data = DbManger.Queryable<Ac_Bas_Account_Db>()
                .Where(p => p.Sid == 2 && p.UserCode == userCode)
                .WhereIF(!isQueryParentNode, p => p.SonNum == 0)
                .WhereIF(!isQueryStop, p => p.IsStop == false)
                .First();
            return ObjectMapper.Mapping<Ac_Bas_Account_Dto>(data);
        }

        public ObjResult<bool> HasAccount(int sid = 0)
        {
            if (sid == 0)
            {
                // A sid of 0 means the default set 2; the result is true when at least one subject
                // row exists for the set, otherwise an error result carrying false and a message.
                sid = 2;
            }
            if (DbManger.Queryable<Ac_Bas_Account_Db>().Any(p => p.Sid == sid))
            {
                return new ObjResult<bool>(true);
            }
            return ObjResult<bool>.Error(false, "系统没有会计科目信息");
        }

        /// <summary>
        /// Expands the code like Get but returns it instead of querying. Four-character codes come
        /// back unchanged, six and eight are padded per segment, and any other length throws with
        /// the code in the message.
        /// </summary>
        public string GetAccountUserCode(string userCode)
        {
            int lengh = userCode.Length;
            if (lengh == 4)
            {
                return userCode;
            }

            Ac_Sys_Finacial_Setting par = null;
            if (lengh != 4 && par == null)
            {
                par = CacheFinancialParameterSetting.Data;
            }

            if (lengh == 6)
            {
                userCode = userCode.Substring(0, 4) + userCode.Substring(4).PadLeft(par.NumberLength2, '0');
            }
            else if (lengh == 8)
            {
                userCode = userCode.Substring(0, 4) + userCode.Substring(4, 2).PadLeft(par.NumberLength2, '0') + userCode.Substring(6).PadLeft(par.NumberLength3, '0');
            }
            else
            {
                throw new Exception($"{userCode}预制科目编号错误,长度不合规");
            }



            return userCode;
        }


        /// <summary>
        /// Finds the first leaf subject (SonNum 0) of Sid 2 whose code starts with the given code;
        /// isPreprocessing first expands a short code to the stored width.
        /// </summary>
        public Ac_Bas_Account_Dto GetAccountFirstChild(string userCode, bool isPreprocessing)
        {

            if (isPreprocessing)
            {
                userCode = GetAccountUserCode(userCode);
            }

            // Rows are numbered within each four-character top code, ordered by Leveal then
            // UserCode, and only number 1 is kept. With a prefix of four or more characters every
            // match shares one top code, so at most one row results.
            string sql = @"select t1.* from (
	                        select ROW_NUMBER() over(partition by parentCode order by Leveal ,UserCode)  as sort, t.*
	                        from (
		                        select LEFT(usercode,4) as parentCode, * from Ac_Bas_Account where Sid = 2 and SonNum = 0 and UserCode  like @usercode 
	                        )t 
                        ) t1 where sort = 1";

            // The trailing % makes the code a prefix match, and it is passed as a parameter rather
            // than joined into the SQL text.
            return DbManger.Ado.SqlQuerySingle<Ac_Bas_Account_Dto>(sql, new { usercode = userCode + "%" });
        }
    }
}
