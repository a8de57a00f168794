/*
 * Saves an edited order in one database transaction. A dynamic payload is turned into a master
 * record and lists of details, images and payments. The master is updated, and each list is split
 * into new rows to insert and existing rows to update. Any exception rolls everything back and
 * yields false.
 */
using NPOI.SS.UserModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        public bool UpdateOrderList(dynamic dy)
        {
            try
            {
                // Serializing the dynamic member and deserializing it again turns it into a typed
                // model, so its property names must match the model's.
                OrdermasterModel master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                List<OrderdetailMdoel> details = SerializeHelper.JsonDeserialize<List<OrderdetailMdoel>>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoels));
                List<ImgModel> imgs = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> pays = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                db.BeginTran();
                db.Updateable<OrdermasterModel>(master).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                var detailStorage = db.Storageable(details).ToStorage();
                detailStorage.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                // Order numbers are left out of detail updates, so existing rows keep the values
                // they already have.
                detailStorage.AsUpdateable.IgnoreColumns("sellorderno","orderno", "updatetime", "createtime").ExecuteCommand();
                var imgStorage = db.Storageable(imgs).ToStorage(); 
                imgStorage.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                imgStorage.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                var payStorage = db.Storageable(pays).ToStorage(); 
                payStorage.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                payStorage.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            } 
            catch (Exception e)
            {
                // The exception is logged, not rethrown, so callers see only the false result.
                db.RollbackTran();
                Log.Error("修改手表异常s" , e);
            }
            return false;
        }
    }
}
