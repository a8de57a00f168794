/*
 * Records refund decisions and soft-deletes orders through the shared db connection. Each method
 * rebuilds typed models from a dynamic payload by a JSON round trip and writes them inside one
 * transaction. Any failure rolls back, is logged, and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;
using pelnoLio.ViewModels.OrderDetail;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        /// <summary>
        /// Writes one refund operation record, plus its payment and image rows, against an existing
        /// order.
        /// </summary>
        public bool SaverRefund(dynamic dy)
        {
            try
            {
                OrdermasterModel master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                var detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<PayModel> pays = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
                List<ImgModel> imgs = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                // The transaction opens before validation, so the rejection path below must roll
                // it back itself.
                db.BeginTran();
                detail.masterid = master.id;
                // Only the two refund operation types are accepted; anything else writes nothing
                // and returns false.
                if (detail.opertype != (int)radtionSet.操作类型.拒绝退款 && detail.opertype != (int)radtionSet.操作类型.退款)
                {
                    db.RollbackTran();
                    return false;
                }
                // The order's odertype is updated only when a refund is refused; an accepted
                // refund leaves the order row unchanged.
                if (detail.opertype == (int)radtionSet.操作类型.拒绝退款)
                {
                    db.Updateable(master)
                              .UpdateColumns(it => new { it.odertype })
                              .IgnoreColumns(new string[] { "updatetime", "createtime" })
                              .ExecuteCommand();
                }
                // The detail row must be inserted first, because its new identity becomes the
                // masterid of every payment and image row.
                var detailid = db.Insertable(detail)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteReturnIdentity();
                // A missing PayModels or ImgModels list throws here; the catch below rolls back
                // and the method returns false.
                pays.ForEach(m => m.masterid = detailid);
                imgs.ForEach(m => m.masterid = detailid);
                db.Insertable(pays)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.Insertable(imgs)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();

                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("退款异常", ex);
            }
            return false;
        }

        /// <summary>
        /// 删除工单（标记删除）
        /// </summary>
        /// <param name="dy">包含工单主表数据的对象</param>
        /// <returns>是否删除成功</returns>
        public bool DelOrder(dynamic dy)
        {
            try
            {
                OrdermasterModel order = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                // Proceeds only when the caller already set isdel to the delete value, so this
                // call can only mark orders deleted, never restore them.
                if (order == null || order.isdel != (int)IsDel.Delete)
                {
                    Log.Error("删除工单操作类型错误", null);
                    return false;
                }
                try
                {
                    db.BeginTran();
                    // The condition repeats the check above, so the update always writes just the
                    // isdel column.
                    db.Updateable(order)
                    .UpdateColumnsIF(order != null && order.isdel == (int)IsDel.Delete, g => g.isdel)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    db.RollbackTran();
                    // Rethrown after rollback so the outer catch logs it and returns false.
                    throw ex;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("删除工单操作异常", ex);
            }
            return false;
        }
    }
}
