/*
 * Serves the province list together with each province's cities for address selection.
 */
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api;
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]

public class ChoseAddressController : ControllerBase
{
    private readonly DataBaseContext _context;

    public ChoseAddressController(DataBaseContext context)
    {
        _context = context;
    }

    [HttpGet]
    [ResponseCache(Duration = 150)]
    public IActionResult GetAllProvinces()
    {
        // Include loads the cities in the same query, so the whole province–city tree is returned
        // in one response.
        var returnProvinces =_context.Provinces.Include(c=>c.Cities).ToList();
        // ResponseCache sets a Cache-Control max-age of 150 seconds on this response.
        return Ok(returnProvinces);
    }



}
