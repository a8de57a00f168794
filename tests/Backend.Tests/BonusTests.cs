/*
 * Drives the bonus endpoints over HTTP. GetOrderOperBonus proposes a split of an order's profit
 * among its operators. SaveBonus and UpdateBonus write a bonus master with its details,
 * GetBonusModel and GetBonusPage read it back by order number, and DelBonus hides it. The
 * OrderShare export turns the bonus into sheet rows. Each test makes its own order number with
 * Code, so its queries match only its own rows.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class BonusTests
    {
        /// <summary>
        /// The detail is sent twice: under bonusdetailModels, and under bonusdetailModel, which
        /// also carries bonusid and isdel. That lets one body serve SaveBonus, UpdateBonus and
        /// DelBonus. SaveBonus gets both ids at 0, while the other two get the stored ids read back
        /// through Find.
        /// </summary>
        static object Bonus(string orderno, int operid = 0, int id = 0, int isdel = 0, decimal amt = 30m, int detailId = 0) => new
        {
            bonusmasterModel = new { id, orderno, operid, profit = 500m, sellamt = 1500m, recamt = 1000m, profitresult = 440m, isdel },
            bonusdetailModels = new[] { new { id = detailId, operid, bonusrole = "回收人", amt, bonusremark = "回收提成" } },
            bonusdetailModel = new[] { new { id = detailId, bonusid = id, operid, bonusrole = "回收人", amt, bonusremark = "回收提成", isdel } }
        };

        /// <summary>
        /// Single fails the test if the order number matches no bonus or more than one.
        /// </summary>
        static JToken Find(string orderno) => Ok(Post("api/Bonus/GetBonusModel", new { bonusmasterModel = new { orderno } })).Single();

        [Fact]
        public void GetOrderOperBonus_splits_the_profit_by_role()
        {
            string code = Code();
            int recoverer = UserId(Code()), helper = UserId(Code()), toker = UserId(Code()), toker2 = UserId(Code());
            // The watch code and the four users are all fresh, and the order carries one payment
            // of type 6 for 20, a cooperator and two tokers.
            string orderno = (string)SaveOrder(code, recoverer, orderamt: 1000, sellamt: 1500, pays: new[] { Pay(6, 20, recoverer) },
                cooperate: new[] { helper }, toker: new[] { toker, toker2 })["orderno"];

            var split = Ok(Get("api/Bonus/GetOrderOperBonus?orderno=" + orderno));
            // The asserted figures agree with profit = sellamt 1500 − orderamt 1000 − the 20 paid
            // = 480, otheramt being that 20, and profitresult = 480 × 0.88 = 422.4.
            Assert.Equal(new[] { 480m, 20m, 422.4m }, new[] { "profit", "otheramt", "profitresult" }.Select(k => (decimal)split["bonusmasterModel"][k]));
            // Keying by operid requires each operator to appear once. The two tokers share a role
            // string yet each gets 4.8, which is 1% of 480, against 12, or 2.5%, for the recoverer
            // and the helper.
            var shares = split["bonusdetailModels"].ToDictionary(d => (int)d["operid"], d => ((string)d["bonusrole"], (decimal)d["amt"]));
            Assert.Equal(("回收人", 12m), shares[recoverer]);
            Assert.Equal(("回收协同人", 12m), shares[helper]);
            Assert.Equal(("回收拓客员", 4.8m), shares[toker]);
            Assert.Equal(("回收拓客员", 4.8m), shares[toker2]);
            // An order number matching nothing answers with a null Result, read straight from the
            // answer.
            Assert.Equal(JTokenType.Null, Get("api/Bonus/GetOrderOperBonus?orderno=none" + code)["Result"].Type);
        }

        [Fact]
        public void SaveBonus_is_found_by_GetBonusModel_and_GetBonusPage_and_UpdateBonus_changes_it()
        {
            string orderno = Code();
            // The master is saved with profitresult 440 and one detail of 30, and both are read
            // back below.
            Assert.True((bool)Ok(Post("api/Bonus/SaveBonus", Bonus(orderno))));
            var bonus = Find(orderno);
            Assert.Equal(440m, (decimal)bonus["profitresult"]);
            Assert.Equal(30m, (decimal)bonus["bonusdetailModel"].Single()["amt"]);

            var page = Post("api/Bonus/GetBonusPage", new { bonusmasterModel = new { orderno }, PageIndex = 1, PageCount = 10 });
            // Total counts the matches for this order number, which is unique to the test.
            Assert.Equal(1, (int)page["Total"]);
            Assert.Equal((int)bonus["id"], (int)Ok(page).Single()["id"]);

            // The positional arguments are operid 0, the stored bonus id, isdel 0, a new amount of
            // 45 and the stored detail id. With those ids the existing detail row changes, and the
            // Single below rejects a second row.
            Assert.True((bool)Ok(Post("api/Bonus/UpdateBonus", Bonus(orderno, 0, (int)bonus["id"], 0, 45m, (int)bonus["bonusdetailModel"][0]["id"]))));
            Assert.Equal(45m, (decimal)Find(orderno)["bonusdetailModel"].Single()["amt"]);
        }

        [Fact]
        public void DelBonus_hides_the_bonus_only_with_isdel_1()
        {
            string orderno = Code();
            Ok(Post("api/Bonus/SaveBonus", Bonus(orderno)));
            var bonus = Find(orderno);
            int id = (int)bonus["id"], detailId = (int)bonus["bonusdetailModel"][0]["id"];
            // DelBonus answers false with isdel 0 and deletes only with isdel 1. After that,
            // GetBonusModel returns an empty list for the order.
            Assert.False((bool)Ok(Post("api/Bonus/DelBonus", Bonus(orderno, 0, id, 0, 30m, detailId))));
            Assert.True((bool)Ok(Post("api/Bonus/DelBonus", Bonus(orderno, 0, id, 1, 30m, detailId))));
            Assert.Empty(Ok(Post("api/Bonus/GetBonusModel", new { bonusmasterModel = new { orderno } })));
        }

        [Fact]
        public void Export_OrderShare_holds_the_bonus_and_its_shares()
        {
            string orderno = Code(), name = "u" + orderno;
            // The operator is a user named "u" plus the order number, so the sheet can be checked
            // for that name.
            Ok(Post("api/Bonus/SaveBonus", Bonus(orderno, UserId(name))));
            var rows = Sheet(Send("export/OrderShare", new { bonusmasterModel = new { orderno } }));
            // Row 0 is skipped. The master row holds orderno, 500, 1500, 1000, two zeros, 440 and
            // the operator name. The detail row leaves eight columns empty before name, role,
            // amount and remark.
            Assert.Equal(new[] { orderno + "|500|1500|1000|0|0|440|" + name, "||||||||" + name + "|回收人|30|回收提成" }, rows.Skip(1));
            // An order number with no bonus gives 400 Bad Request rather than an empty sheet.
            Assert.Equal(HttpStatusCode.BadRequest, Send("export/OrderShare", new { bonusmasterModel = new { orderno = "none" + orderno } }).StatusCode);
        }
    }
}
