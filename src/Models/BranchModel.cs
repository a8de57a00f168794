/*
 * A branch table row: an identity key and a name, plus the shared delete flag and times.
 */
using SqlSugar;

namespace pelnoLio.Models
{
    public class BranchModel : BaseModel
    {
        [SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int id { get; set; }
        public string name { get; set; }
    }
}
