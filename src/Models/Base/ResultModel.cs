namespace pelnoLio.Models.Base
{
    /// <summary>
    /// Code has no default here, so it starts at 0, which is none of the documented codes.
    /// </summary>
    public class ResultModel
    {
        /// <summary>
        /// 响应码 : 1000 正确响应 ，1001错误响应 ，token 失效 1002 grossing 失效 1003
        /// </summary>
        public int Code { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
    }
}
