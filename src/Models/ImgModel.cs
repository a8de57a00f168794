using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// One stored image. masterid links it to its owner and imgtype marks the kind of image.
    /// </summary>
    public class ImgModel:BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        /// <summary>
        /// 图片路径
        /// </summary>
        public string imgurl { get; set; }
        /// <summary>
        /// 图片名称
        /// </summary>
        public string ingname { get; set; }
        /// <summary>
        /// 关联id 订单使用订单id
        /// </summary>
        public int masterid { get; set; }
        /// <summary>
        /// 0:手表图片;1 单子图片
        /// </summary>
        public int imgtype { get; set; }

    }
}
