/*
 * Saves an edited order in one database transaction. The dynamic payload's order masters, order
 * detail, images and payments are converted through JSON into typed models, then written with the
 * shared db client. Images and payments are split by SqlSugar's Storageable into new rows to
 * insert and existing rows to update. Success commits and returns true; any exception rolls back,
 * logs and returns false.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class NewOrderService:BaseBLL
    {
        public bool UpdateOrder(dynamic dy)
        {
            try {
                // Serializing the dynamic member and deserializing it again turns it into the
                // typed model list.
                List<OrdermasterModel> ordermasterModels = SerializeHelper.JsonDeserialize<List<OrdermasterModel>>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel)) ;
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                // All writes below commit or roll back together.
                db.BeginTran();
                //  批量修改
                if(ordermasterModels != null && ordermasterModels.Count>0) {
                    // Timestamp columns are skipped so the payload cannot overwrite the stored
                    // create and update times.
                    db.Updateable(ordermasterModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                }
                // The detail is only updated when it has a positive id; an id of 0 skips it.
                if(orderdetailMdoel!=null && orderdetailMdoel.id > 0) {
                    db.Updateable(orderdetailMdoel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                }

                // 有更新无插入
                var img = db.Storageable(imgModels).ToStorage();


                // Storageable sorts the rows by whether they already exist in the table.
                img.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                img.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();

                var pay = db.Storageable(payModels).ToStorage();
                pay.AsInsertable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                pay.AsUpdateable.IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.CommitTran();
                return true;
            }  catch(Exception e) {
                db.RollbackTran();
                // The caller only sees false; the exception itself is logged here.
                Log.Error("修改手表异常", e);
            }

            return false;
        }

    }

}
