using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 物品表
    /// </summary>
    public class GoodsModel : BaseModel
    {
        /// <summary>
        /// The database generates this key, and inserts leave it out. goodamt is marked IsIgnore,
        /// so SqlSugar neither stores nor loads it, and it stays 0 unless code sets it after a
        /// query.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        /// <summary>
        /// 物品类型Id
        /// </summary>
        public int? classid { get; set; }
        /// <summary>
        ///物品的名称
        /// </summary>
        public string goodsname { get; set; }
        /// <summary>
        /// 珠宝的单价
        /// </summary>
        public decimal goodsprc { get; set; }
        /// <summary>
        /// 珠宝的总价
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public decimal goodamt { get; set; }
        /// <summary>
        /// 物品数量
        /// </summary>
        public int goodsqty { get; set; }
        /// <summary>
        /// 物品单位
        /// </summary>
        public string goodsunit { get; set; }
        /// <summary>
        /// 物品描述
        /// </summary>
        public string goodsremark { get; set; }
        /// <summary>
        /// 物品图片地址
        /// </summary>
        public string goodsimgurl { get; set; }
        /// <summary>
        /// 其他预留1
        /// </summary>
        public string other1 { get; set; }
        /// <summary>
        /// 其他预留2
        /// </summary>
        public string other2 { get; set; }
        /// <summary>
        /// 其他预留3
        /// </summary>
        public string other3 { get; set; }
    }
}
