/*
 * Searches watch orders and returns each matching order together with its detail rows, images and
 * payments. Optional filters come from the payload's OrdermasterModel and are combined into one
 * SqlSugar condition on the master table. The ids of the masters it finds select their non-deleted
 * details, and the detail ids then select the images and payments. Details, images and payments
 * are grouped into dictionaries, and one OrderApiModel is built per master, newest update first.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        public List<OrderApiModel> GetOrderModel(dynamic dy)
        {
            // Serialising the dynamic value to JSON and reading it back turns the loosely typed
            // payload into a typed filter model.
            OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
            var orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
            var imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
            var payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

            // Each And below adds one condition to this builder. Filters whose value is empty or
            // zero are skipped, so they do not narrow the query.
            var expression = Expressionable.Create<OrdermasterModel>();
            if (ordermasterModel != null)
            {
                if (!string.IsNullOrWhiteSpace(ordermasterModel.orderno))
                {
                    // The single search term is matched exactly against either the order number or
                    // the watch code, so either kind of identifier finds the order.
                    expression.And(it => it.orderno == ordermasterModel.orderno || it.watchescode == ordermasterModel.orderno);
                }

                // A type of 0 means no type filter.
                if (ordermasterModel.odertype != 0)
                {
                    expression.And(it => it.odertype == ordermasterModel.odertype);
                }
                if (!string.IsNullOrWhiteSpace(ordermasterModel.watchesbrand))
                {
                    // Brand is a substring match: the term "Om" matches "Omega".
                    expression.And(it => it.watchesbrand.Contains(ordermasterModel.watchesbrand));
                }
                if (ordermasterModel.watchesyear != null)
                {
                    // Only the year part is compared. A filter date of 2015-06-01 matches any
                    // stored watchesyear that falls in 2015.
                    expression.And(it => it.watchesyear.Value.Year == ordermasterModel.watchesyear.Value.Year);
                }

            }

            // The newest updatetime comes first. The final Select keeps this order in the returned
            // list.
            var ordermasterModels = this.db.Queryable<OrdermasterModel>().Where(expression.ToExpression()).OrderByDescending(o => o.updatetime).ToList();
            var masterIds = ordermasterModels.Select(x => x.id).ToList();
            // Details are limited to the masters just loaded, and soft-deleted rows are excluded.
            // The operator filter applies only when operid is non-zero, and only to details, so a
            // master whose details all fail it is still returned with no details.
            var detailList = this.db.Queryable<OrderdetailMdoel>().Where(p =>  masterIds.Contains(p.masterid)  && p.isdel != (int)IsDel.Delete).WhereIF(ordermasterModel != null && ordermasterModel.operid != 0, p => p.operid == ordermasterModel.operid).ToList();

            var detailsIds = detailList.Select(x => x.id ).ToList();
            // An image's masterid holds the id of a detail row, not of an order master.
            var imgList = this.db.Queryable<ImgModel>().Where(p => detailsIds.Contains(p.masterid) && p.isdel != (int)IsDel.Delete ).ToList();


            // Grouping by masterid gives one key per master, so ToDictionary cannot meet a
            // duplicate key.
            var orderDetails = detailList
            .GroupBy(p => p.masterid)
            .ToDictionary(
                g => g.Key,
                g => g.ToList()
            );

            var imgModelsDict = imgList
                .GroupBy(p =>p.masterid)
                .ToDictionary(g => g.Key, g => g.ToList());
            // Payments, like images, are linked to detail ids and exclude soft-deleted rows.
            var payList = this.db.Queryable<PayModel>().Where(p => detailsIds.Contains(p.masterid) && p.isdel != (int)IsDel.Delete).ToList();



            // 将 payList 按 masterid 分组，并转换为字典
            var payModelsDict = payList
                .GroupBy(p => p.masterid)
                .ToDictionary
                (g => g.Key,
                 g => g.ToList()
              );



            // Each master's fields are copied twice, once flat onto the API model and once into a
            // nested OrdermasterModel. When TryGetValue finds no entry, details is null:
            // orderdetailMdoels falls back to an empty list, but GetImgModels and GetPayModels are
            // passed that null.
            var orderApiModels = ordermasterModels.Select(m => new OrderApiModel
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
                ordermasterModel =new OrdermasterModel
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
                    discountrate = m.discountrate
                },
                orderdetailMdoels = orderDetails.TryGetValue(m.id, out var details) ? details : new List<OrderdetailMdoel>(),
                imgModels = GetImgModels(details,imgModelsDict)
                ,
                payModels = GetPayModels(details,payModelsDict)
            }).ToList();

            // If no master matches the filters, the list is empty.
            return orderApiModels;
        }
    }
}
