using System;
using System.Collections.Generic;


namespace TelriDor.VelraLia.Dto.Input.BaseInfo
{
    /// <summary>
    /// 添加商品类型信息
    /// </summary>
    public class AddPTypeInfoModel: PubReqDataModel
    {
        /// <summary>
        /// 业务单据ID，若为空则由服务端生成GUID值
        /// </summary>
        public string BillID { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParID { get; set; }

        /// <summary>
        /// 商品类别ID
        /// </summary>
        public string PCID { get; set; }

        /// <summary>
        /// 商品类型编码，若为空则由服务器根据指定业务类型生成的自动编码规则生成
        /// </summary>
        public string PTypeCode { get; set; }

        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string PTypeName { get; set; }

        /// <summary>
        /// 助记符
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 名称五笔码
        /// </summary>
        public string PyCode { get; set; }

        /// <summary>
        /// 商品规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 商品型号
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 商品产地
        /// </summary>
        public string Area { get; set; }

        /// <summary>
        /// 成本核算方式(0:统计前月发出加权,1:统计月发出加权,2:先进先出,3:刷新动态月发出加权,4:指定序列号单价计价,5:制单时更新序列号单价计价,6:先进先出按制单时间,7:按辅仓库,8:配比法)
        /// </summary>
        public string CostingMethod { get; set; }

        /// <summary>
        /// 批次管理要求(0:出货商品无须预授权,1:出货商品必须预授权)
        /// </summary>
        public string UseBatch { get; set; }

        /// <summary>
        /// 保质期 单位：天
        /// </summary>
        public string ValidDays { get; set; }

        /// <summary>
        /// 有效期 单位：天
        /// </summary>
        public string UsefulLifeDay { get; set; }

        /// <summary>
        /// 周转天数
        /// </summary>
        public string TurnoverDays { get; set; }

        /// <summary>
        /// 默认仓库ID
        /// </summary>
        public string KID { get; set; }

        /// <summary>
        /// 商品主供
        /// </summary>
        public string BID { get; set; }

        /// <summary>
        /// 采购税率
        /// </summary>
        public string BuyTax { get; set; }

        /// <summary>
        /// 销售税率
        /// </summary>
        public string SaleTax { get; set; }

        /// <summary>
        /// 备注 原厂编码（备注）
        /// </summary>
        public string Comment { get; set; }


        /// <summary>
        /// 图片列表(取上一次图片列表的BillID为明细图片列表的单据ID)
        /// </summary>
        public List<ImageListModel> ImageList { get; set; }

        /// <summary>
        /// 单位列表(取上一次单位列表的BillID为明细图片列表的单据ID)
        /// </summary>
        public List<UnitListModel> UnitList { get; set; }

    }
}
