/*
 * Saves a stocktake record: it turns the dynamic payload into typed models, then inserts one order
 * detail and its images inside one database transaction. It returns true on commit; on any
 * exception it rolls back, logs the error and returns false.
 */
using System;
using System.Collections.Generic;

using pelnoLio.Models;
using pelnoLio.Utils;
using System.Web;

//订单管理
namespace pelnoLio.BLL
{
    public partial class OrderService : Base.BaseBLL
    {
        /**
         * 处理添加
         */
        public bool SaveCheck(dynamic dy) 
        {
            try
            {
                // Serializing each dynamic member to JSON and reading it back converts it into the
                // typed model.
                var master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                var detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgs = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                var pays = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                db.BeginTran();
                detail.masterid = master.id;
                detail.opertype = 8;//盘点

                // The returned identity is needed so the images below can reference the new detail
                // row; the two timestamp columns are not written by this insert.
                int detailid = db.Insertable(detail).IgnoreColumns(new[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                // Images are linked to the detail row's id, not to the master id.
                imgs.ForEach(m => m.masterid = detailid);
                db.Insertable(imgs).IgnoreColumns(new[] { "updatetime", "createtime" }).ExecuteCommand();
                db.CommitTran();

                return true;
            }
            catch (Exception ex) {
                // If the image insert fails, the rollback also removes the detail row inserted
                // before it.
                db.RollbackTran();
                Log.Error("盘点手表异常", ex);
            }
            return false;
        }
    }
}
