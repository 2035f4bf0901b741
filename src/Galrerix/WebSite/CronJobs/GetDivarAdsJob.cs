/*
 * Scrapes the car listing page, opens each listed ad page, and stores the ads that pass a chain of
 * filters as Ad rows with one default AdImage. Each ad is handled in its own try block. A filter
 * miss uses continue, while any parse or lookup exception is printed and the change tracker is
 * cleared. An ad is kept only if its price-evaluation indicator is at most 51 and its link is not
 * already stored. Its city, model, construction year, model diversity and car must also resolve to
 * existing rows.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using HtmlAgilityPack;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;
using RalroVan.Persistence.Context;

namespace Galrerix.WebSite.CronJobs
{
    public class GetDivarAdsJob : IJob
    {
        private readonly ILogger<GetDivarAdsJob> _logger;
        private readonly IDataBaseContext _context;
        private readonly ISaveFileService _saveFile;
        private readonly IHostEnvironment _env;


        public GetDivarAdsJob(ILogger<GetDivarAdsJob> logger, IDataBaseContext context, ISaveFileService saveFile, IHostEnvironment env)
        {
            _logger = logger;
            _context = context;
            _saveFile = saveFile;
            _env = env;
        }
        public async Task Execute(IJobExecutionContext context)
        {
            Console.WriteLine("start divar job");

            var url = WebSites.Divar + "/s/iran/car";

            var web = new HtmlWeb();

            var listHtml = await web.LoadFromWebAsync(url);
            var adsHtml = listHtml.DocumentNode
                .SelectSingleNode("//div[@class='browse-post-list-_-f3858']").ChildNodes;
            // The list's first child node is dropped, so the loop starts at the second. Every
            // remaining child is expected to have a first child that carries an href.
            adsHtml.Remove(0);

            foreach (var item in adsHtml)
            {
                HtmlWeb adWeb = new HtmlWeb();

                try
                {

                    // An ad page address is the href of the child's first child, appended to the
                    // site root. The same expression is rebuilt for ad.Link below.
                    var html = await adWeb.LoadFromWebAsync(WebSites.Divar + item.FirstChild.GetAttributeValue("href", ""));

                    HtmlNode _html = html.DocumentNode;
                    var adHtml = _html.SelectSingleNode("//div[@class='post-page__section--padded']");

                    // The style attribute is reduced to the number before the first '-' after
                    // "left:calc(" and '%' are stripped. For example, left:calc(40% - 8px) yields
                    // 40. A missing indicator throws, so the ad is skipped through the catch.
                    var percent = int.Parse(_html.SelectSingleNode("//div[@class='kt-price-evaluation-row__indicator']")
                        .GetAttributeValue("style", "").Replace("left:calc(", "").Split("-")[0]
                        .Replace("%", "").Trim());

                    if (percent > 51) //skip from expensive ads
                    {
                        continue;
                    }
                    Ad ad = new();

                    ad.Link = WebSites.Divar + item.FirstChild.GetAttributeValue("href", "");

                    // Checking the link against the database lets repeated runs skip ads that were
                    // already saved.
                    if (_context.Ads.Any(c => c.Link == ad.Link))
                    {
                        continue;//skip from uploaded ads
                    }

                    var titleHtml = _html.SelectSingleNode("//div[@class='kt-page-title__texts']");
                    // title
                    ad.Title = titleHtml.FirstChild.InnerText;

                    //city name
                    var _cityName = titleHtml.LastChild.InnerText.Replace(" | سواری و وانت", "").Split(" ").Last();
                    // The city name is the last space-separated word of the title row's last
                    // child, after the suffix literal is removed. It must match a City name
                    // exactly, or the ad is skipped.
                    var city = _context.Cities.FirstOrDefault(c => c.Name == _cityName);
                    if (city is null)
                        continue;
                    ad.CityId = city.Id;


                    var _group = _html.SelectSingleNode("//div[@class='kt-group-row']");
                    var group = _group.ChildNodes;


                    // operation kilometer
                    ad.Operation = int.Parse(Utils.ToEnglishNumber(group.First().LastChild.InnerText.Replace("٬", "")));

                    //color
                    ad.Color = group.Last().LastChild.InnerText;


                    //Brand
                    var carInfos = _html.SelectNodes("//div[@class='kt-base-row kt-base-row--large kt-unexpandable-row']");


                    //Model
                    var brand = carInfos[0].LastChild.InnerText.Split(" ")[1];
                    // The search word is the second word of the first info row. Matching uses
                    // Contains, so the first model whose Name contains that word is taken.
                    var model = _context.Models.FirstOrDefault(c => c.Name.Contains(brand));
                    if (model is null)
                        continue;

                    ad.ModelId = model.Id;


                    //YearOfConstruction
                    var year = int.Parse(Utils.ToEnglishNumber(group[1].LastChild.InnerText));
                    // The year must exist for the matched model. It then scopes the ModelDiversity
                    // lookup, whose First throws when the year has no diversity, sending the ad to
                    // the catch.
                    var _year = _context.YearOfConstructions.FirstOrDefault(c => c.CarYear == year && c.ModelId == model.Id);
                    if (_year == null)
                        continue;
                    ad.YearOfConstructionId = _year.Id;

                    //ModelDiversity
                    var modelDiversity = _context.ModelDiversities.First(c => c.CarYearId == _year.Id).Id;

                    // The car found by ModelId supplies BodyTypeEnglish. Enum.Parse below must map
                    // it to a BodyType name, or the ad is dropped through the catch.
                    var car = _context.Cars.FirstOrDefault(c => c.ModelId == _year.ModelId);
                    if (car is null)
                        continue;


                    ad.ModelDiversityId = modelDiversity;

                    ad.BodyStatus = BodyStatus.SecondColorAppearance;

                    ad.Insurance = carInfos[4].LastChild.InnerText;

                    // The gearbox text is compared with one fixed literal containing a zero-width
                    // non-joiner (U+200C). Any other text becomes Automatic.
                    ad.DefType = carInfos[5].LastChild.InnerText == "دنده\u200Cای" ? DefType.Manual : DefType.Automatic;

                    // The carInfos positions in use are 4 for insurance, 5 for gearbox, the
                    // second-to-last for payment type and the last for price.
                    var paymentType = carInfos[carInfos.Count - 2].LastChild.InnerText;
                    ad.AdStatus = AdStatus.Accepted;
                    ad.AdType = AdType.Normal;
                    ad.Link = WebSites.Divar + item.FirstChild.GetAttributeValue("href", "");
                    ad.BodyType = Enum.Parse<BodyType>(car.BodyTypeEnglish);
                    ad.CreatedDate = DateTime.Now;
                    // The price is parsed only when the payment type equals this literal. The
                    // currency literal and the Arabic thousands separator are removed and the
                    // digits are converted with Utils.ToEnglishNumber. Results below 450000000 are
                    // skipped. Any other payment type stores 0 with no minimum.
                    if (paymentType == "نقدی")
                    {
                        ad.Price = long.Parse(Utils.ToEnglishNumber(carInfos[carInfos.Count - 1]
                            .LastChild.InnerText.Replace("تومان", "").Trim().Replace("٬", "")));
                        if (ad.Price < 450000000)
                        {
                            continue; //skip cheap Ad
                        }
                    }
                    else
                    {
                        ad.Price = 0;
                    }

                    // An operation distance of 0 gives category 1, and any other value gives 2.
                    ad.AdCategoryId = ad.Operation == 0 ? 1 : 2;
                    ad.UserAppId = DataBaseContext.SiteUserId;






                    ad.Description = _html.SelectSingleNode("//p[@class='kt-description-row__text kt-description-row__text--primary']").InnerText;


                    _context.Ads.Add(ad);
                    // Saving before adding the image generates ad.Id, which AdImage.AdId needs.
                    await _context.SaveChangesAsync();

                    // add images

                    var images = _html.SelectSingleNode("//ul[@class='kt-carousel__thumbnail-scroller']");
                    if (images != null)
                    {
                        // Only the first thumbnail is used. Its whole srcset value is passed as
                        // the download URL, and the file is named with the current tick count plus
                        // .jpg.
                        var image = images.ChildNodes.First();
                        var img = image.FirstChild.LastChild.FirstChild.GetAttributeValue("srcset", "");

                        _context.AdImages.Add(new AdImage
                        {
                            AdId = ad.Id,
                            ImageAlt = ad.Title,
                            IsDefaultImage = true,
                            ImageName = _saveFile.DownloadFileFromUrl(img, DateTime.Now.Ticks.ToString() + ".jpg", "Ads")
                        });
                    }
                    Console.WriteLine(ad.Title + " added in db");
                    Console.WriteLine("*******************************************");
                    // If this second save fails, the ad row from the first save stays in the
                    // database without an image.
                    await _context.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    // Clearing the tracker discards the failed ad and its image, so the next
                    // iteration's saves do not try to write them again.
                    _context.ChangeTracker.Clear();
                }

            }

        }
    }
}
