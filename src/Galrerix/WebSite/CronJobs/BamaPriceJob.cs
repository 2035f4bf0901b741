/*
 * Scrapes the car price listing page, deletes every stored CarPriceItem and CarPrice, then
 * rebuilds both tables from the page inside one database transaction. Each selected child of the
 * listing node becomes a CarPrice with a title and icon class. It is saved first so its generated
 * Id can be copied into the CarPriceItem rows read from that group's own children. Nothing becomes
 * durable until CommitAsync. If an exception is thrown while parsing, the transaction is disposed
 * without a commit and the earlier price data stays in place.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Domain.Entities.CarPrice;
using HtmlAgilityPack;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Galrerix.WebSite.CronJobs
{
    public class BamaPriceJob : IJob
    {
        private readonly IDataBaseContext _context;


        public BamaPriceJob(IDataBaseContext context)
        {
            _context = context;
          
        }

        public async Task Execute(IJobExecutionContext context)
        {
            Console.WriteLine("start get new price...");

            HtmlWeb web = new HtmlWeb();
            web.UseCookies = true;

            var html = web.Load(WebSites.Bama + "/price");
            // First throws when no element has the class price-page-listing, which ends the job
            // before anything is deleted. The index filter keeps only positions 1, 3, 5 and so on,
            // the same odd positions the nested ChildNodes indexes below rely on.
            var list = html.DocumentNode
               .Descendants()
               .First(n => n.HasClass("price-page-listing")).ChildNodes
               .Where((item, index) => index % 2 != 0);

            Console.WriteLine("remove old price ...");
            // The deletes and every SaveChangesAsync below run inside this transaction, so the
            // wipe and the rebuild are committed together.
            using var transaction = await _context.Database.BeginTransactionAsync();
            var priceItems=_context.CarPriceItems.ToList();

            // Items are removed before the CarPrice rows they point to through CarPriceId.
            _context.CarPriceItems.RemoveRange(priceItems);


            var prices = _context.CarPrices.ToList();

            _context.CarPrices.RemoveRange(prices);

            await _context.SaveChangesAsync();


            Console.WriteLine("add in database ...");
            foreach (var item in list)
            {
                var title = Utils.FixPersianTextFromWeb(item.ChildNodes[1].ChildNodes[1].ChildNodes[1].InnerText);
                var IconName = item.ChildNodes[1].ChildNodes[3].ChildNodes[1].GetAttributeValue("class", "");


                var model = new CarPrice
                {
                    Title = title,
                    IconName = IconName,
                };
                // Saving at this point gives model its database Id, which each CarPriceItem copies
                // into CarPriceId below.
                await _context.CarPrices.AddAsync(model);
                await _context.SaveChangesAsync();

                var groupItems = item.ChildNodes[3].ChildNodes
                   .Where((item1, index1) => index1 % 2 != 0);
                model.CarPriceItems = new();
                foreach (var groupItem in groupItems)
                {
                    CarPriceItem carPriceItem = new();

                    // The first detail row holds name, model and date at positions 1, 3 and 5. The
                    // second row holds price, percent and price type at the same positions.
                    HtmlNodeCollection detailARow = groupItem.ChildNodes[1].ChildNodes[1].ChildNodes;

                    carPriceItem.CarPriceId = model.Id;
                    carPriceItem.Name = Utils.FixPersianTextFromWeb(detailARow[1].InnerText);
                    carPriceItem.Model = Utils.FixPersianTextFromWeb(detailARow[3].InnerText);
                    carPriceItem.Date = Utils.FixPersianTextFromWeb(detailARow[5].InnerText);

                    HtmlNodeCollection detailBRow = groupItem.ChildNodes[1].ChildNodes[3].ChildNodes;

                    carPriceItem.Price = Utils.FixPersianTextFromWeb(detailBRow[1].InnerText);
                    carPriceItem.PricePercent = Utils.FixPersianTextFromWeb(detailBRow[3].InnerText);
                    // PriceStatus stores the class attribute of the first child inside the percent
                    // cell, or an empty string when that attribute is absent.
                    carPriceItem.PriceStatus = detailBRow[3].ChildNodes[1].GetAttributeValue("class", "");
                    carPriceItem.PriceType = Utils.FixPersianTextFromWeb(detailBRow[5].InnerText);

                    model.CarPriceItems.Add(carPriceItem);
                  
                }
                // The group's items are saved before the loop moves to the next group.
                await _context.SaveChangesAsync();
            }
            await transaction.CommitAsync();
            Console.WriteLine("save changes ...");
        }
    }
}
