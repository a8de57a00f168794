/*
 * Builds a per-branch money summary from payment rows. Optional date, branch and operator filters
 * are added to a base WHERE clause as named parameters. One grouped SQL query sums two sets of
 * payment types per branch. Each result row is then mapped to a report model with a computed
 * remainder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.BLL.Base;
using pelnoLio.Utils;
using SqlSugar;
using System.Data;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        //公司订单
        public List<ReportBillApiModel> GetReportBillApiModels(dynamic dy)
        {
            var ret = new List<ReportBillApiModel>();

            try
            {
                string sql = "";
                // The base filter drops deleted rows and rows missing an operator or branch; "1=
                // 1" lets every optional filter start with "and".
                string where = $@" where 1= 1  and pm.operid is not null and pm.branchId is not null and pm.isdel <> 1 ";
                var pars = new List<SugarParameter>();

                //时间筛选
                if (dy.startdate != null)
                {
                    where += @" and pm.createtime >= @startdate ";
                    pars.Add(new SugarParameter("@startdate", Convert.ToString(dy.startdate)));
                }
                if (dy.enddate != null)
                {
                    where += @" and pm.createtime <= @enddate ";
                    pars.Add(new SugarParameter("@enddate", Convert.ToString(dy.enddate)));
                }

                //公司id
                if (dy.branchid != null && dy.branchid != 0)
                {
                    where += @" and pm.branchId = @branchid ";
                    // A branch id of 0 counts as no filter, as does an operator id of 0 below.
                    pars.Add(new SugarParameter("@branchid", Convert.ToString(dy.branchid)));
                }
                //客服人ID
                if (dy.operid != null && dy.operid != 0)
                {
                    where += @" and pm.operid = @operid ";
                    pars.Add(new SugarParameter("@operid", Convert.ToString(dy.operid)));
                }

                // Types 1, 3, 9, 11 sum into payamt and types 2, 4, 5, 12 into incomeamt; other
                // types add 0 to both. With the LEFT JOIN, payments whose branch has no
                // branchmodel row still appear, grouped under a null name and id.
                sql = $@"select bm.`name` as branchname ,bm.id as branchid ,
sum(case when pm.paytype in (1,3,9,11) then IFNULL(pm.payamt,0) else 0 end) as payamt,
sum(case when pm.paytype in (2,4,5,12) then IFNULL(pm.payamt,0) else 0 end) as incomeamt 
 from paymodel pm 
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
 {where}
GROUP BY bm.`name`,bm.id ";

                ret = db.Ado.SqlQuery<dynamic>(sql, pars).Select(d =>
                {
                    var data = new ReportBillApiModel();
                    data.branchname = d.branchname;
                    data.branchid = d.branchid;
                    data.incomeamt = d.incomeamt;
                    data.payamt = d.payamt;
                    // For example, incomeamt 500 and payamt 200 give remainingamt 300.
                    data.remainingamt = d.incomeamt - d.payamt; //剩余额
                    return data;
                }).ToList();
            }
            catch (Exception ex)
            {
                // On failure, ret is still the empty list, because it is only assigned after
                // ToList finishes.
                Log.Error($@"查询公司业绩异常！", ex);
            }
            return ret;
        }
    }
}
