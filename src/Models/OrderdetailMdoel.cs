/*
 * Database row for an order detail, with two string columns that hold lists of operator ids as
 * serialized text. The tokeroperidList and cooperateoperidList properties are not table columns.
 * Each one parses its column on first read and caches the result in a private field. Setting a
 * list rewrites its column. Setting the string column directly leaves any list already cached in
 * place until the list property is set again.
 */
using System.Collections.Generic;
using SqlSugar;

namespace pelnoLio.Models
{
    /// <summary>
    /// 订单明细表
    /// </summary>
    public class OrderdetailMdoel : BaseModel
    {
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true, IsOnlyIgnoreInsert = true)]
        public int id { get; set; }
        /// <summary>
        /// 账业务表id
        /// </summary>
        public int masterid { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string orderno { get; set; }
        /// <summary>
        /// 订单类型：7、寄卖存入；8、寄卖转入
        /// </summary>
        public int opertype { get; set; }
        /// <summary>
        /// 原单纸质合同
        /// </summary>
        public string checktype { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public int operid { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string remark { get; set; }
        /// <summary>
        /// 配件状态
        /// </summary>
        public string shipper { get; set; }
        /// <summary>
        /// 回单联次
        /// </summary>
        public string sendsheetno { get; set; }
        /// <summary>
        /// 买方Id
        /// </summary>
        public string tokeroperid { get; set; }

        /// <summary>
        /// IsIgnore keeps this list out of the table; only the tokeroperid text is stored.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<int> tokeroperidList
        {
            get
            {
                // Parses only when nothing is cached and the column has text, so a null or empty
                // column reads as null, not as an empty list.
                if (_tokeroperidList==null && !string.IsNullOrEmpty(tokeroperid))
                {
                    // Converts the stored text once; later reads return this same cached list.
                    _tokeroperidList = this.JsonStringToListObject<int>(tokeroperid);
                }
                return _tokeroperidList;
            }
            set
            {
                _tokeroperidList = value;
                // A null list sets the column to null; otherwise the column gets the serialized
                // list, keeping the text and the cache in step.
                tokeroperid = value!=null? pelnoLio.Utils.SerializeHelper.JsonSerialize(value):null ;
            }
        }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? discountamt { get; set; }
        /// <summary>
        /// 省客户Id
        /// </summary>
        public int visitoperid { get; set; }
        /// <summary>
        /// 业务员
        /// </summary>
        public string cooperateoperid { get; set; }
        /// <summary>
        /// Same lazy parse-and-cache scheme as tokeroperidList, applied to the cooperateoperid
        /// column.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<int> cooperateoperidList
        {
            get
            {
                if (_cooperateoperidList == null && !string.IsNullOrEmpty(cooperateoperid))
                {
                    _cooperateoperidList = this.JsonStringToListObject<int>(cooperateoperid);
                }
                return _cooperateoperidList;
            }
            set
            {
                _cooperateoperidList = value;
                cooperateoperid = value != null ? pelnoLio.Utils.SerializeHelper.JsonSerialize(value) : null;
            }
        }
        /// <summary>
        /// Caches for the two list properties; null means not yet parsed or set.
        /// </summary>
        List<int> _tokeroperidList;
        List<int> _cooperateoperidList;

        public int ispartnership { get; set; }
        public int isappr { get; set; }
        
    }
}
