/*
 * Master and detail tables for an order's performance split. The master carries the order's sell,
 * recovery, other and discount amounts with gross and net profit. A detail row carries an
 * operator, a role, an amount and a remark.
 */
using System.Collections.Generic;
using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 业绩（分成）主表
    /// </summary>
    public class BonusmasterModel : BaseModel
    {
        /// <summary>
        /// Identity key, also left out of inserts, so the database assigns it and any value set
        /// here before saving is not written.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        public int orderid { get; set; }
        public string orderno { get; set; }
        public string watchescode { get; set; }
        public int operid { get; set; }
        public int isvalid { get; set; }
        /// <summary>
        /// 毛利
        /// </summary>
        public decimal profit { get; set; }
        public decimal sellamt { get; set; }
        public decimal recamt { get; set; }
        public decimal otheramt { get; set; }
        public decimal sumdiscountamt { get; set; }
        /// <summary>
        /// 净利
        /// </summary>
        public decimal profitresult { get; set; }
        public string other1 { get; set; }
        public string other2 { get; set; }
        public string other3 { get; set; }
        /// <summary>
        /// Has no column, so saving a master writes none of these details and reading one leaves
        /// this list unset; the details are stored as their own rows.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<BonusdetailModel> bonusdetailModel { get; set; }
    }

    /// <summary>
    /// 业绩（分成）明细表
    /// </summary>
    public class BonusdetailModel : BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        public int bonusid { get; set; }
        public int operid { get; set; }
        public string bonusrole { get; set; }
        public decimal amt { get; set; }
        public string bonusremark { get; set; }
    }
}
