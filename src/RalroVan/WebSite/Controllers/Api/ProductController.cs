/*
 * Serves product data through GET endpoints: all categories, a product list filtered by name text
 * and category slug, a filtered, sorted and paged list of discounted products, and the six newest
 * discounted products. Each action starts from the injected database context, adds its optional
 * filters and projects rows into a shape for the response. Images are not read from a navigation
 * property; they come from the Images set by matching RelatedId to the product Id with RelatedType
 * "Product". GetPageCount turns the paging row count into the page count returned with the
 * discounted list.
 */
using RalroVan.Common;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Persistence.Context;
using Galrerix.Domain.ViewModels.ShopViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiController]
[ApiExplorerSettings(IgnoreApi = false)]
public class ProductController : ControllerBase
{
    private readonly DataBaseContext _context;

    public ProductController(DataBaseContext context)
    {
        _context = context;
    }

    [HttpGet]
    public async Task<IActionResult> GetProductCategories()
    {
        // Returns every category at once, with no filter or paging.
        var data = await _context.Categories.ToListAsync();
        return Ok(data);
    }

    [HttpGet]
    public async Task<IActionResult> GetProducts(string? query, string? categorySlug)
    {
        var products = _context.Products.AsQueryable();
        // Both filters are optional: a null or empty value leaves that filter off, so calling with
        // no arguments returns every product.
        if (!string.IsNullOrEmpty(query))
            products = products.Where(c => c.Name.Contains(query));

        if (!string.IsNullOrEmpty(categorySlug))
            products = products.Where(c => c.ProductCategory.Slug == categorySlug);

        // The Images filter on RelatedType keeps out images whose RelatedId happens to match this
        // Id but belong to another related type.
        var productlist = await products.Select(c => new Product
        {
            Name = c.Name,
            Count = c.Count,
            CreateDate = c.CreateDate,
            Description = c.Description,
            Images = _context.Images.Where(s=>s.RelatedId == c.Id && s.RelatedType == "Product").ToList(),
            Id = c.Id,
            Price = c.Price,
            ProductCarCategoryId = c.ProductCarCategoryId,
            ProductCategoryId = c.ProductCategoryId,
            ShortDescription = c.ShortDescription
        }).ToListAsync();
        return Ok(productlist);
    }

    [HttpGet]
    public async Task<IActionResult> GetOffProduct([FromQuery] ProductFilterRequest request)
    {
        // A nonzero OffPrice marks a product as discounted, so every filter below narrows only
        // discounted products.
        var products = _context.Products.Where(c=>c.OffPrice!=0).AsQueryable();
        if (!string.IsNullOrEmpty(request.Query))
            products = products.Where(c => c.Name.Contains(request.Query));


        // Zero means "no bound" for each numeric filter here, so a minimum or maximum of exactly 0
        // cannot be asked for.
        if (request.MinPrice != 0)
            products = products.Where(c => c.Price >= request.MinPrice);


        if (request.MaxPrice != 0)
            products = products.Where(c => c.Price <= request.MaxPrice);

        if (request.CategoryId != 0)
            products = products.Where(c => c.ProductCategoryId == request.CategoryId);

        if (request.CarTypeId != 0)
            products = products.Where(c => c.ProductCarCategoryId == request.CarTypeId);


        // When SortType matches none of these four cases, no ordering is added and the paging
        // below works on unordered rows.
        switch (request.SortType)
        {
            case Domain.ViewModels.Ad.SortType.NewestToOldest:
                products = products.OrderByDescending(c => c.CreateDate);
                break;
            case Domain.ViewModels.Ad.SortType.OldestToNewest:
                products = products.OrderBy(c => c.CreateDate);
                break;
            case Domain.ViewModels.Ad.SortType.MostExpensive:
                products = products.OrderByDescending(c => c.Price);
                break;
            case Domain.ViewModels.Ad.SortType.Cheapest:
                products = products.OrderBy(c => c.Price);
                break;
        }
        // The first ToList loads every filtered row, and paging then runs in memory with 16 items
        // per page. Despite its name, RowsCount is given the page count from GetPageCount, not the
        // number of rows.
        var response = new Domain.Dtoes.PaginationListDto<ProductViewModel>
        {
            CurrentPage = request.Page,
            Data = products.Select(c => new ProductViewModel
            {
                CreateDate = c.CreateDate,
                Description = c.Description,
                Name = c.Name,
                Price = c.Price,
                ProductCarCategoryId = c.ProductCarCategoryId,
                ProductCategoryId = c.ProductCategoryId,
                ShortDescription = c.ShortDescription,
                Max = c.Count,
                Image = _context.Images.Where(s => s.RelatedId == c.Id && s.RelatedType == "Product").First().ImageSrc,
                ProductCarCategory = c.ProductCarCategory,
                Id = c.Id,
                ProductCategory = c.ProductCategory,
                OffPrice = c.OffPrice

            }).ToList().AsEnumerable().ToPaged(request.Page, 16, out int rowsCount).ToList(),

            RowsCount = (int)GetPageCount(rowsCount, 16)

        };

        return Ok(response);
    }


    [HttpGet]
    public async Task<IActionResult> GetLastOffProduct()
    {
        // The six discounted products added last.
        var res = _context.Products
            .Where(c => c.OffPrice != 0)
            .OrderByDescending(c => c.CreateDate)
            .Take(6)
            .AsQueryable().Select(c => new ProductViewModel
            {
                CreateDate = c.CreateDate,
                Description = c.Description,
                Name = c.Name,
                Price = c.Price,
                ProductCarCategoryId = c.ProductCarCategoryId,
                ProductCategoryId = c.ProductCategoryId,
                ShortDescription = c.ShortDescription,
                Max = c.Count,
                Image = _context.Images.Where(s => s.RelatedId == c.Id && s.RelatedType == "Product").First().ImageSrc,
                ProductCarCategory = c.ProductCarCategory,
                Id = c.Id,
                ProductCategory = c.ProductCategory,
                OffPrice = c.OffPrice
            }).ToList();

        return Ok(res);
    }

    #region Helper Functions
    /// <summary>
    /// Divides in decimal and rounds up, so a partly filled last page still counts: 33 rows at 16
    /// per page gives 2.0625, which becomes 3 pages, while 0 rows gives 0.
    /// </summary>
    private decimal GetPageCount(decimal rowsCount, decimal pageSize)
    {
        var result = rowsCount / pageSize;
        return Math.Ceiling(result);
    }
    #endregion
}
