/*
 * Builds a per-employee payment summary. Optional date, branch and operator filters read from the
 * dynamic argument are appended to a fixed WHERE clause as named parameters. One grouped SQL query
 * then sums payments per user, and each row is mapped to ReportBillApiModel. Any failure is logged
 * and yields an empty list.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.Utils;
using System.Dynamic;
using Newtonsoft.Json.Linq;
namespace pelnoLio.BLL

{
    public partial class OrderService:Base.BaseBLL
    {



        /// <summary>
        /// 根据员工统计业绩
        /// </summary>
        /// <param name="dy"></param>
        /// <returns></returns>

        public List<ReportBillApiModel> GetReportBillApiModelsByOper(dynamic dy)
        {
            List<ReportBillApiModel> list = new List<ReportBillApiModel>();
            try
            {
                string sql = "";//没有分页
                List<SugarParameter> pars = new List<SugarParameter>();
                // Excludes rows with no operator or branch and deleted rows; "1= 1" lets every
                // optional filter begin with "and".
                string where = " where 1= 1  and pm.operid is not null and pm.branchId is not null and pm.isdel <> 1 " ;
                if (dy.startdate != null)
                {
                    where += " and pm.createtime >= @startdate ";
                    // Both date bounds are inclusive and are passed as the value's string form.
                    pars.Add(new SugarParameter("@startdate", dy.startdate.ToString()));
                }


                if (dy.enddate != null)
                {
                    where += " and pm.createtime <= @enddate ";
                    pars.Add(new SugarParameter("@enddate", dy.enddate.ToString()));
                }

                // Zero is treated like null, meaning no branch filter.
                if (dy.branchid != null && dy.branchid != 0)
                {
                    where += " and pm.branchId = @branchid ";
                    pars.Add(new SugarParameter("@branchid", dy.branchid.ToString()));
                }

                if (dy.operid != null && dy.operid != 0)
                {
                    where += " and pm.operid = @operid ";
                    pars.Add(new SugarParameter("@operid", dy.operid.ToString()));
                }

                // Pay types 1,3,9,11 sum into payamt and 2,4,5,12 into incomeamt; other types
                // count in neither, and a null amount counts as 0. Because of the LEFT JOIN,
                // operator ids with no matching user group into one row with null name and id.
                sql = string.Format(
                @"select um.`name` as branchname ,um.id as branchid ,
sum(case when pm.paytype in (1,3,9,11) then IFNULL(pm.payamt,0) else 0 end) as payamt,
sum(case when pm.paytype in (2,4,5,12) then IFNULL(pm.payamt,0) else 0 end) as incomeamt 
 from paymodel pm 
LEFT JOIN usermodel um ON um.id = pm.operid
 {0}
GROUP BY um.`name`,um.id  "
            , where);
                // branchname and branchid hold the user's name and id. For example, incomeamt 500
                // and payamt 120 give remainingamt 380.
                list = db.Ado.SqlQuery<dynamic>(sql, pars).Select(d =>new ReportBillApiModel
                    {
                        branchname = d.branchname,
                        branchid = d.branchid,
                        incomeamt = d.incomeamt,
                        payamt = d.payamt,
                        remainingamt = d.incomeamt - d.payamt,
                        
                    }).ToList();

              
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller gets an empty list.
                Utils.Log.Error("查询公司业绩异常！", ex);

            }
            return list;
        }
    
    }
}
