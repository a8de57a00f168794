/*
 * API reply envelope with code, message, result payload and total; the constructor starts Code at
 * 400.
 */
namespace pelnoLio.Models.Base
{
    public class ApiResultModel
    {
        public ApiResultModel() {
            this.Code = 400;
        }
        public int Code { get; set; }
        public string Message { get; set; }
        public object Result { get; set; }
        public int Total { get; set; }
    }
}
