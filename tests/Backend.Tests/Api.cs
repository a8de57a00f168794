/*
 * Test helpers that host the program's Web API routes on an in-process HttpServer, so requests
 * reach the controllers with no network. They post JSON, check that the answer carries Code 200
 * and take its Result. They also create users, roles and branches and find their ids, build and
 * save an order, and read an exported .xls back as text rows. Every test goes through one shared
 * client, and the assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    /// <summary>The program as it is joined (WebApiConfig.Register) on an in-memory server, against MariaDB.</summary>
    public static class Api
    {
        /// <summary>
        /// Start runs once, when Api is first used; if it throws, every later use of Api fails with
        /// a TypeInitializationException.
        /// </summary>
        static readonly HttpClient Client = Start();

        static HttpClient Start()
        {
            var config = new HttpConfiguration();
            pelnoLio.WebApiConfig.Register(config);
            return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };
        }

        /// <summary>
        /// Ten hex characters from a new GUID, such as "3f2a9c0b1d", so names and codes are
        /// unlikely to clash with rows left in the same database.
        /// </summary>
        public static string Code() => Guid.NewGuid().ToString("N").Substring(0, 10);

        /// <summary>
        /// Blocks on .Result and sends the body serialized as UTF-8 JSON.
        /// </summary>
        public static HttpResponseMessage Send(string path, object body) =>
            Client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;

        public static HttpResponseMessage Send(string path, HttpContent content) => Client.PostAsync(path, content).Result;

        public static JObject Post(string path, object body) => JObject.Parse(Send(path, body).Content.ReadAsStringAsync().Result);

        public static JObject Get(string path) => JObject.Parse(Client.GetStringAsync(path).Result);

        /// <summary>Result of a call that answers 200.</summary>
        public static JToken Ok(JObject answer)
        {
            // Checks the Code field in the JSON body, not the HTTP status, and fails the test on
            // any other value.
            Assert.Equal(200, (int)answer["Code"]);
            return answer["Result"];
        }

        public static int UserId(string name, int roleid = 0, int branchId = 0)
        {
            Ok(Post("api/User/SaveUser", new { name, account = name, password = "pw", roleid, branchId }));
            // The user is found again by account with Single, which throws if the account is
            // missing or occurs more than once, so each call needs a fresh name.
            return (int)Ok(Get("api/User/GetUserList")).Single(u => (string)u["account"] == name)["id"];
        }

        public static int RoleId(string name, string rolepower = "")
        {
            Ok(Post("api/User/SaveRole", new { name, rolepower }));
            return (int)Ok(Get("api/User/GetRoleList")).Single(r => (string)r["name"] == name)["id"];
        }

        public static int BranchId(string name)
        {
            Ok(Post("api/User/SaveBranch", new { name }));
            return (int)Ok(Get("api/User/GetBranchList")).Single(b => (string)b["name"] == name)["id"];
        }

        /// <summary>A NewOrderApiModel body: one watch, its image and its payments.</summary>
        public static object OrderBody(string code, int operid, int odertype = 1, decimal orderamt = 1000, decimal? sellamt = null,
            int branchid = 0, object[] pays = null, int[] cooperate = null, int[] toker = null) => new
        {
            orderdetailMdoel = new { opertype = odertype, operid },
            PayModels = new object[0],
            watchesList = new[]
            {
                new
                {
                    // odertype also fills opertype in orderdetailMdoel above, so both carry the
                    // same code.
                    ordermasterModel = new
                    {
                        odertype, watchescode = code, watchesbrand = "Rolex", watchestype = "Submariner", orderamt, sellamt, branchid, operid,
                        cooperateoperidList = cooperate ?? new int[0], tokeroperidList = toker ?? new int[0]
                    },
                    ImgModels = new[] { new { imgurl = "/Uploads/Images/" + code + ".jpg", ingname = code } },
                    PayModels = pays ?? new object[0]
                }
            }
        };

        /// <summary>Saves an order through api/NewOrder/SaveOrder and reads it back through api/Order/GetOrder.</summary>
        public static JToken SaveOrder(string code, int operid, int odertype = 1, decimal orderamt = 1000, decimal? sellamt = null,
            int branchid = 0, object[] pays = null, int[] cooperate = null, int[] toker = null)
        {
            // Fails unless the save answers true, then reads the order back by sending the watch
            // code as orderno.
            Assert.True((bool)Ok(Post("api/NewOrder/SaveOrder", OrderBody(code, operid, odertype, orderamt, sellamt, branchid, pays, cooperate, toker))));
            return Order(code);
        }

        /// <summary>
        /// Single throws unless exactly one order comes back.
        /// </summary>
        public static JToken Order(string code, string path = "api/Order/GetOrder") =>
            Ok(Post(path, new { OrdermasterModel = new { orderno = code } })).Single();

        /// <summary>
        /// currencytype is 0 and currencyamt equals payamt.
        /// </summary>
        public static object Pay(int paytype, decimal payamt, int operid, int branchid = 0) =>
            new { payname = "pay" + paytype, paytype, payamt, operid, branchid, currencytype = 0, currencyamt = payamt, paychannel = "bank" };

        /// <summary>The rows of an .xls answer, each row's cells joined by '|'.</summary>
        public static List<string> Sheet(HttpResponseMessage response)
        {
            Assert.Equal("application/vnd.ms-excel", response.Content.Headers.ContentType.MediaType);
            var sheet = new HSSFWorkbook(new MemoryStream(response.Content.ReadAsByteArrayAsync().Result)).GetSheetAt(0);
            var rows = new List<string>();
            // LastRowNum is the zero-based index of the last row, so <= visits them all: a header
            // plus two data rows gives LastRowNum 2 and three strings.
            for (int i = 0; i <= sheet.LastRowNum; i++)
                rows.Add(string.Join("|", sheet.GetRow(i).Cells.Select(c => c.ToString())));
            return rows;
        }
    }
}
