using System;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        public bool ApprOrder(dynamic dy)
        {
            try
            {
                OrderdetailMdoel order = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                if (string.IsNullOrWhiteSpace(order.orderno))
                    return false;

                order.isappr = 1;

                BonusService bs = new BonusService();

                db.BeginTran();

                db.Updateable<OrderdetailMdoel>(order)
                    .UpdateColumns(it => new
                    {
                        it.isappr
                    })
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();

                if (!bs.ApprAddBonus(order.orderno))
                {
                    db.RollbackTran();
                    return false;
                }
                db.CommitTran();

                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("审核工单异常", ex);
            }


            return false;
        }



        /// <summary>
        /// 修改手表
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>
        public bool FixOrderSellAmt(dynamic dy)
        {
            try
            {
                OrdermasterModel master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));

                OrderdetailMdoel order = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                order.masterid = master.id;
                order.opertype = 14;//修改销售价

                db.BeginTran();

                db.Updateable<OrdermasterModel>(master)
                    .UpdateColumns(it => new
                    {
                        it.fixamt
                    })
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();

                db.Insertable<OrderdetailMdoel>(order)
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();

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
    }
}
