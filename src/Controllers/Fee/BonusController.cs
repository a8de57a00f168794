using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.Http;
using pelnoLio.Models.Base;
using pelnoLio.BLL;
using pelnoLio.Models;
using System.Web.Http.Results;
using pelnoLio.Utils;
using System.Collections.Generic;
using pelnoLio.Controllers.Base;

namespace pelnoLio.Controllers
{
    /// <summary>
    /// 分成管理
    /// </summary>
    public class BonusController : BaseController
    {
        /// <summary>
        /// Response model shared by every action of this controller instance; each action fills
        /// Result and Code on it and returns the same object.
        /// </summary>
        private ApiResultModel apiResultModel;
        public BonusController()
        {
            // The code starts as BadRequest, and each action changes it to OK only after its
            // service call has returned.
            apiResultModel = new ApiResultModel() { Code = (int)HttpStatusCode.BadRequest };
        }

        /// <summary>
        /// 通过单号获取工单分成比例信息
        /// </summary>
        /// <param name="orderno"></param>
        /// <returns></returns>
        public object GetOrderOperBonus(string orderno)
        {
            // The using block disposes the service once the return statement has run, so the
            // result is fetched before disposal.
            using (var service = new BonusService())
            {
                apiResultModel.Result = service.GetOrderOperBonus(orderno);
                // If the service call throws, this line is skipped and the exception leaves the
                // action instead of a model being returned.
                apiResultModel.Code = (int)HttpStatusCode.OK;
                return apiResultModel;
            }
        }

        /// <summary>
        /// The posted body is bound to a dynamic object and passed to the service as it is, without
        /// any checks here.
        /// </summary>
        [HttpPost]
        public ApiResultModel GetBonusModel(dynamic dy)
        {
            using (var service = new BonusService())
            {
                apiResultModel.Result = service.GetBonusModel(dy);
                apiResultModel.Code = (int)HttpStatusCode.OK;
                return apiResultModel;
            }
        }

        [HttpPost]
        public ApiResultModel GetBonusPage(dynamic dy)
        {
            using (var service = new BonusService())
            {
                int total = 0;
                // The service returns one page of rows and reports the full row count through the
                // out parameter, which is copied to Total for paging.
                apiResultModel.Result = service.GetBonusModelPage(dy, out total);
                apiResultModel.Code = (int)HttpStatusCode.OK;
                apiResultModel.Total = total;
                return apiResultModel;
            }
        }

        /// <summary>
        /// 保存分成
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public ApiResultModel SaveBonus(dynamic dy)
        {
            using (var service = new BonusService())
            {
                // The value returned by the service goes straight into Result, so callers see
                // whatever the service reports for the save.
                apiResultModel.Result = service.SaveBonus(dy);
                apiResultModel.Code = (int)HttpStatusCode.OK;
                return apiResultModel;
            }
        }

        /// <summary>
        /// 更新分成
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public ApiResultModel UpdateBonus(dynamic dy)
        {
            using (var service = new BonusService())
            {
                apiResultModel.Result = service.UpdateBonus(dy);
                apiResultModel.Code = (int)HttpStatusCode.OK;
                return apiResultModel;
            }
        }

        /// <summary>
        /// 删除分成
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public ApiResultModel DelBonus(dynamic dy)
        {
            using (var service = new BonusService())
            {
                // Deletion works the same way: the posted object goes to the service, and its
                // return value becomes Result.
                apiResultModel.Result = service.DelBonus(dy);
                apiResultModel.Code = (int)HttpStatusCode.OK;
                return apiResultModel;
            }
        }

        /// <summary>
        /// 导出工单分成数据到Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns></returns>
        [HttpPost]
        [Route("export/OrderShare")]
        public IHttpActionResult ExportOrderShareExcel(dynamic dy)
        {
            try
            {
                // 获取工单分成数据
                List<BonusmasterModel> allData;
                using (var service = new BonusService())
                {
                    int total = 0;
                    // Unlike GetBonusPage, this call passes false as a third argument and throws
                    // away the total count.
                    allData = service.GetBonusModelPage(dy, out total, false);
                }
                
                // A null or empty result counts as a failure, so no empty spreadsheet is ever
                // produced.
                if (allData == null || allData.Count <= 0)
                {
                    // This exception is caught by the handler below, so the caller gets a 400
                    // response carrying this message.
                    throw new Exception("获取工单分成数据失败");
                }

                // 转换数据格式用于导出
                var exportData = GetOrderShareFromService(allData);

                // 生成Excel文件
                byte[] fileBytes = ExcelExportHelper.Instance.ExportOrderShareData(exportData);
                
                // 返回文件下载响应
                return CreateExcelFileResponse(fileBytes, $"工单分成数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                // Every failure, whether from the service, the mapping or the Excel helper, ends
                // up as a 400 response with the exception text added after the prefix.
                return BadRequest("导出失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 将分成数据转换为导出格式
        /// </summary>
        private List<OrderShare> GetOrderShareFromService(List<BonusmasterModel> list)
        {
            // Builds one OrderShare for each input row, keeping the input order, and nests that
            // row's detail lines inside it.
            var result = new List<OrderShare>();

            using (var userService = new UserService())
            {
                // The user list is loaded once and then searched in memory for every operator id,
                // instead of calling the service once per row.
                var users = userService.GetUserModels();
                foreach (var item in list)
                {
                    var orderItem = new OrderShare();
                    orderItem.OrderNo = item.orderno;
                    orderItem.GrossProfit = item.profit;
                    orderItem.SalePrice = item.sellamt;
                    orderItem.RecoveryPrice = item.recamt;
                    orderItem.OtherFees = item.otheramt;
                    orderItem.BargainAmount = item.sumdiscountamt;
                    orderItem.NetProfit = item.profitresult;
                    // If no user matches operid, FirstOrDefault returns null and the
                    // null-conditional operator leaves the operator name null.
                    orderItem.Operator = users.Where(o => o.id == item.operid).FirstOrDefault()?.name;

                    List<OrderShareDetail> details = new List<OrderShareDetail>();
                    foreach (BonusdetailModel sitem in item.bonusdetailModel)
                    {
                        OrderShareDetail detail = new OrderShareDetail();
                         // Each share person's name is looked up with the same id match, so an
                         // unknown id also gives a null name.
                         detail.OrderSharePerson = users.Where(o => o.id == sitem.operid).FirstOrDefault()?.name;
                        detail.OrderShareRole = sitem.bonusrole;
                        detail.OrderShareAmount = sitem.amt;
                        detail.OrderShareDescription = sitem.bonusremark;
                        details.Add(detail);
                    }
                    orderItem.Details = details;
                    result.Add(orderItem);
                }
               
                
            }

            return result;
        }

    }
}
