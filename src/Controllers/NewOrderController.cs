/*
 * Exposes POST actions that take a dynamic request body, hand it to a new NewOrderService, and
 * wrap the service's return value in an ApiResultModel. Each action opens its own service in a
 * using block, so it is disposed once the response object is built. The shared field is seeded
 * with Code 400 in the constructor, and an action sets Code to 200 only after its service call
 * returns. Paged actions also copy an out total into Total, and SaveOrderNewDou copies an out
 * message into Message.
 */
using System.Web.Http;
using pelnoLio.Models.Base;
using pelnoLio.Controllers.Base;
using pelnoLio.BLL;
using pelnoLio.Utils;
namespace pelnoLio.Controllers
{
    public class NewOrderController : BaseController
    {
        /// <summary>
        /// One result object per controller instance. Every action overwrites Result and Code, so a
        /// value set by one call is never merged with another's.
        /// </summary>
        private ApiResultModel apiResultModel;

        public NewOrderController()
        {
            // The 400 default is what the object holds until an action's service call completes.
            apiResultModel = new ApiResultModel
            {
                Code = 400
            };
        }
        [HttpPost]
        public ApiResultModel GetOrder(dynamic dy)
        {
            // The using block disposes the service on both normal return and exception, after the
            // return value has been evaluated.
            using (NewOrderService newOrderService = new NewOrderService())
            {
                apiResultModel.Result = newOrderService.GetOrderModel(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel UpdateOrder(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                apiResultModel.Result = newOrderService.UpdateOrder(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel GetOrderPage(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                // GetOrderModelPage fills total through the out parameter. Result holds only the
                // requested page, while Total reports the full match count, such as 57 rows when
                // one page shows 10.
                int total = 0;
                apiResultModel.Result = newOrderService.GetOrderModelPage(dy, out total);
                apiResultModel.Code = 200;
                apiResultModel.Total = total;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel GetWatchsPage(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                // Same paging contract as GetOrderPage: the row count comes back through out,
                // separate from the returned page.
                int total = 0;
                apiResultModel.Result = newOrderService.GetWatchsPage(dy, out total);
                apiResultModel.Code = 200;
                apiResultModel.Total = total;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel SaveOrder(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                // Logs the whole incoming body as JSON before saving, so the request is recorded
                // even if SaveOrderNew throws.
                Log.Debug("调用New SaveOrder,数据：" + SerializeHelper.JsonSerialize(dy));
                apiResultModel.Result = newOrderService.SaveOrderNew(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }

        [HttpPost]
        public ApiResultModel SaveOrderNewDou(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                Log.Debug("调用New SaveOrderNewDou,数据：" + SerializeHelper.JsonSerialize(dy));
                // The service writes a text message through out, which is returned in Message next
                // to Result.
                string message = "";
                apiResultModel.Result = newOrderService.SaveOrderNewDou(dy,out message);
                apiResultModel.Code = 200;
                apiResultModel.Message = message;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel SaveCheck(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                apiResultModel.Result = newOrderService.SaveCheck(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel SaveChange(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                apiResultModel.Result = newOrderService.SaveChange(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel SaverRefund(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                // The action and service method are both named SaverRefund, so any rename must
                // change both together.
                apiResultModel.Result = newOrderService.SaverRefund(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
        [HttpPost]
        public ApiResultModel DelOrder(dynamic dy)
        {
            using (NewOrderService newOrderService = new NewOrderService())
            {
                apiResultModel.Result = newOrderService.DelOrder(dy);
                apiResultModel.Code = 200;
                return apiResultModel;
            }
        }
    }
}
