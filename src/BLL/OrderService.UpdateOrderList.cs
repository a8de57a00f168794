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
                OrdermasterModel mm = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                List<OrderdetailMdoel> ll = SerializeHelper.JsonDeserialize<List<OrderdetailMdoel>>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoels)); ;
                List<ImgModel> llm = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> lst = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                db.BeginTran();
                db.Updateable<OrdermasterModel>(mm).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                var detstoget = db.Storageable(ll).ToStorage();
                detstoget.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                detstoget.AsUpdateable.IgnoreColumns("sellorderno","orderno", "updatetime", "createtime").ExecuteCommand();
                var imgget = db.Storageable(llm).ToStorage(); 
                imgget.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                imgget.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                var payget = db.Storageable(lst).ToStorage(); 
                payget.AsInsertable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                payget.AsUpdateable.IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            } 
            catch (Exception e)
            {
                db.RollbackTran();
                Log.Error("修改手表异常s" , e);
            }
            return false;
        }
    }
}
