/*
 * Builds API order models for a filtered and optionally paged list of order masters. The dynamic
 * request supplies the filters in its OrdermasterModel part, and its PageIndex and PageCount
 * strings choose the page. Masters are found through a left join on details. Their details are
 * then loaded by masterid in one query, and images and payments by detail id in two more. Each
 * result set is grouped into a dictionary, so the final projection looks them up per master
 * without further queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        /// <summary>
        /// Only the paged branch sets totalCount. With isPage false it stays 0 and every matching
        /// master is returned.
        /// </summary>
        public List<OrderApiModel> GetOrderModelPage(dynamic dy, out int totalCount, bool isPage = true)
        {
            int PageIndex = 1;
            int PageCount = 10;
            totalCount = 0;
            // The dynamic part is round-tripped through JSON to get a typed filter. The result can
            // be null, which is why every filter below checks ordermasterModel first.
            OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
            var orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
            var imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
            var payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
            int parsed = 0;
            // A missing or non-numeric value falls back to the default. For example, PageIndex "3"
            // and PageCount "20" give the third page of 20 rows, while "abc" gives page 1.
            PageIndex = int.TryParse((string)dy.PageIndex, out parsed) ? parsed : 1;
            PageCount = int.TryParse((string)dy.PageCount, out parsed) ? parsed : 10;
            // The left join matches a detail by orderno, sellorderno or masterid, so masters
            // without details still pass. The exception is an operid filter, which tests the
            // detail's operid and so drops them. The orderno filter takes one search term and
            // matches it against four master columns.
            var query = db.Queryable<OrdermasterModel>().LeftJoin<OrderdetailMdoel>((o, od) => od.orderno == o.orderno || od.orderno == o.sellorderno || od.masterid == o.id)
                .Where((o, od) => o.isdel != (int)IsDel.Delete)
                .WhereIF(ordermasterModel != null && ordermasterModel.id > 0, o => o.id == ordermasterModel.id)
                .WhereIF(ordermasterModel != null && ordermasterModel.operid != 0, (o, od) => od.operid == ordermasterModel.operid)
                .WhereIF(ordermasterModel != null && !string.IsNullOrWhiteSpace(ordermasterModel.orderno), (o, od) => o.orderno == ordermasterModel.orderno || o.sellorderno == ordermasterModel.orderno || o.watchescode == ordermasterModel.orderno || o.watchestype == ordermasterModel.orderno)
                .WhereIF(ordermasterModel != null && ordermasterModel.odertype !=  0 , (o, od) => o.odertype == ordermasterModel.odertype)
                .WhereIF(ordermasterModel != null && ordermasterModel.branchid != 0, (o, od) => o.branchid == ordermasterModel.branchid)
                ;
            List<OrdermasterModel> ordermasterModels = new List<OrdermasterModel>();
            if (!isPage)
            {
                // Selecting only the master and applying Distinct collapses the repeated master
                // rows that the join yields when several details match one master. The newest
                // updatetime comes first.
                ordermasterModels = query.OrderByDescending((o, od) => o.updatetime).Select((o, od) => o)
                 .Distinct().ToList();
            }
            else
            {
                ordermasterModels = query.OrderByDescending((o, od) => o.updatetime).Select((o, od) => o)
                    .Distinct().ToPageList(PageIndex, PageCount, ref totalCount);
            }
            // Details are loaded again, keyed only by masterid, with deleted rows excluded and the
            // same operid filter as the join query.
            var masterIds = ordermasterModels.Select(x => x.id).ToList();
            var detailList = db.Queryable<OrderdetailMdoel>().Where(p => masterIds.Contains(p.masterid) && p.isdel != (int)IsDel.Delete)
                .WhereIF(ordermasterModel != null && ordermasterModel.operid != 0, p => p.operid == ordermasterModel.operid)
                .ToList();
            var detailsIds = detailList.Select(x => x.id).ToList();
            // Grouping by masterid gives each master its own detail list for the projection.
            var orderDetails = detailList.GroupBy(p => p.masterid)
                        .ToDictionary(g => g.Key, g => g.ToList());
            // Image rows point at a detail's id through their masterid, so they are grouped by
            // detail id, not master id.
            var imgModelsDict = db.Queryable<ImgModel>().Where(p => detailsIds.Contains(p.masterid) && p.isdel != (int)IsDel.Delete).ToList()
                .GroupBy(p => p.masterid).ToDictionary(g => g.Key, g => g.ToList());
            // Payments follow the same rule as images: they are keyed by the detail id held in
            // their masterid.
            var payModelsDict = db.Queryable<PayModel>().Where(p => detailsIds.Contains(p.masterid) && p.isdel != (int)IsDel.Delete).ToList()
                .GroupBy(p => p.masterid).ToDictionary(g => g.Key, g => g.ToList());
            // The returned list keeps the master order and count from the paged query. Master
            // fields are copied both onto the API model and into a new nested OrdermasterModel.
            // When a master has no details, TryGetValue leaves details null and an empty list is
            // stored, but GetImgModels and GetPayModels receive that null.
            return ordermasterModels.Select(m => new OrderApiModel
            {
                id = m.id,
                parentorderno = m.parentorderno,
                orderno = m.orderno,
                sellorderno = m.sellorderno,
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
                fixamt = m.fixamt,
                isopen = m.isopen,
                isstore = m.isstore,
                goodtype = m.goodtype,
                num = m.num,
                material = m.material,
                weight = m.weight,
                color = m.color,
                norms = m.norms,
                source = m.source,
                discountrate = m.discountrate,
                ordermasterModel = new OrdermasterModel
                {
                    id = m.id,
                    parentorderno = m.parentorderno,
                    orderno = m.orderno,
                    sellorderno = m.sellorderno,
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
                    fixamt = m.fixamt,
                    isopen = m.isopen,
                    isstore = m.isstore,
                    goodtype = m.goodtype,
                    num = m.num,
                    material = m.material,
                    weight = m.weight,
                    color = m.color,
                    norms = m.norms,
                    source = m.source,
                    discountrate = m.discountrate,
                },
                orderdetailMdoels = orderDetails.TryGetValue(m.id, out var details) ? details : new List<OrderdetailMdoel>(),
                imgModels = GetImgModels(details, imgModelsDict),
                payModels= GetPayModels(details, payModelsDict)
            }).ToList();
        }
    }
}
