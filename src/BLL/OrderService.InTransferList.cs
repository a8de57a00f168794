/*
 * Loads transfer orders (opertype 30) that have at least one payment row with paytype 30 or 31,
 * optionally narrowed by a JSON PayModel filter taken from the dynamic argument, newest update
 * first. It then fetches payment rows and non-deleted image rows for those order ids in two
 * batched queries, groups each by masterid, and assembles the results in memory into
 * InTransferApiModel items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using SqlSugar;
using pelnoLio.BLL.Base;
using pelnoLio.Utils;
using pelnoLio.Models;
namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {

        /// <summary>
        /// 获取门店调拨信息集合
        /// </summary>
        /// <param name="dy">查询参数（可含 PayModel 过滤条件）</param>
        /// <returns>门店调拨信息集合</returns>
        public List<InTransferApiModel> GetInTransferList(dynamic dy)
        {
            // 入参：PayModel 过滤条件（branchid/operid/paytype）
            PayModel payModelFilter = dy.PayModel != null
                ? SerializeHelper.JsonDeserialize<PayModel>(dy.PayModel.ToString())
                : null;
            // 1. 第一步：构建带过滤的 orderdetail 主表查询
            var orderQuery = db.Queryable<OrderdetailMdoel>()
                .LeftJoin<PayModel>((o, p) => p.masterid == o.id)  // 关联支付表，用于过滤
                .Where(o => o.opertype == 30)  // 调拨类型
                .Where((o, p) => p.paytype == 30 || p.paytype == 31)  // 调拨支付类型
                                                                      // 追加 PayModel 其他过滤（支持 null 则跳过）
                ;
            if (payModelFilter != null)
            {
                // A filter field of zero or less is ignored, so a PayModel with only branchid set
                // narrows by branch alone.
                if (payModelFilter.branchid > 0)
                {
                    orderQuery = orderQuery.Where((o, p) => p.branchid == payModelFilter.branchid);
                }
                if (payModelFilter.operid > 0)
                {
                    orderQuery = orderQuery.Where((o, p) => p.operid == payModelFilter.operid);
                }
                if (payModelFilter.paytype > 0)
                {
                    // This adds to the 30-or-31 condition instead of replacing it: paytype 31
                    // keeps orders with a 31 payment, while a value other than 30 or 31 leaves no
                    // rows.
                    orderQuery = orderQuery.Where((o, p) => p.paytype == payModelFilter.paytype);
                }
            }
            // 执行主表查询（带过滤） + 去重（防止多条支付记录导致重复行）
            var orderDetails = orderQuery
                .Select((o, p) => o)
                .Distinct()  // 防多支付记录导致重复
                .OrderByDescending(o => o.updatetime)
                .ToList();
            // When no order matches, the method returns before the payment and image queries run.
            if (orderDetails == null || orderDetails.Count == 0)
            {
                return new List<InTransferApiModel>();
            }
            // 2. 第二步：按需查询关联数据（只查过滤后需要的）
            var masterIds = orderDetails.Select(x => x.id).ToList();
            // 3. 关联支付 Models（按 masterid 分组）
            var payQuery = db.Queryable<PayModel>()
                .Where(p => masterIds.Contains(p.masterid))
                ;
            // Only paytype is reapplied here; branchid and operid are not, so an order's payModels
            // can include rows from other branches or operators, and with no paytype filter they
            // can include paytypes other than 30 and 31.
            if (payModelFilter != null && payModelFilter.paytype > 0)
            {
                payQuery = payQuery.Where(p => p.paytype == payModelFilter.paytype);
            }
            var payModels = payQuery.ToList().GroupBy(p => p.masterid)
                .ToDictionary(g => g.Key, g => g.ToList());
            // 4. 关联未删除的图片
            var imgModels = db.Queryable<ImgModel>()
                .Where(i => masterIds.Contains(i.masterid))
                .Where(i => i.isdel != (int)IsDel.Delete)
                .ToList()
                .GroupBy(i => i.masterid)
                .ToDictionary(g => g.Key, g => g.ToList());
            // 5. 组装 API 数据
            return orderDetails.Select(o =>
            {
                // TryGetValue leaves imgs null for an order with no images; the initializer below
                // replaces null with an empty list, and pays is handled the same way.
                imgModels.TryGetValue(o.id, out var imgs);
                payModels.TryGetValue(o.id, out var pays);
                return new InTransferApiModel
                {
                    id = o.id,
                    operid = o.operid,
                    opertype = o.opertype,
                    imgModels = imgs ?? new List<ImgModel>(),
                    payModels = pays ?? new List<PayModel>()
                };
            }).ToList();
        }
    }
}
