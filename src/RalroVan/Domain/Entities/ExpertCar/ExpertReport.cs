/*
 * A named, iconed report section for one Car, holding ExpertReportDetail rows that each carry a
 * yes/no Value and a description.
 */
using RalroVan.Domain.Entities.Cars;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.ExpertCar
{
    public class ExpertReport
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string IconName { get; set; }
        public string IconType { get; set; }

        public Car Car { get; set; }
        public int CarId { get; set; }
        
        public ICollection<ExpertReportDetail> ExpertReportDetails { get; set; }
    }
}
