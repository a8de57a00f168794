/*
 * Database row for a user account, linked to a branch and a role by id. rolepower and code are not
 * table columns. IsPower reads rolepower, so it must be filled before that call. bankcardList
 * exposes the bankcard column as a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;

namespace pelnoLio.Models
{
    public class UserModel : BaseModel
    {
        [SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int id { get; set; }
        public string name { get; set; }
        [SugarColumn(IsNullable = true)]
        public string email { get; set; }
        public string account { get; set; }
        public string password { get; set; }
        [SugarColumn(IsNullable = true)]
        public string image { get; set; }
        [SugarColumn(IsNullable = true)]
        public string addr { get; set; }
        public string tel { get; set; }
        public int branchId { get; set; }
        public int roleid { get; set; }
        [SugarColumn(IsIgnore = true)]
        public string rolepower { get; set; }
        public bool IsPower(string PowerString) {
            // Looks for the power name followed by a semicolon: with rolepower "a;b;", asking for
            // "b" gives true and "c" gives false; a null rolepower throws.
            if (rolepower.Contains(PowerString+";")) {
                return true;
            }
            return false;
        }
        [SugarColumn(IsIgnore = true)]
        public string code { get; set; }
        public string openid { get; set; }
        public string bankcard { get; set; }
        [SugarColumn(IsIgnore = true)]
        public List<string> bankcardList
        {
            get
            {
                // Reparses the bankcard column on every read and overwrites the cached field each
                // time.
                return _bankcardList= this.JsonStringToListObject<string>(bankcard);
            }
            set {
                _bankcardList = value;
                // Always rewrites the column and, unlike the order models, passes a null list
                // straight to the serializer.
                bankcard = pelnoLio.Utils.SerializeHelper.JsonSerialize(value);
            }
        }
        List<string> _bankcardList;

    }
}
