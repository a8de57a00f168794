/*
 * Soft-deletes an order master by turning the payload's OrdermasterModel into a typed model,
 * checking that it carries the delete flag, and writing only its isdel column inside a
 * transaction; every failure returns false.
 */
using System;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class NewOrderService : pelnoLio.BLL.Base.BaseBLL
    {
        public bool DelWatch(dynamic dy)
        {
            try
            {
                OrdermasterModel master = SerializeHelper.JsonDeserialize<OrdermasterModel>(SerializeHelper.JsonSerialize(dy.OrdermasterModel));
                // Payloads not flagged for deletion are refused, so this path never writes any
                // other isdel value.
                if (master == null || master.isdel != (int)IsDel.Delete)
                {
                    Log.Error($"删除手表操作类型错误");
                    return false;
                }
                try
                {
                    db.BeginTran();
                    // The condition already holds after the check above, so only isdel is written.
                    db.Updateable<OrdermasterModel>(master).UpdateColumnsIF(master != null && master.isdel == (int)IsDel.Delete, c => c.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                    db.CommitTran();
                }
                catch (Exception ex)
                {
                    db.RollbackTran();
                    // The rethrow reaches the outer catch, which logs it and returns false.
                    throw ex;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"删除手表操作异常", ex);
            }
            return false;
        }
    }
}
