/*
 * Builds a payment detail report by assembling a raw SQL query over payment records, optionally
 * filtered by date range, branch and operator, and mapping each row to a report model. The filter
 * fragment is built once and inserted into both halves of a UNION. One half covers payments tied
 * to an order line and pulls that order's watch fields. The other covers payments with no order
 * (masterid = 0) and fills those fields with blanks. Any exception is logged and an empty list is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.UI;
using SqlSugar;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        /// <summary>
        /// 查询 售价查询列表
        /// </summary>
        /// <param name="dy">查询条件</param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public List<ReportBillDetailApiModel> GetReportBillDetailApiModels(dynamic dy, out int totalCount)
        {
            totalCount = 0;
            // Starts empty so that a failure before the query finishes returns an empty list with
            // a count of zero.
            List<ReportBillDetailApiModel> list = new List<ReportBillDetailApiModel>();
            try
            {
                int PageIndex = 0, PageCount = 0;
                int.TryParse((string)dy.PageIndex, out PageIndex);
                int.TryParse((string)dy.PageCount, out PageCount);
                var sql = "";
                // Every later condition is appended to this fragment, which is spliced into both
                // UNION halves through {0}, so each filter applies to both kinds of payment.
                var where = " where pm.paytype in (1,3,9,2,4,5,11,12) ";
                var parameters = new List<SugarParameter>();
                //日期。   pm.createtime
                if (dy.startdate != null)
                {
                    where += " and pm.createtime >= @startdate ";
                    // Dates are bound as strings, so the database has to compare them against
                    // createtime by its own conversion rules.
                    parameters.Add(new SugarParameter("@startdate", ((object)dy.startdate).ToString()));
                }
                if (dy.enddate != null)
                {
                    where += " and pm.createtime <= @enddate ";
                    parameters.Add(new SugarParameter("@enddate", ((object)dy.enddate).ToString()));
                }
                // This branch runs when branchid is supplied, when neither id is supplied, or when
                // both are zero. A request with only operid goes to the else branch, so sql is
                // always set before the query runs.
                if (dy.branchid != null || dy.branchid == null && dy.operid == null || dy.branchid == 0 && dy.operid == 0)
                {
                    // 进入详情部门ID
                    if (dy.branchid != null && dy.branchid != 0)
                    {
                        where += " and pm.branchId = @branchid ";
                        // A branchid of zero means no branch filter, so every branch is included.
                        parameters.Add(new SugarParameter("@branchid", ((object)dy.branchid).ToString()));
                    }
                    if (dy.operid != null && dy.operid != 0)
                    {
                        where += " and pm.operid = @operid ";
                        parameters.Add(new SugarParameter("@operid", ((object)dy.operid).ToString()));
                    }

                    // UNION also removes duplicate rows across the two halves. The combined result
                    // is ordered newest first by createtime.
                    sql = string.Format(@"select * from (SELECT 
    pm.id, pm.payname, pm.payamt, pm.paytype, pm.masterid, pm.createtime,
    pm.updatetime, pm.isdel, pm.paychannel, pm.operid, pm.currencytype,
    pm.branchid, pm.currencyamt,
    om.orderno, om.watchesbrand, om.watchestype, 
    YEAR(om.watchesyear) as watchesyear, om.watchescode ,bm.`name` as branchname 
FROM paymodel pm 
LEFT JOIN usermodel um ON um.id = pm.operid
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
LEFT JOIN orderdetailmdoel od ON od.id = pm.masterid 
LEFT JOIN ordermastermodel om ON om.id = od.masterid 
{0} and od.isdel <> 1  and pm.masterid <> 0 AND pm.isdel <> 1
UNION 
SELECT 
    pm.id, pm.payname, pm.payamt, pm.paytype, pm.masterid, pm.createtime,
    pm.updatetime, pm.isdel, pm.paychannel, pm.operid, pm.currencytype,
    pm.branchid, pm.currencyamt,
    '' as orderno, '' as watchesbrand, '' as watchestype, 
    NULL as watchesyear, '' as watchescode ,bm.`name` as branchname 
FROM paymodel pm 
LEFT JOIN usermodel um ON um.id = pm.operid
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
{0} and pm.masterid = 0 AND pm.isdel <> 1
) aaa ORDER BY createtime DESC ", where);
                }
                else if (dy.operid != null)
                {
                    // An operid of zero adds no operator filter, so every operator's payments are
                    // listed.
                    if (dy.operid != 0)
                    {
                        where += " and pm.operid = @operid ";
                        parameters.Add(new SugarParameter("@operid", ((object)dy.operid).ToString()));
                    }

                    sql = string.Format(@"select * from (SELECT 
    pm.id, pm.payname, pm.payamt, pm.paytype, pm.masterid, pm.createtime,
    pm.updatetime, pm.isdel, pm.paychannel, pm.operid, pm.currencytype,
    pm.branchid, pm.currencyamt,
    om.orderno, om.watchesbrand, om.watchestype, 
    YEAR(om.watchesyear) as watchesyear, om.watchescode ,bm.`name` as branchname 
FROM paymodel pm 
LEFT JOIN usermodel um ON um.id = pm.operid
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
LEFT JOIN orderdetailmdoel od ON od.id = pm.masterid 
LEFT JOIN ordermastermodel om ON om.id = od.masterid 
{0} and od.isdel <> 1   and pm.masterid <> 0 AND pm.isdel <> 1
UNION 
SELECT 
    pm.id, pm.payname, pm.payamt, pm.paytype, pm.masterid, pm.createtime,
    pm.updatetime, pm.isdel, pm.paychannel, pm.operid, pm.currencytype,
    pm.branchid, pm.currencyamt,
    '' as orderno, '' as watchesbrand, '' as watchestype, 
    NULL as watchesyear, '' as watchescode ,bm.`name` as branchname 
FROM paymodel pm 
LEFT JOIN usermodel um ON um.id = pm.operid
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
{0} and pm.masterid = 0 AND pm.isdel <> 1
) aaa ORDER BY createtime DESC ", where);
                }
                // Each row is mapped in turn. The watch fields are converted to strings with ?.
                // because payments without an order carry blanks or NULL.
                list = this.db.Ado.SqlQuery<dynamic>(sql, parameters).Select(d =>
                {
                    // paytype is reduced to a flag: types 1, 3, 9 and 11 become 1, and the others
                    // become 0. For example, a paytype of 2 yields 0.
                    return new ReportBillDetailApiModel()
                    {
                        ordername = string.Format("{0}", GetOrderName(d.paytype, d.watchesbrand?.ToString(), d.watchestype?.ToString(), d.watchesyear?.ToString(), d.watchescode?.ToString(), d.branchname?.ToString())),
                        orderno = d.orderno,
                        opername = d.payname,
                        time = d.createtime.ToString(),
                        amt = d.payamt,
                        paytype = new List<int> { 1, 3, 9, 11 }.Contains(d.paytype) ? 1 : 0
                    };
                }).ToList();
                // totalCount is the full row count, because the query does no paging.
                totalCount = list.Count;
            }
            catch (Exception x)
            {
                // The exception is swallowed here. Because list is only reassigned after ToList
                // completes, a failed query leaves the empty list and a totalCount of 0.
                Log.Error("查询公司业绩异常！", x);
            }
            return list;
        }
    }
}
