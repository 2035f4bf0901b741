/*
 * Builds one flat list of searchable names from five tables, so a client can search products, car
 * prices, price items, inspections and unused cars in a single call. Each source is projected to
 * the same item shape and tagged with a SearchType. The results are appended in a fixed order.
 * Because Ids come from different tables, an entry is identified only by the pair of SearchType
 * and Id.
 */
using RalroVan.Application.Interfaces.Context;
using HtmlAgilityPack;
using Galrerix.Domain.ViewModels.MainSearch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Controllers.Api
{
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController()]
    public class MainSearchController : Controller
    {
        private readonly IDataBaseContext _context;

        public MainSearchController(IDataBaseContext context)
        {
            _context = context;
        }

        #region GetSearchData

        [HttpGet()]
        [ResponseCache(Duration = 60 * 60)]
        public async Task<IActionResult> GetSearchData()
        {
            var data = new List<SearchItemViewModel>();

            // These are Products tagged as accessories.
            var accessories = await _context.Products.Select(c => new SearchItemViewModel
            {
                Id = c.Id,
                Name = c.Name,
                SearchType = SearchType.Accessory,
            }).ToListAsync();
            data.AddRange(accessories);

            var carPrices = await _context.CarPrices.Select(c => new SearchItemViewModel
            {
                Id = c.Id,
                Name = c.Title,
                SearchType = SearchType.CarPrice,
            }).ToListAsync();
            data.AddRange(carPrices);

            // Price items share the CarPrice type with price titles, so they carry the Id of the
            // price title that lists them.
            var carPriceItems = await _context.CarPriceItems.Select(c => new SearchItemViewModel
            {
                Id = c.CarPriceId,
                Name = c.Name,
                SearchType = SearchType.CarPrice,
            }).ToListAsync();
            data.AddRange(carPriceItems);

            var carInspectionItems = await _context.CarInspections.Select(c => new SearchItemViewModel
            {
                Id = c.Id,
                Name = c.Title,
                SearchType = SearchType.CarInspection,
            }).ToListAsync();
            data.AddRange(carInspectionItems);

            var unUsedCars = await _context.UnusedCars.Select(c => new SearchItemViewModel
            {
                Id = c.Id,
                Name = c.Name,
                SearchType = SearchType.UnusedCar,
            }).ToListAsync();
            data.AddRange(unUsedCars);

            return Ok(data);
        }

        #endregion
    }
}
