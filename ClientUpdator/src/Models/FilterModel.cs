/*
 * Paging, text, optional id and optional date-range criteria; LoadAllData can be set only within
 * this assembly.
 */
using System;

namespace ClientUpdator.Models
{
    public class FilterModel<T> where T : class
    {
        public int PageNumber { get; set; }

        public string Filter { get; set; }

        public bool LoadAllData { get; internal set; }

        public int? Id { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }

}
