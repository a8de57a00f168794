using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 物品明细表
    /// </summary>
    public class GoodsDetailModel : BaseModel
    {
        /// <summary>
        /// The database generates this key. SqlSugar leaves it out of inserts but still uses it on
        /// updates. Each row records one add or take-out for a goods item.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int Id { get; set; }
        /// <summary>
        /// 物品Id
        /// </summary>
        public int goodsid { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public int operid { get; set; }
        /// <summary>
        /// 操作数量
        /// </summary>
        public int? operqty { get; set; }
        /// <summary>
        /// 操作的金额
        /// </summary>
        public decimal? operamt { get; set; }
        /// <summary>
        /// 操作类型 0 新增 1 取出  
        /// </summary>
        public int opertype { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string operremark { get; set; }
    }
}
