/*
 * Serves anonymous, read-only endpoints for car inspections. One returns every inspection category
 * with absolute image URLs and a short link list of its inspections. The other returns a single
 * inspection entity with its images and property titles loaded. Both read from the injected
 * database context and keep no other state.
 */
using RalroVan.Application.Interfaces.Context;
using HtmlAgilityPack;
using Galrerix.Domain.Entities.CarInspections;
using Galrerix.Domain.ViewModels.CarInspections;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Controllers.Api;

[ApiController()]
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[AllowAnonymous()]
public class CarInspectionsController : Controller
{
    private readonly IDataBaseContext _context;

    public CarInspectionsController(IDataBaseContext context)
    {
        _context = context;
    }

    #region GetReviews

    [HttpGet()]
    public async Task<IActionResult> GetReviews()
    {
        var content = _context.CarInspectionCategories.Include(c => c.CarInspections)
            .Select(c => new CarInspectionViewModel()
        {
            Id = c.Id,
            Name = c.Name,
            EnglishName = c.EnglishName,
            LogoImage = string.Format("{0}://{1}/Media/CarInspectionCategory/{2}", Request.Scheme, Request.Host, c.LogoImage),
            Image = string.Format("{0}://{1}/Media/CarInspection/{2}", Request.Scheme, Request.Host, c.Image),
            CarLinks = c.CarInspections.Select(s => new CarInspectionLinkViewModel()
            {
                Id = s.Id,
                Title = s.ShortName,
            }).ToList()
        }).ToList();
        return Ok(content);
    }

    #endregion


    #region GetSingleReview

    [HttpGet()]
    public async Task<IActionResult> GetSingleReview(int id)
    {
        // An unknown id gets a 404 before the detail query runs.
        if (
            _context.CarInspections.Any(c => c.Id == id) == false
            )
        {
            return NotFound();
        }

        // The entity itself is returned, with its images, its property titles and each title's
        // items.
        var content =
            await _context.CarInspections.Include(c => c.CarInspectionImages)
                .Include(c => c.CarPropertyTitles).ThenInclude(c => c.CarPropertyItems)
                .FirstOrDefaultAsync(c => c.Id == id);

        return Ok(content);
    }

    #endregion
}
