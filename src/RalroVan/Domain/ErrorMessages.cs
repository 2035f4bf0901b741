namespace RalroVan.Domain
{
    /// <summary>
    /// Shared validation texts; "{0}" is replaced with the property's DisplayName.
    /// </summary>
    public static class ErrorMessages
    {
        public const string Required = "لطفا {0} را وارد کنید";
    }
}
