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
        /// Appends a detail for opertype 2,3,4,6,9 or 12 and copies that type onto the master's
        /// odertype, except for 12. It then inserts images and pays and, for pricing, messages the
        /// pricers, all in one transaction.
        /// </summary>
        public bool SaveChange(dynamic dy)
        {
            try
            {
                OrdermasterModel ordermasterModel = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                OrderdetailMdoel orderdetailMdoel = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                List<ImgModel> imgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                List<PayModel> payModels = SerializeHelper.JsonDeserialize<List<PayModel>>(SerializeHelper.JsonSerialize(dy.PayModels));

                // Any other opertype returns false before the transaction opens.
                if (!new List<int> { 2,3,4,6,9,12 }.Contains(orderdetailMdoel.opertype))
                {
                    return false;
                }
                // Each allowed opertype except 12 becomes the master's odertype unchanged.
                if (orderdetailMdoel.opertype == 2)
                {
                    ordermasterModel.odertype = 2;
                }
                else if (orderdetailMdoel.opertype == 3)
                {
                    ordermasterModel.odertype = 3;
                }
                else if (orderdetailMdoel.opertype == 4)
                {
                    ordermasterModel.odertype = 4;
                }
                else if (orderdetailMdoel.opertype == 6)
                {
                    ordermasterModel.odertype = 6;
                }
                else if (orderdetailMdoel.opertype == 9)
                {
                    ordermasterModel.odertype = 9;
                }
                else if (orderdetailMdoel.opertype == 12)
                {

                }
                else
                {
                    return false;
                }
                db.BeginTran();
                // Only odertype is written to the master; for 12 the master row is left alone.
                if (orderdetailMdoel.opertype != 12)
                {
                    db.Updateable(ordermasterModel).UpdateColumns(it => new { it.odertype }).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                }
                
                orderdetailMdoel.masterid = ordermasterModel.id;
                int detailid = db.Insertable(orderdetailMdoel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                imgModels.ForEach(m => {
                    m.masterid = detailid;
                    // Images are tagged with the detail's opertype as imgtype.
                    m.imgtype = orderdetailMdoel.opertype;
                });
                payModels.ForEach(m => {
                    m.masterid = detailid;
                    // A payment without a branch takes the branch of its own operator, not the
                    // master's.
                    if (m.branchid == 0)
                    {
                        var branchid = db.Queryable<UserModel>().Where(o => o.id == m.operid).Select(o => o.branchId).First();
                        m.branchid = branchid;
                    }
                    
                });

                db.Insertable(imgModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.Insertable(payModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();

                // Reads the master's odertype. For opertype 12 this is whatever value the request
                // sent.
                if (ordermasterModel.odertype == (int)OperType.Pricing)
                {
                    // Recipients are users whose role's rolepower contains "2305;". Each gets one
                    // unread message carrying the order number in other1.
                    var pricers = db.Queryable<UserModel>().LeftJoin<RoleModel>((u, r) => r.id == u.roleid).Where((u, r) => r.rolepower.Contains("2305;")).ToList();
                    foreach(var pricer in pricers)
                    {
                        MessageModel message = new MessageModel
                        {
                            msg_text = "您有一条新定价消息，点击定价！",
                            other1 = ordermasterModel.orderno,
                            operid = pricer.id,
                            isread = 0
                        };
                        db.Insertable(message).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                    }
                }
               
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                // Detail, images, pays and messages are discarded together.
                db.RollbackTran();
                Log.Error("操作异常", ex);
            }
            return false;
        }
    }
}
