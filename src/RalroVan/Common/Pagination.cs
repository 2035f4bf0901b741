namespace RalroVan.Common
{
    public static class Pagination
    {
        /// <summary>
        /// The items of one page, counted from 1; rowsCount is the number of all items.
        /// </summary>
        public static IEnumerable<T> ToPaged<T>(this IEnumerable<T> source, int page, int pageSize, out int rowsCount)
        {
            var list = source.ToList();
            rowsCount = list.Count;
            return list.Skip((page - 1) * pageSize).Take(pageSize).ToList();
        }
    }
}
