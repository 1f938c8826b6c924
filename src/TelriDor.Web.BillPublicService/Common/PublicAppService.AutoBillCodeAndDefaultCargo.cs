/*
 * Private helpers of the partial public bill service that answer yes/no questions and look up
 * default cargo locations for bill processing. Each helper either opens its own connection from
 * the shared connection factory and disposes it, or runs on an IDbContext the caller passes in and
 * leaves open. They share no state beyond that factory and can be called in any order.
 */
using Galbenia.Dependency;
using TelriDor.DbConnection;
using TelriDor.Web.BillPublicService.Common.Dto;
using TelriDor.Web.FrameWorks;
using TelriDor.Web.Models;
using System;
using System.Linq;

namespace TelriDor.Web.BillPublicService.Common
{
    public partial class PublicAppService : IPublicAppService, ITransientDependency
    {



        /// <summary>
        /// 检测是否符合规则自动编码
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        private bool IfAutoBillCode(int billType)
        {

            using (var db = _dbConnectionFacotry.Create())
            {
                //检查是否符合规则自动生成
                var value = db.Query("SELECT TOP 1 value FROM Sys_Userconfig WHERE ConfigName='BillCodeConfig'").FirstOrDefault();
                // A missing BillCodeConfig row means auto-coding is off.
                if (value==null)
                {
                    return false;
                }
                // Both conditions must hold: at least one coding rule exists for this bill type,
                // and the config value is exactly "1". Any other value, such as "0", returns
                // false.
                if (db.Query("SELECT TOP 1 * FROM Sys_CodeConfig WHERE BillType=@billType", new { billType }).ToList().Any()
                        && value.value == "1")//有规则存在且配置可以自动生成
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 检测是否员工档案并且操作合法
        /// </summary>
        /// <param name="did"></param>
        /// <param name="eid"></param>
        /// <returns></returns>
        private bool IsEmployeeOper(int did, int eid)
        {
            // The table function is called with the employee id as @UserId. A count of at least
            // one means the department id is among the rows it returns.
            string sql = @"SELECT COUNT(id) as count FROM F_GetAllManagerBaseTypeId('',9,@UserId) WHERE id =@did";
            using (var db = _dbConnectionFacotry.Create())
            {
                //如果是员工档案并且操作的档案不是自己的档案
                var count = db.Query(sql, new
                {
                    UserId = eid,
                    did = did,
                }).FirstOrDefault();
                // Both no row and a zero count give false, so the employee may operate on the
                // record only when the department is found.
                if (count == null)
                {
                    return false;
                }
                if (Convert.ToInt32(count.count) < 1)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// 是否已删除（停用）
        /// </summary>
        /// <param name="did"></param>
        /// <returns></returns>
        private bool IsDepartmentDisable(int did)
        {
            string sql = @"SELECT deleted FROM dbo.bas_Department WHERE did = @did";
            using (var db = _dbConnectionFacotry.Create())
            {
                var did_deleted = db.Query(sql, new
                {
                    did = did
                }).FirstOrDefault();
                // A department id with no row counts as disabled. For example, did 999 with no
                // record returns true, just like a deleted one.
                if (did_deleted==null)
                {
                    return true;
                }
                if (Convert.ToBoolean(did_deleted.deleted))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 获取商品对应默认仓位信息----订单占用库存特殊需求
        /// </summary>
        /// <param name="pid"></param>
        /// <param name="billtype"></param>
        /// <param name="kid"></param>
        /// <returns></returns>
        private CargoStockDto GetPtypeDefaultCargo(int pid, BillType billtype, int kid = 0)
        {
            // Joins the product's default-stock rows to their warehouse and cargo type, so a row
            // appears only if both still exist.
            string sql = @"SELECT CT.fullname as cargofullname,CT.cargoid,K.KID,k.FullName AS Kfullname
            FROM Bas_PType_DefaultStock DS INNER JOIN dbo.Bas_Stock K ON K.KID = DS.KID
            INNER JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID WHERE PID = @pid ";
            // A kid of 0 means no warehouse filter. Otherwise the match is on the cargo type's
            // warehouse. For example, kid 3 keeps only defaults whose cargo type belongs to
            // warehouse 3.
            if (kid != 0)
            {
                sql += " AND CT.KID = @kid";
            }
            using (var db = _dbConnectionFacotry.Create())
            {
                // Only the first row is used, and null is returned when the product has no
                // matching default.
                var cargoStock = db.Query<CargoStockDto>(sql, new { pid, kid }).FirstOrDefault();
                return cargoStock;
            }
        }

        /// <summary>
        /// Same lookup as the overload above, but it runs on the caller's context, which stays open
        /// and owned by the caller.
        /// </summary>
        private CargoStockDto GetPtypeDefaultCargo(int pid, BillType billtype, IDbContext db,int kid = 0)
        {
            string sql = @"SELECT CT.fullname as cargofullname,CT.cargoid,K.KID,k.FullName AS Kfullname
            FROM Bas_PType_DefaultStock DS INNER JOIN dbo.Bas_Stock K ON K.KID = DS.KID
            INNER JOIN dbo.Bas_CargoType CT ON CT.CargoID = DS.CargoID WHERE PID = @pid ";
            if (kid != 0)
            {
                sql += " AND CT.KID = @kid";
            }
                var cargoStock = db.Query<CargoStockDto>(sql, new { pid, kid }).FirstOrDefault();
                return cargoStock;
        }
        private CargoStockDto GetDefaultCargo(int kid, IDbContext db)
        {
            // Finds the cargo type flagged as default in the given warehouse. It returns null if
            // none is flagged, and only the name and id are filled.
            string sql = @"SELECT fullname as cargofullname,cargoid FROM Bas_cargotype WHERE  Kid = @kid  AND  IsDefault=1 ";
            var cargoStock = db.Query<CargoStockDto>(sql, new { kid }).FirstOrDefault();
            return cargoStock;
        }



    }
}
