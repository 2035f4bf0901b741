/*
 * One named item of an ExpertReport, holding a boolean Value that defaults to false and a
 * free-text Description.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.ExpertCar
{
    public class ExpertReportDetail
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Value { get; set; }
        public string Description { get; set; }


        public ExpertReport ExpertReport { get; set; }
        public int ExportReportId { get; set; }
        
    }
}
