/*
 * Covers the api/Order endpoints and the sheet exports built on them. They save and read orders
 * and update masters, details, images and payments. Other areas are approval with its bonus, sell
 * price fixing, branch and operator ledgers, transfers, assets, performance, goods sales, check,
 * pricing, refund, deletion and image upload. Each test makes fresh codes, users and branches, so
 * sums and totals count only its rows, except where an endpoint lists all rows and the test picks
 * its own out. Ledger builds the shared ledger case, and Call posts to an action and returns its
 * boolean result.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// For the actions that answer true or false: the cast fails the test if Result is anything
        /// else.
        /// </summary>
        static bool Call(string action, object body) => (bool)Ok(Post("api/Order/" + action, body));

        /// <summary>A branch, its operator and an order with income 2 (300) and 4 (50) and payment 1 (100).</summary>
        static (string code, string branchName, int branch, string userName, int user) Ledger(int roleid = 0)
        {
            string code = Code(), branchName = "b" + code, userName = "u" + code;
            // The user is tied to the new branch and given the role, so branch and operator
            // reports see the same three payments.
            int branch = BranchId(branchName), user = UserId(userName, roleid, branch);
            // Per the summary, 300 + 50 = 350 is income and 100 is paid, leaving 350 − 100 = 250.
            // The report tests below check these three figures.
            SaveOrder(code, user, branchid: branch, pays: new[] { Pay(2, 300, user), Pay(1, 100, user), Pay(4, 50, user) });
            return (code, branchName, branch, userName, user);
        }

        /// <summary>
        /// Adds roles until RoleId hands out an id of at least 19, then returns 19 itself rather
        /// than the last id. Later users can therefore be given role 19.
        /// </summary>
        static int Role19()
        {
            int id;
            // Earlier ids are discarded; only the stop condition reads them.
            do { id = RoleId(Code()); } while (id < 19);
            return 19;
        }

        [Fact]
        public void SaveOrder_is_found_by_GetOrder_and_GetOrderPage_with_details_images_and_payments()
        {
            string code = Code();
            int user = UserId(Code());
            // The body from OrderBody is posted straight to the Order controller, with one payment
            // of 300.
            Assert.True(Call("SaveOrder", OrderBody(code, user, pays: new[] { Pay(2, 300, user) })));

            var order = Order(code);
            Assert.Equal(user, (int)order["orderdetailMdoels"].Single()["operid"]);
            Assert.Contains(order["imgModels"], i => (string)i["imgurl"] == "/Uploads/Images/" + code + ".jpg");
            Assert.Equal(300m, (decimal)order["payModels"].Single()["payamt"]);

            var page = Post("api/Order/GetOrderPage", new { OrdermasterModel = new { orderno = code }, PageIndex = 1, PageCount = 10 });
            Assert.Equal(1, (int)page["Total"]);
            // The page's payments must serialize the same as GetOrder's.
            Assert.Equal(order["payModels"].ToString(), Ok(page).Single()["payModels"].ToString());
        }

        [Fact]
        public void UpdateOrder_changes_the_master_the_detail_and_adds_payments()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()), pays: new[] { Pay(2, 300, 0) });
            order["ordermasterModel"]["watchesbrand"] = "Omega";
            order["orderdetailMdoels"][0]["remark"] = "checked";
            // The saved master and first detail are edited in their JSON and posted back with one
            // new payment of 80.
            Assert.True(Call("UpdateOrder", new { OrdermasterModel = order["ordermasterModel"], OrderdetailMdoel = order["orderdetailMdoels"][0], ImgModels = new object[0], PayModels = new[] { Pay(4, 80, 0) } }));

            order = Order(code);
            Assert.Equal("Omega", (string)order["watchesbrand"]);
            Assert.Equal("checked", (string)order["orderdetailMdoels"][0]["remark"]);
            // The existing 300 is kept and the 80 is added. Sorting descending makes the check
            // independent of list order.
            Assert.Equal(new[] { 300m, 80m }, order["payModels"].Select(p => (decimal)p["payamt"]).OrderByDescending(a => a));
        }

        [Fact]
        public void UpdateOrderImg_renames_and_adds_images()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            // The image whose ingname equals the code is picked out and renamed.
            var img = (JObject)order["imgModels"].First(i => (string)i["ingname"] == code);
            img["ingname"] = "front" + code;
            // The renamed image keeps its id and is updated. The second image has no id and shares
            // the masterid, so it is added.
            Assert.True(Call("UpdateOrderImg", new { ImgModels = new object[] { img, new { imgurl = "back.jpg", ingname = "back" + code, masterid = (int)img["masterid"] } } }));
            var names = Order(code)["imgModels"].Select(i => (string)i["ingname"]).ToList();
            // Only names ending with the code are compared, which skips images with other or null
            // names.
            Assert.Equal(new[] { "back" + code, "front" + code }, names.Where(n => n != null && n.EndsWith(code)).OrderBy(n => n));
        }

        [Fact]
        public void UpdateOrderList_updates_and_adds_details()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            var detail = (JObject)order["orderdetailMdoels"][0];
            detail["remark"] = "first";
            // added has no id, so it is inserted, while detail keeps its id and is updated.
            var added = new { masterid = (int)order["id"], orderno = (string)order["orderno"], opertype = 3, remark = "second" };
            Assert.True(Call("UpdateOrderList", new { OrdermasterModel = order["ordermasterModel"], OrderdetailMdoels = new object[] { detail, added }, ImgModels = new object[0], PayModels = new object[0] }));
            Assert.Equal(new[] { "first", "second" }, Order(code)["orderdetailMdoels"].Select(d => (string)d["remark"]).OrderBy(r => r));
        }

        [Fact]
        public void ApprOrder_approves_the_detail_and_saves_its_bonus()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()), orderamt: 1000, sellamt: 1500, cooperate: new[] { UserId(Code()) }, toker: new[] { UserId(Code()) });
            var detail = order["orderdetailMdoels"][0];
            // Only the detail id and its number are sent.
            Assert.True(Call("ApprOrder", new { OrderdetailMdoel = new { id = (int)detail["id"], orderno = (string)detail["orderno"] } }));

            Assert.Equal(1, (int)Order(code)["orderdetailMdoels"][0]["isappr"]);
            var bonus = Ok(Post("api/Bonus/GetBonusModel", new { bonusmasterModel = new { orderno = (string)detail["orderno"] } })).Single();
            // The asserted 500 equals sellamt 1500 − orderamt 1000. The three bonus details match
            // the operator, the cooperator and the toker.
            Assert.Equal(500m, (decimal)bonus["profit"]);
            Assert.Equal(3, bonus["bonusdetailModel"].Count());
        }

        [Fact]
        public void FixOrderSellAmt_sets_the_price_and_records_it()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            // fixamt goes onto the master, and an opertype 14 detail records the change.
            Assert.True(Call("FixOrderSellAmt", new { OrdermasterModel = new { id = (int)order["id"], fixamt = 2000m }, OrderdetailMdoel = new { orderno = (string)order["orderno"] } }));
            order = Order(code);
            Assert.Equal(2000m, (decimal)order["fixamt"]);
            Assert.Contains(order["orderdetailMdoels"], d => (int)d["opertype"] == 14);
        }

        [Fact]
        public void GetReportBillApiModels_sums_the_payments_of_a_branch()
        {
            var l = Ledger();
            var row = Ok(Post("api/Order/GetReportBillApiModels", new { branchid = l.branch })).Single();
            Assert.Equal(l.branchName, (string)row["branchname"]);
            // Expected income is 300 + 50 = 350, paid is 100, and remaining is 350 − 100 = 250.
            Assert.Equal(new[] { 350m, 100m, 250m }, new[] { (decimal)row["incomeamt"], (decimal)row["payamt"], (decimal)row["remainingamt"] });
        }

        [Fact]
        public void GetReportBillApiModelsByOper_sums_the_payments_of_an_operator()
        {
            var l = Ledger();
            var row = Ok(Post("api/Order/GetReportBillApiModelsByOper", new { operid = l.user })).Single();
            // The report is keyed by operator, and the user's name comes back in the branchname
            // field.
            Assert.Equal(l.userName, (string)row["branchname"]);
            Assert.Equal(new[] { 350m, 100m, 250m }, new[] { (decimal)row["incomeamt"], (decimal)row["payamt"], (decimal)row["remainingamt"] });
        }

        [Fact]
        public void GetReportBillDetailApiModels_lists_each_payment_named_by_its_order()
        {
            var l = Ledger();
            var answer = Post("api/Order/GetReportBillDetailApiModels", new { branchid = l.branch });
            var rows = Ok(answer);
            // Total is 3, one row per payment.
            Assert.Equal(3, (int)answer["Total"]);
            Assert.Equal(new[] { 50m, 100m, 300m }, rows.Select(r => (decimal)r["amt"]).OrderBy(a => a));
            var income = rows.Single(r => (decimal)r["amt"] == 300m);
            // The income row's name joins a fixed label and RolexSubmariner, the code in
            // full-width parentheses, and the branch name in 【】.
            Assert.Equal("回收收款 RolexSubmariner（" + l.code + "） 【" + l.branchName + "】", (string)income["ordername"]);
            // The 300 income reads paytype 0, and the 100 payment reads paytype 1.
            Assert.Equal(0, (int)income["paytype"]);
            Assert.Equal(1, (int)rows.Single(r => (decimal)r["amt"] == 100m)["paytype"]);
        }

        [Fact]
        public void InTransfer_is_listed_by_GetInTransferList_with_its_transfer_payments()
        {
            string code = Code();
            int user = UserId(code);
            // Two payments are sent, type 30 for 90 and type 2 for 10. The listing shows only the
            // 90, and the transfer itself has opertype 30.
            Assert.True(Call("InTransfer", new { OrderdetailMdoel = new { operid = user, orderno = code }, ImgModels = new[] { new { imgurl = "t.jpg" } }, PayModel = new[] { Pay(30, 90, user), Pay(2, 10, user) } }));
            var transfer = Ok(Post("api/Order/GetInTransferList", new { PayModel = new { operid = user } })).Single();
            Assert.Equal(30, (int)transfer["opertype"]);
            Assert.Equal(90m, (decimal)transfer["payModels"].Single()["payamt"]);
            Assert.Contains(transfer["imgModels"], i => (string)i["imgurl"] == "t.jpg");
        }

        [Fact]
        public void SaveInTransfer_saves_a_transfer_and_adds_payments_to_it()
        {
            string code = Code();
            int user = UserId(code);
            Assert.True(Call("SaveInTransfer", new { OrderdetailMdoel = new { operid = user, orderno = code }, ImgModels = new object[0], PayModel = new[] { Pay(30, 90, user) } }));
            // The operator is fresh, so the listing holds just this transfer.
            int id = (int)Ok(Post("api/Order/GetInTransferList", new { PayModel = new { operid = user } })).Single()["id"];

            // A second call with only the transfer id adds to it. Of type 31 for 40 and type 2 for
            // 5, only the 40 is kept, so the payments read 40 and 90.
            Assert.True(Call("SaveInTransfer", new { OrderdetailMdoel = new { id }, ImgModels = new object[0], PayModel = new[] { Pay(31, 40, user), Pay(2, 5, user) } }));
            var pays = Ok(Post("api/Order/GetInTransferList", new { PayModel = new { operid = user } })).Single()["payModels"];
            Assert.Equal(new[] { 40m, 90m }, pays.Select(p => (decimal)p["payamt"]).OrderBy(a => a));
        }

        [Fact]
        public void GetAssetList_sums_the_payments_of_each_role_19_user()
        {
            var l = Ledger(Role19());
            // The list covers every role-19 user, so the row is picked by userid. Its 250 is the
            // same 350 − 100 as in the ledger reports.
            var row = Ok(Post("api/Order/GetAssetList", new { })).Single(r => (int)r["userid"] == l.user);
            Assert.Equal(l.userName, (string)row["username"]);
            Assert.Equal(250m, (decimal)row["amt"]);
        }

        [Fact]
        public void GetfixedAssetList_lists_watches_and_goods()
        {
            string code = Code();
            SaveOrder(code, UserId(Code()));
            // Goods named with the same code let the watch row and the goods row be found in one
            // list.
            Ok(Post("api/Goods/SaveGoods", new { goodsModel = new { goodsname = code, goodsqty = 1 }, goodsDetailModel = new { }, ImgModels = new object[0] }));
            var rows = Ok(Post("api/Order/GetfixedAssetList", new { }));
            // Watches read title 【回收】 and goods 【商品】.
            Assert.Equal("【回收】", (string)rows.Single(r => (string)r["watchescode"] == code)["title"]);
            Assert.Equal("【商品】", (string)rows.Single(r => (string)r["goodsname"] == code)["title"]);
        }

        [Fact]
        public void GetPerformance_pages_an_operators_recoveries_with_the_sums()
        {
            string code = Code();
            int branch = BranchId("b" + code), user = UserId(code, 0, branch);
            // This order has a master, and its orderamt of 700 is what orderAmt sums.
            SaveOrder(code, user, orderamt: 700);
            // startDate is today, so the order just saved is inside the range.
            var answer = Post("api/Order/GetPerformance", new { objectEntity = new { operid = user, branchId = branch, startDate = System.DateTime.Now.ToString("yyyy-MM-dd") }, PageIndex = 1, PageCount = 10 });
            var result = Ok(answer);
            Assert.Equal(1, (int)answer["Total"]);
            Assert.Equal(code, (string)result["rows"].Single()["OrderMaster"]["watchescode"]);
            Assert.Equal(700m, (decimal)result["orderAmt"]);

            // Orders saved with no number match no master: the left join reads as NULL columns, and each
            // pricing of one is its own group.
            var numbers = new[] { Code(), Code() }.Select(bare =>
            {
                // These orders go through SaveOrderNewDou, and the number each one gets is read
                // back from its single detail.
                Assert.True((bool)Ok(Post("api/NewOrder/SaveOrderNewDou", OrderBody(bare, user, branchid: branch))));
                var order = Order(bare);
                string number = (string)order["orderdetailMdoels"].Single()["orderno"];
                // Each order is then priced, opertype 4, by the same operator.
                Assert.True((bool)Ok(Post("api/NewOrder/SaveChange", new
                {
                    OrdermasterModel = new { id = (int)order["id"], orderno = number },
                    OrderdetailMdoel = new { opertype = 4, orderno = number, operid = user },
                    ImgModels = new object[0],
                    PayModels = new object[0]
                })));
                return number;
            }).ToList();
            answer = Post("api/Order/GetPerformance", new { objectEntity = new { operid = user }, PageIndex = 1, PageCount = 50 });
            result = Ok(answer);
            // Total is 3: the first order plus the two priced ones, each its own row with a null
            // master orderamt.
            Assert.Equal(3, (int)answer["Total"]);
            Assert.All(numbers, number => Assert.Contains(result["rows"], r => (string)r["OrderDetail"]["orderno"] == number && r["OrderMaster"]["orderamt"].Type == JTokenType.Null));
            // countFix 2 counts the two pricings. orderAmt stays at 700 because the two new rows
            // have no master amount.
            Assert.Equal(2, (int)result["countFix"]);
            Assert.Equal(700m, (decimal)result["orderAmt"]);
        }

        [Fact]
        public void SaveSell_saves_a_sale_per_goods_all_or_none_and_refuses_no_goods()
        {
            string code = Code();
            // Builds a sale of the given goods under one order number, with one payment of type 4
            // for 25.
            object Body(object[] goods) => new
            {
                OrdermasterModel = new { orderno = code },
                OrderdetailMdoel = new { operid = 1 },
                GoodsModels = goods,
                ImgModels = new object[0],
                PayModels = new[] { Pay(4, 25, 1) }
            };
            var ring = new { goodsname = "ring", goodsunit = "new", goodsprc = 10m, goodamt = 25m };
            // An empty goods list is refused.
            Assert.False(Call("SaveSell", Body(new object[0])));
            // The chain's price of 1e17 makes the call fail. The GetOrder that follows finds
            // nothing under the code, so the ring sent in the same call was not kept either.
            Assert.False(Call("SaveSell", Body(new object[] { ring, new { goodsname = "chain", goodsunit = "new", goodsprc = 1e17m, goodamt = 1m } })));
            Assert.Empty(Ok(Post("api/Order/GetOrder", new { OrdermasterModel = new { orderno = code } })));
            Assert.True(Call("SaveSell", Body(new object[] { ring })));

            var sale = Order(code);
            // The sale takes the goods name as watchesbrand, odertype 10, goodamt 25 as sellamt
            // and the order number as sellorderno. Its one detail has opertype 15.
            Assert.Equal(new object[] { "ring", 10, 25m, code }, new object[] { (string)sale["watchesbrand"], (int)sale["odertype"], (decimal)sale["sellamt"], (string)sale["sellorderno"] });
            Assert.Equal(15, (int)sale["orderdetailMdoels"].Single()["opertype"]);
        }

        [Fact]
        public void SaveCheck_adds_a_check_detail_with_its_images()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()));
            // SaveCheck needs only the master id and the order number. It adds an opertype 8
            // detail and the check image.
            Assert.True(Call("SaveCheck", new { OrdermasterModel = new { id = (int)order["id"] }, OrderdetailMdoel = new { orderno = (string)order["orderno"] }, ImgModels = new[] { new { imgurl = "check.jpg" } }, PayModels = new object[0] }));
            order = Order(code);
            Assert.Contains(order["orderdetailMdoels"], d => (int)d["opertype"] == 8);
            Assert.Contains(order["imgModels"], i => (string)i["imgurl"] == "check.jpg");
        }

        [Fact]
        public void SaveChange_to_pricing_tells_the_pricers_and_refuses_other_types()
        {
            string code = Code();
            // The pricer's role string holds 2305 and nothing else.
            int pricer = UserId(Code(), RoleId(Code(), "2305;"));
            var order = SaveOrder(code, UserId(Code()));
            object Body(int opertype) => new
            {
                OrdermasterModel = new { id = (int)order["id"], orderno = code },
                OrderdetailMdoel = new { opertype, orderno = (string)order["orderno"] },
                ImgModels = new object[0],
                PayModels = new[] { Pay(2, 10, pricer) }
            };
            // Opertype 5 is refused, and opertype 4 is accepted and prices the order.
            Assert.False(Call("SaveChange", Body(5)));
            Assert.True(Call("SaveChange", Body(4)));
            order = Order(code);
            Assert.Equal(4, (int)order["odertype"]);
            // The payment of 10 is stored with branchid 0.
            Assert.Contains(order["payModels"], p => (int)p["branchid"] == 0 && (decimal)p["payamt"] == 10m);
            // The pricer gets a message whose other1 is the order code.
            Assert.Contains(Ok(Get("api/User/GetMsgList")), m => (string)m["other1"] == code && (int)m["operid"] == pricer);
            // Opertype 9 is accepted and sets odertype 9.
            Assert.True(Call("SaveChange", Body(9)));
            Assert.Equal(9, (int)Order(code)["odertype"]);
        }

        [Fact]
        public void SaverRefund_takes_9_and_13_only_and_13_changes_the_order()
        {
            string code = Code();
            var order = SaveOrder(code, UserId(Code()), odertype: 5);
            // The body always sends odertype 1, but only opertype 13 changes the order's type.
            object Body(int opertype) => new
            {
                OrdermasterModel = new { id = (int)order["id"], odertype = 1 },
                OrderdetailMdoel = new { opertype },
                ImgModels = new object[0],
                PayModels = new[] { Pay(9, 30, 0) }
            };
            Assert.False(Call("SaverRefund", Body(7)));
            // After opertype 9 the order stays at odertype 5, despite odertype 1 in the body.
            Assert.True(Call("SaverRefund", Body(9)));
            Assert.Equal(5, (int)Order(code)["odertype"]);
            Assert.True(Call("SaverRefund", Body(13)));
            order = Order(code);
            Assert.Equal(1, (int)order["odertype"]);
            // The details hold opertype 5 from the sale itself, plus 9 and 13. The refused 7 added
            // none.
            Assert.Equal(new[] { 5, 9, 13 }, order["orderdetailMdoels"].Select(d => (int)d["opertype"]).OrderBy(t => t));
        }

        [Fact]
        public void DelOrder_hides_the_order_only_with_isdel_1()
        {
            string code = Code();
            int id = (int)SaveOrder(code, UserId(Code()))["id"];
            // isdel 0 is refused. After isdel 1, GetOrderPage counts 0 for the code.
            Assert.False(Call("DelOrder", new { OrdermasterModel = new { id, isdel = 0 } }));
            Assert.True(Call("DelOrder", new { OrdermasterModel = new { id, isdel = 1 } }));
            Assert.Equal(0, (int)Post("api/Order/GetOrderPage", new { OrdermasterModel = new { orderno = code } })["Total"]);
        }

        [Fact]
        public void Image_upload_refuses_a_body_that_is_not_multipart_and_another_extension()
        {
            // A body that is not multipart is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, Send("image", new StringContent("x")).StatusCode);
            // A .txt file in a multipart form is refused with 400, and the message names jpg.
            var form = new MultipartFormDataContent { { new ByteArrayContent(Encoding.UTF8.GetBytes("x")), "file", "notes.txt" } };
            var refused = Send("image", form);
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.Contains("jpg", refused.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void Export_watch_data_holds_the_order_and_its_payments_and_400_when_empty()
        {
            string code = Code();
            string name = "u" + code;
            SaveOrder(code, UserId(name), pays: new[] { Pay(2, 300, 0) });
            var rows = Sheet(Send("export/watch-data", new { OrdermasterModel = new { orderno = code } }));
            // Row 1 is the order and row 2 its single payment; row 0 is not checked.
            Assert.Equal(3, rows.Count);
            // The order row starts with the code, RolexSubmariner and 1000, and it holds the
            // operator's name.
            Assert.StartsWith(code + "|RolexSubmariner|1000|", rows[1]);
            Assert.Contains("|" + name + "|", rows[1]);
            // The payment row carries the 300 with its account and currency columns.
            Assert.Contains("|bank|支付宝|人民币|300|", rows[2]);

            // An order number with no match gives 400 rather than an empty sheet.
            Assert.Equal(HttpStatusCode.BadRequest, Send("export/watch-data", new { OrdermasterModel = new { orderno = "none" + code } }).StatusCode);
        }

        [Fact]
        public void Export_ReportBilling_holds_the_branch_payments()
        {
            var l = Ledger();
            var rows = Sheet(Send("export/ReportBilling", new { branchid = l.branch }));
            // There are four rows: one for each of the three payments and one more.
            Assert.Equal(4, rows.Count);
            // The 300 income row is labelled pay2 and 收入.
            Assert.Contains(rows, r => r.StartsWith("回收收款 RolexSubmariner（" + l.code + "） 【" + l.branchName + "】|pay2|收入|300|"));
        }

        [Fact]
        public void Export_RecyclingSaleRecord_holds_the_operators_recoveries()
        {
            string code = Code();
            int branch = BranchId("b" + code), user = UserId(code, 0, branch);
            SaveOrder(code, user, orderamt: 700, sellamt: 900);
            var rows = Sheet(Send("export/RecyclingSaleRecord", new { objectEntity = new { operid = user } }));
            // The row holds today's date, the branch name, the code, 1 and 700, 1 and 900, and 200
            // = 900 − 700.
            Assert.Equal(System.DateTime.Now.ToString("yyyy-MM-dd") + "|b" + code + "|" + code + "|1|700|1|900|200", rows.Single(r => r.Contains(code)));
        }

        [Fact]
        public void Export_Asset_holds_each_role_19_users_sum()
        {
            var l = Ledger(Role19());
            // The role-19 user's line carries the 250 left from the ledger.
            Assert.Contains(l.userName + "|收入|250", Sheet(Send("export/Asset", new { })));
        }

        [Fact]
        public void Export_FixedAsset_holds_the_watches()
        {
            string code = Code();
            SaveOrder(code, UserId(Code()));
            // The watch line joins brand, model and code with hyphens, then 【回收】 and 0.
            Assert.Contains("Rolex-Submariner-" + code + "|【回收】|0", Sheet(Send("export/FixedAsset", new { })));
        }
    }
}
