/*
 * Gives Web API controllers a shared business-logic object and a helper that returns raw bytes to
 * the client as an Excel file download with status 200.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using pelnoLio.BLL.Base;

namespace pelnoLio.Controllers.Base
{
    /// <summary>
    /// 控制器基类
    /// </summary>
    public class BaseController : ApiController
    {
        public BaseBLL BaseBLL;
        public BaseController()
        {
            // Each controller instance gets its own BaseBLL, created before any derived
            // constructor body runs.
            BaseBLL = new BaseBLL();
        }
       public IHttpActionResult CreateExcelFileResponse(byte[] fileBytes, string fileName)
       {
           var fileContent = new ByteArrayContent(fileBytes);
           fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.ms-excel");
           // The attachment disposition tells the client to save the bytes under fileName instead
           // of displaying them.
           fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
           {
               FileName = fileName
           };
           return this.ResponseMessage(new HttpResponseMessage
           {
               Content = fileContent,
               StatusCode = HttpStatusCode.OK
           });
       }
    }
}
