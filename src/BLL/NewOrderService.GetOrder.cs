/*
 * Reads work orders for the API layer. GetOrderModel hands its dynamic argument to a new
 * OrderService and returns that service's result. GetOrderModelPage reads paging values and an
 * optional master filter from the dynamic argument, then fetches one page of non-deleted master
 * rows, newest update first. It then loads the details, images and payments for every master on
 * that page, with one query per child table, and groups each set by master id. Finally it builds
 * one OrderApiModel per master, holding the master's fields, a copy of the master and its three
 * child lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using pelnoLio.BLL.Base;
using pelnoLio.Utils;
using pelnoLio.Models;
using Newtonsoft.Json;
using System.Data.SqlClient;
using SqlSugar;
using System.Security.Policy;
using System.Data.Common;
namespace pelnoLio.BLL
{
    public partial class NewOrderService : BaseBLL
    {
        /// <summary>
        /// 按参数查询工单（同 OrderService.GetOrderModel）
        /// </summary>
        public List<OrderApiModel> GetOrderModel(dynamic dy)
        {
            // The using block disposes the OrderService once the call returns, so the list is
            // produced before disposal and handed back unchanged.
            using (OrderService orderService = new OrderService())
            {
                return orderService.GetOrderModel(dy);
            }
        }

        /// <summary>
        /// Paging defaults to page 1 with 10 rows. totalCount starts at 0 and is then set by
        /// ToPageList to the number of matching masters across all pages, not just the rows
        /// returned.
        /// </summary>
        public List<OrderApiModel> GetOrderModelPage(dynamic dy, out int totalCount)
        {
            int currentPage = 1;
            int pageSize = 10;
            totalCount = 0;
            // The dynamic sub-object is serialized to JSON and read back to turn it into a typed
            // model. The filters below check it for null before using it, so a request without it
            // still pages over all orders.
            OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
            OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
            List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
            List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
            // The value is cast to string before parsing. A missing or non-numeric PageIndex makes
            // TryParse fail, and the default page 1 is kept. For example, "3" selects page 3.
            if (int.TryParse((string)dy.PageIndex, out int resultCurrent))
            {
                currentPage = resultCurrent;
            }
            // This works the same way for the page size: "20" gives 20 rows per page, and anything
            // unparsable keeps 10.
            if (int.TryParse((string)dy.PageCount, out int resultSize))
            {
                pageSize = resultSize;
            }

            // The left join can match several detail rows to one master, through orderno,
            // sellorderno or masterid. Only master columns are selected, and Distinct collapses
            // those repeats so each master counts once in the paging. The orderno filter applies
            // only when it is non-blank, and the odertype filter only when it is non-zero. With
            // page 2 and size 10, rows 11–20 of the sorted result are returned.
            List<OrdermasterModel> result = db.Queryable<OrdermasterModel>()
                .LeftJoin<OrderdetailMdoel>((o, od) => od.orderno == o.orderno || od.orderno == o.sellorderno || od.masterid == o.id)
                .Where(o => o.isdel != (int)IsDel.Delete)
                .WhereIF(ordermasterModel != null && !string.IsNullOrWhiteSpace(ordermasterModel.orderno), o => o.orderno == ordermasterModel.orderno)
                .WhereIF(ordermasterModel != null && ordermasterModel.odertype != 0, o => o.odertype == ordermasterModel.odertype)
                .OrderByDescending(o => o.updatetime)
                .Select((o, od) => o).Distinct()
                .ToPageList(currentPage, pageSize, ref totalCount);

            // These ids drive three batched loads, so the number of queries does not grow with the
            // number of masters. Each child list is fetched in full, then grouped in memory by
            // masterid for lookup during assembly. The detail load does not filter on isdel.
            var masterIds = result.Select(x => x.id).ToList();

            // 一次性查询所有订单ID关联的明细、图片和付款信息
            var orderDetails = db.Queryable<OrderdetailMdoel>()
                                .Where(p => masterIds.Contains(p.masterid))
                                .ToList()
                                .GroupBy(p => p.masterid)
                                .ToDictionary(g => g.Key, g => g.ToList());

            // Unlike the details, images and payments marked as deleted are left out.
            var imgModelsDict = db.Queryable<ImgModel>()
                                  .Where(p => masterIds.Contains(p.masterid))
                                  .Where(p => p.isdel != (int)IsDel.Delete)
                                  .ToList()
                                  .GroupBy(p => p.masterid)
                                  .ToDictionary(g => g.Key, g => g.ToList());

            // During assembly, a master with no rows in a dictionary gets an empty list rather
            // than null. This lets callers iterate the child lists without null checks.
            var payModelsDict = db.Queryable<PayModel>()
                                  .Where(p => masterIds.Contains(p.masterid))
                                  .Where(p => p.isdel != (int)IsDel.Delete)
                                  .ToList()
                                  .GroupBy(p => p.masterid)
                                  .ToDictionary(g => g.Key, g => g.ToList());
            // 组装 OrderApiModel
            return result.Select(m => new OrderApiModel
            {
                id = m.id,
                parentorderno = m.parentorderno,
                orderno = m.orderno,
                odertype = m.odertype,
                islock = m.islock,
                lockoperid = m.lockoperid,
                watchesbrand = m.watchesbrand,
                watchestype = m.watchestype,
                watchesyear = m.watchesyear,
                watchescode = m.watchescode,
                branchid = m.branchid,
                customersource = m.customersource,
                annex1 = m.annex1,
                annex2 = m.annex2,
                annex3 = m.annex3,
                annex4 = m.annex4,
                annex5 = m.annex5,
                updatetime = m.updatetime,
                createtime = m.createtime,
                orderamt = m.orderamt,
                sellamt = m.sellamt,
                isopen = m.isopen,
                isstore = m.isstore,
                checktype = m.checktype,
                remark = m.remark,
                shipper = m.shipper,
                sendsheetno = m.sendsheetno,
                tokeroperid = m.tokeroperid,
                discountamt = m.discountamt,
                visitoperid = m.visitoperid,
                cooperateoperid = m.cooperateoperid,
                cooperateoperidList = m.cooperateoperidList,
                detailid = m.detailid,
                ordermasterModel = new OrdermasterModel
                {
                    id = m.id,
                    parentorderno = m.parentorderno,
                    orderno = m.orderno,
                    odertype = m.odertype,
                    islock = m.islock,
                    lockoperid = m.lockoperid,
                    watchesbrand = m.watchesbrand,
                    watchestype = m.watchestype,
                    watchesyear = m.watchesyear,
                    watchescode = m.watchescode,
                    branchid = m.branchid,
                    customersource = m.customersource,
                    annex1 = m.annex1,
                    annex2 = m.annex2,
                    annex3 = m.annex3,
                    annex4 = m.annex4,
                    annex5 = m.annex5,
                    updatetime = m.updatetime,
                    createtime = m.createtime,
                    orderamt = m.orderamt,
                    sellamt = m.sellamt,
                    isopen = m.isopen,
                    isstore = m.isstore,
                    checktype = m.checktype,
                    remark = m.remark,
                    shipper = m.shipper,
                    sendsheetno = m.sendsheetno,
                    tokeroperid = m.tokeroperid,
                    discountamt = m.discountamt,
                    visitoperid = m.visitoperid,
                    cooperateoperid = m.cooperateoperid,
                    cooperateoperidList = m.cooperateoperidList,
                    detailid = m.detailid
                },
                orderdetailMdoels = orderDetails.TryGetValue(m.id, out var details) ? details : new List<OrderdetailMdoel>(),
                imgModels = imgModelsDict.TryGetValue(m.id, out var imgs) ? imgs : new List<ImgModel>(),
                payModels = payModelsDict.TryGetValue(m.id, out var pays) ? pays : new List<PayModel>()
            }).ToList();
        }
    }
}
