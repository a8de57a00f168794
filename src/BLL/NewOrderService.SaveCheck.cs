/*
 * Saves a check in one database transaction. Three members of the dynamic payload become typed
 * models. The master row's odertype is updated, and a detail row with opertype 8 is inserted. The
 * images are tied to the master id with imgtype 8 and inserted. On any failure the transaction is
 * rolled back, the error is logged and false is returned.
 */
using System;
using System.Collections.Generic;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class NewOrderService : BaseBLL
    {
        public bool SaveCheck(dynamic dy)
        {
            try
            {
                // The payload is serialized to JSON and read back as a typed model, so its
                // property names must match the model's.
                OrdermasterModel orderMaster = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                OrderdetailMdoel orderDetail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));

                db.BeginTran();
                // Only odertype is written, so the other columns of the master row keep their
                // stored values.
                db.Updateable<OrdermasterModel>(orderMaster).UpdateColumns(it => new { it.odertype }).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                orderDetail.opertype = 8;
                db.Insertable<OrderdetailMdoel>(orderDetail).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                imgModels.ForEach(m =>
                {
                    // The master row is updated, not inserted, so its id has to arrive in the
                    // payload.
                    m.masterid = orderMaster.id;
                    m.imgtype = 8;
                });
                db.Insertable<ImgModel>(imgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("盘点手表异常", ex);
            }
            return false;
        }
    }
}
