/*
 * Public news endpoints: the latest items, a single item by id, and a searchable paged list. The
 * list endpoints project entities into NewsApiViewModel, turning CreatedTime into text with
 * ToShamsi. SingleNews returns the entity as stored.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Dtoes;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.ViewModels.News;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.Api;
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
[AllowAnonymous]
public class NewsController : Controller
{
    private readonly IDataBaseContext _context;

    public NewsController(IDataBaseContext context)
    {
        _context = context;
    }

    [HttpGet]
    public IActionResult LastNews()
    {
        // Takes the ten newest items by CreatedTime and projects them before ToList.
        var news =_context.Newses.OrderByDescending(c=>c.CreatedTime).Take(10).Select(c=>new NewsApiViewModel()
        {
            Body = c.Body,
            CreatedTime = c.CreatedTime.ToShamsi(),
            FeatureImage = c.FeatureImage,
            Href = c.Href,
            Id = c.Id,
            Name = c.Name
        }).ToList();
        return Ok(news);
    }
    [HttpGet]
    public IActionResult SingleNews(int id)
    {
        // Find looks the item up by primary key. A missing id answers 404 with a ResultDto.
        var news = _context.Newses.Find(id);
        if (news==null)
        {
            return NotFound(new ResultDto()
            {
                Message = Constant.NotFoundResult,
                IsSuccess = false
            });
        }

        return Ok(news);
    }

    [HttpGet]
    public IActionResult Index(string query, int page = 1)
    {
        int pageSize = 16;
        // Newest first. The optional query keeps only items whose Name contains the text.
        var news = _context.Newses.OrderByDescending(c => c.CreatedTime).AsQueryable();
        if (!string.IsNullOrEmpty(query))
        {
            news = news.Where(c => c.Name.Contains(query)).AsQueryable();
        }
        
        var model = new PaginationListDto<NewsApiViewModel>()
        {
            CurrentPage = page,
            Data = news.AsEnumerable().ToPaged(page, pageSize, out var itemsCount).Select(c => new NewsApiViewModel()
            {
                Body = c.Body,
                CreatedTime = c.CreatedTime.ToShamsi(),
                FeatureImage = c.FeatureImage,
                Href = c.Href,
                Id = c.Id,
                Name = c.Name
            }).ToList(),
            RowsCount = (int)GetPageCount(itemsCount, pageSize )
        };
        return Ok(model);
    }
    /// <summary>
    /// Decimal division avoids integer truncation before rounding up. For example, 33 items with a
    /// page size of 16 give 2.0625, which becomes 3 pages, and 0 items give 0 pages.
    /// </summary>
    private decimal GetPageCount(decimal rowsCount, decimal pageSize)
    {
        decimal number = rowsCount / pageSize;
        return Math.Ceiling(number);

    }
}
