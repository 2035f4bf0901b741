/*
 * Shared Persian messages for not-found and success results.
 */
namespace RalroVan.Common
{
    public static class Constant
    {
        public const string NotFoundResult = "موردی یافت نشد";
        public const string SuccessResult = "عملیات با موفقیت انجام شد";
    }
}
