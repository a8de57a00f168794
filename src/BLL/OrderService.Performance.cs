/*
 * Builds a performance report from order details joined to their order master and to the operating
 * user, filtered by branch, operator, operation type and a date range read from a dynamic request.
 * In list mode it returns every matching row. Otherwise it returns one page of rows plus totals
 * from three more grouped queries: recovery order amounts, sale amounts, and the count and sum of
 * pricing fix amounts. Each query rebuilds its own filters, so a filter change must be repeated in
 * all four.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;
using SqlSugar;
using pelnoLio.Models;
using pelnoLio.Utils;
using System.Linq.Expressions;
using System.Dynamic;
using pelnoLio.BLL.Base;

namespace pelnoLio.BLL
{
    public partial class OrderService:BaseBLL
    {
        public dynamic GetPerformance(dynamic dy, out int totalCount, bool isPage = true)
        {
            // Dates keep their default value when parsing fails, and the WhereIF checks below then
            // drop that bound.
            DateTime startDate = default, endDate = default;

            totalCount = 0;
            var pageIndex = 1;
            var pageSize = 10;
            // Round-trips objectEntity through JSON so its fields can be read as dynamic members.
            var entity = SerializeHelper.JsonDeserialize<dynamic>(SerializeHelper.JsonSerialize(dy.objectEntity));

            int parsed = 0;
            // A missing or non-numeric PageIndex or PageCount falls back to page 1 and size 10.
            pageIndex = int.TryParse((string)dy.PageIndex, out parsed) ? parsed : 1;
            pageSize = int.TryParse((string)dy.PageCount, out parsed) ? parsed : 10;
            // An absent branchId or operid becomes 0, which switches that filter off.
            int branchId = (int?)entity.branchId ?? 0;
            int operid= (int?)entity.operid ?? 0;
             // Only the exact yyyy-MM-dd form is accepted; any other form leaves the date at
             // default.
             DateTime.TryParseExact ((string)entity.startDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out startDate);
            DateTime.TryParseExact((string)entity.endDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out endDate);



            // A detail matches a master through either orderno or sellorderno. The end bound is
            // pushed to 23:59:59 so the whole end day is included.
            var query = db.Queryable<OrderdetailMdoel, OrdermasterModel, UserModel>((d, m, u) =>
                new JoinQueryInfos(JoinType.Left, d.orderno == m.orderno || d.orderno == m.sellorderno, JoinType.Left, u.id == d.operid)
            )
             .WhereIF(branchId > 0, (d, m, u) => u.branchId== branchId) // 添加分支ID条件
             .WhereIF(operid>0, (d, m, u) => d.operid == operid)
             .Where ((d, m, u) => d.opertype == (int)OperType.Recovery || d.opertype == (int)OperType.Sale)
             .WhereIF(startDate!= default(DateTime), (d, m, u) => d.createtime >= startDate)
                .WhereIF(endDate != default(DateTime), (d, m, u) => d.createtime <= endDate.AddHours(23).AddMinutes(59).AddSeconds(59));
             // The unpaged path returns only rows, with no totals, and totalCount stays 0.
             if (!isPage)
             {
                var allRows = query.Select((d, m, u) => new { OrderDetail= d, OrderMaster= m, UserModel =u })
                    .ToList();// 执行查询

                return  new { rows = allRows };
             }


            //执行分页查询
            var pageRows = query.Select((d, m, u) => new { OrderDetail = d, OrderMaster = m,UserModel=u })
                .ToPageList(pageIndex, pageSize, ref totalCount);
            // ToPageList fills totalCount through the ref argument before the totals are computed.
            try
            {

                // Recovery total. Grouping by order number and master id keeps one orderamt per
                // master even when it has several detail rows; nulls count as 0 and the sum runs
                // in memory. Unlike the row query, the operator filter here is on the joined
                // user's id.
                var amt = db.Queryable<OrderdetailMdoel, OrdermasterModel, UserModel>((d, m, u) =>
                   new JoinQueryInfos(JoinType.Left, d.orderno == m.orderno || d.orderno == m.sellorderno, JoinType.Left, u.id == d.operid)
                )
                .WhereIF(branchId > 0, (d, m, u) => u.branchId == branchId) // 添加分支ID条件
                .WhereIF(operid > 0, (d, m, u) => u.id == operid)
                .WhereIF(startDate != default(DateTime), (d, m, u) => d.createtime >= startDate)
                   .WhereIF(endDate != default(DateTime), (d, m, u) => d.createtime <= endDate.AddHours(23).AddMinutes(59).AddSeconds(59))
                  .Where((d, m, u) => d.opertype == (int)OperType.Recovery) 
                  .GroupBy((d, m, u) => new { d.orderno,m.id }) 
                  .Select((d, m, u) => m.orderamt)// 执行查询
                   .ToList()
                   .Sum(x => x ?? 0);
                // Same grouping as the recovery total, but for Sale details and summing sellamt.
                var sellamt = db.Queryable<OrderdetailMdoel, OrdermasterModel, UserModel>((d, m, u) =>
                   new JoinQueryInfos(JoinType.Left, d.orderno == m.orderno || d.orderno == m.sellorderno, JoinType.Left, u.id == d.operid)
                )
                .WhereIF(branchId > 0, (d, m, u) => u.branchId == branchId) // 添加分支ID条件
                .WhereIF(operid > 0, (d, m, u) => u.id == operid)
                .WhereIF(startDate != default(DateTime), (d, m, u) => d.createtime >= startDate)
                   .WhereIF(endDate != default(DateTime), (d, m, u) => d.createtime <= endDate.AddHours(23).AddMinutes(59).AddSeconds(59))
                  .Where((d, m, u) => d.opertype == (int)OperType.Sale)
                  .GroupBy((d, m, u) => new { d.orderno, m.id })
                  .Select((d, m, u) => m.sellamt)// 执行查询
                   .ToList()
                   .Sum(x => x ?? 0);
                // Pricing details, one entry per order number and master id pair.
                var fixes = db.Queryable<OrderdetailMdoel, OrdermasterModel, UserModel>((d, m, u) =>
              new JoinQueryInfos(JoinType.Left, d.orderno == m.orderno || d.orderno == m.sellorderno, JoinType.Left, u.id == d.operid)
           )
           .WhereIF(branchId > 0, (d, m, u) => u.branchId == branchId) // 添加分支ID条件
           .WhereIF(operid > 0, (d, m, u) => u.id == operid)
           .WhereIF(startDate != default(DateTime), (d, m, u) => d.createtime >= startDate)
              .WhereIF(endDate != default(DateTime), (d, m, u) => d.createtime <= endDate.AddHours(23).AddMinutes(59).AddSeconds(59))
             .Where((d, m, u) => d.opertype == (int)OperType.Pricing)
             .GroupBy((d, m, u) => new { d.orderno, m.id })
                .Select((d, m, u) => new { FixAmt= m.fixamt })
               .ToList();
               // 执行查询
              var countFix = fixes.Count;
              // countFix is the number of those pairs and fixAmt sums their fix amounts, with null
              // as 0.
              var  fixAmt = fixes.Sum(x => x.FixAmt ?? 0);
                // The returned rows hold only the current page, while the amounts cover every
                // matching record.
                return new {
                    orderAmt=amt,
                    sellAmt= sellamt,
                    countFix ,
                    fixAmt ,
                    rows =  pageRows };
            }
            catch (Exception ex)
            {
                // Logs the message, then rethrows with the original stack trace.
                Console.WriteLine($"查询异常: {ex.Message}");
                throw;
            }
        }
    }
}
