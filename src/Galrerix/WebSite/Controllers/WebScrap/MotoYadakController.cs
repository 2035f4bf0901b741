/*
 * Scrapes one product-listing page of the WebSites.MotoYadak site with HtmlAgilityPack, follows
 * each product link, and turns each product page into a Product row plus Image rows whose files
 * are fetched through ISaveFileService. Index saves each Product first so that its generated Id
 * can be stored as RelatedId on the images, then saves the images in a second SaveChangesAsync. A
 * product is skipped when its price text is the fixed marker text, when the text does not parse as
 * a number, or when its status badge carries that marker. RemoveProducts, limited to the admin
 * role, deletes every Product row.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Shop;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using HtmlAgilityPack;

namespace Galrerix.WebSite.Controllers.WebScrap;

public class MotoYadakController : Controller
{
    private readonly ISaveFileService _saveFile;
    private readonly IDataBaseContext _context;
    public MotoYadakController(ISaveFileService saveFile, IDataBaseContext context)
    {
        _saveFile = saveFile;
        _context = context;
    }
    [HttpGet("/get-pr")]
    public async Task<IActionResult> Index()
    {
       // Running counter used only for console progress; it counts every listed product, including
       // those later skipped.
       int id = 0;
        // The loop makes a single pass with i = 0, so one listing page is fetched; i only feeds
        // the progress message.
        for(int i = 0; i < 1; i++)
        {
        var web = new HtmlWeb();
        var doc = await web.LoadFromWebAsync($"{WebSites.MotoYadak}/product-category/oil/");

        // The last child of each matched card div is the link whose href is the product page
        // address.
        var products = doc.DocumentNode.SelectNodes("//div[@class='th-product-card__name']");
        System.Console.WriteLine($"start page {i + 1}");
           foreach(var element in products)
            {
                id ++;
                var url = element.LastChild.GetAttributeValue("href","");
                System.Console.WriteLine($"{id} start geting product... "+ url);
                var productWeb = new HtmlWeb();
                var productDoc = await productWeb.LoadFromWebAsync(element.LastChild.GetAttributeValue("href",""));

                var html = productDoc.DocumentNode;
         
                var product = new Product();
                product.Name = html.SelectSingleNode("//h1[@class='product_title entry-title']").InnerText;
                product.Description = html.SelectSingleNode("//div[@class='th-product__intro']").InnerText.Replace("مشاهده مشخصات","");
                // When the description tab is missing, ShortDescription is an empty string rather
                // than null.
                product.ShortDescription = html.SelectSingleNode("//div[@id='tab-description']")?.InnerText ?? "";
                product.Count = 10;
                product.IsAvailable = true;
                product.CreateDate = DateTime.Now;
                // The price text is the third nested first child under the price paragraph; the
                // trailing unit text and the commas are stripped, and Utils.ToEnglishNumber
                // converts the digits so that long.TryParse can read them.
                var priceText = RalroVan.Common.Utils.ToEnglishNumber(html.SelectSingleNode("//p[@class='price']").FirstChild.FirstChild.FirstChild.InnerText.Replace("&nbsp;تومان","").Replace(",",""));
                // Nothing is stored for this product unless the price text differs from the marker
                // text and parses as a long.
                if(priceText != "در انبار موجود نمی‌باشد" && long.TryParse(priceText, out var price))
                {
                    
                var badge = html.SelectSingleNode("//div[@class='th-status-badge__text']");
                       // A page with no status badge counts as available; a badge containing the
                       // marker skips the product even when its price is valid.
                       if(badge == null || !badge.InnerText.Contains("در انبار موجود نمی‌باشد"))
                       {
                           // The stored price is the scraped price plus 5 percent in integer
                           // arithmetic: 200000 becomes 210000, and 199 becomes 20895 / 100 = 208
                           // with the remainder dropped.
                           product.Price = price * 105 / 100;
                
                
                var images = html.SelectNodes("//div[@class='woocommerce-product-gallery__image']");
                // The seller, category and car category ids are the same for every scraped
                // product.
                product.SellerAgentId = 1;
                product.ProductCategoryId = 1;
                product.ProductCarCategoryId = 10;
                _context.Products.Add(product);
                // This save assigns product.Id, which the image rows below need as RelatedId.
                await _context.SaveChangesAsync();
                System.Console.WriteLine("save product with id ... "+ product.Id);
                
                if(images != null){
                    // Each gallery div is paired with its position, so only the first becomes the
                    // feature image.
                    foreach(var image in images.Select((value, index) => new {value , index})){
                        System.Console.WriteLine("get images");
                        // The image URL sits on the gallery div's grandchild, and its last path
                        // segment is reused as the saved file name.
                        string src = image.value.FirstChild.FirstChild.GetAttributeValue("src", "");
                        _context.Images.Add(new Image
                        {
                            
                            Alt = product.Name,
                            ImageSrc = _saveFile.DownloadFileFromUrl(src , src.Split("/").Last(),"Product"),
                            IsFeatureImage = image.index == 0 ? true : false,
                            RelatedType = "Product",
                            RelatedId = product.Id
                            
        
                        });   
                    } 
                }
                

                // The second save commits the queued Image rows.
                await _context.SaveChangesAsync();
                System.Console.WriteLine("product save success....................");
                       }
                }
            }
        }
        return Ok("all product set");
    }
    

    [HttpGet("rm-pr")]
    [Authorize(Roles = "admin")]
    public IActionResult RemoveProducts()
    {
        
        // Loads every product into memory and deletes them all in one SaveChanges.
        var products = _context.Products.ToList();
        _context.Products.RemoveRange(products);
        _context.SaveChanges();
        return Ok("fasdf");
    }
}
