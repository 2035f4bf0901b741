/*
 * Serves read-only shop data as JSON over HTTP GET: categories with product counts, car
 * categories, a filtered, sorted and paged product list, a fixed package list, one product with
 * its images, and product name suggestions. Every action reads through the injected database
 * context and writes nothing. Most actions map Product rows into view models inside the query, so
 * only the listed fields are read, and each row's image comes from a lookup in Images by RelatedId
 * with RelatedType "Product".
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Dtoes;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.ViewModels.Ad;
using Galrerix.Domain.ViewModels.ShopViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Galrerix.WebSite.Controllers.Api
{
    /// <summary>
    /// AllowAnonymous lets every action run without a signed-in user, and the route template gives
    /// each action its own URL under api/Shop, such as api/Shop/GetProduct.
    /// </summary>
    [AllowAnonymous]
    [ApiController]
    [ApiExplorerSettings(IgnoreApi = false)]
    [Route("api/[controller]/[action]")]
    public class ShopController : Controller
    {
        private readonly IDataBaseContext _context;

        public ShopController(IDataBaseContext context)
        {
            _context = context;
        }
        [HttpGet]
        public IActionResult Categories()
        {
            // The product count is part of the projection, so it is worked out per category in the
            // same query.
            var result = _context.Categories.Select(c => new CategoryApiModel()
            {
                BannerImage = c.BannerImage,
                Count = c.Products.Count,
                Id = c.Id,
                Image = c.Image,
                Name=c.Name
            }).ToList();

            return Ok(result);
        }
        [HttpGet]
        public IActionResult GetCarCategory()
        {
            // Returns the car category entities as stored, with no projection into a view model.
            var result = _context.ProductCarCategories.ToList();

            return Ok(result);
        }
        [HttpGet]
        public async Task<IActionResult> GetProduct([FromQuery] ProductFilterRequest request)
        {
            // The query starts from available products only, and each filter below narrows it
            // further; nothing runs against the database until ToList.
            IQueryable<Product> products = _context.Products.Where(c => c.IsAvailable);

            if (!string.IsNullOrEmpty(request.Query))
            {
                products = products.Where(c => c.Name.Contains(request.Query));
            }
            // A zero in any numeric filter means no filter, so MinPrice 0 with MaxPrice 500 keeps
            // every available product priced up to 500.
            if (request.MinPrice != 0)
            {
                products = products.Where(c => c.Price >= request.MinPrice);
            }
            if (request.MaxPrice != 0)
            {
                products = products.Where(c => c.Price <= request.MaxPrice);
            }
            if (request.CategoryId != 0)
            {
                products = products.Where(c => c.ProductCategoryId == request.CategoryId);
            }
            if (request.CarTypeId != 0)
            {
                products = products.Where(c => c.ProductCarCategoryId == request.CarTypeId);
            }

            // A SortType that matches none of the four cases leaves the query without an ordering.
            switch (request.SortType)
            {
                case SortType.Newest:
                    products = products.OrderByDescending(c => c.CreateDate);
                    break;
                case SortType.Oldest:
                    products = products.OrderBy(c => c.CreateDate);
                    break;
                case SortType.MostExpensive:
                    products = products.OrderByDescending(c => c.Price);
                    break;
                case SortType.Cheapest:
                    products = products.OrderBy(c => c.Price);
                    break;
            }

            var result = new PaginationListDto<ProductViewModel>();
            result.CurrentPage = request.Page;
            // The whole filtered list is loaded here, and paging happens afterwards in memory on
            // that list.
            var list = products.Select(c => new ProductViewModel()
            {
                CreateDate = c.CreateDate,
                Description = c.Description,
                Name = c.Name,
                Price = c.Price,
                ProductCarCategoryId = c.ProductCarCategoryId,
                ProductCategoryId = c.ProductCategoryId,
                ShortDescription = c.ShortDescription,
                Max = c.Count,
                Image = _context.Images.First(s => s.RelatedId == c.Id && s.RelatedType == "Product").ImageSrc,
                ProductCarCategory = c.ProductCarCategory,
                Id = c.Id,
                ProductCategory = c.ProductCategory,
                OffPrice= c.OffPrice,
                LimitOrder= c.LimitOrder
            }).ToList();
            // The page size 16 passed here must match the 16 given to GetPageCount, since
            // rowsCount from ToPaged is turned into the page count with it.
            result.Data = Pagination.ToPaged(list.AsEnumerable(), request.Page, 16, out int rowsCount).ToList();
            // RowsCount holds a page count, not a row count: rows divided by 16, rounded up, so
            // 40 rows give 3 pages and 17 rows give 2.
            result.RowsCount = (int)GetPageCount(rowsCount, 16);

            return Ok(result);
        }
        [HttpGet]
        public async Task<IActionResult> GetPackages()
        {
            // Unlike GetProduct, this has no filters, sorting or paging: it returns every
            // available product whose SellerAgentId is 9, read asynchronously.
            var result = await _context.Products.Where(c => c.IsAvailable && c.SellerAgentId == 9).AsQueryable().Select(c => new ProductViewModel()
            {
                CreateDate = c.CreateDate,
                Description = c.Description,
                Name = c.Name,
                Price = c.Price,
                ProductCarCategoryId = c.ProductCarCategoryId,
                ProductCategoryId = c.ProductCategoryId,
                ShortDescription = c.ShortDescription,
                Max = c.Count,
                Image = _context.Images.First(s => s.RelatedId == c.Id && s.RelatedType == "Product").ImageSrc,
                ProductCarCategory = c.ProductCarCategory,
                Id = c.Id,
                ProductCategory = c.ProductCategory,
                OffPrice = c.OffPrice,
                LimitOrder=c.LimitOrder
            }).ToListAsync();

            return Ok(result);
        }
        [HttpGet]
        public async Task<IActionResult> GetSingleProduct(int id)
        {
            // Existence is checked first, so an unknown or unavailable id gets a 404 with a
            // ResultDto body instead of reaching First below, which would throw on no match.
            if (_context.Products.Any(c => c.Id == id && c.IsAvailable == true))
            {
                // The projection into a new Product carries only these fields plus every image
                // whose RelatedId matches and RelatedType is Product; Count is sent under its own
                // name, where the list endpoints send it as Max.
                var result = _context.Products.Where(c => c.IsAvailable).AsQueryable().Select(c => new Product()
                {
                    CreateDate = c.CreateDate,
                    Description = c.Description,
                    Name = c.Name,
                    Price = c.Price,
                    Count = c.Count,
                    ProductCarCategoryId = c.ProductCarCategoryId,
                    ProductCategoryId = c.ProductCategoryId,
                    ShortDescription = c.ShortDescription,
                    Images = _context.Images.Where(s => s.RelatedId == c.Id && s.RelatedType == "Product").ToList(),
                    Id = c.Id,
                    OffPrice = c.OffPrice,
                    LimitOrder=c.LimitOrder
                }).First(c => c.Id == id);

                return Ok(result);
            }
            else
            {
                return NotFound(new ResultDto()
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
        }
        /// <summary>
        /// ResponseCache sets caching headers for 3600 seconds, one hour, so clients and proxies
        /// may reuse a suggestion list for that long.
        /// </summary>
        [ResponseCache(Duration = 3600)]
        [HttpGet]
        public IActionResult GetSearchSuggest([FromQuery] string query)
        {
            // Unlike the other product queries, no IsAvailable filter applies here, and an empty
            // or missing query returns the name of every product.
            IQueryable<Product> products = _context.Products.AsQueryable();

            // فیلتر بر اساس نام محصول
            if (!string.IsNullOrEmpty(query))
            {
                products = products.Where(c => c.Name.Contains(query));
            }

            return Ok(products.Select(c => c.Name).ToList());
        }
        /// <summary>
        /// Works in decimal so the remainder survives for Math.Ceiling, since int division would
        /// already turn 17 / 16 into 1. Zero rows give zero pages, and exactly 16 rows give one.
        /// </summary>
        private decimal GetPageCount(decimal rowsCount,decimal pageSize)
        {
            var result=rowsCount/pageSize;
            return Math.Ceiling(result);
        }

    }
}
