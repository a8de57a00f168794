/*
 * The item category table, with a name and a sort number. Also an API model that extends
 * GoodsModel and carries a separate GoodsModel, its detail rows and its images.
 */
using System.Collections.Generic;
using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 物品类别表
    /// </summary>
    public class ClassModel : BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        public string classname { get; set; }
        public int classsort { get; set; }
    }

    public class GoodsApiModel : GoodsModel
    {
        public GoodsModel goodsModel { get; set; }
        public List<GoodsDetailModel> goodsDetailModel { get; set; }
        public List<ImgModel> imgModels { get; set; }
    }
}
