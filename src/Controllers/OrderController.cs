/*
 * Exposes order, transfer, report and asset operations over HTTP, plus an image upload and several
 * Excel exports. Each data action creates an OrderService, passes the dynamic request body to the
 * service method of the same purpose, and wraps what it returns in the shared ApiResultModel with
 * code 200. The image action reads a multipart body, checks the first part's extension and size,
 * and writes it under ~/Uploads/Images with a GUID name. Each export action fetches rows from
 * OrderService and, where names are needed, looks them up in user and branch lists from
 * UserService. It then maps the rows to flat export records and hands them to ExcelExportHelper.
 */
using pelnoLio.BLL;
using pelnoLio.Controllers.Base; 
using pelnoLio.Models;
using pelnoLio.Models.Base;
using pelnoLio.Utils;
using System; 
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;

namespace pelnoLio.Controllers
{
    /// <summary>
    /// Actions without a [Route] attribute take whatever routing BaseController and the
    /// application's route table give them. The upload and export actions set their own relative
    /// routes.
    /// </summary>
    public class OrderController : BaseController
    {
        /// <summary>
        /// One result object per controller instance. The constructor seeds it with code 400, and
        /// each JSON action fills Result, sets Code to 200 and returns this same object. If a
        /// service call throws, the action never reaches that assignment and the exception
        /// propagates out of the action.
        /// </summary>
        private ApiResultModel apiResultModel;
        /// <summary>
        /// Compared against the lower-cased extension from Path.GetExtension, which includes the
        /// leading dot. So "photo.JPG" yields ".jpg" and passes, while a name with no dot yields ""
        /// and is rejected.
        /// </summary>
        private readonly string[] _allowedExtensions = { ".jpg", ".jpeg", ".png", ".gif" };
        /// <summary>
        /// 5 × 1024 × 1024 = 5,242,880 bytes. The check is strictly greater-than, so a file of
        /// exactly that size is accepted.
        /// </summary>
        private readonly int _maxFileSize = 5 * 1024 * 1024; // 5MB

        public OrderController()
        {
            // 400 stands until an action overwrites it, so a caller only sees 200 once the service
            // call has returned.
            this.apiResultModel = new ApiResultModel() { Code = 400 };
        }



        /// <summary>
        /// 按参数查询工单
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetOrder(dynamic dy)
        {
            // The service lives only for this request and is disposed when the return leaves the
            // using block, after its result has been stored in Result.
            using (OrderService orderService = new OrderService())
            {
                {
                    // The dynamic body is passed through unchanged, so which fields it must carry
                    // is decided entirely by OrderService.GetOrderModel.
                    this.apiResultModel.Result = orderService.GetOrderModel(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 更新工单
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel UpdateOrder(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {

                {
                    // The payload is serialized and logged before the update runs, so the request
                    // still appears in the debug log when UpdateOrder throws.
                    Log.Debug("调用UpdateOrder,数据：" + SerializeHelper.JsonSerialize(dy));
                    this.apiResultModel.Result = orderService.UpdateOrder(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }

        /// <summary>
        /// 更新工单图片
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel UpdateOrderImg(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {

                {
                    // Same pattern as UpdateOrder: the body is logged first, then handed to the
                    // service's image update.
                    Log.Debug("调用UpdateOrderImg,数据：" + SerializeHelper.JsonSerialize(dy));
                    this.apiResultModel.Result = orderService.UpdateOrderImg(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 批量更新工单列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel UpdateOrderList(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {

                {
                    // A batch update; the whole body goes to the service in one call, so
                    // partial-success handling, if any, lives in UpdateOrderList.
                    Log.Debug("调用UpdateOrderList,数据：" + SerializeHelper.JsonSerialize(dy));
                    this.apiResultModel.Result = orderService.UpdateOrderList(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        [HttpPost]
        public ApiResultModel ApprOrder(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {

                {
                    // Unlike the update actions, this call is not logged before it runs.
                    this.apiResultModel.Result = orderService.ApprOrder(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 修正工单应收
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel FixOrderSellAmt(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {

                {
                    // The result of the receivable correction is returned as-is in Result.
                    this.apiResultModel.Result = orderService.FixOrderSellAmt(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }



     
        /// <summary>
        /// 工单分页
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetOrderPage(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                // Filled by the service's out parameter and copied into Total, so the client gets
                // one page of rows plus the full match count.
                int total = 0;
                {
                    this.apiResultModel.Result =orderService.GetOrderModelPage(dy, out total);
                    this.apiResultModel.Code = 200;
                    this.apiResultModel.Total = total;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 往来账列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetReportBillApiModels(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                    // Returns the service's list without paging, so Total is left unset here.
                    this.apiResultModel.Result =orderService.GetReportBillApiModels(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 添加转账
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public ApiResultModel SaveInTransfer(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                    // The shared result object is filled exactly as in the other actions.
                    this.apiResultModel.Result = orderService.SaveInTransfer(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 转账列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetInTransferList(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                    // Returns the transfer list in Result.
                    this.apiResultModel.Result =orderService.GetInTransferList(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 流动资产报表列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetAssetList(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                    // The same GetAssetList call feeds ExportAssetExcelModelExcel, so changes to
                    // its row shape affect both.
                    this.apiResultModel.Result = orderService.GetAssetList(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 固定资产报表列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetfixedAssetList(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                    // The same GetfixedAssetList call feeds ExportFixedAssetExcelModelExcel.
                    this.apiResultModel.Result = orderService.GetfixedAssetList(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }
        /// <summary>
        /// 往来账列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetReportBillApiModelsByOper(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                {
                   
                    // Same report as GetReportBillApiModels, but routed through the service's
                    // per-operator query.
                    this.apiResultModel.Result = orderService.GetReportBillApiModelsByOper(dy);
                    this.apiResultModel.Code = 200;
                    return this.apiResultModel;
                }
            }

        }


        /// <summary>
        /// 往来账列表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        [HttpPost]
        public ApiResultModel GetReportBillDetailApiModels(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                int total = 0;
                {
                    // This two-argument call is also used by ExportReportBillingExcel, so both
                    // return rows built from the same query.
                    this.apiResultModel.Result = orderService.GetReportBillDetailApiModels(dy,out total);
                    this.apiResultModel.Code = 200;
                    this.apiResultModel.Total = total;
                    return this.apiResultModel;
                }
            }

        }

        [HttpPost]
        public ApiResultModel GetPerformance(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                int total = 0;
                {
                    // Called here with two arguments. The export at ExportRecyclingSaleRecordExcel
                    // calls it with an extra false and reads .rows from the result.
                    this.apiResultModel.Result =orderService.GetPerformance(dy, out total);
                    this.apiResultModel.Code = 200;
                    this.apiResultModel.Total = total;
                    return this.apiResultModel;
                }
            }

        }



        [HttpPost]
        public ApiResultModel SaveOrder(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                // The body is logged before saving so a failing save still leaves its input in the
                // debug log.
                Log.Debug("调用SaveOrder,数据：" + SerializeHelper.JsonSerialize(dy));
                this.apiResultModel.Result =orderService.SaveOrder(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }

        [HttpPost]
        public ApiResultModel InTransfer(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                // Returns whatever the service's InTransfer produces; no logging or pre-checks
                // happen here.
                this.apiResultModel.Result = orderService.InTransfer(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }
        [HttpPost]
        public ApiResultModel SaveSell(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                // Sale, check, change, refund and delete below all follow this same
                // create-call-wrap pattern.
                this.apiResultModel.Result = orderService.SaveSell(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }

        [HttpPost]
        public ApiResultModel SaveCheck(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                this.apiResultModel.Result = orderService.SaveCheck(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }
        [HttpPost]
        public ApiResultModel SaveChange(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                this.apiResultModel.Result = orderService.SaveChange(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }

        [HttpPost]
        public ApiResultModel SaverRefund(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                this.apiResultModel.Result = orderService.SaverRefund(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }
        [HttpPost]
        public ApiResultModel DelOrder(dynamic dy)
        {
            using (OrderService orderService = new OrderService())
            {
                // Result carries the service's delete outcome.
                this.apiResultModel.Result = orderService.DelOrder(dy);
                this.apiResultModel.Code = 200;
                return this.apiResultModel;

            }

        }
        #region 图片
        /// <summary>
        /// Returns IHttpActionResult rather than ApiResultModel, so success and error bodies here
        /// do not use the Code/Result envelope.
        /// </summary>
        [HttpPost]
        [Route("image")]
        public async Task<IHttpActionResult> UploadImage()
        {
            try
            {
                // Rejects anything that is not multipart before reading the body, so non-form
                // posts are never buffered.
                if (!Request.Content.IsMimeMultipartContent())
                {
                    return BadRequest("请使用multipart/form-data格式上传");
                }

                // Buffers every part fully in memory. The size limit is only checked after the
                // bytes are read, so a larger upload is still loaded before being rejected.
                var provider = new MultipartMemoryStreamProvider();
                await Request.Content.ReadAsMultipartAsync(provider);

                // A multipart body with no parts at all gets a 400 here.
                if (provider.Contents.Count == 0)
                {
                    return BadRequest("未找到上传的文件");
                }

                // Only the first part is used; any further parts in the same request are ignored.
                var fileContent = provider.Contents[0];
                // Browsers usually send the filename quoted, so quotes are trimmed. A missing
                // filename becomes "unknown", which has no extension and fails the extension
                // check. A part with no Content-Disposition header throws here and ends as a 500
                // in the catch.
                var fileName = fileContent.Headers.ContentDisposition.FileName?.Trim('"') ?? "unknown";
                var fileExtension = Path.GetExtension(fileName).ToLower();

                // The extension comes from the client-supplied name only; the bytes themselves are
                // not inspected.
                if (!_allowedExtensions.Contains(fileExtension))
                {
                    return BadRequest("不支持的文件类型，仅支持jpg、jpeg、png、gif格式");
                }

                var fileBytes = await fileContent.ReadAsByteArrayAsync();

                if (fileBytes.Length > _maxFileSize)
                {
                    // Integer division turns 5,242,880 back into 5 for the message.
                    return BadRequest($"文件大小不能超过{_maxFileSize / 1024 / 1024}MB");
                }

                // Resolves the app-relative folder to a disk path. CreateDirectory does nothing if
                // the folder already exists, so this is repeated on every upload.
                var uploadPath = HttpContext.Current.Server.MapPath("~/Uploads/Images");
                Directory.CreateDirectory(uploadPath);

                // A new GUID plus the checked extension names the stored file, so two uploads of
                // "a.png" never overwrite each other and the client's name is not used on disk.
                var uniqueFileName = $"{Guid.NewGuid()}{fileExtension}";
                var filePath = Path.Combine(uploadPath, uniqueFileName);

                File.WriteAllBytes(filePath, fileBytes);

                // The path is the site-relative URL matching the MapPath folder above, for the
                // client to store or display.
                return Ok(new
                {
                    success = true,
                    fileName = uniqueFileName,
                    path = $"/Uploads/Images/{uniqueFileName}",
                    message = "上传成功"
                });
            }
            catch (Exception ex)
            {
                // Any exception, including disk write errors, becomes a 500 carrying the
                // exception.
                return InternalServerError(ex);
            }
        }
        #endregion



        /// <summary>
        /// 导出回收出售手表数据Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns>Excel文件</returns>
        [HttpPost]
        [Route("export/watch-data")]
        public IHttpActionResult ExportWatchExcel(dynamic dy)
        {
            try
            {
                // 获取工单数据
                List<OrderApiModel> list;
                using (OrderService orderService = new OrderService())
                {
                    int total = 0;
                    // The extra false argument is passed through to the service; total is read but
                    // not used by the export.
                    list = orderService.GetOrderModelPage(dy, out total, false);
                }

                // An empty or null result is thrown as an exception so that the catch below turns
                // it into the same BadRequest shape as any other failure.
                if (list == null || list.Count <= 0)
                {
                    throw new Exception("获取工单数据失败");
                }

                // 转换为导出用的数据结构
                List<WatchMaster> exportData = GetWatchDataFromService(list);

                // 生成Excel文件
                byte[] excelBytes = ExcelExportHelper.Instance.ExportWatchData(exportData);

                // The name carries a local timestamp to the second, in yyyyMMddHHmmss form.
                return CreateExcelFileResponse(excelBytes, $"手表数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                // Only the exception message reaches the client, as a 400 with the text prefixed.
                return BadRequest($"导出失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 从工单服务中获取手表数据
        /// </summary>
        private List<WatchMaster> GetWatchDataFromService(List<OrderApiModel> list)
        {
            var exportList = new List<WatchMaster>();
            // All users are loaded once up front and searched in memory for every order and
            // payment, rather than queried per row.
            using (UserService userService = new UserService())
            {
                var users = userService.GetUserModels();

                foreach (var item in list)
                {
                    string operName = "";
                    string payOperator = "";
                    
                    // The recovery operator comes from the order's detail row whose orderno equals
                    // the order's own number and whose opertype is Recovery. If no row matches, or
                    // operid is 0, the name stays empty. If the id matches no user, the ?. leaves
                    // it null.
                    var od = item.orderdetailMdoels.Where(o => o.orderno == item.orderno && o.opertype == (int)OperType.Recovery).FirstOrDefault();
                    if (od!=null)
                    {
                        if (od.opertype == (int)OperType.Recovery)
                        {
                            if (od.operid != 0)
                            {
                                operName = users.Where(o => o.id == od.operid).FirstOrDefault()?.name;
                            }
                        }

                    }
                    // The sale operator comes from a detail row keyed by sellorderno rather than
                    // orderno, with opertype Sale or 15. The first match in list order wins.
                    od = item.orderdetailMdoels.Where(o => o.orderno == item.sellorderno && (o.opertype == (int)OperType.Sale || o.opertype == 15)).FirstOrDefault();
                    if (od!=null)
                    {
                        if (od.opertype == (int)OperType.Sale || od.opertype == 15)
                        {
                            if (od.operid!=0)
                            {
                                payOperator = users.Where(o => o.id == od.operid).FirstOrDefault()?.name;
                            }
                        }
                    }

                    var details = new List<WatchDetail>();

                    // Each payment becomes one WatchDetail row under this watch, so the Excel
                    // master row carries its payments as child rows.
                    foreach (var ditem in item.payModels)
                    {
                        var payOperName= "";
                        if (ditem.operid != 0)
                        {
                            payOperName = users.Where(o => o.id == ditem.operid).FirstOrDefault()?.name;
                        }
   
                        // Each payment's masterid is expected to name a detail row in the same
                        // order. If none matches, ord is null and reading remark below throws, and
                        // the export action reports that as a BadRequest.
                        var ord = item.orderdetailMdoels.Where(o => o.id == ditem.masterid).FirstOrDefault();
                        // Currency codes 2, 3 and 4 get their own labels; every other value,
                        // including 0, falls through to the renminbi label. The pay type text
                        // comes from ConvertHelp.PayTypeConvert.
                        details.Add(new WatchDetail
                        {
                            Operator = payOperName,
                            Paychannel = ditem.paychannel,
                            Type = ConvertHelp.PayTypeConvert(ditem.paytype),
                            Currency = ditem.currencytype==2?"港币": ditem.currencytype == 3 ? "USDT": ditem.currencytype==4? "新加坡币":"人民币",
                            OriginalAmount = ditem.currencyamt,
                            OperationTime = ditem.createtime,
                            Amount = ditem.payamt,
                            remark = ord.remark,
                            

                        });
                    }

                    // Null order or sale amounts become 0 through GetValueOrDefault. The watch
                    // name is brand and type joined with no separator, e.g. brand "A" and type
                    // "B1" give "AB1".
                    exportList.Add(new WatchMaster
                    {
                        WatchCode = item.watchescode,
                        WatchName = item.watchesbrand+item.watchestype,
                        RecoveryAmount =  item.orderamt.GetValueOrDefault(),
                        SaleAmount = item.sellamt.GetValueOrDefault(),
                        RecoveryOrderNo = item.orderno,
                        SaleOrderNo = item.sellorderno,
                        OperName = operName,
                        SellOperName = payOperator,
                        SubmitTime = item.createtime,
                        Details = details,
                    });
                }
            }

            return exportList;
        }

        /// <summary>
        /// 导出往来账数据Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns>Excel文件</returns>
        [HttpPost]
        [Route("export/ReportBilling")]
        public IHttpActionResult ExportReportBillingExcel(dynamic dy)
        {
            try
            {
                // 获取往来账数据
                List<ReportBillDetailApiModel> list;
                using (OrderService orderService = new OrderService())
                {
                    int total = 0;
                    // The same call as GetReportBillDetailApiModels, so the export contains the
                    // rows that query returns for this body.
                    list = orderService.GetReportBillDetailApiModels(dy, out total);
                }

                // An empty report is treated as a failure and surfaces as a 400 rather than an
                // empty spreadsheet.
                if (list == null || list.Count <= 0)
                {
                    throw new Exception("获取往来账报表数据失败");
                }

                // 转换为导出用的数据结构
                List<ReportBilling> exportData = GetReportBillingFromService(list);

                // 生成Excel文件
                byte[] excelBytes = ExcelExportHelper.Instance.ExportReportBillingData(exportData);

                return CreateExcelFileResponse(excelBytes, $"往来账报表数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                return BadRequest($"导出失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 从往来账服务中获取报表数据
        /// </summary>
        private List<ReportBilling> GetReportBillingFromService(List<ReportBillDetailApiModel> list)
        {
            var exportList = new List<ReportBilling>();

            using (UserService userService = new UserService())
            {
                var users = userService.GetUserModels();

                foreach (var item in list)
                {
                 
                        // Only paytype 1 is labelled as expense; every other value, including 0
                        // and null, is labelled as income. The remaining fields are copied
                        // straight from the row.
                        exportList.Add(new ReportBilling
                        {
                            OrderMemo = item.ordername,                   // 往来账摘要
                            Operator = item.opername,                         // 操作人
                            OrderType = item.paytype==1?"支出":"收入",          // 往来账类型
                            Amount = item.amt,                          // 往来账金额
                            Time = item.time // 时间
                        });
                }
            }

            return exportList;
        }

        /// <summary>
        /// 导出回收出售明细数据Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns>Excel文件</returns>
        [HttpPost]
        [Route("export/RecyclingSaleRecord")]
        public IHttpActionResult ExportRecyclingSaleRecordExcel(dynamic dy)
        {
            try
            {
                // 获取回收出售明细数据
                dynamic list;
                using (OrderService orderService = new OrderService())
                {
                    int total = 0;
                    // The service returns a dynamic object here, and only its rows member is
                    // exported. That member must expose Count for the check below.
                    var pageData = orderService.GetPerformance(dy, out total, false);
                    list = pageData.rows;
                }

                // Because list is dynamic, Count is resolved at run time. A rows value without
                // Count throws and ends as a BadRequest.
                if (list == null || list.Count <= 0)
                {
                    throw new Exception("获取业绩报表数据失败");
                }

                // 转换为导出用的数据结构
                var exportData = GetRecyclingSaleRecordFromService(list);

                // 生成Excel文件
                var excelBytes = ExcelExportHelper.Instance.ExportRecyclingSaleRecordData(exportData);

                // The timestamped name follows the same pattern as the other exports.
                return CreateExcelFileResponse(excelBytes, $"业绩报表数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                return BadRequest($"导出失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 从回收出售明细服务中获取明细数据
        /// </summary>
        private List<RecyclingSaleRecord> GetRecyclingSaleRecordFromService(dynamic list)
        {
            var exportList = new List<RecyclingSaleRecord>();

            using (UserService userService = new UserService())
            {
                var users = userService.GetUserModels();
                var branches = userService.GetBranchModels();
                // Each row is expected to carry OrderDetail, OrderMaster and UserModel members. A
                // row missing one throws at run time and fails the whole export.
                foreach (var row in list)
                {
                    var orderDetail = row.OrderDetail;
                    var item = row.OrderMaster;
                    var userModel = row.UserModel;

                    // The operator name is looked up again by the row's user id in the preloaded
                    // list. The company comes from the branch whose id equals that user's
                    // branchId; an unmatched id leaves the name null.
                    var user = users.Where(o => o.id == userModel.id).FirstOrDefault()?.name;
                    var companyName = branches.Where(o => o.id == userModel.branchId).FirstOrDefault()?.name;
                    // The date cast requires createtime to hold a DateTime; a null there throws.
                    // Both quantities are fixed at 1 per row. Profit treats a missing amount as 0,
                    // so orderamt 8000 with sellamt null gives sale 0 and profit -8000.
                    exportList.Add(new RecyclingSaleRecord
                    {
                        Date = ((DateTime)row.OrderDetail.createtime).ToString("yyyy-MM-dd"),                    // 回收/出售日期
                        CompanyName = companyName,           // 公司名称
                        Operator = user,                 // 操作人
                        RecycleQuantity = 1,           // 回收数量
                        RecycleAmount = item.orderamt?? 0,           // 回收金额
                        SaleQuantity = 1,              // 出售数量
                        SaleAmount = item.sellamt ?? 0,              // 出售金额
                        Profit = (item.sellamt ?? 0) - (item.orderamt ?? 0)           // 利润
                    });
                }
            }

            return exportList;
        }
        /// <summary>
        /// 导出资产数据Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns>Excel文件</returns>
        [HttpPost]
        [Route("export/Asset")]
        public IHttpActionResult ExportAssetExcelModelExcel(dynamic dy)
        {
            try
            {
                dynamic list;
                using (OrderService orderService = new OrderService())
                {
                    // The list is kept dynamic, so the Count check and field reads below bind at
                    // run time to whatever GetAssetList returns.
                    list = orderService.GetAssetList(dy);
                }

                if (list == null || list.Count <= 0)
                {
                    throw new Exception("获取流动资产数据失败");
                }

                // 转换为导出用的数据结构
                var exportData = GetAssetExcelModelFromService(list);

                // 生成Excel文件
                var excelBytes = ExcelExportHelper.Instance.ExportAssetData(exportData);

                return CreateExcelFileResponse(excelBytes, $"流动资产数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                // Same failure handling as the other exports: exception message only, as a 400.
                return BadRequest($"导出失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 从流动资产数据中获取导出数据
        /// </summary>
        private List<AssetExcelModel> GetAssetExcelModelFromService(dynamic list)
        {
            var exportList = new List<AssetExcelModel>();

            using (UserService userService = new UserService())
            {
                var users = userService.GetUserModels();
                var branches = userService.GetBranchModels();
                // Users and branches are loaded but the mapping reads only username and amt from
                // each row.
                foreach (var item in list)
                {
                    var user = users.Where(o => o.id == item.userid).FirstOrDefault()?.name;
                    // The category depends only on the sign of amt after null becomes 0. Positive
                    // is income; zero, negative and null are expense. For example, amt -300 is
                    // expense and is exported as -300 unchanged.
                    exportList.Add(new AssetExcelModel
                    {
                        AssetName = item.username,                   // 流动资产数据名
                        AssetCategory = (item.amt??0) > 0?"收入":"支出",           // 种类
                        AssetAmt = item.amt,                 // 金额
                    });
                }
            }

            return exportList;
        }

        /// <summary>
        /// 导出资产数据Excel
        /// </summary>
        /// <param name="dy">查询参数</param>
        /// <returns>Excel文件</returns>
        [HttpPost]
        [Route("export/FixedAsset")]
        public IHttpActionResult ExportFixedAssetExcelModelExcel(dynamic dy)
        {
            try
            {
                // 获取固定资产数据
                dynamic list;
                using (OrderService orderService = new OrderService())
                {
                    // Fixed assets reuse the flowing-asset Excel layout through ExportAssetData,
                    // so both exports share the same columns.
                    list = orderService.GetfixedAssetList(dy);
                }

                if (list == null || list.Count <= 0)
                {
                    throw new Exception("获取固定资产数据失败");
                }

                // 转换为导出用的数据结构
                var exportData = GetFixedAssetExcelModelFromService(list);

                // 生成Excel文件
                var excelBytes = ExcelExportHelper.Instance.ExportAssetData(exportData);

                // The file name differs from the flowing-asset export only in its label.
                return CreateExcelFileResponse(excelBytes, $"固定资产数据_{DateTime.Now:yyyyMMddHHmmss}.xls");
            }
            catch (Exception ex)
            {
                return BadRequest($"导出失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 从固定资产数据中获取导出数据
        /// </summary>
        private List<AssetExcelModel> GetFixedAssetExcelModelFromService(dynamic list)
        {
            // No user lookups are needed here, so no UserService is opened.
            var exportList = new List<AssetExcelModel>();
 
                foreach (var item in list)
                {
                   
                    // The name joins brand, type and code with hyphens, e.g. "A", "B1", "X9" gives
                    // "A-B1-X9". The category is the row's title, and the amount is always written
                    // as 0 whatever the row holds.
                    exportList.Add(new AssetExcelModel
                    {
                        AssetName = item.watchesbrand + "-" + item.watchestype + "-" + item.watchescode,                   // 固定资产名称
                        AssetCategory = item.title,           // 种类
                        AssetAmt = 0,                 // 金额
                    });
                }
           

            return exportList;
        }
    }
}
