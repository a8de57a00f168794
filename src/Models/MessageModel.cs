/*
 * Database row for a message addressed to one operator (operid), with its text, an optional send
 * time and an integer read flag.
 */
using System;
using SqlSugar;

namespace pelnoLio.Models
{
    public class MessageModel: BaseModel
    {
        [SugarColumn(IsIdentity = true, IsPrimaryKey = true)]
        public int id { get; set; }

        public string msg_text { get; set; }

        /// <summary>
        /// Nullable, so a message may be stored without a recorded time.
        /// </summary>
        public DateTime? msg_time { get; set; }
        /// <summary>
        /// 发送人工号
        /// </summary>
        public string other1 { get; set; }
        /// <summary>
        ///标题
        /// </summary>
        public string other2 { get; set; }
        /// <summary>
        /// 所属人的工号
        /// </summary>
        public int operid { get; set; }
        /// <summary>
        /// 是否已读
        /// </summary>
        public int isread { get; set; }
    }
}
