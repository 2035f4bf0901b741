/*
 * Declares a request type with no members, so it carries no data.
 */
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.ExpertUser
{
    public class RegisterExpertUserApiRequest
    {
    }
}
