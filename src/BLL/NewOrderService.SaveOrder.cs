/*
 * Saves a submitted work order. Each method converts the dynamic payload into NewOrderApiModel and
 * validates it, then picks an order number of the form yyMMdd plus a three-digit sequence. It then
 * writes watch master rows, detail rows, image rows and payment rows inside one transaction on the
 * shared db. SaveOrderNew and SaveOrderNewDou insert one detail row per watch, reusing the single
 * orderdetailMdoel object and overwriting its per-watch fields on each pass. SaveOrder inserts one
 * detail row for the whole order before the loop. Every path ends in return true after CommitTran,
 * or logs and returns false.
 */
using System;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    /// <summary>
    /// 发单
    /// </summary>
    public partial class NewOrderService : Base.BaseBLL
    {
        /// <summary>
        /// 保存工单
        /// </summary>
        /// <returns></returns>
        public bool SaveOrderNew(dynamic dy)
        {
            // Everything sits inside the try, so an exception at any stage, including conversion
            // or the number query, reaches the catch and yields false.
            try
            {
                //数据反序列化
                NewOrderApiModel model = SerializeHelper.JsonDeserialize<NewOrderApiModel>(SerializeHelper.JsonSerialize(dy));
                // The dynamic is serialized to JSON and read back as NewOrderApiModel above. An
                // empty watch list is rejected here, before any transaction opens.
                if (model.watchesList.Count < 1)
                {
                    Log.Error("手表信息不能为空");
                    return false;
                }
                // Only Recovery or Sale passes at order level, but the loop below overwrites
                // opertype from each watch anyway.
                if (model.orderdetailMdoel.opertype != (int)OperType.Recovery && model.orderdetailMdoel.opertype != (int)OperType.Sale)
                {
                    Log.Error("工单操作类型错误");
                    return false;
                }
                DateTime now = DateTime.Now;
                // The prefix is a plain string, so the Max below is a string maximum over order
                // numbers that start with it.
                var datePrefix = now.ToString("yyMMdd"); // 如 250929
                // 查询当天已存在的最大单号
                var maxOrderNo = db.Queryable<OrderdetailMdoel>()
                    .Where(o => o.orderno.StartsWith(datePrefix))
                    .Max(it => it.orderno);
                // The sequence stays 1 when no order today matches, or when the last three
                // characters are not numeric.
                int nextSeq = 1; // 默认从 1 开始

                // Worked example: if today's max is "250929007", the tail "007" parses to 7,
                // nextSeq becomes 8 and the number is "250929008".
                if (!string.IsNullOrWhiteSpace(maxOrderNo) && maxOrderNo.Length >= 3)
                {
                    var seqPart = maxOrderNo.Substring(maxOrderNo.Length - 3);
                    if (int.TryParse(seqPart, out var parsed))
                    {
                        nextSeq = parsed + 1;
                    }
                }
                // D3 pads to at least three digits, so 8 prints as "008". A value of 1000 or more
                // prints in full.
                string orderno = $"{DateTime.Now:yyMMdd}{nextSeq:D3}";

                // The transaction starts only after validation and number selection, so the max
                // query itself runs outside it.
                db.BeginTran();

                foreach (var item in model.watchesList)
                {
                    //如果是销售，则使用卖单编号
                    if (item.ordermasterModel.odertype == (int)OperType.Sale)
                    {
                        // A sale watch carries the number in sellorderno, and the shared detail's
                        // opertype then follows this watch.
                        item.ordermasterModel.sellorderno = orderno;
                        model.orderdetailMdoel.opertype = (int)OperType.Sale;
                    }
                    else {
                        // A non-sale watch carries the number in orderno, and the detail's
                        // opertype is set to Recovery.
                        item.ordermasterModel.orderno = orderno;
                        model.orderdetailMdoel.opertype = (int)OperType.Recovery;
                    }
                    
                    // This check runs after the number was assigned. A bad type rolls back
                    // everything already written for earlier watches.
                    if (item.ordermasterModel.odertype != (int)OperType.Recovery && item.ordermasterModel.odertype != (int)OperType.Sale)
                    {
                        Log.Error("手表操作类型错误");
                        db.RollbackTran();
                        return false;
                    }

                    // 非销售且预计进门店时，按销售预约处理
                    if (item.ordermasterModel.odertype != (int)OperType.Sale)
                    {
                        // A non-sale watch flagged isstore == 1 becomes StoreAppointment and also
                        // gets sellorderno. Its orderno was already set above, so it carries the
                        // number in both fields.
                        if (item.ordermasterModel.isstore == 1)
                        {
                            item.ordermasterModel.odertype = (int)OperType.StoreAppointment;
                            item.ordermasterModel.sellorderno = orderno;
                            model.orderdetailMdoel.opertype = (int)OperType.Sale;
                        }

                    }

                    // A nonzero id updates the existing master; orderno is ignored in the update,
                    // so the stored value is not overwritten. A zero id inserts a new master and
                    // takes its identity.
                    int masterid = item.ordermasterModel.id;
                    if (item.ordermasterModel.id!=0)
                    {
                        db.Updateable(item.ordermasterModel).IgnoreColumns("orderno", "updatetime", "createtime").ExecuteCommand();
                    }
                    else
                    {
                        masterid = db.Insertable(item.ordermasterModel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                    }

                    // The same detail object is refilled from the current watch on every pass, so
                    // each inserted detail row mirrors its own watch.
                    model.orderdetailMdoel.masterid = masterid;
                    model.orderdetailMdoel.orderno = orderno;
                    model.orderdetailMdoel.remark = item.ordermasterModel.remark;
                    model.orderdetailMdoel.shipper = item.ordermasterModel.shipper;
                    model.orderdetailMdoel.sendsheetno = item.ordermasterModel.sendsheetno;
                    model.orderdetailMdoel.tokeroperid = item.ordermasterModel.tokeroperid;
                    model.orderdetailMdoel.discountamt = item.ordermasterModel.discountamt;
                    model.orderdetailMdoel.visitoperid = item.ordermasterModel.visitoperid;
                    model.orderdetailMdoel.cooperateoperidList = item.ordermasterModel.cooperateoperidList;
                    model.orderdetailMdoel.ispartnership = item.ordermasterModel.ispartnership;

                    // This identity keys this watch's images and payments below.
                    int detailid = db.Insertable(model.orderdetailMdoel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();

                    // 图片，附件
                    item.ImgModels.ForEach(m => { m.masterid = detailid; });
                    // In this method images point at the detail row. The other two methods point
                    // them at the master row instead.
                    db.Insertable(item.ImgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                    // 主表收款信息
                    item.PayModels.ForEach(m =>
                    {
                        // Payment rows point at this watch's detail row.
                        m.masterid = detailid;
                        // For Sale or StoreAppointment, PayType11 maps to PayType13 and PayType12
                        // to PayType14; any other paytype is unchanged.
                        if (item.ordermasterModel.odertype == (int)OperType.Sale || item.ordermasterModel.odertype == (int)OperType.StoreAppointment)
                        {
                            m.paytype = m.paytype == (int)PayType1.PayType11 ? (int)PayType2.PayType13 :
                                m.paytype == (int)PayType1.PayType12 ? (int)PayType2.PayType14 : m.paytype;
                        }

                        // Branch fallback order: the payment's own branchid, then the watch's
                        // branchid, then the branchId of the user whose id equals the watch's
                        // operid.
                        if (m.branchid == 0)
                        {
                            if (item.ordermasterModel.branchid == 0)
                            {
                                // 分公司从用户中获取
                                var branchid = db.Queryable<UserModel>().Where(o => o.id == item.ordermasterModel.operid).Select(o => o.branchId).First();
                                m.branchid = branchid;
                            }
                            else
                                m.branchid = item.ordermasterModel.branchid;
                        }
                    });
                    db.Insertable(item.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                    // 汇总收款信息（只保存一次，挂在第一块手表的明细上）
                    if (item != model.watchesList[0]) continue;
                    // The check above compares by reference, so only the first list element gets
                    // here. The paytype mapping uses that first watch's type after any
                    // StoreAppointment change.
                    model.PayModels.ForEach(m =>
                    {
                        m.masterid = detailid;
                        if (item.ordermasterModel.odertype == (int)OperType.Sale || item.ordermasterModel.odertype == (int)OperType.StoreAppointment)
                        {
                            m.paytype = m.paytype == (int)PayType1.PayType11 ? (int)PayType2.PayType13 :
                                m.paytype == (int)PayType1.PayType12 ? (int)PayType2.PayType14 : m.paytype;
                        }

                        if (m.branchid == 0)
                        {
                            if (item.ordermasterModel.branchid == 0)
                            {
                                // 分公司从用户中获取
                                var branchid = db.Queryable<UserModel>().Where(o => o.id == item.ordermasterModel.operid).Select(o => o.branchId).First();
                                m.branchid = branchid;
                            }
                            else
                                m.branchid = item.ordermasterModel.branchid;
                        }
                    });
                    db.Insertable(model.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                }
                // Commit runs only after every watch has been written, so the order is saved as a
                // whole or not at all.
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception rolls back every row written in this call.
                db.RollbackTran();
                Log.Error("工单提交异常", ex);
                return false;
            }
        }

        /// <summary>
        /// 保存工单（支持历史数据的订单号）
        /// 做例外处理
        /// </summary>
        /// <returns></returns>
        public bool SaveOrderNewDou(dynamic dy, out string message)
        {
            // Validation failures set message. The catch does not set it, so an exception returns
            // false with message still empty.
            message = "";
            try
            {
                //数据反序列化
                NewOrderApiModel model = SerializeHelper.JsonDeserialize<NewOrderApiModel>(SerializeHelper.JsonSerialize(dy));
                if (model.watchesList.Count < 1)
                {
                    Log.Error("手表信息不能为空");
                    message = "手表信息不能为空";
                    return false;
                }

                // Unlike SaveOrderNew, the submitter id is required here.
                if (model.orderdetailMdoel.operid <= 0)
                {
                    Log.Error("提交人（报单业务员）不能为空");
                    message = "提交人（报单业务员）不能为空";
                    return false;
                }

                // Any positive operation type is accepted; there is no Sale or Recovery check.
                if (model.orderdetailMdoel.opertype <= 0)
                {
                    Log.Error("工单操作类型错误");
                    message = "工单操作类型错误";
                    return false;
                }
                //不传入工单号时，则按照以前的逻辑查询单号
                var orderno = model.orderdetailMdoel.orderno;
                // A caller-supplied order number is used unchanged. Only a blank one triggers the
                // same daily-sequence generation as SaveOrderNew.
                if (string.IsNullOrWhiteSpace(orderno))
                {
                    DateTime now = DateTime.Now;
                    var datePrefix = now.ToString("yyMMdd"); // 如 250929
                    // 查询当天已存在的最大单号
                    var maxOrderNo = db.Queryable<OrderdetailMdoel>()
                        .Where(o => o.orderno.StartsWith(datePrefix))
                        .Max(it => it.orderno);
                    int nextSeq = 1; // 默认从 1 开始

                    if (!string.IsNullOrWhiteSpace(maxOrderNo) && maxOrderNo.Length >= 3)
                    {
                        var seqPart = maxOrderNo.Substring(maxOrderNo.Length - 3);
                        if (int.TryParse(seqPart, out var parsed))
                        {
                            nextSeq = parsed + 1;
                        }
                    }
                    // Worked example: a max of "250929041" yields "250929042".
                    orderno = $"{DateTime.Now:yyMMdd}{nextSeq:D3}";
                }

                    // The transaction opens only after the order number is known.
                    db.BeginTran();
                    foreach (var item in model.watchesList)
                    {

                        // A watch type only needs to be positive. No number is written to the
                        // master, and there is no store conversion or paytype mapping.
                        if (item.ordermasterModel.odertype <= 0)
                        {
                            Log.Error("手表操作类型错误");
                            message = "手表操作类型错误";
                            db.RollbackTran();
                            return false;
                        }

                        // Masters are always inserted here, whatever their id, and the new
                        // identity is kept as wid.
                        int wid = db.Insertable(item.ordermasterModel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();

                        // The shared detail object is refilled per watch, as in SaveOrderNew, and
                        // takes the chosen or generated number.
                        model.orderdetailMdoel.masterid = wid;
                        model.orderdetailMdoel.orderno = orderno;
                        model.orderdetailMdoel.remark = item.ordermasterModel.remark;
                        model.orderdetailMdoel.shipper = item.ordermasterModel.shipper;
                        model.orderdetailMdoel.sendsheetno = item.ordermasterModel.sendsheetno;
                        model.orderdetailMdoel.tokeroperid = item.ordermasterModel.tokeroperid;
                        model.orderdetailMdoel.discountamt = item.ordermasterModel.discountamt;
                        model.orderdetailMdoel.visitoperid = item.ordermasterModel.visitoperid;
                        model.orderdetailMdoel.cooperateoperidList = item.ordermasterModel.cooperateoperidList;
                        model.orderdetailMdoel.ispartnership = item.ordermasterModel.ispartnership;

                        int detailid = db.Insertable(model.orderdetailMdoel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();

                        // 图片，附件
                        item.ImgModels.ForEach(m => { m.masterid = wid; });
                        // Images are keyed to the master id wid, while payments below are keyed to
                        // the detail id.
                        db.Insertable(item.ImgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                        // 主表收款信息
                        item.PayModels.ForEach(m =>
                        {
                            // Branch fallback matches SaveOrderNew: the payment's own branch, then
                            // the watch's branch, then the operator user's branchId.
                            m.masterid = detailid;
                            if (m.branchid == 0)
                            {
                                if (item.ordermasterModel.branchid == 0)
                                {
                                    // 分公司从用户中获取
                                    var branchid = db.Queryable<UserModel>().Where(o => o.id == item.ordermasterModel.operid).Select(o => o.branchId).First();
                                    m.branchid = branchid;
                                }
                                else
                                    m.branchid = item.ordermasterModel.branchid;
                            }

                        });
                        db.Insertable(item.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                        // 汇总收款信息（只保存一次，挂在第一块手表的明细上）
                        if (item != model.watchesList[0]) continue;
                        // Order-level payments hang on the first watch's detail row, with their
                        // paytype left as submitted.
                        model.PayModels.ForEach(m =>
                        {
                            m.masterid = detailid;

                            if (m.branchid == 0)
                            {
                                if (item.ordermasterModel.branchid == 0)
                                {
                                    // 分公司从用户中获取
                                    var branchid = db.Queryable<UserModel>().Where(o => o.id == item.ordermasterModel.operid).Select(o => o.branchId).First();
                                    m.branchid = branchid;
                                }
                                else
                                    m.branchid = item.ordermasterModel.branchid;
                            }

                        });
                        db.Insertable(model.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    }

                    // Commit follows the last watch; a watch-type failure earlier has already
                    // rolled back and returned.
                    db.CommitTran();
                    return true;
                
            }
            catch (Exception ex)
            {
                // Rolls back partial writes; control then falls through to return false.
                db.RollbackTran();
                Log.Error("工单提交异常", ex);
            }
            return false;
        }

        /// <summary>
        /// 保存工单
        /// </summary>
        /// <returns></returns>
        public bool SaveOrder(dynamic dy)
        {
            // Same validation as SaveOrderNew; the structure after it differs.
            try
            {
                //数据反序列化
                NewOrderApiModel model = SerializeHelper.JsonDeserialize<NewOrderApiModel>(SerializeHelper.JsonSerialize(dy));
                if (model.watchesList.Count < 1)
                {
                    Log.Error("手表信息不能为空");
                    return false;
                }
                if (model.orderdetailMdoel.opertype != (int)OperType.Recovery && model.orderdetailMdoel.opertype != (int)OperType.Sale)
                {
                    Log.Error("工单操作类型错误");
                    return false;
                }
                // The sequence comes from master orderno values, not the detail table. int.Parse
                // throws on a non-numeric tail, which lands in the catch. Example: a max of
                // "250929012" yields "013".
                var seq = db.Queryable<OrdermasterModel>().Where(o => o.orderno.StartsWith(DateTime.Now.ToString("yyMMdd"))).
                        Max(it => it.orderno);
                if (!string.IsNullOrWhiteSpace(seq))
                    seq = (int.Parse(seq.Substring(seq.Length - 3)) + 1).ToString("D3");
                else
                    seq = "001";
                var orderno = DateTime.Now.ToString("yyMMdd") + seq;
                // A blank max gives "001" as the default sequence.
                db.BeginTran();

                // A single detail row is inserted before the loop, so its opertype is the
                // validated request value.
                model.orderdetailMdoel.orderno = orderno;
                var detailid = db.Insertable(model.orderdetailMdoel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();

                foreach (var item in model.watchesList)
                {
                    // A wrong watch type rolls back the detail row and any earlier watches.
                    if (item.ordermasterModel.odertype != (int)OperType.Recovery && item.ordermasterModel.odertype != (int)OperType.Sale)
                    {
                        Log.Error("手表操作类型错误");
                        db.RollbackTran();
                        return false;
                    }
                    // A sale watch carries the number in sellorderno, and any other watch in
                    // orderno.
                    if (item.ordermasterModel.odertype == (int)OperType.Sale)
                    {
                        item.ordermasterModel.sellorderno = orderno;
                    }
                    else
                    {
                        item.ordermasterModel.orderno = orderno;
                    }

                    // isstore == 1 turns the watch into Pricing whether it was a sale or a
                    // recovery. This runs after the number was assigned.
                    if (item.ordermasterModel.isstore == 1)
                    {
                        item.ordermasterModel.odertype = (int)OperType.Pricing;
                    }

                    int wid = item.ordermasterModel.id;
                    // Unlike SaveOrderNew, this update does not ignore orderno, so the newly
                    // assigned number is written over the stored one.
                    if (item.ordermasterModel.id != 0)
                    {
                        db.Updateable(item.ordermasterModel).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    }
                    else
                    {
                        wid = db.Insertable(item.ordermasterModel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                    }
                    // Images and watch payments here point at the master id, not a detail row.
                    item.ImgModels.ForEach(m => { m.masterid = wid; });
                    db.Insertable(item.ImgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                    item.PayModels.ForEach(m => { m.masterid = wid; });
                    db.Insertable(item.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                }

                // Order-level payments all point at the single detail row inserted before the
                // loop.
                model.PayModels.ForEach(m => { m.masterid = detailid; });
                db.Insertable(model.PayModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                // Any exception undoes the detail, master and payment rows before returning false.
                db.RollbackTran();
                Log.Error("工单提交异常", ex);
            }
            return false;
        }

    }
}
