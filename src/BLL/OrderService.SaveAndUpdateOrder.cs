/*
 * Saves and updates orders. SaveOrder hands the whole payload to NewOrderService. UpdateOrder and
 * UpdateOrderImg turn each member of a dynamic payload into a typed model by serializing it to
 * JSON and deserializing it, then write everything in one transaction on the shared db connection.
 * Any exception rolls back, is logged and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.BLL.Base;
using System.Data;
using SqlSugar;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {

        public bool SaveOrder(dynamic dy)
        {



            try
            {
                // The using block disposes NewOrderService after SaveOrderNew returns or throws.
                using (NewOrderService newOrderService = new NewOrderService())
                {
                    return newOrderService.SaveOrderNew(dy);
                }
                
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("新增工单回收手表异常", ex);

            }
            return false;
        }


        //修改工单和订单

        public bool UpdateOrder(dynamic dy)
        {
            try
            {
                OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));

                OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));

                List<ImgModel> imglist = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));

                List<PayModel> paylist = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));


                db.BeginTran();
                // Timestamp columns are left out, so stored create and update times are kept; the
                // detail update also keeps its stored orderno.
                db.Updateable(ordermasterModel).IgnoreColumns(o => new { o.updatetime,o.createtime }).ExecuteCommand();
                db.Updateable(orderdetailMdoel).IgnoreColumns(o => new { o.orderno, o.updatetime, o.createtime }).ExecuteCommand();

                // Storageable splits imglist into rows to insert and rows to update. Both sets
                // then run with timestamps excluded.
                var imgStorage = db.Storageable(imglist).ToStorage();
                imgStorage.AsInsertable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();
                imgStorage.AsUpdateable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();

                // Each payment is linked to the detail's id. A branchid of 0 is taken from the
                // master; if the master's is also 0, it is looked up from the user matching
                // operid. Example: payment 0, master 0, operid 7 gives user 7's branchId.
                paylist.ForEach(m=> {
                    m.masterid = orderdetailMdoel.id;
                    if (m.branchid == 0)
                    {
                        if (ordermasterModel.branchid == 0)
                        {
                            int branchid = db.Queryable<UserModel>().Where(o => o.id == ordermasterModel.operid).Select(o => o.branchId).First();
                            m.branchid = branchid;
                        }
                        else
                        {
                            m.branchid = ordermasterModel.branchid;
                        }

                    }
                   
                     });
                var payStorage = db.Storageable(paylist).ToStorage();
                payStorage.AsInsertable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();
                payStorage.AsUpdateable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();

                // Commit happens only after every write succeeds, so a failure in any step undoes
                // all of them.
                db.CommitTran();
                return true;
                }
                catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("修改手表异常", ex);

            }
            return false;
        }

        public bool UpdateOrderImg(dynamic dy)
        {
            try
            {

                // Only images are written here, using the same insert/update split as UpdateOrder.
                List<ImgModel> imglist = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));

                db.BeginTran();

                var imgStorage = db.Storageable(imglist).ToStorage();
                imgStorage.AsInsertable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();
                imgStorage.AsUpdateable.IgnoreColumns(o => new { o.updatetime, o.createtime }).ExecuteCommand();

                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("修改图片异常", ex);

            }
            return false;
        }
    }
}
