namespace pelnoLio.Models.Base
{
    /// <summary>
    /// web请求参数
    /// </summary>
    public class ParamModel
    {
        public string sign { get; set; }
        public string timeStamp { get; set; }
        /// <summary>
        /// The payload is typed as object, so the receiver must cast or deserialize it into the
        /// model it expects.
        /// </summary>
        public object objectEntity { get; set; }
        public string token { get; set; }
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
        /// 数据总页数
        /// </summary>
        public int TotalPages { get; set; }
    }
}
