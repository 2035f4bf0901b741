/*
 * Scrapes one category listing of the WebSites.RavanMotor site and stores each listed item as a
 * Product with its gallery images. GetProduct loads the listing, follows each card's link and
 * reads the name, description and price. It saves the Product to obtain its Id, then queues one
 * Image row per slider item and saves them together. Unlike the MotoYadak scraper, a product is
 * stored even when no price block is found, with Price set to 0.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Shop;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Mvc;

namespace Galrerix.WebSite.Controllers.WebScrap;

public class RavanMotorController : Controller
{
    private readonly ISaveFileService _saveFile;
    private readonly IDataBaseContext _context;

    public RavanMotorController(ISaveFileService saveFile, IDataBaseContext context)
    {
        _saveFile = saveFile;
        _context = context;
    }

    [HttpGet("get-pr-ravan")]
    public async Task<IActionResult> GetProduct()
    {
        // Single pass with i = 0; i appears only in the progress message.
        for (int i = 0; i < 1; i++)
        {
        System.Console.WriteLine($"start get page {i + 1}");
        var web = new HtmlWeb();
        var doc = await web.LoadFromWebAsync(WebSites.RavanMotor + "/c/30/%D9%81%DB%8C%D9%84%D8%AA%D8%B1-%DA%A9%D8%A7%D8%A8%DB%8C%D9%86");

        // XPath @class equality means a card matches only when its class attribute equals this
        // whole string exactly.
        var products = doc.DocumentNode.SelectNodes("//div[@class='mosaic-item text-center mb-3 px-1 px-md-2 col-6 col-sm-6 col-md-4 col-lg-4 col-xl-3']");
        foreach (var element in products)
        {
            // Child index 3, which counts text nodes, is the anchor whose href is the product
            // page.
            var url = element.ChildNodes[3].GetAttributeValue("href", "");

            System.Console.WriteLine("get product start \n" + url);
            var productWeb = new HtmlWeb();
            var productDoc = await productWeb.LoadFromWebAsync(url);

            var html = productDoc.DocumentNode;

            var product = new Product();
            product.Name = html.SelectSingleNode("//h1[@class='font-weight-bold mb-0']").InnerText;
            product.Description = html.SelectSingleNode("//div[@class='product-description-text']").InnerText.Replace("مشاهده مشخصات","");
            product.ShortDescription = html.SelectSingleNode("//div[@id='tab-description']")?.InnerText ?? "";
            product.Count = 10;
            product.IsAvailable = true;
            product.CreateDate = DateTime.Now;
            // The seller, category and car category ids are the same for every product from this
            // listing.
            product.SellerAgentId = 10;
            var priceNode = html.SelectSingleNode("//div[@class='product-price font-size-7 text-nowrap']");
            // A page without the price block still yields a stored product, priced 0.
            if (priceNode == null)
            {
                product.Price = 0;
            }
            else
            {

                // Strips the unit text and the Arabic thousands separator, converts the digits
                // with Utils.ToEnglishNumber and calls long.Parse, so 1٬500٬000 becomes 1500000;
                // any leftover non-numeric text makes long.Parse throw.
                product.Price = long.Parse(
                RalroVan.Common.Utils.ToEnglishNumber(priceNode.ChildNodes[1].InnerText.Replace("تومان","").Replace("٬","")));
            }

            product.ProductCategoryId = 10;
            product.ProductCarCategoryId = 10;
            _context.Products.Add(product);
            // This save assigns product.Id, which the images below use as RelatedId.
            await _context.SaveChangesAsync();

            // get images

            var images = html.SelectNodes("//div[@class='owl-slider-item']");
            System.Console.WriteLine("get Images...");
            foreach (var image in images.Select((value, index) => new { value, index }))
            {
                // If building or downloading one image fails, only that image is skipped and the
                // rest are still queued; the feature image is always the item at position 0.
                try
                {

                    // The full image URL comes from the original-image attribute, and its last
                    // path segment becomes the file name.
                    string src = image.value.GetAttributeValue("original-image", "");

                    _context.Images.Add(new Image
                    {

                        Alt = product.Name,
                        ImageSrc = _saveFile.DownloadFileFromUrl(src, src.Split("/").Last(), "Product"),
                        IsFeatureImage = image.index == 0 ? true : false,
                        RelatedType = "Product",
                        RelatedId = product.Id


                    });
                }
                catch (System.Exception)
                {
        
                    continue;
                }

            }

            // One save commits every image queued for this product.
            await _context.SaveChangesAsync();
            System.Console.WriteLine("done save product ...");

        }
        }

        return Ok("all data set...");
    }

}
