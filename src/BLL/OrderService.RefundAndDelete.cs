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
        public bool SaverRefund(dynamic dy)
        {
            try
            {
                OrdermasterModel master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                var d = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<PayModel> i = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
                List<ImgModel> g = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                db.BeginTran();
                d.masterid = master.id;
                if (d.opertype != (int)radtionSet.操作类型.拒绝退款 && d.opertype != (int)radtionSet.操作类型.退款)
                {
                    db.RollbackTran();
                    return false;
                }
                if (d.opertype == (int)radtionSet.操作类型.拒绝退款)
                {
                    db.Updateable(master)
                              .UpdateColumns(it => new { it.odertype })
                              .IgnoreColumns(new string[] { "updatetime", "createtime" })
                              .ExecuteCommand();
                }
                var did = db.Insertable(d)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteReturnIdentity();
                i.ForEach(m => m.masterid = did);
                g.ForEach(m => m.masterid = did);
                db.Insertable(i)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.Insertable(g)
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
                if (order == null || order.isdel != (int)IsDel.Delete)
                {
                    Log.Error("删除工单操作类型错误", null);
                    return false;
                }
                try
                {
                    db.BeginTran();
                    db.Updateable(order)
                    .UpdateColumnsIF(order != null && order.isdel == (int)IsDel.Delete, g => g.isdel)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    db.RollbackTran();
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
