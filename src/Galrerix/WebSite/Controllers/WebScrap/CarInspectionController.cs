/*
 * Scrapes car review pages from the site at WebSites.Bama and stores them as inspection
 * categories, inspections, property tables and images. SetCategories walks the review index and
 * saves one CarInspectionCategory per brand block. For each car link in that block it calls
 * GetCar, passing the saved category Id. GetCar reads one car page by fixed child-node positions
 * and saves the inspection before its property titles and items, so each child row can take its
 * parent's generated Id. ClearBamaData deletes every row these two methods create, and Test runs
 * GetCar on one fixed page.
 */
using HtmlAgilityPack;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using Galrerix.Domain.Entities.CarInspections;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Galrerix.WebSite.Controllers.WebScrap;

public class CarInspectionController : Controller
{
    /// <summary>
    /// Shared by SetCategories and GetCar within one request, so each SaveChangesAsync call commits
    /// whatever either of them has added so far.
    /// </summary>
    private readonly IDataBaseContext _context;
    /// <summary>
    /// Downloads remote images; its return value is what the entities keep in their image name
    /// fields.
    /// </summary>
    private readonly ISaveFileService _saveFile;

    public CarInspectionController(IDataBaseContext context, ISaveFileService saveFile)
    {
        _context = context;
        _saveFile = saveFile;
    }

    #region Bama

    [HttpGet("/bama-ct")]
    public async Task<IActionResult> SetCategories()
    {
        HtmlWeb web = new HtmlWeb();
        var doc = await web.LoadFromWebAsync(WebSites.Bama + "/car-reviews");

        // Keeps the children at indices 1, 3, 5 and so on, skipping those at even positions. Every
        // lookup in this file relies on this odd-index pattern and on fixed positions, so markup
        // that differs shows up as a null or out-of-range exception.
        var div = doc.DocumentNode.SelectSingleNode("//div[@class='grid-outer']").ChildNodes[1].ChildNodes
            .Where((item, index) => index % 2 != 0).ToList();


        var brands = new List<CarInspectionCategory>();
        foreach (var item in div)
        {
            // Entries without children are skipped rather than indexed into.
            if (item.ChildNodes.Count > 0)
            {
                var node = item.ChildNodes[1].ChildNodes[1];
                try
                {
                    CarInspectionCategory _category = new CarInspectionCategory();
                    // Images are downloaded only when the block has more than five children, so
                    // positions 3 and 5 exist; otherwise the category is saved without LogoImage
                    // and Image. The file name is the last URL path segment, e.g. a/b/logo.png
                    // gives logo.png.
                    if (node.ChildNodes[3].ChildNodes.Count > 5)
                    {
                        var logoImageUrl = node.ChildNodes[3].ChildNodes[3].GetAttributeValue("data-src", "");
                        var imageUrl = node.ChildNodes[3].ChildNodes[5].GetAttributeValue("data-src", "");
                        _category.LogoImage =
                            _saveFile.DownloadFileFromUrl(logoImageUrl, logoImageUrl.Split("/").Last(),
                                "CarInspectionCategory");
                        _category.Image =
                            _saveFile.DownloadFileFromUrl(imageUrl, imageUrl.Split("/").Last(),
                                "CarInspection");
                    }

                    _category.Name = Utils.FixPersianTextFromWeb(node.ChildNodes[5].ChildNodes[1].InnerText);
                    _category.EnglishName = Utils.FixPersianTextFromWeb(node.ChildNodes[5].ChildNodes[3].InnerText);
                    Console.WriteLine("add category " + _category.EnglishName);
                    Console.WriteLine("*******************************************************");

                    // Saved at once so that _category.Id is generated before GetCar needs it as
                    // each car's category key.
                    _context.CarInspectionCategories.Add(_category);
                    await _context.SaveChangesAsync();
                    brands.Add(_category);
                    // Car links sit deeper in the same brand block; each link's href and text
                    // become GetCar's url and shortName.
                    var cars = node.ChildNodes[7].ChildNodes[1].ChildNodes[1].ChildNodes
                        .Where((item, index) => index % 2 != 0).ToList();
                    foreach (var car in cars)
                    {
                        // Cars are fetched one after another, and each call commits its own rows,
                        // so a failure partway leaves earlier brands and cars in the database.
                        await GetCar(car.ChildNodes[1].GetAttributeValue("href", ""), _category.Id,
                            Utils.FixPersianTextFromWeb(car.ChildNodes[1].InnerText));
                    }
                }
                catch (Exception e)
                {
                    // Logs the brand's English name and rethrows, which ends the whole request.
                    Console.WriteLine(Utils.FixPersianTextFromWeb(node.ChildNodes[5].ChildNodes[3].InnerText));
                    throw;
                }
            }
        }

        // Reached only when every brand and car was imported; the list holds all categories saved
        // in this run.
        return Ok(brands);
    }

    [HttpGet("/cb")]
    [Authorize(Roles = "admin")]
    public IActionResult ClearBamaData()
    {
        // Each set is loaded in full and marked for removal, then a single SaveChanges commits all
        // five deletions together.
        _context.CarInspectionCategories.RemoveRange(_context.CarInspectionCategories.ToList());
        _context.CarInspectionImages.RemoveRange(_context.CarInspectionImages.ToList());
        _context.CarPropertyItems.RemoveRange(_context.CarPropertyItems.ToList());
        _context.CarPropertyTitles.RemoveRange(_context.CarPropertyTitles.ToList());
        _context.CarInspections.RemoveRange(_context.CarInspections.ToList());
        _context.SaveChanges();
        return Ok("all bama data removed successfully");
    }

    [HttpGet("/tsts")]
    public async Task<IActionResult> Test()
    {
        // Imports one fixed car page under category Id 1 with an empty shortName.
        await GetCar(WebSites.Bama + "/car-reviews/mazda/2ir-specs-1066", 1);
        return Ok();
    }

    /// <summary>
    /// Loads one car page and builds a CarInspection plus its property tables and images,
    /// committing in stages; categoryId should be the Id of a saved category.
    /// </summary>
    public async Task GetCar(string url, int categoryId, string shortName = "")
    {
        try
        {
            HtmlWeb web = new HtmlWeb();
            var doc = await web.LoadFromWebAsync(url);

            var html = doc.DocumentNode;

            var carInspection = new CarInspection();
            carInspection.ShortName = shortName;
            carInspection.CarInspectionCategoryId = categoryId;
            carInspection.Title = Utils.FixPersianTextFromWeb(html.SelectSingleNode("//h1").InnerText);
            Console.WriteLine("get car data " + url);
            carInspection.Description =
                Utils.FixPersianTextFromWeb(html.SelectSingleNode("//p[@class='research-description']").InnerText);
            var item = html.SelectSingleNode("//div[@class='car-overview']").ChildNodes[1].ChildNodes[1].ChildNodes[1]
                .ChildNodes[1];
            // The five rating fields come from the "val" attribute of a nested element under
            // children 1, 3, 5, 7 and 9; a missing attribute yields an empty string.
            carInspection.DrivingAndTechnicalPerformance = item.ChildNodes[1].FirstChild.FirstChild.FirstChild
                .GetAttributeValue("val", "");
            carInspection.AppearanceDesign = item.ChildNodes[3].FirstChild.FirstChild.FirstChild
                .GetAttributeValue("val", "");
            carInspection.CabinAndFacilities = item.ChildNodes[5].FirstChild.FirstChild.FirstChild
                .GetAttributeValue("val", "");
            carInspection.ValueVsPrice = item.ChildNodes[7].FirstChild.FirstChild.FirstChild
                .GetAttributeValue("val", "");
            carInspection.Quality = item.ChildNodes[9].FirstChild.FirstChild.FirstChild
                .GetAttributeValue("val", "");


            // Each advantage is appended with a trailing " ,", so items A and B give "A ,B ,".
            // Appending to an unset string works because concatenating null yields the other
            // operand.
            var advantages = html.SelectSingleNode("//ul[@class='pros-cons']").ChildNodes[1].ChildNodes[3].ChildNodes
                .Where((item, index) => index % 2 != 0).ToList();
            foreach (var advantage in advantages)
            {
                carInspection.Advantages += Utils.FixPersianTextFromWeb(advantage.InnerText) + " ,";
            }

            var disadvantages = html.SelectSingleNode("//ul[@class='pros-cons']").ChildNodes[3].ChildNodes[3].ChildNodes
                .Where((item, index) => index % 2 != 0).ToList();
            foreach (var disadvantage in disadvantages)
            {
                carInspection.Disadvantages += Utils.FixPersianTextFromWeb(disadvantage.InnerText) + " ,";
            }

            // Only div children of the detail container become property tables.
            var tables = doc.DocumentNode.SelectSingleNode("//div[@class='tab-detail tabui-detail']").ChildNodes[1]
                .ChildNodes.Where(c => c.Name == "div").ToList();
            // The last div is always dropped, and the first one is dropped too when its fixed-up
            // HTML contains a fixed Persian phrase; for example, four divs leave three or two. An
            // empty list here throws.
            tables.Remove(tables[tables.Count - 1]);
            if (Utils.FixPersianTextFromWeb(tables[0].InnerHtml).Contains("قیمت بازار"))
            {
                tables.Remove(tables[0]);
            }

            // The inspection is saved before the tables so that carInspection.Id exists for
            // CarPropertyTitleId and CarInspectionImage.
            _context.CarInspections.Add(carInspection);
            await _context.SaveChangesAsync();
            Console.WriteLine("get car properties...");
            foreach (var table in tables)
            {
                // Each title is saved on its own to obtain model.Id before its items are built.
                var model = new CarPropertyTitle
                {
                    Title = Utils.FixPersianTextFromWeb(table.ChildNodes[1].ChildNodes[1].InnerText),
                    CarPropertyItems = new List<CarPropertyItem>(),
                    CarInspectionId = carInspection.Id
                };
                _context.CarPropertyTitles.Add(model);
                await _context.SaveChangesAsync();
                var items = table.ChildNodes[1].ChildNodes[3].ChildNodes.Where((item, index) => index % 2 != 0)
                    .ToList();
                foreach (var _item in items)
                {
                    // In each row, the odd children hold the label at index 0 and the value at
                    // index 1. The value's raw HTML goes through Utils.CheckFeature rather than
                    // the text fix-up.
                    var values = _item.ChildNodes.Where((item, index) => index % 2 != 0).ToList();

                    var carProperty = new CarPropertyItem()
                    {
                        CarPropertyTitleId = model.Id,
                        Title = Utils.FixPersianTextFromWeb(values[0].InnerText),
                        Value = Utils.CheckFeature(values[1].InnerHtml),
                    };
                    // The item is added both to the title's collection and to the set, and each
                    // item is saved separately.
                    model.CarPropertyItems.Add(carProperty);
                    _context.CarPropertyItems.Add(carProperty);
                    await _context.SaveChangesAsync();
                }
            }
            //DownloadImages
            var images = html.SelectSingleNode("//div[@class='swiper-wrapper']").ChildNodes
                .Where((item, index) => index % 2 != 0).ToList();
            Console.WriteLine("get car images ...");
            // Each image takes its "src" from the swiper's odd children. Images are only added
            // here and are committed together by the final SaveChangesAsync, so a failed download
            // leaves the inspection saved without images.
            foreach (var image in images)
            {
                var imageSrc = image.ChildNodes[1].GetAttributeValue("src", "");
                CarInspectionImage carInspectionImage = new CarInspectionImage()
                {
                    ImageName = _saveFile.DownloadFileFromUrl(imageSrc, imageSrc.Split("/").Last(),
                        "CarInspectionImage"),
                    CarInspectionId = carInspection.Id
                };
                _context.CarInspectionImages.Add(carInspectionImage);
            }
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Console.WriteLine("******************************************************");
            Console.ResetColor();
            await _context.SaveChangesAsync();
        }
        catch (Exception e)
        {
            // Logs and rethrows, so when GetCar is called from SetCategories that method's catch
            // also runs and stops its loop.
            Console.WriteLine(e);
            throw;
        }
    }

    #endregion
}
