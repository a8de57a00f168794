/*
 * Tests for the User API endpoints, run through the shared Api helpers. Each test builds its own
 * rows keyed on a value from Code() and looks only at rows with that key. Most checks read the
 * JSON envelope the endpoints return, with a Code and a Result field. One test reads the database
 * directly through UserService.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using pelnoLio.BLL;
using pelnoLio.Models;
using Xunit;
using static Backend.Tests.Api;

namespace Backend.Tests
{
    public class UserTests
    {
        [Fact]
        public void Login_answers_the_user_with_its_role_power_and_400_on_a_wrong_password()
        {
            string name = Code();
            int role = RoleId("r" + name, "2305;1001;");
            // Login with "pw" succeeding below shows that UserId gives the user that password.
            UserId(name, role);

            var ok = Post("api/User/Login", new { account = name, password = "pw" });
            Assert.Equal(name, (string)Ok(ok)["account"]);
            // The role's power string is returned as stored on the role.
            Assert.Equal("2305;1001;", (string)ok["Result"]["rolepower"]);

            var wrong = Post("api/User/Login", new { account = name, password = "nope" });
            // A wrong password still gets a reply: Code 400 with a null Result.
            Assert.Equal(400, (int)wrong["Code"]);
            Assert.Equal(JTokenType.Null, wrong["Result"].Type);
        }

        [Fact]
        public void Saved_users_roles_and_branches_are_listed()
        {
            string name = Code();
            int role = RoleId("r" + name);
            int branch = BranchId("b" + name);
            int user = UserId(name, role, branch);

            var byRole = Ok(Post("api/User/GetUserByRoleList", new { roleid = role }));
            // Comparing against a one-item array requires that the new role lists exactly this
            // user.
            Assert.Equal(new[] { user }, byRole.Select(u => (int)u["id"]));
            Assert.Equal(branch, (int)byRole[0]["branchId"]);
        }

        [Fact]
        public void DelTeam_hides_the_branch_role_and_user_it_deletes()
        {
            string name = Code();
            int role = RoleId("r" + name), branch = BranchId("b" + name), user = UserId(name, role, branch);

            // One call deletes all three records, each marked with isdel = 1, and answers true.
            Assert.True((bool)Ok(Post("api/User/DelTeam", new
            {
                BranchModel = new { id = branch, isdel = 1 },
                RoleModel = new { id = role, isdel = 1 },
                UserModel = new { id = user, isdel = 1 }
            })));

            Assert.DoesNotContain(Ok(Get("api/User/GetBranchList")), b => (int)b["id"] == branch);
            Assert.DoesNotContain(Ok(Get("api/User/GetRoleList")), r => (int)r["id"] == role);
            Assert.DoesNotContain(Ok(Get("api/User/GetUserList")), u => (int)u["id"] == user);
            Assert.Empty(Ok(Post("api/User/GetUserByRoleList", new { roleid = role })));
            // After the delete, logging in gets 400 as if the password were wrong.
            Assert.Equal(400, (int)Post("api/User/Login", new { account = name, password = "pw" })["Code"]);
        }

        [Fact]
        public void GetMsgList_leaves_out_read_messages()
        {
            string text = Code();
            // Both messages share the same text, so other2 is what tells them apart below.
            Ok(Post("api/User/SaveMsg", new { msg_text = text, other2 = "unread", isread = 0 }));
            Ok(Post("api/User/SaveMsg", new { msg_text = text, other2 = "read", isread = 1 }));

            var mine = Ok(Get("api/User/GetMsgList")).Where(m => (string)m["msg_text"] == text);
            Assert.Equal(new[] { "unread" }, mine.Select(m => (string)m["other2"]));
        }

        [Fact]
        public void SaveLog_writes_the_log()
        {
            string text = Code();
            Assert.True((bool)Ok(Post("api/User/SaveLog", new { operid = 7, opertype = 2, opertext = text })));
            // The log row is checked in the database, not only through the true reply.
            using (var service = new UserService())
                Assert.Equal(7, service.db.Queryable<SysLogModel>().Where(l => l.opertext == text).First().operid);
        }

        [Fact]
        public void SaveSystem_inserts_then_updates_what_GetSystem_lists()
        {
            string name = Code();
            Ok(Post("api/User/SaveSystem", new { type = 1, typename = name, typevalue = "a" }));
            // Single fails unless exactly one row has this name, so the first save added one row.
            int id = (int)Ok(Get("api/User/GetSystem")).Single(s => (string)s["typename"] == name)["id"];

            // Sending the id makes this save update that row, and Single below proves no second
            // row was added.
            Ok(Post("api/User/SaveSystem", new { id, type = 1, typename = name, typevalue = "b" }));
            Assert.Equal("b", (string)Ok(Get("api/User/GetSystem")).Single(s => (string)s["typename"] == name)["typevalue"]);
        }
    }
}
