/*
 * Records an internal transfer by turning a dynamic payload into an order detail with its pay and
 * image rows, then inserting all three in one database transaction. Each child row gets the
 * detail's new identity as its masterid. Failures are rolled back and logged, and the method
 * returns false instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        /// <summary>
        /// 内部调拨
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public bool InTransfer(dynamic dy)
        {
            try
            {

                // A JSON round trip converts each dynamic part into a typed model.
                OrderdetailMdoel detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModel));
                detail.opertype = 30;//保单操作类型
                // Pay rows of any type other than 30 or 31 are dropped without notice.
                payModels = payModels.Where(p => p.paytype == 31 || p.paytype == 30).ToList();
                db.BeginTran();
                // The identity must be read before the child inserts because it becomes their
                // masterid.
                int detailid = db.Insertable(detail).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                payModels.ForEach(m => { m.masterid = detailid; });
                imgModels.ForEach(m => { m.masterid = detailid; });
                db.Insertable(payModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.Insertable(imgModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("内部调拨异常", ex);
            }
            return false;
        }

    }
}
