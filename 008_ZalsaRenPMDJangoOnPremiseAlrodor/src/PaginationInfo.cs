/*
 * Wraps one page of results together with its paging numbers, working out the page count from the
 * total record count and the page size.
 */
using System;
using System.Collections.Generic;

namespace ZalsaRen.PM.DJango.OnPremise.Alrodor.Service
{
    public class PagedResult<T>
    {
        public PagedResult(List<T> items, int pageNo, int pageSize, long totalRecordCount)
        {
            Data = new List<T>(items);
            // PageCount rounds up: 45 records at page size 20 give ceil(2.25) = 3 pages, and a
            // total of 0 or less gives 0.
            Paging = new PagingInfo()
            {
                PageNo = pageNo,
                PageSize = pageSize,
                TotalRecordCount = totalRecordCount,
                PageCount = totalRecordCount > 0 ? (int)Math.Ceiling((double)totalRecordCount / pageSize) : 0
            };

        }
        public List<T> Data { get; set; }
        public PagingInfo Paging { get; set; }
    }
    public class PagingInfo
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public int PageCount { get; set; }
        public long TotalRecordCount { get; set; }
    }

}
