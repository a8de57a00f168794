/*
 * Two order operations that each rebuild typed models from a dynamic payload through a JSON round
 * trip and write them in one database transaction, returning true only after commit and false on
 * failure, with exceptions logged. Approving sets the detail's approval flag and then requires the
 * bonus step for that order number to succeed. The sell amount change updates the master's fixamt
 * and inserts a detail row linked to that master.
 */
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
                // The JSON round trip turns the dynamic member into a typed model; a blank orderno
                // returns false before any transaction begins.
                OrderdetailMdoel detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                if (string.IsNullOrWhiteSpace(detail.orderno))
                    return false;

                detail.isappr = 1;

                BonusService bonusService = new BonusService();

                db.BeginTran();

                // Only isappr is written, so other payload fields do not overwrite the stored row.
                db.Updateable<OrderdetailMdoel>(detail)
                    .UpdateColumns(it => new
                    {
                        it.isappr
                    })
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();

                // This runs after the flag update; a false result rolls that update back before
                // returning false.
                if (!bonusService.ApprAddBonus(detail.orderno))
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

                OrderdetailMdoel detail = SerializeHelper.JsonDeserialize<OrderdetailMdoel>(SerializeHelper.JsonSerialize(dy.OrderdetailMdoel));
                // The master id from the same payload links the new detail row to that master.
                detail.masterid = master.id;
                detail.opertype = 14;//修改销售价

                db.BeginTran();

                db.Updateable<OrdermasterModel>(master)
                    .UpdateColumns(it => new
                    {
                        it.fixamt
                    })
                    .IgnoreColumns(new string[] { "updatetime", "createtime" })
                    .ExecuteCommand();

                // The master update and this insert are committed together only after both
                // succeed.
                db.Insertable<OrderdetailMdoel>(detail)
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
