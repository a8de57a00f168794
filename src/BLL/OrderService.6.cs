using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.Models;
using pelnoLio.BLL.Base;
using pelnoLio.Utils;
using pelnoLio.BLL.Service;
using SqlSugar;
using pelnoLio.Share;
using System.Data;
using pelnoLio.Models.OrderModel;
using Aop.Api.Util;
using pelnoLio.Models.WaterModel;
using pelnoLio.Models.Common;
using pelnoLio.Models.EquModel;
using pelnoLio.Models.WaChargeKeyModel;
using pelnoLio.Models.ReceivablesModel;
using pelnoLio.Models.WaPaysModel;
using pelnoLio.Models.Cache;
using pelnoLio.Models.VerificationLogModel;
using pelnoLio.Share.Service;
using pelnoLio.Models.OldAppModel;
using pelnoLio.Models.PayModel;
using pelnoLio.Models.CouponModel;
using pelnoLio.Models.RechargeModel;
using pelnoLio.Models.RechargeVipModel;
using pelnoLio.Models.Divy;
using pelnoLio.Models.PayModel.ViewModels;
using pelnoLio.Models.WaCardChangeDetailsModel;
using pelnoLio.Models.ProductModel;
using pelnoLio.Models.OperationLogModel;
using pelnoLio.Models.WaFlushingLogModel;
using pelnoLio.Models.WashesStores.ViewModels;
using pelnoLio.Models.WaBalanceOrderModel;
using pelnoLio.Models.RefundDetailModel;
using pelnoLio.Models.LeagueModels;
using static pelnoLio.Models.PeltavexEnum;
using pelnoLio.Models.CarModel;
using pelnoLio.Models.StaffModel;
using pelnoLio.Models.StationModel;
using pelnoLio.Models.Station;
using pelnoLio.Models.ReportModel;

namespace pelnoLio.BLL
{
    public class OrderService : BaseBLL
    {
        //公司订单
        public List<ReportBillApiModel> GetReportBillApiModels(dynamic dy)
        {
            var ret = new List<ReportBillApiModel>();

            try
            {
                string sql = "";
                string pz = $@" where 1= 1  and pm.operid is not null and pm.branchId is not null and pm.isdel <> 1 ";
                var pars = new List<SugarParameter>();

                //时间筛选
                if (dy.startdate != null)
                {
                    pz += @" and pm.createtime >= @startdate ";
                    pars.Add(new SugarParameter("@startdate", Convert.ToString(dy.startdate)));
                }
                if (dy.enddate != null)
                {
                    pz += @" and pm.createtime <= @enddate ";
                    pars.Add(new SugarParameter("@enddate", Convert.ToString(dy.enddate)));
                }

                //公司id
                if (dy.branchid != null && dy.branchid != 0)
                {
                    pz += @" and pm.branchId = @branchid ";
                    pars.Add(new SugarParameter("@branchid", Convert.ToString(dy.branchid)));
                }
                //客服人ID
                if (dy.operid != null && dy.operid != 0)
                {
                    pz += @" and pm.operid = @operid ";
                    pars.Add(new SugarParameter("@operid", Convert.ToString(dy.operid)));
                }

                sql = $@"select bm.`name` as branchname ,bm.id as branchid ,
sum(case when pm.paytype in (1,3,9,11) then IFNULL(pm.payamt,0) else 0 end) as payamt,
sum(case when pm.paytype in (2,4,5,12) then IFNULL(pm.payamt,0) else 0 end) as incomeamt 
 from paymodel pm 
LEFT JOIN branchmodel bm ON bm.id = pm.branchId
 {pz}
GROUP BY bm.`name`,bm.id ";

                ret = db.Ado.SqlQuery<dynamic>(sql, pars).Select(d =>
                {
                    var data = new ReportBillApiModel();
                    data.branchname = d.branchname;
                    data.branchid = d.branchid;
                    data.incomeamt = d.incomeamt;
                    data.payamt = d.payamt;
                    data.remainingamt = d.incomeamt - d.payamt; //剩余额
                    return data;
                }).ToList();
            }
            catch (Exception ex)
            {
                Log.Error($@"查询公司业绩异常！", ex);
            }
            return ret;
        }
    }
}
