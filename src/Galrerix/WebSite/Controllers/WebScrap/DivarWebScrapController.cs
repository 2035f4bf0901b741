/*
 * Imports car listings from the site at WebSites.Divar as confirmed office ads. Index loads the
 * car listing page and opens each post, keeping only posts that pass every filter: price indicator
 * at most 51, link not yet stored, city, model, year, variant and car found in the database, and a
 * price of at least 450000000 for cash sales. Each accepted ad is saved, then its first thumbnail
 * is downloaded and saved as the default image. A failure on one post is logged and that post is
 * skipped.
 */
using HtmlAgilityPack;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using Microsoft.AspNetCore.Mvc;
using RalroVan.Persistence.Context;

namespace Galrerix.WebSite.Controllers.WebScrap;

public class DivarWebScrapController : Controller
{
    private readonly IDataBaseContext _context;
    private readonly ISaveFileService _saveFile;

    public DivarWebScrapController(IDataBaseContext context, ISaveFileService saveFile)
    {
        _context = context;
        _saveFile = saveFile;
    }

    [HttpGet("/div")]
    public async Task<IActionResult> Index()
    {
        Console.WriteLine("start divar job");
        HtmlWeb web = new HtmlWeb();
        var doc = await web.LoadFromWebAsync(WebSites.Divar + "/s/iran/car");

        // Child nodes of the post list; the first one is removed before the loop.
        var div = doc.DocumentNode.SelectSingleNode("//div[@class='browse-post-list-_-f3858']").ChildNodes;
        div.Remove(0);
        foreach (var item in div)
        {
            try
            {
                var newWeb = new HtmlWeb();
                // Post links are relative and are prefixed with WebSites.Divar.
                var newDoc = await newWeb.LoadFromWebAsync(WebSites.Divar + item.FirstChild.GetAttributeValue("href",
                    ""));
                HtmlNode _html = newDoc.DocumentNode;
                var divs = _html.SelectSingleNode("//div[@class='post-page__section--padded']").ChildNodes
                    .Where(c => c.Name == "div").ToList();
                // Reads the indicator's left offset from its style. For example, "left:calc(37% -
                // ...)" becomes "37% " after the prefix is removed and the text is split at "-",
                // then 37. Posts above 51 are skipped.
                int percent = int.Parse(_html.SelectSingleNode("//div[@class='kt-price-evaluation-row__indicator']")
                    .GetAttributeValue("style",
                        "").Replace("left:calc(", "").Split("-")[0].Replace("%", "").Trim());
                if (percent > 51)
                    continue;
                Ad ad = new Ad();
                ad.Link = WebSites.Divar + item.FirstChild.GetAttributeValue("href", "");
                // Skips posts whose link is already stored, so rerunning the job does not
                // duplicate ads.
                if (_context.Ads.Any(c => c.Link == ad.Link))
                    continue;
                var title = _html.SelectSingleNode("//div[@class='kt-page-title__texts']");
                ad.Title = title.FirstChild.InnerText;
                // The city is the last space-separated word of the subtitle after a fixed suffix
                // is removed; an unknown city skips the post.
                var cityName = title.LastChild.InnerText.Replace(" | سواری و وانت", "").Split(" ").Last();
                var city = _context.Cities.FirstOrDefault(c => c.Name == cityName);
                if (city == null)
                    continue;
                ad.CityId = city.Id;
                var group = _html.SelectSingleNode("//div[@class='kt-group-row']").ChildNodes;
                // Operation is the first group row's value with the Persian thousands separators
                // removed and its digits converted by Utils.ToEnglishNumber.
                ad.Operation = int.Parse(
                    Utils.ToEnglishNumber(group.First().LastChild.InnerText.Replace("٬", "")));
                ad.Color = group.Last().LastChild.InnerText;
                var carInfos = _html.SelectNodes("//div[@class='kt-base-row kt-base-row--large kt-unexpandable-row']");
                // The second word of the first info row is matched as a substring of model names,
                // and the first match wins.
                var brand = carInfos[0].LastChild.InnerText.Split(" ")[1];
                var model = _context.Models.FirstOrDefault(c => c.Name.Contains(brand));
                if (model == null)
                    continue;
                ad.ModelId = model.Id;
                // The year comes from the second group row and must exist for the matched model.
                int year = int.Parse(Utils.ToEnglishNumber(group[1].LastChild.InnerText));
                var _year = _context.YearOfConstructions.FirstOrDefault(c => c.CarYear == year && model.Id == c.ModelId);
                if (_year == null)
                    continue;
                ad.YearOfConstructionId = _year.Id;
                // First throws when the year has no variant; the catch then skips the post.
                int ModelDiversityId = _context.ModelDiversities.First(c => c.CarYearId == _year.Id).Id;
                var car = _context.Cars.FirstOrDefault(c => c.ModelId == _year.ModelId);
                if (car == null)
                    continue;
                ad.ModelDiversityId = ModelDiversityId;
                ad.BodyStatus = BodyStatus.Headlight;
                ad.Insurance = carInfos[4].LastChild.InnerText;
                // An exact match against a fixed Persian label gives Manual; any other text gives
                // IronSplitter.
                ad.DefType = carInfos[5].LastChild.InnerText == "دنده\u200Cای" ? DefType.Manual : DefType.IronSplitter;
                var paymentType = carInfos[carInfos.Count - 2].LastChild.InnerText;
                ad.AdStatus = AdStatus.Confirmed;
                ad.AdType = AdType.OfficeAd;
                ad.Link = WebSites.Divar + item.FirstChild.GetAttributeValue("href", "");
                // Enum.Parse throws when the car's BodyTypeEnglish is not a BodyType name, which
                // skips the post through the catch.
                ad.BodyType = Enum.Parse<BodyType>(car.BodyTypeEnglish);
                ad.CreatedDate = DateTime.Now;
                // A price is read only for the cash payment label, taken from the last info row.
                // Cash ads under 450000000 are skipped, and other payment types store 0.
                if (paymentType == "نقدی")
                {
                    ad.Price = long.Parse(Utils.ToEnglishNumber(carInfos[carInfos.Count - 1].LastChild
                        .InnerText.Replace("تومان", "").Trim().Replace("٬", "")));
                    if (ad.Price < 450000000)
                        continue;
                }
                else
                    ad.Price = 0;

                // Operation 0 maps to category 1; any other value maps to 2.
                ad.AdCategoryId = ad.Operation == 0 ? 1 : 2;
                ad.UserAppId = DataBaseContext.SiteUserId;
                ad.Description = _html.SelectSingleNode("//p[@class='kt-description-row__text kt-description-row__text--primary']").InnerText;
                _context.Ads.Add(ad);
                // Saved first so that ad.Id exists for the image row.
                await _context.SaveChangesAsync();
                var imgDiv = _html.SelectSingleNode("//ul[@class='kt-carousel__thumbnail-scroller']");
                if (imgDiv != null)
                {
                    var img = imgDiv.ChildNodes.First();
                    // The first thumbnail's srcset is downloaded under a tick-based name ending in
                    // .jpg.
                    var imgSrc = img.FirstChild.LastChild.FirstChild.GetAttributeValue("srcset", "");
                    _context.AdImages.Add(new AdImage()
                    {
                        AdId = ad.Id,
                        ImageAlt = ad.Title,
                        IsDefaultImage = true,
                        ImageName = _saveFile.DownloadFileFromUrl(imgSrc,
                            DateTime.Now.Ticks.ToString() + ".jpg", "Ads")
                    });
                }

                Console.WriteLine(ad.Title + " added in db");
                Console.WriteLine("*******************************************");

                await _context.SaveChangesAsync();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // Clearing the tracker drops entities still pending from the failed post, so the
                // next SaveChangesAsync does not retry them. An ad already committed by the first
                // save remains.
                _context.ChangeTracker.Clear();
            }
        }

        return Ok();
    }
}
