/*
 * Database row for one setting, stored as an integer type with a type name and a text value.
 */
using SqlSugar;

namespace pelnoLio.Models
{
    public class SystemModel:BaseModel
    {
        [SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int id { get; set; }
        public int type { get; set; }
        public string typename { get; set; }
        public string typevalue { get; set; }
    }
}
