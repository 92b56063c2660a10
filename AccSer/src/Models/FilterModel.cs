/*
 * Query parameters for model type T: page number, text filter, optional Id and an optional date
 * range.
 */
using System;

namespace AccSer.Models
{
    public class FilterModel<T> where T : class
    {
        public int PageNumber { get; set; }
        public string Filter { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this flag.
        /// </summary>
        public bool LoadAllData { get; internal set; }
        public int? Id { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
