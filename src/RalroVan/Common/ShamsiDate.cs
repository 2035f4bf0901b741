using System.Globalization;

namespace RalroVan.Common
{
    public static class ShamsiDate
    {
        /// <summary>
        /// The date in the Persian calendar as yyyy/MM/dd.
        /// </summary>
        public static string ToShamsi(this DateTime date)
        {
            var calendar = new PersianCalendar();
            return $"{calendar.GetYear(date):0000}/{calendar.GetMonth(date):00}/{calendar.GetDayOfMonth(date):00}";
        }
    }
}
