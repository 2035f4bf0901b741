namespace RalroVan.Domain.Entities.Cars
{
    /// <summary>
    /// Gearbox; NoMatter means any gearbox in a search.
    /// </summary>
    public enum DefType
    {
        NoMatter,
        Manual,
        Automatic,
        IronSplitter
    }
}
