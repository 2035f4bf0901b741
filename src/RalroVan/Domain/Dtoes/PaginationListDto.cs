using System.Collections.Generic;

namespace RalroVan.Domain.Dtoes
{
    /// <summary>
    /// One page of Data; RowsCount holds the number of pages.
    /// </summary>
    public class PaginationListDto<T>
    {
        public int CurrentPage { get; set; }
        public IEnumerable<T> Data { get; set; }
        public int RowsCount { get; set; }
    }
}
