/*
 * Stores the newest article from WebSites.DonyayeKhodro once as a News row. It loads the home page
 * and takes the link from the first list item in the box3 section. It then loads that article
 * page. If no News has the link's last path segment as Href, it downloads the featured image
 * through the save-file service and saves the article body HTML. Otherwise it returns a plain
 * message.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Newses;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.WebScrap;

public class DonyaNewsController : Controller
{
    private readonly IDataBaseContext _context;
    private readonly ISaveFileService _saveFile;

    public DonyaNewsController(IDataBaseContext context, ISaveFileService saveFile)
    {
        _context = context;
        _saveFile = saveFile;
    }

    [HttpGet("/ns")]
    public async Task<IActionResult> GetLastNews()

    {
        var web = new HtmlWeb();
        var html = await web.LoadFromWebAsync(WebSites.DonyayeKhodro + "/");
        var lastnews = html.DocumentNode.SelectNodes("//section[@id='box3']//li[1]")!.First().ChildNodes[1].FirstChild
            .GetAttributeValue("href", "");

        var newsWeb = new HtmlWeb();
        var newsHtml = await newsWeb.LoadFromWebAsync(WebSites.DonyayeKhodro + lastnews);

        // The last path segment is the duplicate key, the stored Href and the source of the title
        // and image file name.
        var url = lastnews.Split("/");

        if (!_context.Newses.Any(c => c.Href == url.Last()))
        {
            var imgHref = newsHtml.DocumentNode.SelectSingleNode("//figure[@class='item-img']").ChildNodes[1]
                .GetAttributeValue(
                    "src", "");

            // For a link ending "/123-car-price" and an image src ending "photo.jpg", the file
            // name is "123-car-price.jpg" and the Name below becomes "123 car price".
            var newName = url.Last() + "." + imgHref.Split(".").Last();

            var news = new News()
            {
                Href = url.Last(),
                Name = url.Last().Replace("-", " "),
                Body = newsHtml.DocumentNode.SelectSingleNode("//div[@class='item-body']").InnerHtml,
                FeatureImage = _saveFile.DownloadFileFromUrl(imgHref, newName, "News")
            };
            _context.Newses.Add(news);
            _context.SaveChanges();
            return Ok(news);
        }
        return Ok("data is exist");
    }
}
