/*
 * Covers the api/NewOrder endpoints, which save recovery and sale orders and number them. They
 * also read orders back singly or by page, and move them through check, pricing, refund and
 * deletion. Most tests build an order with SaveOrder or OrderBody under a fresh watch code and a
 * fresh user, post a change, then read the order again through Order. Some tests turn the body
 * into a JObject and edit it, to reach cases the builders do not produce.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class NewOrderTests
    {
        static string OrderNo(JToken order) => (string)order["orderno"];

        [Fact]
        public void SaveOrder_numbers_the_order_by_day_and_sequence()
        {
            int user = UserId(Code());
            // Two orders are saved one after the other by the same user, so their sequence numbers
            // can be compared.
            string first = OrderNo(SaveOrder(Code(), user)), second = OrderNo(SaveOrder(Code(), user));

            // A number is six date digits then a three-digit sequence. Substring(6) is therefore
            // the sequence, and the second order's must be the first's plus one.
            string today = DateTime.Now.ToString("yyMMdd");
            Assert.Matches("^" + today + "[0-9]{3}$", first);
            Assert.Equal(int.Parse(first.Substring(6)) + 1, int.Parse(second.Substring(6)));
            // A sale, odertype 5, draws its sellorderno from the same sequence, one after the
            // second order.
            string sale = (string)SaveOrder(Code(), user, odertype: 5)["sellorderno"];
            Assert.Equal(int.Parse(second.Substring(6)) + 1, int.Parse(sale.Substring(6)));
        }

        [Fact]
        public void SaveOrder_and_SaveOrderNewDou_store_the_summary_payments_once_for_several_watches()
        {
            // The same body is posted to both endpoints, each round with fresh codes and a fresh
            // user.
            foreach (var path in new[] { "api/NewOrder/SaveOrder", "api/NewOrder/SaveOrderNewDou" })
            {
                string first = Code(), second = Code();
                int user = UserId(Code());
                var body = JObject.FromObject(OrderBody(first, user));
                // DeepClone gives the second watch its own copy, so setting its watchescode leaves
                // the first watch unchanged.
                var watch = body["watchesList"][0].DeepClone();
                watch["ordermasterModel"]["watchescode"] = second;
                ((JArray)body["watchesList"]).Add(watch);
                // One payment of 100 is attached at the body level, not to either watch.
                body["PayModels"] = JArray.FromObject(new[] { Pay(2, 100, user) });
                Assert.True((bool)Ok(Post(path, body)));
                // A summed count of 1 means the payment is stored against one of the two watches
                // only, not copied to each.
                Assert.Equal(1, Order(first)["payModels"].Count() + Order(second)["payModels"].Count());
            }
        }

        [Fact]
        public void SaveOrder_refuses_an_opertype_other_than_recovery_and_sale_and_writes_nothing()
        {
            string code = Code();
            var body = JObject.FromObject(OrderBody(code, UserId(Code())));
            // Opertype 3 on the detail is refused.
            body["orderdetailMdoel"]["opertype"] = 3;
            Assert.False((bool)Ok(Post("api/NewOrder/SaveOrder", body)));
            body["orderdetailMdoel"]["opertype"] = 1;
            // With the detail back at 1, odertype 3 on the watch is refused too. The GetOrder
            // check that follows shows neither attempt left an order behind.
            body["watchesList"][0]["ordermasterModel"]["odertype"] = 3;
            Assert.False((bool)Ok(Post("api/NewOrder/SaveOrder", body)));
            Assert.Empty(Ok(Post("api/NewOrder/GetOrder", new { OrdermasterModel = new { orderno = code } })));
        }

        [Fact]
        public void SaveOrderNewDou_without_an_operid_answers_false_with_the_reason()
        {
            string code = Code();
            // operid 0 is refused with false, and the reason comes back in Message.
            var refused = Post("api/NewOrder/SaveOrderNewDou", OrderBody(code, 0));
            Assert.False((bool)Ok(refused));
            Assert.Equal("提交人（报单业务员）不能为空", (string)refused["Message"]);

            var body = JObject.FromObject(OrderBody(code, UserId(Code())));
            // An orderno set on the detail is kept as given, so the saved detail reads H followed
            // by the code.
            body["orderdetailMdoel"]["orderno"] = "H" + code;
            Assert.True((bool)Ok(Post("api/NewOrder/SaveOrderNewDou", body)));
            Assert.Equal("H" + code, (string)Order(code)["orderdetailMdoels"].Single()["orderno"]);
        }

        [Fact]
        public void GetOrder_and_GetOrderPage_give_the_order_with_details_images_and_payments()
        {
            string code = Code();
            int user = UserId(Code());
            var order = SaveOrder(code, user, pays: new[] { Pay(2, 300, user, 5) });
            // Comparing the serialized strings requires SaveOrder's returned order and GetOrder's
            // answer to match field for field.
            Assert.Equal(order.ToString(), Order(code, "api/NewOrder/GetOrder").ToString());
            Assert.Equal(300m, (decimal)order["payModels"].Single()["payamt"]);
            Assert.Contains(order["imgModels"], i => (string)i["imgurl"] == "/Uploads/Images/" + code + ".jpg");

            int id = (int)order["id"];
            // A check is added so the order has two details for the page query below.
            Assert.True((bool)Ok(Post("api/NewOrder/SaveCheck", new { OrdermasterModel = new { id, odertype = 6 }, OrderdetailMdoel = new { masterid = id, orderno = OrderNo(order) }, ImgModels = new object[0] })));
            var page = Post("api/NewOrder/GetOrderPage", new { OrdermasterModel = new { orderno = OrderNo(order) }, PageIndex = 1, PageCount = 10 });
            var found = Ok(page).Single();
            Assert.Equal(1, (int)page["Total"]);
            Assert.Equal(code, (string)found["watchescode"]);
            // The two details are the one from SaveOrder and the check detail, and one of them
            // carries the saving user as operid.
            Assert.Equal(2, found["orderdetailMdoels"].Count());
            Assert.Contains(found["orderdetailMdoels"], d => (int)d["operid"] == user);
        }

        [Fact]
        public void GetWatchsPage_pages_by_watch_code_and_type_with_the_total()
        {
            string code = Code();
            SaveOrder(code, UserId(Code()));
            // Filtered by watch code and odertype 1, the page holds the one order and Total is 1.
            var page = Post("api/NewOrder/GetWatchsPage", new { OrdermasterModel = new { watchescode = code, odertype = 1 }, PageIndex = 1, PageCount = 5 });
            Assert.Equal(code, (string)Ok(page).Single()["watchescode"]);
            Assert.Equal(1, (int)page["Total"]);
            // Without a PageIndex the answer is empty even for a matching code.
            Assert.Empty(Ok(Post("api/NewOrder/GetWatchsPage", new { OrdermasterModel = new { watchescode = code } })));
            // With no filter, every row returned has odertype 4; an empty list would pass as well.
            Assert.All(Ok(Post("api/NewOrder/GetWatchsPage", new { PageIndex = 1 })), w => Assert.Equal(4, (int)w["odertype"]));
        }

        [Fact]
        public void UpdateOrder_changes_what_GetOrder_returns()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            // The master and the detail are edited in place on the saved order's JSON and posted
            // back. OrdermasterModel is sent as an array here.
            var master = (JObject)order["ordermasterModel"];
            master["watchesbrand"] = "Omega";
            var detail = order["orderdetailMdoels"].Single();
            detail["remark"] = "checked";

            // One payment of type 4 for 50 is sent along with the edits.
            Assert.True((bool)Ok(Post("api/NewOrder/UpdateOrder", new { OrdermasterModel = new[] { master }, OrderdetailMdoel = detail, ImgModels = new object[0], PayModels = new[] { Pay(4, 50, 0) } })));
            order = Order(code);
            Assert.Equal("Omega", (string)order["watchesbrand"]);
            Assert.Equal("checked", (string)order["orderdetailMdoels"].Single()["remark"]);
        }

        [Fact]
        public void SaveCheck_sets_the_type_and_adds_a_check_detail()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            int id = (int)order["id"];
            // SaveCheck with odertype 6 changes the master type and adds a detail with opertype 8.
            Assert.True((bool)Ok(Post("api/NewOrder/SaveCheck", new
            {
                OrdermasterModel = new { id, odertype = 6 },
                OrderdetailMdoel = new { masterid = id, orderno = OrderNo(order) },
                ImgModels = new[] { new { imgurl = "check.jpg" } }
            })));
            order = Order(code);
            Assert.Equal(6, (int)order["odertype"]);
            Assert.Contains(order["orderdetailMdoels"], d => (int)d["opertype"] == 8);
        }

        [Fact]
        public void SaveChange_to_pricing_tells_every_pricer()
        {
            string code = Code();
            // Both role strings hold 1001, but only the pricer's also holds 2305.
            int pricer = UserId(Code(), RoleId(Code(), "1001;2305;")), other = UserId(Code(), RoleId(Code(), "1001;"));
            var order = SaveOrder(code, UserId(Code()));
            // Opertype 4 moves the order to odertype 4 and sends messages to users.
            Assert.True((bool)Ok(Post("api/NewOrder/SaveChange", new
            {
                OrdermasterModel = new { id = (int)order["id"], orderno = OrderNo(order) },
                OrderdetailMdoel = new { opertype = 4, orderno = OrderNo(order) },
                ImgModels = new object[0],
                PayModels = new object[0]
            })));
            Assert.Equal(4, (int)Order(code)["odertype"]);
            // Messages belong to this order when other1 equals its number, and only their
            // recipients are kept.
            var told = Ok(Get("api/User/GetMsgList")).Where(m => (string)m["other1"] == OrderNo(order)).Select(m => (int)m["operid"]).ToList();
            Assert.Contains(pricer, told);
            Assert.DoesNotContain(other, told);

            // Opertype 5 is refused.
            Assert.False((bool)Ok(Post("api/NewOrder/SaveChange", new { OrdermasterModel = new { id = 1 }, OrderdetailMdoel = new { opertype = 5 }, ImgModels = new object[0], PayModels = new object[0] })));
            // Opertype 9 is accepted without an orderno and sets odertype 9.
            Assert.True((bool)Ok(Post("api/NewOrder/SaveChange", new { OrdermasterModel = new { id = (int)order["id"] }, OrderdetailMdoel = new { opertype = 9 }, ImgModels = new object[0], PayModels = new object[0] })));
            Assert.Equal(9, (int)Order(code)["odertype"]);
        }

        [Fact]
        public void SaverRefund_keeps_the_refunds_images_and_payments_and_a_refusal_sets_the_order_back_to_recovery()
        {
            string code = Code();
            // The order is saved as a sale, odertype 5, so it has the sellorderno the refund
            // details carry.
            var order = SaveOrder(code, UserId(Code()), odertype: 5);
            object Body(int opertype) => new
            {
                OrdermasterModel = new { id = (int)order["id"], odertype = 5 },
                OrderdetailMdoel = new { opertype, orderno = (string)order["sellorderno"] },
                ImgModels = new[] { new { imgurl = "refund" + code + ".jpg" } },
                PayModels = new[] { Pay(9, 30, 0) }
            };
            // Opertype 7 is refused. Opertype 9 is accepted and keeps its image and its single
            // payment of 30.
            Assert.False((bool)Ok(Post("api/NewOrder/SaverRefund", Body(7))));
            Assert.True((bool)Ok(Post("api/NewOrder/SaverRefund", Body(9))));
            order = Order(code);
            Assert.Contains(order["imgModels"], i => (string)i["imgurl"] == "refund" + code + ".jpg");
            Assert.Equal(30m, (decimal)order["payModels"].Single()["payamt"]);
            // Opertype 13 sets the order back to odertype 1.
            Assert.True((bool)Ok(Post("api/NewOrder/SaverRefund", Body(13))));
            Assert.Equal(1, (int)Order(code)["odertype"]);
        }

        [Fact]
        public void DelOrder_deletes_the_detail_only_with_isdel_1()
        {
            string code = Code();
            // The saved detail is posted back with only isdel changed.
            var detail = (JObject)SaveOrder(code, UserId(Code()))["orderdetailMdoels"].Single();
            detail["isdel"] = 0;
            // isdel 0 answers false. isdel 1 deletes the detail, leaving the order with no
            // details.
            Assert.False((bool)Ok(Post("api/NewOrder/DelOrder", new { OrderdetailMdoel = detail })));
            detail["isdel"] = 1;
            Assert.True((bool)Ok(Post("api/NewOrder/DelOrder", new { OrderdetailMdoel = detail })));
            Assert.Empty(Order(code)["orderdetailMdoels"]);
        }
    }
}
