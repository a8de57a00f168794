/*
 * Covers the goods endpoints: saving goods with a stock movement and an image, and reading them
 * singly or by page. Stock is changed through UpdateGoods, goods are deleted, and goods classes
 * are listed in sort order. The SaveGoods helper saves one item and reads it back by a name made
 * with Code, so each test finds only its own rows. Local functions inside the tests wrap repeated
 * update and read calls around a fixed goods id.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class GoodsTests
    {
        /// <summary>
        /// Saves goods priced 12.5, using qty both as the stored quantity and as an inbound
        /// movement of opertype 0, with one image named after the goods. It then returns the one
        /// goods found by that name, and Single fails if the name matches none or several.
        /// </summary>
        static JToken SaveGoods(string name, int qty = 10)
        {
            Assert.True((bool)Ok(Post("api/Goods/SaveGoods", new
            {
                goodsModel = new { goodsname = name, goodsprc = 12.5m, goodsqty = qty, goodsunit = "pcs" },
                goodsDetailModel = new { opertype = 0, operqty = qty, operremark = "in" },
                ImgModels = new[] { new { imgurl = "/Uploads/Images/" + name + ".png" } }
            })));
            return Ok(Post("api/Goods/GetGoods", new { goodsModel = new { goodsname = name } })).Single();
        }

        [Fact]
        public void SaveGoods_then_GetGoods_gives_the_goods_with_details_and_images()
        {
            string name = Code();
            var goods = SaveGoods(name);
            Assert.Equal(12.5m, (decimal)goods["goodsprc"]);
            Assert.Equal(10, (int)goods["goodsDetailModel"].Single()["operqty"]);
            // The image saved with the goods comes back with imgtype 20 and the URL as sent.
            Assert.Contains(goods["imgModels"], i => (int)i["imgtype"] == 20 && (string)i["imgurl"] == "/Uploads/Images/" + name + ".png");

            // A body with an empty goodsDetailModel and no ImgModels is still accepted and saves
            // exactly one goods row.
            Assert.True((bool)Ok(Post("api/Goods/SaveGoods", new { goodsModel = new { goodsname = name + "b" }, goodsDetailModel = new { } })));
            Assert.Single(Ok(Post("api/Goods/GetGoods", new { goodsModel = new { goodsname = name + "b" } })));
        }

        [Fact]
        public void GetGoodsPage_pages_with_the_total()
        {
            string name = Code();
            SaveGoods(name);
            SaveGoods(Code());
            // The first query is narrowed by this test's name, so the other goods saved just
            // before it are left out.
            var page = Post("api/Goods/GetGoodsPage", new { goodsModel = new { goodsname = name }, PageIndex = 1, PageCount = 10 });
            Assert.Equal(name, (string)Ok(page).Single()["goodsname"]);
            Assert.Equal(1, (int)page["Total"]);

            // PageCount 1 returns one row while Total stays above 1, so Total counts every match,
            // not just the page.
            var all = Post("api/Goods/GetGoodsPage", new { PageIndex = 1, PageCount = 1 });
            Assert.Single(Ok(all));
            Assert.True((int)all["Total"] > 1);
        }

        [Fact]
        public void UpdateGoods_adds_and_takes_the_stored_quantity_replaces_its_images_and_refuses_another_opertype()
        {
            string name = Code();
            int id = (int)SaveGoods(name)["id"];
            // Each update moves 5 units with the given opertype and sends a new imgtype-20 image.
            // The goodsqty sent in the body is not what sets the stock, as the checks below show.
            JToken Update(int opertype, int qty) => Ok(Post("api/Goods/UpdateGoods", new
            {
                goodsModel = new { id, goodsname = name, goodsqty = qty },
                goodsDetailModel = new { opertype, operqty = 5 },
                ImgModels = new[] { new { imgurl = "new" + opertype + ".png", masterid = id, imgtype = 20 } }
            }));
            JToken Goods() => Ok(Post("api/Goods/GetGoods", new { goodsModel = new { id } })).Single();
            int Qty() => (int)Goods()["goodsqty"];
            // An imgtype-1 image is added under the goods id as masterid through the order
            // endpoint. It shows that replacing the goods images leaves images of another type
            // alone.
            Assert.True((bool)Ok(Post("api/Order/UpdateOrderImg", new { ImgModels = new[] { new { imgurl = "order.jpg", masterid = id, imgtype = 1 } } })));

            // Opertype 1 adds the 5 to the stored 10, giving 15, even though goodsqty 0 was sent.
            Assert.True((bool)Update(1, 0));
            Assert.Equal(15, Qty());
            var urls = Goods()["imgModels"].Select(i => (string)i["imgurl"]).ToList();
            // The image saved with the goods is gone and new1.png is present, while order.jpg with
            // imgtype 1 remains.
            Assert.DoesNotContain("/Uploads/Images/" + name + ".png", urls);
            Assert.Contains("new1.png", urls);
            Assert.Contains("order.jpg", urls);
            // Opertype 2 takes the 5 back off: 15 − 5 = 10.
            Assert.True((bool)Update(2, 0));
            Assert.Equal(10, Qty());
            // Opertype 4 answers false and the quantity stays at 10.
            Assert.False((bool)Update(4, 10));
            Assert.Equal(10, Qty());
        }

        [Fact]
        public void DelGoods_hides_the_goods_and_refuses_isdel_other_than_1()
        {
            string name = Code();
            int id = (int)SaveGoods(name)["id"];
            // isdel 0 is refused. After isdel 1, GetGoods by id finds nothing.
            Assert.False((bool)Ok(Post("api/Goods/DelGoods", new { goodsModel = new { id, isdel = 0 } })));
            Assert.True((bool)Ok(Post("api/Goods/DelGoods", new { goodsModel = new { id, isdel = 1 } })));
            Assert.Empty(Ok(Post("api/Goods/GetGoods", new { goodsModel = new { id } })));
        }

        [Fact]
        public void Classes_come_back_in_classsort_order_and_are_updated_and_deleted()
        {
            string name = Code();
            Ok(Post("api/Goods/SaveClass", new { classModel = new { classname = name + "b", classsort = 2 } }));
            Ok(Post("api/Goods/SaveClass", new { classModel = new { classname = name + "a", classsort = 1 } }));
            // GetClass returns every class, so the list is narrowed to names starting with this
            // test's code.
            JToken[] Mine() => Ok(Post("api/Goods/GetClass", new { })).Where(c => ((string)c["classname"]).StartsWith(name)).ToArray();
            // The classes were saved b then a but come back a then b, following classsort 1 and 2.
            Assert.Equal(new[] { name + "a", name + "b" }, Mine().Select(c => (string)c["classname"]));

            int id = (int)Mine()[0]["id"];
            // Renaming the first class to c with classsort 3 moves it after b.
            Assert.True((bool)Ok(Post("api/Goods/UpdateClass", new { classModel = new { id, classname = name + "c", classsort = 3 } })));
            Assert.Equal(new[] { name + "b", name + "c" }, Mine().Select(c => (string)c["classname"]));

            // DelClass needs only the id, and afterwards just b is left.
            Assert.True((bool)Ok(Post("api/Goods/DelClass", new { classModel = new { id } })));
            Assert.Equal(new[] { name + "b" }, Mine().Select(c => (string)c["classname"]));
        }
    }
}
