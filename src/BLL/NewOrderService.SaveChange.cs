/*
 * Saves a change to an order from a dynamic payload by turning each part into a typed model and
 * writing them inside one database transaction. The detail's opertype chooses what happens: most
 * values are copied to the master's odertype, while 12 leaves the master row alone. If the new
 * odertype equals OperType.Pricing, each user whose role power has "2305;" gets a message.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class NewOrderService : pelnoLio.BLL.Base.BaseBLL
    {
        /// <summary>
        /// Returns true once everything is written. Returns false for a rejected opertype or any
        /// exception.
        /// </summary>
        public bool SaveChange(dynamic dy)
        {
            try
            {
                // 保存本单入Master
                // 保存本单入Detail
                // 保存本单入Img
                OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                var orderdetail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                var payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
                // Any opertype outside this set is rejected before a transaction opens.
                if (!new List<int> { 2, 3, 4, 6, 9, 12 }.Contains(orderdetail.opertype)) return false;// 2 b2b订单 3 异常订单  4 保存订单  6补价定价  完成定价 10补价申请(废弃) 11补价通过(废弃) 12补价提交
                // For example, opertype 6 sets odertype 6. Only 12 leaves odertype as received.
                if (orderdetail.opertype == 2) ordermasterModel.odertype = 2;//b2b订单
                else if (orderdetail.opertype == 3) ordermasterModel.odertype = 3;//异常订单  未定价
                else if (orderdetail.opertype == 4) ordermasterModel.odertype = 4;//保存订单  未定价
                else if (orderdetail.opertype == 6) ordermasterModel.odertype = 6;//补价定价  完成定价
                else if (orderdetail.opertype == 9) ordermasterModel.odertype = 9;//补价通过
                else if (orderdetail.opertype != 12) return false;
                db.BeginTran();
                if (orderdetail.opertype != 12)// 12的时候为补价信息
                {
                    // Only odertype is written to the master row.
                    db.Updateable(ordermasterModel).UpdateColumns(it => new
                    {
                        it.odertype
                    }).IgnoreColumns("updatetime", "createtime"/*修改忽略字段*/).ExecuteCommand();
                    // Links the new detail and images to the master. For opertype 12 their
                    // masterid values stay as sent.
                    orderdetail.masterid = ordermasterModel.id;
                    imgModels.ForEach(m => { m.masterid = ordermasterModel.id; });
                }
                // Detail, images and payments are all inserted as new rows.
                db.Insertable(orderdetail).IgnoreColumns("updatetime", "createtime"/*修改忽略字段*/).ExecuteCommand();
                db.Insertable(imgModels).IgnoreColumns("updatetime", "createtime"/*修改忽略字段*/).ExecuteCommand();
                db.Insertable(payModels).IgnoreColumns("updatetime", "createtime"/*修改忽略字段*/).ExecuteCommand();
                db.CommitTran();

                //通知给定价员
                if (ordermasterModel.odertype == (int)OperType.Pricing)
                {
                    // Picks users whose role's rolepower contains the "2305;" substring.
                    var query = db.Queryable<UserModel>().LeftJoin<RoleModel>((u, r) => r.id == u.roleid).Where((u, r) => r.rolepower.Contains("2305;")).ToList();
                    foreach (var item in query)
                    {
                        // other1 carries the order number so the message points to this order.
                        var msg = new MessageModel() { msg_text = "您有一条新定价消息，点击定价！", other1 = ordermasterModel.orderno, operid = item.id, isread = 0 };
                        db.Insertable(msg).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    }
                }
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("操作异常", ex);
            }
            // Reached only after an exception has been logged.
            return false;
        }
    }
}
