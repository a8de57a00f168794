/*
 * Computes, stores, edits, soft-deletes and lists per-order performance bonuses, each held as a
 * master record with a list of per-person detail rows. GetOrderOperBonus reads an order's detail
 * lines, masters and payments, derives a profit figure and splits fixed percentages of it among
 * recovery, sale, cooperating, prospecting and visiting operators, returning an anonymous
 * master/details pair. ApprAddBonus passes that pair to SaveBonus, which writes the master and
 * then its details in one transaction on the db inherited from BaseBLL. The update, delete and
 * query methods take dynamic request objects and turn them into models by a JSON round trip.
 */
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace pelnoLio.BLL
{
    /// <summary>
    /// 业绩表服务类
    /// </summary>
    public class BonusService : BaseBLL
    {
        #region 新增
        /// <summary>
        /// 审核工单生成业绩
        /// </summary>
        /// <param name="orderno"></param>
        /// <returns></returns>
        public bool ApprAddBonus(string orderno)
        {
            // A null result means the order has no detail lines or the calculation threw. A
            // BonusmasterModel means a live bonus already exists for the order, so nothing is
            // saved twice. Any other result is the anonymous pair that SaveBonus expects.
            var result = GetOrderOperBonus(orderno);
            if (result == null || result is BonusmasterModel)
            {
                return false;
            }
            return SaveBonus(result);
        }

        /// <summary>
        /// 根据工单号获取工单计算业绩信息
        /// </summary>
        /// <param name="orderno"></param>
        /// <returns></returns>
        public object GetOrderOperBonus(string orderno)
        {
            try
            {
                //判断是否计算过业绩  计算过直接false  否则进行计算
                var savedBonus = db.Queryable<BonusmasterModel>().Where(b => b.orderno == orderno && b.isdel != (int)IsDel.Delete).First();
                // An existing non-deleted master is returned as it is, instead of a new
                // calculation, so callers tell the two outcomes apart by the type of the result.
                if (savedBonus != null)
                {
                    return savedBonus;
                }
                else
                {
                    // Masters are matched on either sellorderno or orderno, so the sold and
                    // received amounts of every linked master are summed below.
                    var orderdetails = db.Queryable<OrderdetailMdoel>().Where(o => o.orderno == orderno).ToList();
                    var ordermasters = db.Queryable<OrdermasterModel>().Where(o => o.sellorderno == orderno || o.orderno == orderno).ToList();

                    List<int> orderDetailIds = orderdetails.Select(x => x.id).ToList();

                    // With no detail lines there is nothing to split, so null is returned before
                    // payments are loaded.
                    if (orderDetailIds.Count <= 0)
                    {
                        return null;
                    }

                    // Payments are linked to detail lines through masterid, not to the order
                    // number.
                    var pays = db.Queryable<PayModel>().Where(p => orderDetailIds.Contains(p.masterid)).ToList();


                    // These selections are deferred LINQ queries over the in-memory detail list
                    // and are enumerated again by each loop that uses them.
                    var recoveryOprs = orderdetails.Where(o => o.opertype == (int)OperType.Recovery).Select(o => o.operid);
                    var saleOprs = orderdetails.Where(o => o.opertype == (int)OperType.Sale).Select(o => o.operid);

                    var recoveryTokerOprs = orderdetails.Where(o => o.opertype == (int)OperType.Recovery).Select(o => o.tokeroperidList);
                    var saleTokerOprs = orderdetails.Where(o => o.opertype == (int)OperType.Sale).Select(o => o.tokeroperidList);


                    var visitOprs = orderdetails.Where(o => o.opertype == (int)OperType.Sale || o.opertype == (int)OperType.Recovery).Select(o => new
                    {
                        o.visitoperid,
                        o.discountamt,
                        o.opertype
                    });

                    var recoveryCooperateOprs = orderdetails.Where(o => o.opertype == (int)OperType.Recovery).Select(o => o.cooperateoperidList);
                    var saleCooperateOprs = orderdetails.Where(o => o.opertype == (int)OperType.Sale).Select(o => o.cooperateoperidList);

                    decimal? sellamt = ordermasters.Sum(o => o.sellamt);
                    decimal? recamt = ordermasters.Sum(o => o.orderamt);

                    // Payments of types 6 to 9 are summed and taken off the profit below.
                    decimal otheryjAmt = pays.Where(p => new List<int> { 6, 7, 8, 9 }.Contains(p.paytype)).Sum(p => p.payamt);

                    var sumdiscountAmt = visitOprs.Sum(o => o.discountamt);

                    // Profit is the sold amount minus the received amount, minus those payments,
                    // minus all visit discounts. For example, sellamt 12000, recamt 1500, other
                    // payments 300 and discounts 200 give 10000.
                    decimal sumYj = ((decimal)(sellamt - recamt)) - otheryjAmt - (sumdiscountAmt ?? 0);
                    // Prospecting operators share 2% of profit, and the recovery and sale sides
                    // each get 5%, which is half of profit times 0.1.
                    decimal tokerAmt = sumYj * 0.02M;

                    decimal recoveryShare = sumYj / 2 * 0.1M;
                    decimal saleShare = sumYj / 2 * 0.1M;

                    // profitresult uses the undivided shares, so it is profit minus 12%, for
                    // example 10000 gives 8800. It is fixed here, whether or not any operator of a
                    // kind exists, and the later per-person division does not change it.
                    BonusmasterModel result = new BonusmasterModel()
                    {
                        orderno = orderno,
                        profit = sumYj,
                        sellamt = sellamt ?? 0,
                        recamt = recamt ?? 0,
                        otheramt = otheryjAmt,
                        sumdiscountamt = sumdiscountAmt ?? 0,
                        profitresult = sumYj - recoveryShare - saleShare - tokerAmt
                    };
                    List<BonusdetailModel> bonusdetailModels = new List<BonusdetailModel>();
                    // Each recovery line's 5% share is split evenly among its cooperators plus one
                    // recovery operator: profit 10000 with two cooperators gives 500 / 3 ≈ 166.67
                    // each, and an empty list leaves the full 500. recoveryShare is overwritten
                    // per line, so this loop must run before the recovery-operator loop, which
                    // pays whatever value the last line left.
                    foreach (var item in recoveryCooperateOprs)
                    {
                        recoveryShare = (sumYj / 2 * 0.1M) / (1 + item.Count);
                        if (item.Count > 0)
                        {
                            foreach (var cooperator in item)
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = cooperator,
                                    bonusrole = "回收协同人",
                                    amt = recoveryShare,
                                    bonusremark = "回收协同人提成"
                                });
                            }
                        }
                    }
                    // Every recovery operator gets the same amount, the share computed for the
                    // last recovery line in the loop above.
                    foreach (var item in recoveryOprs)
                    {
                        bonusdetailModels.Add(new BonusdetailModel()
                        {
                            operid = item,
                            bonusrole = "回收人",
                            amt = recoveryShare,
                            bonusremark = "回收提成"
                        });
                    }

                    // The sale side uses the same split and ordering, with saleShare carrying the
                    // last line's value into the sale-operator loop.
                    foreach (var item in saleCooperateOprs)
                    {
                        saleShare = (sumYj / 2 * 0.1M) / (1 + item.Count);
                        if (item.Count > 0)
                        {
                            foreach (var cooperator in item)
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = cooperator,
                                    bonusrole = "出售协同人",
                                    amt = saleShare,
                                    bonusremark = "出售协同人提成"
                                });
                            }
                        }
                    }
                    foreach (var item in saleOprs)
                    {
                        bonusdetailModels.Add(new BonusdetailModel()
                        {
                            operid = item,
                            bonusrole = "出售人",
                            amt = saleShare,
                            bonusremark = "出售提成"
                        });
                    }

                    // The toker pool is divided per head across both sides. Profit 10000 with
                    // three prospecting operators in total gives 200 / 3 ≈ 66.67 each. With none,
                    // no toker rows are added, although the 2% was still deducted from
                    // profitresult.
                    if ((recoveryTokerOprs != null ? recoveryTokerOprs.Sum(t => t.Count) : 0) + (saleTokerOprs != null ? saleTokerOprs.Sum(t => t.Count) : 0) > 0)
                    {
                        tokerAmt = (sumYj * 0.02M) / ((recoveryTokerOprs != null ? recoveryTokerOprs.Sum(t => t.Count) : 0) + (saleTokerOprs != null ? saleTokerOprs.Sum(t => t.Count) : 0));

                        foreach (var item in recoveryTokerOprs)
                        {
                            item.ForEach(m =>
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = m,
                                    bonusrole = "回收拓客员",
                                    amt = tokerAmt,
                                    bonusremark = "回收拓客提成"
                                });
                            });
                        }

                        foreach (var item in saleTokerOprs)
                        {
                            item.ForEach(m =>
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = m,
                                    bonusrole = "出售拓客员",
                                    amt = tokerAmt,
                                    bonusremark = "出售拓客提成"
                                });
                            });
                        }
                    }

                    // Visiting operators get their own line's discount amount rather than a share
                    // of profit. Lines with visitoperid 0 produce no row, and the role depends on
                    // whether the line is a recovery or a sale.
                    foreach (var item in visitOprs)
                    {
                        if (item.visitoperid != 0)
                        {
                            if (item.opertype == (int)OperType.Recovery)
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = item.visitoperid,
                                    bonusrole = "回收上门员",
                                    amt = item.discountamt ?? 0M,
                                    bonusremark = "回收上门提成"
                                });
                            }
                            else
                            {
                                bonusdetailModels.Add(new BonusdetailModel()
                                {
                                    operid = item.visitoperid,
                                    bonusrole = "出售上门员",
                                    amt = item.discountamt ?? 0M,
                                    bonusremark = "出售上门提成"
                                });
                            }
                        }
                    }
                    // The property names bonusmasterModel and bonusdetailModels are the ones
                    // SaveBonus reads from its dynamic argument.
                    return new
                    {
                        bonusmasterModel = result,
                        bonusdetailModels
                    };
                }

            }
            catch (Exception ex)
            {
                // Any exception becomes a null result, which ApprAddBonus treats the same as an
                // order with no detail lines.
                Log.Error("获取工单业绩异常", ex);
                return null;
            }
        }

        /// <summary>
        /// 新增业绩
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public bool SaveBonus(dynamic dy)
        {
            try
            {
                // Serializing and deserializing through JSON turns the dynamic argument, such as
                // the anonymous pair from GetOrderOperBonus, into typed models.
                var bonusmasterModel = SerializeHelper.JsonDeserialize<BonusmasterModel>(SerializeHelper.JsonSerialize(dy.bonusmasterModel));
                List<BonusdetailModel> bonusdetailModels = SerializeHelper.JsonDeserialize<List<BonusdetailModel>>(SerializeHelper.JsonSerialize(dy.bonusdetailModels));
                db.BeginTran();
                // The master is inserted first because its new identity is needed as bonusid on
                // every detail row. The updatetime and createtime columns are left out of the
                // insert.
                int mid = db.Insertable(bonusmasterModel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteReturnIdentity();
                bonusdetailModels.ForEach(m =>
                {
                    m.bonusid = mid;
                });
                db.Insertable(bonusdetailModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.CommitTran();
            }
            catch (Exception ex)
            {
                // A failed detail insert rolls back the master insert too, so the error is logged
                // and false is returned without a partial bonus.
                db.RollbackTran();
                Log.Error("新增业绩异常", ex);
                return false;
            }
            return true;
        }
        #endregion
        #region 修改
        /// <summary>
        /// 修改业绩
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public bool UpdateBonus(dynamic dy)
        {
            try
            {
                var bonusmasterModel = SerializeHelper.JsonDeserialize<BonusmasterModel>(SerializeHelper.JsonSerialize(dy.bonusmasterModel));
                // Details are read from bonusdetailModel, singular, unlike the plural name that
                // SaveBonus reads, so callers must use this name here.
                var bonusdetailModels = SerializeHelper.JsonDeserialize<List<BonusdetailModel>>(SerializeHelper.JsonSerialize(dy.bonusdetailModel));

                db.BeginTran();
                // Master and details are updated by primary key in one transaction, and the
                // timestamp columns are not written.
                db.Updateable(bonusmasterModel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.Updateable(bonusdetailModels).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                db.CommitTran();
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("修改业绩异常", ex);
                return false;
            }
            return true;

        }
        #endregion

        #region 删除

        /// <summary>
        /// 删除业绩操作
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public bool DelBonus(dynamic dy)
        {
            try
            {
                BonusmasterModel bonusmasterModel = SerializeHelper.JsonDeserialize<BonusmasterModel>(SerializeHelper.JsonSerialize(dy.bonusmasterModel));
                List<BonusdetailModel> bonusdetailModels = SerializeHelper.JsonDeserialize<List<BonusdetailModel>>(SerializeHelper.JsonSerialize(dy.bonusdetailModel));

                // Deletion is soft. The caller must send the master already marked with isdel set
                // to Delete; otherwise the request is logged and refused.
                if (bonusmasterModel == null || bonusmasterModel.isdel != (int)IsDel.Delete)
                {
                    Log.Error("删除业绩操作类型错误", null);
                    return false;
                }
                else
                {
                    try
                    {
                        db.BeginTran();
                        // Only the isdel column is written. The condition passed to
                        // UpdateColumnsIF is always true here because of the check above.
                        db.Updateable(bonusmasterModel).UpdateColumnsIF(bonusmasterModel != null && bonusmasterModel.isdel == (int)IsDel.Delete, x => x.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();
                        if (bonusdetailModels != null && bonusdetailModels.Count > 0)
                        {
                            // Only details already marked deleted are written, so details in the
                            // request with another isdel value stay unchanged.
                            db.Updateable(bonusdetailModels.Where(b => b.isdel == (int)IsDel.Delete).ToList()).UpdateColumnsIF(true, x => x.isdel).IgnoreColumns(new string[] { "updatetime", "createtime" }).ExecuteCommand();

                        }
                        db.CommitTran();
                    }
                    catch (Exception ex)
                    {

                        db.RollbackTran();
                        // Rethrowing after the rollback hands the error to the outer catch, which
                        // logs it and returns false.
                        throw ex;
                    }

                }

            }
            catch (Exception ex)
            {
                Log.Error("删除业绩操作异常", ex);
                return false;
            }
            return true;

        }
        #endregion

        #region 查询
        /// <summary>
        /// 获取业绩统计列表 - 分页
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public List<BonusmasterModel> GetBonusModelPage(dynamic dy, out int totalCount, bool isPage = true)
        {
            int pageIndex = 1, pageSize = 10;
            totalCount = 0;

            BonusmasterModel bonusmasterModel = SerializeHelper.JsonDeserialize<BonusmasterModel>(SerializeHelper.JsonSerialize(dy.bonusmasterModel));
            int parsed = 0;
            // PageIndex and PageCount arrive as strings. Values that do not parse fall back to
            // page 1 and 10 rows.
            pageIndex = int.TryParse((string)dy.PageIndex, out parsed) ? parsed : 1;

            pageSize = int.TryParse((string)dy.PageCount, out parsed) ? parsed : 10;
            // Deleted masters are excluded. A nonzero id and a non-blank orderno narrow the
            // search, and the orderno text is matched against either orderno or watchescode. Rows
            // with the newest updatetime come first.
            var list = db.Queryable<BonusmasterModel>().Where(g => g.isdel != (int)IsDel.Delete)
                .WhereIF(bonusmasterModel != null && bonusmasterModel.id != 0, g => g.id == bonusmasterModel.id)
                .WhereIF(bonusmasterModel != null && !string.IsNullOrWhiteSpace(bonusmasterModel.orderno), g => (g.orderno == bonusmasterModel.orderno || g.watchescode == bonusmasterModel.orderno)).OrderByDescending(o => o.updatetime);

            List<BonusmasterModel> result = new List<BonusmasterModel>();
            // Without paging, all matching rows are returned and totalCount stays 0.
            if (!isPage)
            {
                result = list.ToList();
            }
            else
            {
                result = list.ToPageList(pageIndex, pageSize, ref totalCount);
            }

            List<int> bonusmastersIds = result.Select(x => x.id).ToList();
            // Details for the selected masters are loaded in one query and grouped by bonusid,
            // instead of one query per master. This query does not filter on isdel.
            var bonusdetailModels = db.Queryable<BonusdetailModel>().Where(p => bonusmastersIds.Contains(p.bonusid)).ToList().GroupBy(p => p.bonusid).ToDictionary(g => g.Key, g => g.ToList());

            // Each master is copied into a new model with its detail list attached, or an empty
            // list when it has none.
            return result.Select(m => new BonusmasterModel()
            {
                id = m.id,
                orderid = m.orderid,
                orderno = m.orderno,
                watchescode = m.watchescode,
                operid = m.operid,
                isvalid = m.isvalid,
                profit = m.profit,
                sellamt = m.sellamt,
                recamt = m.recamt,
                otheramt = m.otheramt,
                sumdiscountamt = m.sumdiscountamt,
                profitresult = m.profitresult,
                other1 = m.other1,
                other2 = m.other2,
                other3 = m.other3,
                updatetime = m.updatetime,
                createtime = m.createtime,
                bonusdetailModel = bonusdetailModels.TryGetValue(m.id, out List<BonusdetailModel> details) ? details : new List<BonusdetailModel>()
            }).ToList();
        }


        /// <summary>
        /// 获取业绩统计列表 - 不分页
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public List<BonusmasterModel> GetBonusModel(dynamic dy)
        {
            int totalCount = 0;
            // Runs the same query without paging and discards the total count.
            return GetBonusModelPage(dy, out totalCount, false);
        }
        #endregion
    }
}
