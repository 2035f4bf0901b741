/*
 * Read-only lookup endpoints for choosing a car, plus two car searches. Manufacturers, Models,
 * YearOfConstructions and ModelDiversities form a chain: each takes the id chosen at the step
 * before it, and each returns every row when that id is absent. GetCar and SearchCar add only the
 * filters whose arguments are present, and all of those filters must match.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
public class ChoseCarController : Controller
{
    private readonly DataBaseContext _context;

    public ChoseCarController(DataBaseContext context)
    {
        _context = context;
    }

    /// <summary>
    /// The cascading lookups carry a one-hour Cache-Control max-age (3600 seconds).
    /// </summary>
    [HttpGet]
    [ResponseCache(Duration = 3600)]
    public async Task<IActionResult> Manufacturers()
    {
        var list= await _context.Manufacturers.OrderBy(c=>c.Name).ToListAsync();
        return Ok(list);
    }
    [HttpGet]
    [ResponseCache(Duration = 3600)]
    public async Task<IActionResult> Models(int? manufacturerId)
    {
        var query= _context.Models.OrderBy(c=>c.Name).AsQueryable();
        if (manufacturerId.HasValue)
        {
            // The filter is added after OrderBy but before ToListAsync, so sorting and filtering
            // run together in one database query.
            query = query.Where(c=>c.ManufacturerId==manufacturerId);
        }

        var list = await query.ToListAsync();
        return Ok(list); ;
    }

    [HttpGet]
    [ResponseCache(Duration = 3600)]
    public async Task<IActionResult> YearOfConstructions(int? modelId)
    {
        var query= _context.YearOfConstructions.AsQueryable();
        if (modelId.HasValue)
        {
            query = query.Where(y=>y.ModelId==modelId);
        }

        var list = await query.ToListAsync();
        return Ok(list);
    }

    [HttpGet]
    [ResponseCache(Duration = 3600)]
    public async Task<IActionResult> ModelDiversities(int? YearId)
    {
        var query= _context.ModelDiversities.OrderBy(c=>c.CarTypeName).AsQueryable();
        if (YearId.HasValue)
        {
            query = query.Where(m => m.CarYearId == YearId);
        }
        var list = await query.ToListAsync();
        return Ok(list);
    }


    [HttpGet]
    public async Task<IActionResult> GetCar(int? brandId, int? modelId, int? typeId,string query)
    {
        var cars = _context.Cars.AsQueryable();
        // A null or empty query skips the title filter. Otherwise cars whose Title contains the
        // text are kept.
        if (!String.IsNullOrEmpty(query))
        {
            cars = cars.Where(c => c.Title.Contains(query));
        }
        if (brandId.HasValue)
        {
            cars = cars.Where(c => c.BrandId == brandId);
        }

        if (modelId.HasValue)
        {
            cars = cars.Where(c => c.ModelId == modelId);
        }

        if (typeId.HasValue)
        {
            cars = cars.Where(c => c.CarTypeId == typeId);
        }

        var list = await cars.ToListAsync();
        return Ok(list);
    }

    [HttpGet]
    public async Task<IActionResult> SearchCar(long minPrice, long maxPrice, string type, int year,
        DefType? defType)
    {
        var carsQuery = _context.Cars.AsQueryable();

        if (!String.IsNullOrEmpty(type))
        {
            carsQuery = carsQuery.Where(c => c.BodyTypeEnglish == type);
        }

        // The price range applies only when both bounds are nonzero. For example, min 0 and max
        // 500000 gives no price filter at all, while min 100 and max 500 keeps prices from 100 to
        // 500 inclusive.
        if (minPrice != 0 && maxPrice != 0)
        {
            carsQuery = carsQuery.Where(c => c.Price >= minPrice && c.Price <= maxPrice);
        }

        // Year 0 means any year.
        if (year != 0)
        {
            carsQuery = carsQuery.Where(c => c.Year == year);
        }


        // When defType is supplied, cars whose CarTypeName equals the type string are also
        // required.
        if (defType != null)
        {
            carsQuery = carsQuery.Where(c => c.CarTypeName == type);
        }
        var list = await carsQuery.ToListAsync();
        return Ok(list);
    }
}
