/*
 * A priced selling package listing feature lines in SellPackageDescriptions, each a name with a
 * yes/no Value.
 */
using System.Collections.Generic;

namespace RalroVan.Domain.Entities.SellPackages
{
    public class SellPackage
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long Price { get; set; }
        public ICollection<SellPackageDescription> SellPackageDescriptions { get; set; }
    }
}
