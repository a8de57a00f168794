/*
 * Saves an internal transfer order from a dynamic payload in one database transaction. The order
 * detail is written first so its id can be set on the pay and image rows, which are then inserted
 * or updated. Any exception rolls back the transaction, logs the error and returns false.
 */
using Newtonsoft.Json.Linq;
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
        /// <summary>
        /// 保存内部调拨,这个方法型号交给ostype控制
        /// </summary>
        /// <returns></returns>
        public bool SaveInTransfer(dynamic dy)
        {
            try
            {
                // Each part is serialized to JSON and back to turn the dynamic value into a typed
                // model.
                OrderdetailMdoel detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModel));
                detail.opertype = 30;
                // Only pay rows of type 30 or 31 are kept, so other pay rows in the payload are
                // not saved.
                payModels = payModels.Where(p => p.paytype == 31 || p.paytype == 30)?.ToList();
                db.BeginTran();
                // An id of 0 means a new order, whose generated identity becomes its id; otherwise
                // only opertype is updated.
                if (detail.id == 0)
                    detail.id = db.Insertable(detail).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                else
                    db.Updateable(detail).UpdateColumns(it => new { it.opertype }).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                payModels.ForEach(m => { m.masterid = detail.id; });
                imgModels.ForEach(m => { m.masterid = detail.id; });
                // Storageable splits the rows into ones to insert and ones to update, and both
                // sets are executed.
                var payStorage = db.Storageable(payModels).ToStorage();
                payStorage.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                payStorage.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                var imgStorage = db.Storageable(imgModels).ToStorage();
                imgStorage.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                imgStorage.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception e)
            {
                db.RollbackTran();
                Log.Error("内部调拨异常", e);
            }
            return false;
        }
    }
}
