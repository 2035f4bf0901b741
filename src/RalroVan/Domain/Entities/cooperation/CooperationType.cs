/*
 * A named kind of cooperation referenced by CooperationRequest.CooperationTypeId.
 */
namespace RalroVan.Domain.Entities.cooperation
{
    public class CooperationType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
