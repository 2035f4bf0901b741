/*
 * Serves car brands and each brand's car details to anonymous callers, and gives admins a route
 * that deletes CarDetails rows sharing a name. Every action reads or writes through the injected
 * database context.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Dto;
using Galrerix.Domain.Entities.OilLearn;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
public class OilGuideController : Controller
{
    private readonly IDataBaseContext _context;
    public OilGuideController(IDataBaseContext context)
    {
        _context = context;
    }

    [HttpGet]
    [AllowAnonymous]
    public async Task<IActionResult> GetBrands()
    {
        var brands = await _context.CarBrands.ToListAsync();
        return Ok(brands);
    }
    [HttpGet]
    [AllowAnonymous]
    public async Task<IActionResult> GetDetail(int id)
    {
        // An unknown brand id gets a 404 with a failed ResultDto, while a known brand with no
        // details gets 200 and an empty list.
        if (!_context.CarBrands.Any(c => c.Id == id)) return NotFound(new ResultDto()
        {
            IsSuccess = false,
            Message = Constant.NotFoundResult,

        });
        var details = await _context.CarDetails.Where(c => c.CarBrandId == id).ToListAsync();
        return Ok(details);
    }

    /// <summary>
    /// The leading slash makes the route absolute, so it is reached at "/rm-dd" and not under the
    /// api/[controller] prefix.
    /// </summary>
    [HttpGet("/rm-dd")]
    [Authorize(Roles = "admin")]
    public IActionResult Remove()
    {
        var model = _context.CarDetails.ToList();
        foreach (var carDetail in model)
        {
            // The count is run against the database after each earlier save, so once a name's
            // extras are gone its later rows count 1 and are skipped.
            if (_context.CarDetails.Count(c => c.Name == carDetail.Name) > 1)
            {
                var duplicates = _context.CarDetails.Where(c => c.Name == carDetail.Name).ToList();
                // Keeps only the first row the query returned for that name and deletes the rest.
                duplicates.RemoveAt(0);
                _context.CarDetails.RemoveRange(duplicates);
                _context.SaveChanges();
                Console.WriteLine("remove ...");
            }
        }

        return Ok("remove");
    }
}
