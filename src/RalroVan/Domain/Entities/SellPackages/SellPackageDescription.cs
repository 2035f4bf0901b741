/*
 * One named yes/no feature line of a SellPackage, linked back through SellPackageId.
 */
namespace RalroVan.Domain.Entities.SellPackages
{
    public class SellPackageDescription
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Value { get; set; }
        public SellPackage SellPackage { get; set; }
        public int SellPackageId { get; set; }
    }
}
