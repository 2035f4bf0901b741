/*
 * Scraping and maintenance endpoints for the WebSites.OilBest site and the local database.
 * GetCategories reads the car-brands page and stores one CarBrand with a downloaded logo per image
 * block. GetDetails reads one brand's listing, follows each readmore link and stores a CarDetail
 * under a fixed CarBrandId. AddCountForProduct sets LimitOrder on every Product, while the
 * admin-only RemoveCarBrands and RemoveNews delete all CarBrand and News rows. Every scraping step
 * relies on fixed child-node indexes in the fetched HTML.
 */
using HtmlAgilityPack;
using RalroVan.Application.Interfaces.Context;
using Galrerix.Domain.Entities.OilLearn;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Controllers.WebScrap;

public class OilBestController : Controller
{
    private readonly RalroVan.Common.Services.SaveFile.ISaveFileService _saveFile;
    private readonly IDataBaseContext _context;

    public OilBestController(RalroVan.Common.Services.SaveFile.ISaveFileService saveFile, IDataBaseContext context)
    {
        _saveFile = saveFile;
        _context = context;
    }

    [HttpGet("rm-o")]
    [Authorize(Roles = "admin")]
    public IActionResult RemoveCarBrands()
    {
        // Loads every CarBrand and deletes them in a single save.
        _context.CarBrands.RemoveRange(_context.CarBrands.ToList());
        _context.SaveChanges();
        return Ok("all delete");
    }

    [HttpGet("oil-best")]
    public async Task<IActionResult> GetCategories()
    {
        HtmlWeb web = new HtmlWeb();
        var htmlDoc = await web.LoadFromWebAsync(RalroVan.Common.WebSites.OilBest + "/car-brands/");
        var nodes = htmlDoc.DocumentNode.SelectNodes("//div[contains(@class,'wpb_single_image')]");
        // The first matched image block is dropped, so it never becomes a brand.
        nodes.Remove(0);
        foreach (var element in nodes)
        {
            // HtmlAgilityPack counts text nodes in ChildNodes, so these are raw positions: child 1
            // holds the brand title, and child 3's child 1 is the link that wraps the logo image.
            var link = element.ChildNodes[3].ChildNodes[1].GetAttributeValue("href", "");
            
            
            System.Console.WriteLine("get category");
            System.Console.WriteLine(link);
            var img = element.ChildNodes[3].ChildNodes[1].FirstChild;
            // The logo src is prefixed with the site root, and the alt text plus .jpg becomes the
            // file name under the oil folder.
            CarBrand brand = new CarBrand
            {
                Title = element.ChildNodes[1].InnerText,
                Image = _saveFile.DownloadFileFromUrl(RalroVan.Common.WebSites.OilBest + "/"+img.GetAttributeValue("src",""), img.GetAttributeValue("alt","")+".jpg","oil"),            
                
            };
            _context.CarBrands.Add(brand);
            // Each brand is saved as soon as it is built, so brands processed before a failing
            // block remain stored.
            await _context.SaveChangesAsync();
        }
        System.Console.WriteLine("done ...");
        return Ok();

    }
    [HttpGet("get-det")]
    public async Task<IActionResult> GetDetails()
    {
        HtmlWeb web = new HtmlWeb();
        var htmlDoc = await web.LoadFromWebAsync(RalroVan.Common.WebSites.OilBest + "/category/car-brands/suzuki/");
        // The first child of each readmore div is the link to that car's own page.
        var nodes = htmlDoc.DocumentNode.SelectNodes("//div[@class='readmore']");
        System.Console.WriteLine("get cars : "+ nodes.Count+ " ..." );
        foreach(var element in nodes){
        System.Console.WriteLine("get car...");
        var link = element.ChildNodes[0].GetAttributeValue("href","");
        HtmlWeb carWeb = new HtmlWeb();
        var carDoc = await carWeb.LoadFromWebAsync(link);
        var carDetail = new CarDetail();
        var image = carDoc.DocumentNode.SelectSingleNode("//img[@class='attachment-zanbil_detail_thumb size-zanbil_detail_thumb wp-post-image']");

            carDetail.Name = carDoc.DocumentNode.SelectSingleNode("//h1[@class='entry-title clearfix']").InnerText;
            // The eighth wpb_wrapper div (index 7) holds the description; the inner HTML of its
            // child nodes is concatenated into Description.
            var descriptionNodes = carDoc.DocumentNode.SelectNodes("//div[@class='wpb_wrapper']")[7].ChildNodes;
            // A car whose description block has two or fewer child nodes is not stored at all.
            if(descriptionNodes.Count > 2){
                foreach (var item in descriptionNodes)
                {
                    carDetail.Description += item.InnerHtml;
                }
        
            // Every car from this listing is attached to brand id 28.
            carDetail.CarBrandId = 28;
            // The current tick count names the image file, which keeps successive downloads under
            // oil-car from sharing a name.
            carDetail.Image = _saveFile.DownloadFileFromUrl(RalroVan.Common.WebSites.OilBest + "/"+image.GetAttributeValue("src",""), DateTime.Now.Ticks+".jpg","oil-car");
            _context.CarDetails.Add(carDetail);
            await _context.SaveChangesAsync();
            }
        }
        System.Console.WriteLine("done ..");
        return Ok();
    }

    [HttpGet("/set-pr-limit")]
    public async Task<IActionResult> AddCountForProduct()
    {
        var products = await _context.Products.ToListAsync();
        System.Console.WriteLine("products count " + products.Count);
        int count = 0;
        foreach(var item in products)
        {
            // Sets the order limit to 10 and saves once per product, printing a running count.
            item.LimitOrder = 10;
            _context.Products.Update(item);
        await _context.SaveChangesAsync();
        count++;
        System.Console.WriteLine($"update product {count}");

            
        }

        return Ok("done...");

    }

    [HttpGet("/rm-news")]
    [Authorize(Roles = "admin")]
    public async Task<IActionResult> RemoveNews()
    {
        // Loads every News row and removes them all in one save.
        var news = _context.Newses.ToList();
        _context.Newses.RemoveRange(news);
        await _context.SaveChangesAsync();
        return Ok("done...");
    }
    

}
