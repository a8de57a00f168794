/*
 * Returns one page of non-deleted orders matching the filters in a dynamic request, most recently
 * updated first, each with its non-deleted images attached. The request's filter object and paging
 * values are turned into typed values with defaults. A paged query also reports the total match
 * count through the out parameter. A single image query for all ids on the page is grouped by
 * master id, and each order picks up its images from that dictionary while being copied into the
 * API model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class NewOrderService : BaseBLL
    {
        public List<OrderApiModel> GetWatchsPage(dynamic dy, out int totalCount)
        {
            int pageIndex = 1;    // 默认第一页
            int pageSize = 10;    // 默认10行
            totalCount = 0;
            // Serializing the dynamic member and deserializing it gives a typed filter; a null
            // result becomes an empty model, so the filter checks below never dereference null.
            OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel)) ?? new OrdermasterModel();
            List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
            int parsed = 0;
            int index;
            int size;
            // Falls back to page 1 when PageIndex is missing or not numeric, e.g. "3" gives 3 and
            // "abc" gives 1; a parsed value is used as is.
            index = int.TryParse((string)dy.PageIndex, out parsed) ? parsed : pageIndex;
            // PageCount supplies the page size, defaulting to 10 the same way.
            size = int.TryParse((string)dy.PageCount, out parsed) ? parsed : pageSize;
            // A type of 0 counts as unspecified and becomes Pricing, so the type filter below
            // always applies and a request without a type lists Pricing orders.
            if (ordermasterModel.odertype == 0)
                ordermasterModel.odertype = (int)OperType.Pricing;
            // Blank filters are skipped; watchescode must match exactly, and orderno matches
            // either the order number or the sell order number. ToPageList sets totalCount to all
            // matching rows, not just this page.
            List<OrdermasterModel> list = db.Queryable<OrdermasterModel>()
                .Where(o => o.isdel != (int)IsDel.Delete) // 只查询未删除的
                    .WhereIF(ordermasterModel != null && !string.IsNullOrWhiteSpace(ordermasterModel.watchescode), o => o.watchescode == ordermasterModel.watchescode)
                    .WhereIF(ordermasterModel.odertype != 0, o => o.odertype == ordermasterModel.odertype)
                    .WhereIF(!string.IsNullOrWhiteSpace(ordermasterModel.orderno), o => o.orderno == ordermasterModel.orderno || o.sellorderno == ordermasterModel.orderno)
                .OrderByDescending(o => o.updatetime)
                .ToPageList(index, size, ref totalCount);
            // The ids of this page only, so images are fetched for at most one page of orders.
            var masterIds = list.Select(x => x.id).ToList();
            // One query for all images on the page, grouped in memory by master id, so each order
            // looks up its images instead of running a query of its own.
            var imgModelsDict = db.Queryable<ImgModel>()
                .Where(p => masterIds.Contains(p.masterid))
                   .Where(p => p.isdel != (int)IsDel.Delete)
                .ToList()
                .GroupBy(p => p.masterid)
                .ToDictionary(g => g.Key, g => g.ToList());
            // Keeps the updatetime order and copies each order's fields both onto the result and
            // into its nested ordermasterModel; orders without images get an empty list rather
            // than null.
            List<OrderApiModel> orderApiList = list.Select(m => new OrderApiModel()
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
                ordermasterModel = new OrdermasterModel()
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
                imgModels = imgModelsDict.TryGetValue(m.id, out var imgList) ? imgList : new List<ImgModel>()
            }).ToList();
            return orderApiList;
        }
    }
}
