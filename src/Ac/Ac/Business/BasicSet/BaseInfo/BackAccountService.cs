/*
 * Moves account set Sid 2 onto the small-business chart, using Ac_Back_Account (atype 2) as a map
 * from old account ids and codes (Did, dcode) to new codes and names (kcode, kname).
 * DataProcessing picks the routine by standard type. ProcessSmallBusiness rewrites and prunes the
 * accounts, then fixes what depends on them. ProcessCashProjectItem matches items against account
 * codes after remapping them to kcode, so it expects the accounts to already carry the kcode
 * values.
 */
using Ac.IBusiness.BasicSet.BaseInfo;

using System.Linq;
using Ac.Core.Session;
using Ac.Core;
using Ac.Core.Cache;
using Ac.Core.Extension;
using Ac.Model.Enum;
namespace Ac.Business.BasicSet.BaseInfo
{
    public class BackAccountService : IBackAccountService
    {
        /// <summary>
        /// 数据处理
        /// </summary>
        /// <param name="atype"></param>
        /// <returns></returns>
        public ObjResult<bool> DataProcessing(int atype)
        {
            // Type 2 is the only standard handled here.
            if(atype == 2) //小企业
            {
                return ProcessSmallBusiness();
            }
            // Any other value, including 0, returns an error and changes no data.
            return ObjResult<bool>.Error("未知类型的会计准则");
        }


        /// <summary>
        /// 处理现金流量项目
        /// </summary>
        /// <param name="atype">2:小企业会计准则</param>
        /// <returns></returns>
        public ObjResult<bool> ProcessCashProjectItem(int atype)
        {
            // The steps run in order. Codes are first remapped to the new chart through
            // Ac_Back_Account. Aid is then relinked by code for Sid 2. Items whose code has no Sid
            // 2 account are deleted, and items with an empty code get Aid 0.
            string sql = @" update Ac_Report_Cash_Project_Item set UserCode = x.kcode from Ac_Report_Cash_Project_Item a,Ac_Back_Account x
                            where a.Sid = 2 AND a.UserCode = x.dcode AND x.atype = @type
                            update Ac_Report_Cash_Project_Item set Aid = x.Id from Ac_Report_Cash_Project_Item a,Ac_Bas_Account x
                            where a.Sid = 2 AND a.UserCode = x.UserCode AND x.Sid = 2
                            delete from Ac_Report_Cash_Project_Item where Sid = 2 and UserCode <> '' and UserCode not in (select UserCode from Ac_Bas_Account where Sid = 2) 
                            update Ac_Report_Cash_Project_Item set Aid = 0 where Sid = 2 and UserCode = ''";
            // The item SQL filters the mapping by @type, but Sid 2 is fixed in the SQL.
            DbManger.Ado.ExecuteCommand(sql, new { type = atype });
            // Returns true whatever number of rows the statements touch.
            return new ObjResult<bool>(true);
        }

        /// <summary>
        /// Accounts whose ID is no Did in the map are deleted, and report formulas pointing at
        /// removed ids go with them. Sonnum becomes the number of children whose ParID equals the
        /// account's TypeID. Soncount becomes the highest last-five-digit suffix among those
        /// children, so children ending 00003 and 00007 give 7.
        /// </summary>
        public ObjResult<bool> ProcessSmallBusiness()
        {
            // Rows flagged DELD='Y' are removed first so that their Did no longer protects
            // accounts from the delete below.
            string sql = @" delete from Ac_Back_Account where  DELD='Y' AND atype = 2
                            update Ac_Bas_Account set UserCode = x.kcode,FullName = x.kname
                            from Ac_Bas_Account a,Ac_Back_Account x
                            where x.atype = 2 AND a.ID = x.Did and a.Sid = 2 and a.FullName not in ('资产类','负债类','所有者权益','成本类','损益类')
                            delete from Ac_Bas_Account where Sid = 2 and ID not in (select Did from Ac_Back_Account where atype = 2)
                            delete from Ac_Report_Formula where Sid = 2 and Aid not in (select id from Ac_Bas_Account where Sid = 2)
                            UPDATE Ac_Bas_Account SET Sonnum = (SELECT  count(*) 
                                                                FROM Ac_Bas_Account A 
                                                                WHERE A.SID=2 AND A.ParID = Ac_Bas_Account.TypeID /*AND [deleted]=0*/ ) 
                            WHERE SID=2
                            UPDATE Ac_Bas_Account SET Soncount = 0 WHERE Soncount <> 0 AND SID=2
				            UPDATE Ac_Bas_Account SET Soncount = (SELECT MAX( CAST(RIGHT(typeID,5) AS INT )) 
				                                                   FROM Ac_Bas_Account A 
															               WHERE A.SID=2 AND  A.ParID = Ac_Bas_Account.TypeID) 
				            WHERE Sonnum <> 0 AND SID=2
                            UPDATE Ac_Bas_Template_Voucher_Item SET  AID=A.DID
                            FROM Ac_Back_Account A,Ac_Bas_Template_Voucher_Item B
                            WHERE B. MID IN (select ID from AC_BAS_TEMPLATE_VOUCHER_INDEX WHERE SID=2 )AND A.DCODE=B.USERCODE AND AID<>0 AND ISNULL(USERCODE,'')<>''";
            // The statements run as one batch with no parameters, so the atype and Sid values in
            // the SQL decide the scope.
            DbManger.Ado.ExecuteCommand(sql);
            // Returns true whatever number of rows the statements touch.
            return new ObjResult<bool>(true);
        }


    }
}
