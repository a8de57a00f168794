/*
 * Saves a sell order that arrives as a dynamic payload. Each part is round-tripped through JSON
 * into a typed model. Then, inside one transaction, each goods item gets one master row, one
 * detail row and fresh copies of the shared image and payment rows. The order number comes from
 * the payload or is generated as today's yyMMdd plus a three-digit counter. The method returns
 * true after commit, and false when there are no goods items or when any step throws.
 */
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
        public bool SaveSell(dynamic dy)
        {
            try
            {
                // Serializing and deserializing turns each dynamic member into its typed model,
                // and the master falls back to a new instance when deserialization yields null.
                var master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel)) ?? new OrdermasterModel();
                var detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                var goods = SerializeHelper.JsonDeserialize<List<GoodsModel>>(SerializeHelper.JsonSerialize(dy.GoodsModels));
                List<ImgModel> imgs = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> pays = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                if (goods.Count > 0)
                {
                    //加载商品循环保存一明细一商品一图片，主表只保存一份
                    string orderno = "";
                    // A supplied sellorderno takes precedence over orderno, and no number is
                    // generated in that case.
                    if (master != null &&
                        (!string.IsNullOrWhiteSpace(master.sellorderno) ||
                        !string.IsNullOrWhiteSpace(master.orderno)))
                    {
                        //订单号不为空，则取值
                        orderno = string.IsNullOrWhiteSpace(master.sellorderno) ? master.orderno : master.sellorderno;
                    }
                    else
                    {
                        //获取单号
                        var maxno = this.db.Queryable<OrderdetailMdoel>().Where(o => o.orderno.StartsWith(DateTime.Now.ToString("yyMMdd"))).Max(it => it.orderno);
                        int addnum = 1;
                        // The counter continues from today's largest order number, for example
                        // "250101007" ends in "007", giving 8 and "250101008". If no number exists
                        // today or the suffix is not numeric, the counter starts at 1.
                        if (!string.IsNullOrWhiteSpace(maxno) && maxno.Length >= 3)
                        {
                            int lastnum = 0;
                            if (int.TryParse(maxno.Substring(maxno.Length - 3), out lastnum))
                            {
                                addnum = lastnum + 1;

                            }
                        }
                        // D3 pads the counter to three digits, and a counter above 999 produces a
                        // longer number.
                        orderno = string.Format("{0:yyMMdd}{1:D3}", DateTime.Now, addnum);
                    }
                    //循环保存，一次一条
                    int index = 0;
                    db.BeginTran();
                    foreach (var goodsItem in goods)
                    {
                        master.sellorderno = orderno;
                        // Appending the loop index keeps codes distinct within the order, for
                        // example "2501010080" and "2501010081".
                        master.watchescode = orderno + index.ToString();
                        master.watchesbrand = goodsItem.goodsname;
                        master.watchestype = goodsItem.goodsunit;    //暂时用于存商品的成色
                        master.odertype = 10;      //二当家模式
                        master.fixamt = goodsItem.goodsprc; //二当家模式下的商品单价为回收单价
                        master.orderamt = goodsItem.goodsprc;
                        master.sellamt = goodsItem.goodamt;
                        detail.orderno = orderno;
                        detail.opertype = 15;    //出售创建时出售
                        //保存主从
                        int masterid = db.Insertable(master).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                        detail.masterid = masterid;
                        //从单
                        int detailid = db.Insertable(detail).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                        // Image and payment rows are re-pointed at each new detail id, so every
                        // goods item inserts its own copy of them.
                        imgs.ForEach(m => m.masterid = detailid);
                        pays.ForEach(m => m.masterid = detailid);
                        //保存照片
                        db.Insertable(imgs).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                        db.Insertable(pays).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                        index++;
                    }
                    db.CommitTran();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Rolls back the rows already inserted for earlier goods items.
                db.RollbackTran();
                Log.Error("出售手表异常", ex);
                return false;
            }
        }
    }
}
