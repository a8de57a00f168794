/*
 * Flattens per-detail image and payment lists out of prebuilt dictionaries keyed by order-detail
 * id, and runs two raw SQL reports through db.Ado that return dynamic rows. Each method logs any
 * exception and returns an empty list instead of throwing, so callers always get a non-null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    public partial class OrderService : BaseBLL
    {
        /// <summary>
        /// 获取图片对象
        /// </summary>
        public List<ImgModel> GetImgModels(List<OrderdetailMdoel> orderdetailMdoels, Dictionary<int, List<ImgModel>> imgModels)
        {
            try
            {
                // A null or empty detail list short-circuits to a new empty list.
                if (orderdetailMdoels == null || orderdetailMdoels.Count <= 0)
                {
                    return new List<ImgModel>();
                }
                var detailIds = orderdetailMdoels.Select(x => x.id).ToList();
                var models = new List<ImgModel>();
                foreach (var item in detailIds)
                {
                    List<ImgModel> found;
                    // Detail ids missing from the dictionary add nothing; a detail id that appears
                    // twice adds its images twice, and output follows detail order.
                    var imgs = imgModels.TryGetValue(item, out found) ? found : new List<ImgModel>();
                    // A dictionary entry holding null is skipped rather than passed to AddRange.
                    if (imgs != null && imgs.Count > 0)
                    {
                        models.AddRange(imgs);
                    }
                }
                return models;
            }
            catch (Exception ex)
            {
                // A null dictionary throws here and lands in this handler, so the caller cannot
                // tell a failure from a detail with no images.
                Log.Error("获取工单分页方法中获取图片对象报错", ex);
                return new List<ImgModel>();
            }

        }
        /// <summary>
        /// 获取支付对象
        /// </summary>
        public List<PayModel> GetPayModels(List<OrderdetailMdoel> orderdetailMdoels, Dictionary<int, List<PayModel>> payModels)
        {
            try
            {
                if (orderdetailMdoels == null || orderdetailMdoels.Count <= 0)
                {
                    return new List<PayModel>();
                }
                var detailIds = orderdetailMdoels.Select(x => x.id).ToList();
                var models = new List<PayModel>();
                foreach (var item in detailIds)
                {
                    List<PayModel> found;
                    // Same lookup as for images: missing ids contribute nothing, and results keep
                    // detail order.
                    var pays = payModels.TryGetValue(item, out found) ? found : new List<PayModel>();
                    if (pays != null && pays.Count > 0)
                    {
                        models.AddRange(pays);
                    }
                }
                return models;
            }
            catch (Exception ex)
            {

                Log.Error("获取工单分页方法中获取支付对象报错", ex);
                return new List<PayModel>();
            }

        }

        public List<dynamic> GetAssetList(dynamic dy)
        {
            try
            {
                // Nets payamt per operator of role 19: listed paytypes add and every other paytype
                // subtracts, e.g. paytype 2 for 100 plus paytype 3 for 30 gives 70. The inner
                // joins drop payments whose operator or role row is absent.
                string sql = @"
SELECT 
    u.id AS userid,
    u.name AS username,
    SUM(CASE 
        WHEN p.paytype IN (2, 4, 5, 12, 31) THEN p.payamt
        ELSE -p.payamt
    END) AS amt
FROM PayModel p
INNER JOIN UserModel u ON p.operid = u.id
INNER JOIN RoleModel r ON u.roleid = r.id
WHERE p.operid IS NOT NULL
  AND r.id = 19
GROUP BY u.id, u.name
ORDER BY amt DESC";
                // The query is sent without parameters, so the dy argument does not affect the
                // result.
                return db.Ado.SqlQuery<dynamic>(sql, null).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("查询流动资产异常！", ex);
            }
            return new List<dynamic>();
        }


        public List<dynamic> GetfixedAssetList(dynamic dy)
        {
            try
            {
                // Both halves must list the same columns in the same order; each half fills the
                // other's columns with NULL, and titletype (0 order, 1 goods) tells the row kinds
                // apart.
                string sql = @"
SELECT 
    '【回收】' as title,
	  0 as titletype,
    watchesbrand,
    watchestype,
    watchesyear,
    watchescode,
    odertype,
    fixamt,
    NULL as goodsname,
    NULL as goodsprc,
    NULL as goodsqty,
    NULL as goodsunit,
    NULL as goodsremark,
    NULL as classid
FROM ordermastermodel 
WHERE odertype in (1,2,3,4,5,6,9)

UNION ALL

SELECT 
    '【商品】' as title,
		1 as titletype,
    NULL as watchesbrand,
    NULL as watchestype,
    NULL as watchesyear,
    NULL as watchescode,
    NULL as odertype,
    NULL as fixamt,
    goodsname,
    goodsprc,
    goodsqty,
    goodsunit,
    goodsremark,
    classid
FROM goodsmodel;";
                return db.Ado.SqlQuery<dynamic>(sql, null).ToList();
            }
            catch (Exception ex)
            {
                Log.Error("查询流动资产异常！", ex);
            }
            // Reached only after an exception has been caught and logged.
            return new List<dynamic>();
        }

    }
}
