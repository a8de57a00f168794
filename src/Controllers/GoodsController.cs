/*
 * Exposes POST actions that read, page, save, update and delete goods and their classes. Each
 * action passes the request body, where there is one, to a GoodsService and wraps what it returns
 * in an ApiResultModel. Every action opens its own service in a using block, so the service is
 * disposed before the response is returned. All actions share one result model held in a field:
 * the constructor sets its code to 400, and each action writes Result and sets the code to 200
 * once the service call returns.
 */
using pelnoLio.BLL;
using pelnoLio.Models.Base;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using pelnoLio.Controllers.Base;

namespace pelnoLio.Controllers
{
    public class GoodsController : BaseController
    {
        /// <summary>
        /// Shared by every action on this controller instance; an action fills it in and returns
        /// this same object rather than building a new one.
        /// </summary>
        private ApiResultModel apiResultModel;
        /// <summary>
        /// 控制器初始化
        /// </summary>
        public GoodsController()
        {
            // 400 stays in place only until an action's service call returns; if that call throws,
            // the exception leaves the action and the model is not returned.
            this.apiResultModel = new ApiResultModel() { Code = 400 };
        }

        /// <summary>
        /// 获取货物信息
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetGoods(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                // Because dy is dynamic, the service method is bound at runtime and its result is
                // dynamic too, so a body the service cannot take fails as a runtime binding error
                // rather than at compile time.
                apiResultModel.Result = service.GetGoodsModel(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetGoodsPage(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                // The -1 never reaches the response on a normal return, since the called method
                // must assign its out parameter before returning.
                int total = -1;
                apiResultModel.Result = service.GetGoodsModelPage(dy, out total);
                apiResultModel.Code = 200;
                // Total carries the count reported by the service alongside the page held in
                // Result.
                apiResultModel.Total = total;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 保存货物
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveGoods(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.SaveGoods(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 更新货物
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel UpdateGoods(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.UpdateGoods(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 删除货物
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel DelGoods(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.DelGoods(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }

        /// <summary>
        /// 获取分类信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetClass()
        {
            using (GoodsService service = new GoodsService())
            {
                // The only action that takes no request body; the service call receives no input.
                apiResultModel.Result = service.GetClassModel();
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }


        /// <summary>
        /// 保存分类
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel SaveClass(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.SaveClass(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 更新分类信息
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel UpdateClass(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.UpdateClass(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
        /// <summary>
        /// 删除分类信息
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel DelClass(dynamic dy)
        {
            using (GoodsService service = new GoodsService())
            {
                apiResultModel.Result = service.DelClass(dy);
                apiResultModel.Code = 200;
            }
            return apiResultModel;
        }
    }
}
