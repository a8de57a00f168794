using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// One payment linked to an order through masterid. payamt and currencyamt are separate fields,
    /// so a payment can carry both amounts. operid is nullable, unlike branchid, so a payment may
    /// have no operator.
    /// </summary>
    public class PayModel:BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        /// <summary>
        /// 支付人
        /// </summary>
        public string payname { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public int? operid { get; set; }
        /// <summary>
        /// 支付渠道
        /// </summary>
        public string paychannel { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal payamt { get; set; }
        /// <summary>
        /// 支付类型:1、银联  2、支付宝   3、线下  4、微信  5、对公账户  6、进账  7、红单 8 出账
        /// </summary>
        public int paytype { get; set; }
        /// <summary>
        /// 关联订单ID
        /// </summary>
        public int masterid { get; set; }
        /// <summary>
        /// 货币类型  0 默认人民币  1 美元  2 港元 3新加坡元 
        /// </summary>
        public int currencytype { get; set; }
        /// <summary>
        /// 货币金额
        /// </summary>
        public decimal currencyamt { get; set; }
        /// <summary>
        /// 操作分店
        /// </summary>
        public int branchid { get; set; }

    }
}
