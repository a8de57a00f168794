using System;
using System.Collections.Generic;
using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 订单主表
    /// </summary>
    public class OrdermasterModel:BaseModel
    {
        /// <summary>
        /// The database assigns this identity key. Because IsOnlyIgnoreInsert leaves it out of
        /// inserts, SaveSell can reuse one instance for several new rows.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 类型,2、物品清单，3、手表销售清单 4、钻石销售清单 5、司法拍卖物品 
        /// （2：提交后，可修改，反审核，审核，重做审核）
        /// （3：提交后可修改，反审核，审核，重做审核，拆分   /   目标账套订单提交后，可清除，审核，凭证保存   /    56账套： 自动生成转出订单 ，自动生成转入订单 ）
        /// （10、库存监盘订单：提交后可修改，反审核，审核，重做审核 / 次日所有单据改为可操作 ）
        /// </summary>
        public int goodtype { get; set; }
        /// <summary>
        /// 销售单据号，在做审核生产的批发 
        /// </summary>
        public string sellorderno { get; set; }
        /// <summary>
        /// 父订单编号 ，收购和转入关联相同父订单Id
        /// </summary>
        public string parentorderno { get; set; }
        /// <summary>
        /// 卖方Id 
        /// </summary>
        public string sellbyrecid { get; set; }
        /// <summary>
        /// 买方Id 
        /// </summary>
        public string recbysellid { get; set; }
        /// <summary>
        /// 订单类型  1批发 ,2零售 , 3寄卖 ，5、代销 ，7、回购（收购），8、调拨（借入），10、买断，11、终结，12、退货，13、调拨（借出）,14、换货（借出）,15、换货（转入）
        /// （代销： 退货， 批发 ）（回购（收购）： 零售  ， 调拨（借出）  ， 换货 （借出））
        /// 代销（寄卖存入），收购（寄卖转出）
        /// </summary>
        public int odertype { get; set; }
        /// <summary>
        /// 是否盘点
        /// </summary>
        public int? isopen { get; set; }
        /// <summary>
        /// 是否在库
        /// </summary>
        public int? isstore { get; set; }
        /// <summary>
        /// 是否锁定
        /// </summary>
        public int? islock { get; set; }
        /// <summary>
        /// 锁定操作员Id
        /// </summary>
        public int? lockoperid { get; set; }
        /// <summary>
        /// 品牌
        /// </summary>
        public string watchesbrand { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string watchestype { get; set; }
        /// <summary>
        /// 年份
        /// </summary>
        public DateTime? watchesyear { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string watchescode { get; set; }
        /// <summary>
        /// 成本金额
        /// </summary>
        public decimal? orderamt { get; set; }
        /// <summary>
        /// 销售金额
        /// </summary>
        public decimal? sellamt { get; set; }
        /// <summary>
        /// 定价金额
        /// </summary>
        public decimal? fixamt { get; set; }
        /// <summary>
        /// 优惠力度
        /// </summary>
        public decimal? discountrate { get; set; }
        /// <summary>
        /// 分店Id
        /// </summary>
        public int branchid { get; set; }
        /// <summary>
        /// 客户来源: 0：散户门市客户，1：上海地区业内全额付款客户，2：上海地区业内分期付款客户，3：外地地区业内全额付款客户，4：外地地区业内分期付款客户，5：上海地区散户全额付款客户，6：上海地区散户分期付款客户，7：外地地区散户全额付款客户，8：外地地区散户分期付款客户 
        /// </summary>
        public int customersource { get; set; }
        /// <summary>
        /// 系列
        /// </summary>
        public string annex1 { get; set; }
        /// <summary>
        /// 物品出库方式：自取，送货上门
        ///  1 自取  2  送货上门
        /// </summary>
        public int? annex2 { get; set; }
        /// <summary>
        /// 调拨前分店 借出  
        /// </summary>
        public int? annex3 { get; set; }
        /// <summary>
        /// 销售合同号映射
        /// </summary>
        public int? annex4 { get; set; }
        /// <summary>
        /// 销售合同号映射id
        /// </summary>
        public int? annex5 { get; set; }
        /// <summary>
        /// 原单纸质合同
        /// </summary>
        public string checktype { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 配件状态
        /// </summary>
        public string shipper { get; set; }
        /// <summary>
        /// 回单联次
        /// </summary>
        public string sendsheetno { get; set; }
        /// <summary>
        /// 买方Id
        /// </summary>
        public string tokeroperid { get; set; }

        /// <summary>
        /// Not a column. This list mirrors tokeroperid, which holds a JSON array of ints. For
        /// example, the list [3,7] is stored as the string "[3,7]".
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<int> tokeroperidList
        {
            get
            {
                // The string is parsed only on first read and then cached. Changing tokeroperid
                // directly afterwards leaves the list stale. A null or empty string gives null.
                if (_tokeroperidList == null && !string.IsNullOrEmpty(tokeroperid))
                {
                    _tokeroperidList= this.JsonStringToListObject<int>( tokeroperid);
                }
                return _tokeroperidList;
            }
            set
            {
                _tokeroperidList = value;
                // Setting the list rewrites the stored string. Setting it to null clears both, so
                // the list and the string stay in step only when they are changed through this
                // setter.
                tokeroperid = value != null ? pelnoLio.Utils.SerializeHelper.JsonSerialize(value) : null;
            }
        }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? discountamt { get; set; }
        /// <summary>
        /// 省客户Id
        /// </summary>
        public int visitoperid { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string cooperateoperid { get; set; }
        /// <summary>
        /// Not a column. This list mirrors cooperateoperid with the same JSON, caching and null
        /// rules as tokeroperidList.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<int> cooperateoperidList
        {
            get
            {
                // The list is cached after the first parse. Later direct changes to
                // cooperateoperid are not picked up.
                if (_cooperateoperidList == null && !string.IsNullOrEmpty(cooperateoperid))
                {
                    _cooperateoperidList = this.JsonStringToListObject<int>(cooperateoperid );
                }
                return _cooperateoperidList;
            }
            set
            {
                _cooperateoperidList = value;
                // Setting the list also rewrites the stored string, and null clears it.
                cooperateoperid = value != null ? pelnoLio.Utils.SerializeHelper.JsonSerialize(value) : null;
            }
        }
        public int detailid { get; set; }
        public int ispartnership { get; set; }
        /// <summary>
        /// Not a column. Unlike OrderdetailMdoel.operid, this value lives only in memory and is
        /// never saved with the master row.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public int operid { get; set; }
        /// <summary>
        /// 购入价格
        /// </summary>
        public decimal? num { get; set; }
        /// <summary>
        /// 材质
        /// </summary>
        public string material { get; set; }
        /// <summary>
        /// 重量
        /// </summary>
        public string weight { get; set; }
        /// <summary>
        /// 颜色
        /// </summary>
        public string color { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string norms { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        public  string source { get; set; }

        /// <summary>
        /// These backing caches are private fields, so they are not mapped as columns.
        /// </summary>
        List<int> _tokeroperidList;
        List<int> _cooperateoperidList;
    }
    /// <summary>
    /// This class derives from OrdermasterModel and also nests one in ordermasterModel. That member
    /// is a public field, not a property, so serializers or mappers that read only properties skip
    /// it.
    /// </summary>
    public class OrderApiModel: OrdermasterModel {
        /// <summary>
        /// 添加订单主表
        /// </summary>
        public OrdermasterModel ordermasterModel;
        /// <summary>
        /// 添加钻石订单传入
        /// </summary>
        public List<OrderdetailMdoel> orderdetailMdoels { get; set; }
        /// <summary>
        /// 添加订单附件
        /// </summary>
        public List<ImgModel> imgModels { get; set; }
        /// <summary>
        /// 添加个人账支付信息
        /// </summary>
        public List<PayModel> payModels { get; set; }

        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 数据总数量
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 每页显示的数量
        /// </summary>
        public int PageCount { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPages { get; set; }

        
    }

    /// <summary>
    /// Holds report totals, paging values and chart data together. chart1 is a nested map keyed by
    /// int at both levels.
    /// </summary>
    public class ReportApiModel
    {
        /// <summary>
        /// 订单总数
        /// </summary>
        public decimal totalamt { get; set; }
        /// <summary>
        /// 销售总金额
        /// </summary>
        public decimal totalsellamt { get; set; }
        /// <summary>
        /// 其他金额
        /// </summary>
        public decimal totalotheramt { get; set; }
        /// <summary>
        /// 营业总额
        /// </summary>
        public decimal totalprofit { get; set; }
        /// <summary>
        /// 总笔数
        /// </summary>
        public decimal totalordernum { get; set; }

        /// <summary>
        /// 报表一的信息
        /// </summary>
        public Dictionary<int, Dictionary<int, int>> chart1 { get; set; }
        /// <summary>
        /// 实体类
        /// </summary>
        public OrderReportApiModel orderReportApiModel { get; set; }
        /// <summary>
        /// 筛选类型
        /// </summary>
        public int filtertype { get; set; }

        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 数据总数量
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 每页显示的数量
        /// </summary>
        public int PageCount { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPages { get; set; }
    }
    /// <summary>
    /// 报表
    /// </summary>
    public class OrderReportApiModel
    {
        /// <summary>
        /// 添加订单主表
        /// </summary>
        public OrdermasterModel ordermasterModel;
        /// <summary>
        /// 添加钻石订单传入
        /// </summary>
        public List<OrderdetailMdoel> orderdetailMdoels { get; set; }
        /// <summary>
        /// 添加订单附件
        /// </summary>
        public List<ImgModel> imgModels { get; set; }
        /// <summary>
        /// 添加个人账支付信息
        /// </summary>
        public List<PayModel> payModels { get; set; }


    }

    /// <summary>
    /// 财务账里面对账报表的model
    /// </summary>
    public class ReportBillApiModel{
        /// <summary>
        /// 分店名称
        /// </summary>
        public string branchname { get; set; }
        /// <summary>
        /// 分店id
        /// </summary>
        public int? branchid { get; set; }
        /// <summary>
        /// 总收入金额
        /// </summary>
        public decimal incomeamt { get; set; }
        /// <summary>
        /// 总支出金额
        /// </summary>
        public decimal payamt { get; set; }
        /// <summary>
        /// 剩余金额
        /// </summary>
        public decimal remainingamt { get; set; }
    }
    /// <summary>
    /// 财务账里面对账报表的详情
    /// </summary>
    public class ReportBillDetailApiModel
    {
        /// <summary>
        /// 关联的订单的名称
        /// </summary>
        public string ordername { get; set; }
        /// <summary>
        /// 关联的订单的编号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 操作员的名称
        /// </summary>
        public string opername { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal amt { get; set; }
        /// <summary>
        /// 支付方式类型 1、银联  2、支付宝   3、线下  4、微信  5、对公账户  6、进账  7、红单 8 出账
        /// </summary>
        public int paytype { get; set; }
    }
}
