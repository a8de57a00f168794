/*
 * Creates, updates, soft-deletes and lists goods, and creates, updates, hard-deletes and lists
 * goods classes, through the shared SqlSugar client `db` inherited from BaseBLL. Each method takes
 * a dynamic payload and turns its named parts (goodsModel, goodsDetailModel, ImgModels,
 * classModel) into typed models with a JSON round trip. Goods writes keep the goods header, its
 * detail row and its images together in one transaction, rolling back on failure and returning
 * false. The goods listing reads headers first, then fetches details and images for those ids in
 * two batch queries and joins them in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using pelnoLio.BLL.Base;
using pelnoLio.Models;
using pelnoLio.Utils;

namespace pelnoLio.BLL
{
    /// <summary>
    /// Write methods log failures with Log and report them as false instead of throwing.
    /// </summary>
    public class GoodsService : BaseBLL
    {
        /// <summary>
        /// 新增商品
        /// </summary>
        public bool SaveGoods(dynamic dy)
        {
            try
            {
                // Serializing the dynamic part and deserializing it into GoodsModel maps the
                // payload onto model properties by name.
                GoodsModel goodsModel = SerializeHelper.JsonDeserialize<GoodsModel>(SerializeHelper.JsonSerialize(dy.goodsModel));
                GoodsDetailModel goodsDetailModel = SerializeHelper.JsonDeserialize<GoodsDetailModel>(SerializeHelper.JsonSerialize(dy.goodsDetailModel));
                // A missing ImgModels part becomes an empty list, so the ForEach calls below have
                // nothing to change.
                List<ImgModel> ImgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels)) ?? new List<ImgModel>();
                db.BeginTran();
                // The new header's identity value becomes the foreign key for the detail row and
                // every image.
                int mid = db.Insertable(goodsModel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                goodsDetailModel.goodsid = mid;
                ImgModels.ForEach(m => m.masterid = mid);
                // Type 20 is the tag that UpdateGoods uses to find and replace this goods item's
                // images.
                ImgModels.ForEach(m => m.imgtype = 20);
                db.Insertable(goodsDetailModel).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.Insertable(ImgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                // Rolling back removes the header row when the detail or image insert fails after
                // it.
                db.RollbackTran();
                Log.Error("新增商品异常", ex);
            }
            return false;
        }
        /// <summary>
        /// 修改商品
        /// </summary>
        public bool UpdateGoods(dynamic dy)
        {
            try
            {
                GoodsModel goodsModel = SerializeHelper.JsonDeserialize<GoodsModel>(SerializeHelper.JsonSerialize(dy.goodsModel));
                GoodsDetailModel goodsDetailModel = SerializeHelper.JsonDeserialize<GoodsDetailModel>(SerializeHelper.JsonSerialize(dy.goodsDetailModel));
                List<ImgModel> ImgModels = SerializeHelper.JsonDeserialize<List<ImgModel>>(SerializeHelper.JsonSerialize(dy.ImgModels));
                db.BeginTran();
                // An opertype above zero marks a stock movement; with zero or less, the detail row
                // is not written and the quantity is not recalculated here.
                if (goodsDetailModel != null && goodsDetailModel.opertype > 0)
                {
                    // 出入库按库中现有数量增减
                    int goodsqty = db.Queryable<GoodsModel>().Where(g => g.id == goodsModel.id).Select(g => g.goodsqty).First();
                    if (goodsDetailModel.opertype == 1)
                    {
                        // Stock in: with a stored quantity of 50 and operqty 5, goodsqty becomes
                        // 55; a null operqty adds 0.
                        goodsModel.goodsqty = goodsqty + goodsDetailModel.operqty.GetValueOrDefault();
                    }
                    else if (goodsDetailModel.opertype == 2)
                    {
                        // Stock out: with 50 stored and operqty 5, goodsqty becomes 45.
                        goodsModel.goodsqty = goodsqty - goodsDetailModel.operqty.GetValueOrDefault();
                    }
                    else if (goodsDetailModel.opertype == 3)
                    {
                    }
                    else
                    {
                        // Any other positive type rolls back and returns false before anything is
                        // written.
                        db.RollbackTran();
                        Log.Error("修改商品操作明细类型错误", null);
                        return false;
                    }
                    // Types 1, 2 and 3 all update the detail row; type 3 leaves the quantity
                    // untouched.
                    db.Updateable(goodsDetailModel).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                }
                // An id of 0 means there is no target row, so neither the header nor the images
                // are written.
                if (goodsModel != null && goodsModel.id != 0)
                {
                    // For stock in or out, only goodsqty is written and the other header fields in
                    // the payload are ignored; otherwise every column except the timestamps is
                    // overwritten from the payload.
                    db.Updateable(goodsModel).UpdateColumnsIF(goodsDetailModel != null && (goodsDetailModel.opertype == 1
                        || goodsDetailModel.opertype == 2), g => g.goodsqty)
                        .IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    // A null or empty image list keeps the existing images.
                    if (ImgModels != null && ImgModels.Count > 0)
                    {
                        // Existing type-20 images for this goods id are deleted before the new
                        // list is inserted; the new images are stored with the masterid and
                        // imgtype the caller sent.
                        db.Deleteable<ImgModel>().Where(i => i.masterid == goodsModel.id && i.imgtype == 20).ExecuteCommand();
                        db.Insertable(ImgModels).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                    }
                }
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("修改商品操作异常", ex);
            }
            return false;
        }
        /// <summary>
        /// 删除商品
        /// </summary>
        public bool DelGoods(dynamic dy)
        {
            try
            {
                GoodsModel goodsModel = SerializeHelper.JsonDeserialize<GoodsModel>(SerializeHelper.JsonSerialize(dy.goodsModel));

                // The request is accepted only when the payload already carries the Delete value
                // in isdel.
                if (goodsModel != null && goodsModel.isdel == (int)IsDel.Delete)
                {
                    try
                    {
                        db.BeginTran();
                        // The condition is always true in this branch, so only isdel is written;
                        // the row remains and the listing below filters it out.
                        db.Updateable(goodsModel).UpdateColumnsIF( goodsModel != null && goodsModel.isdel == (int)IsDel.Delete, g => g.isdel)
                        .IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                        db.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        db.RollbackTran();
                        // Rethrowing after the rollback lets the outer catch log the error and
                        // return false.
                        throw ex;
                    }
                    return true;
                }
                else
                {
                    Log.Error("删除商品操作类型错误", null);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("删除商品操作异常", ex);
            }
            return false;
        }
        /// <summary>
        /// 获取商品列表
        /// </summary>
        public List<GoodsApiModel> GetGoodsModelPage(dynamic dy, out int totalCount, bool isPage = true)
        {
            GoodsModel goodsModel = SerializeHelper.JsonDeserialize<GoodsModel>(SerializeHelper.JsonSerialize(dy.goodsModel));
            int index = 1;
            int size = 10;
            totalCount = 0;
            int parsed;
            // A missing or non-numeric PageIndex falls back to page 1, and PageCount falls back to
            // 10.
            index = int.TryParse((string)dy.PageIndex, out parsed) ? parsed : 1;
            size = int.TryParse((string)dy.PageCount, out parsed) ? parsed : 10;
            // Deleted goods are always excluded; the id and exact-name filters apply only when the
            // payload provides them.
            var query = db.Queryable<GoodsModel>().Where(g => g.isdel != (int)IsDel.Delete)
                .WhereIF(goodsModel != null && goodsModel.id!=0, g => g.id == goodsModel.id)
                .WhereIF(goodsModel != null && !string.IsNullOrWhiteSpace(goodsModel.goodsname), g => g.goodsname == goodsModel.goodsname)
                .OrderByDescending(o => o.updatetime);
            // ToPageList fills totalCount; PageIndex 2 with PageCount 10 returns rows 11–20. The
            // unpaged path leaves totalCount at 0.
            var goodsModels = isPage ? query.ToPageList(index, size, ref totalCount) : query.ToList();
            var goodsIds = goodsModels.Select(x => x.id).ToList();
            // One query loads the details for all listed goods, and grouping by goodsid gives each
            // goods item its own list; detail rows are not filtered by isdel.
            var goodsDetails = db
            .Queryable<GoodsDetailModel>().Where(p => goodsIds.Contains(p.goodsid)).ToList()
            .GroupBy(p => p.goodsid).ToDictionary(g => g.Key, g => g.ToList());
            // Images are matched by masterid alone, so images of any imgtype on these ids are
            // included; deleted images are excluded.
            var imgModels = db
            .Queryable<ImgModel>().Where(p => goodsIds.Contains(p.masterid)).Where(p=>p.isdel != (int)IsDel.Delete).ToList()
            .GroupBy(p => p.masterid).ToDictionary(g => g.Key, g => g.ToList());
            // Each result carries the header fields both flat and as a nested GoodsModel copy;
            // goods with no details or images get empty lists rather than null.
            var dynamicGoodsModels = goodsModels.Select(m => new GoodsApiModel { id = m.id, goodsname = m.goodsname, goodsprc = m.goodsprc, goodsqty = m.goodsqty, goodsunit = m.goodsunit,
                goodsremark = m.goodsremark, goodsimgurl = m.goodsimgurl, other1 = m.other1, other2 = m.other2, other3 = m.other3, classid=m.classid,
                updatetime = m.updatetime, createtime = m.createtime,
                goodsModel = new GoodsModel {id = m.id, goodsname = m.goodsname, goodsprc = m.goodsprc, goodsqty = m.goodsqty, goodsunit = m.goodsunit,
                    goodsremark = m.goodsremark, goodsimgurl = m.goodsimgurl, other1 = m.other1, other2 = m.other2, other3 = m.other3, classid = m.classid,
                    updatetime = m.updatetime, createtime = m.createtime },
                goodsDetailModel = goodsDetails.TryGetValue(m.id, out var goodsdetails) ? goodsdetails : new List<GoodsDetailModel>(),
                imgModels = imgModels.TryGetValue(m.id, out var img) ? img : new List<ImgModel> ()
            })
            .ToList();
            return dynamicGoodsModels;
            
        }
        /// <summary>
        /// 获取商品列表（不分页）
        /// </summary>
        public List<GoodsApiModel> GetGoodsModel(dynamic dy)
        {
            int totalCount = 0;
            // Unpaged mode ignores PageIndex and PageCount, and the count is discarded.
            return GetGoodsModelPage(dy, out totalCount, false);
        }
        /// <summary>
        /// 新增类别
        /// </summary>
        public bool SaveClass(dynamic dy)
        {
            try
            {
                ClassModel classModel = SerializeHelper.JsonDeserialize<ClassModel>(SerializeHelper.JsonSerialize(dy.classModel));
                db.BeginTran();
                // The returned identity is not used; success is reported only as true.
                db.Insertable(classModel).IgnoreColumns("updatetime", "createtime").ExecuteReturnIdentity();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("新增类别异常", ex);
            }
            return false;
        }
        /// <summary>
        /// 修改类别
        /// </summary>
        public bool UpdateClass(dynamic dy)
        {
            try
            {
                ClassModel classModel = SerializeHelper.JsonDeserialize<ClassModel>(SerializeHelper.JsonSerialize(dy.classModel));
                
                db.BeginTran();
                // Every column except the timestamps is written from the payload, so properties
                // missing from the payload are saved with their default values.
                db.Updateable(classModel).IgnoreColumns("updatetime", "createtime").ExecuteCommand();
                db.CommitTran();
                return true;
            }
            catch (Exception ex)
            {
                db.RollbackTran();
                Log.Error("修改商品操作异常", ex);
            }
            return false;
        }
        /// <summary>
        /// 删除类别
        /// </summary>
        public bool DelClass(dynamic dy)
        {
            try
            {
                ClassModel classModel = SerializeHelper.JsonDeserialize<ClassModel>(SerializeHelper.JsonSerialize(dy.classModel));

                if (classModel != null)
                {
                    try
                    {
                        db.BeginTran();
                        // The class row is deleted outright by its key; goods whose classid refers
                        // to it are left unchanged.
                        db.Deleteable(classModel).ExecuteCommand();
                        db.CommitTran();
                    }
                    catch (Exception ex)
                    {
                        db.RollbackTran();
                        throw ex;
                    }
                    return true;
                }
                else
                {
                    Log.Error("删除操作类型错误", null);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.Error("删除操作类型错误", ex);
            }
            return false;
        }
        
        /// <summary>
        /// 获取列表
        /// </summary>
        public List<ClassModel> GetClassModel()
        {
            // Classes are returned in ascending classsort order, with no delete filter.
            return db.Queryable<ClassModel>().OrderBy(o=>o.classsort, OrderByType.Asc).ToList();
        }
    }
}
