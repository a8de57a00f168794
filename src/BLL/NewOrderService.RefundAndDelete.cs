/*
 * Records refund decisions and soft-deletes work orders, each inside a transaction on the shared
 * db client. SaverRefund turns the dynamic payload into typed models, checks the operation type,
 * resets the master's order type on a refusal, inserts the detail row, then ties its images and
 * payments to the new detail id. DelOrder accepts only a detail already flagged as deleted and
 * writes just its isdel column. Both log failures and return false.
 */
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;
using pelnoLio.ViewModels.OrderDetail;

namespace pelnoLio.BLL
{
    public partial class NewOrderService : BaseBLL
    {

        /// <summary>
        /// 退款/拒绝退款
        /// </summary>
        /// <returns></returns>
        public bool SaverRefund(dynamic dy)
        {
            try
            {
                // Serializing each dynamic member to JSON and reading it back converts it into the
                // typed model the inserts need.
                OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));
                db.BeginTran();
                orderdetailMdoel.masterid = ordermasterModel.id;

                
                // Any other opertype rolls back the just-opened transaction and returns false, so
                // nothing is written.
                if (orderdetailMdoel.opertype != (int)radtionSet.操作类型.拒绝退款
                    && orderdetailMdoel.opertype != (int)radtionSet.操作类型.退款
                    )
                {
                    db.RollbackTran();
                    return false;
                }

                if (orderdetailMdoel.opertype == (int)radtionSet.操作类型.拒绝退款
                    ) //拒绝退款
                {
                    // On a refusal the master goes back to Recovery, and only the odertype column
                    // is written.
                    ordermasterModel.odertype = (int)OperType.Recovery;
                    db.Updateable<OrdermasterModel>(ordermasterModel)
                        .UpdateColumns(it => new { it.odertype })
                        .IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                }

                // The returned identity becomes masterid for every image and payment row, so the
                // detail must be inserted before them.
                int detailid = db.Insertable(orderdetailMdoel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                imgModels.ForEach(m => m.masterid = detailid);
                payModels.ForEach(m => m.masterid = detailid);
                db.Insertable(imgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.Insertable(payModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();

                db.CommitTran();
                return true;

            }
            catch (Exception ep)
            {
                // Rolling back discards any master update or inserts already made in this
                // transaction.
                db.RollbackTran();
                Log.Error("退款异常", ep);
            }
            return false;
        }


        public bool DelOrder(dynamic dy) {
            try
            {

                OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                // Only a detail whose isdel is already Delete is accepted; anything else is logged
                // and rejected.
                if (orderdetailMdoel == null || orderdetailMdoel.isdel != (int)IsDel.Delete)
                {
                    Log.Error("删除工单操作类型错误", null);
                    return false;
                }
                try
                {
                    // The UpdateColumnsIF condition repeats the check above, so here it is true
                    // and only isdel is updated.
                    db.BeginTran();
                    // 修改工单状态
                    db.Updateable(orderdetailMdoel).UpdateColumnsIF(orderdetailMdoel != null && orderdetailMdoel.isdel == (int)IsDel.Delete, it => it.isdel).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    db.CommitTran();
                }
                catch (Exception ep)
                {
                    db.RollbackTran();
                    // The rethrown exception reaches the outer catch, which logs it and returns
                    // false.
                    throw ep;
                }
                return true;
            }
            catch (Exception ep)
            {
                Log.Error("删除工单操作异常", ep);
            }
            return false;
        }
    }
}
