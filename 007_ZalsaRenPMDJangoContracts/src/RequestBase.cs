/*
 * Paging, search, filter and entry-type fields shared by the list queries.
 */
using System;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class RequestBase
    {
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public string SearchTerm { get; set; }

        public string Filter { get; set; }


        /// <summary>
        /// Type is nullable and is null when unset; the enum starts at 1, so 0 is not a named
        /// member.
        /// </summary>
        public GoRequestType? Type { get; set; }
    }

    public enum GoRequestType
    {
        TIME =1,
        EXPENSE =2,
        INQUIRY = 3,
    }
}
