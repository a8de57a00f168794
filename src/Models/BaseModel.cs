/*
 * Fields that every entity shares: a delete flag and nullable creation and update times. It also
 * has a helper that turns a JSON array string into a list, and gives null, not an empty list, for
 * null or empty input.
 */
using System;
using System.Collections.Generic;
using pelnoLio.Utils;

namespace pelnoLio.Models
{
    /// <summary>
    /// 实体基类：删除标记、创建时间、修改时间
    /// </summary>
    public class BaseModel
    {
        public int isdel { get; set; }
        public DateTime? createtime { get; set; }
        public DateTime? updatetime { get; set; }

        /// <summary>
        /// json 字符串转列表，空字符串为 null
        /// </summary>
        public List<T> JsonStringToListObject<T>(string json)
        {
            return string.IsNullOrEmpty(json) ? null : SerializeHelper.JsonDeserialize<List<T>>(json);
        }
    }

    public enum IsDel
    {
        Delete = 1
    }
}
