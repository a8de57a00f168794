/*
 * Database row for a role: identity id, a name and a rolepower text value.
 */
using SqlSugar;

namespace pelnoLio.Models
{
    public class RoleModel:BaseModel
    {
        [SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int id { get; set; }
        public string name { get; set; }
        public string rolepower { get; set; }
    }
}
