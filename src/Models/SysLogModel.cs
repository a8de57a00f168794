/*
 * Database row logging one operator action: the operator id, an integer action type and free text.
 */
using SqlSugar;

namespace pelnoLio.Models
{
    public class SysLogModel : BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        public int operid { get; set; }
        public int opertype { get; set; }
        public string opertext { get; set; }
    }
}
