/*
 * Fetches the news site's home page, follows the first list item in section box3, and stores that
 * article as a News row unless it is already present. The last path segment of the href is the
 * duplicate key. It also becomes the display name, with hyphens turned into spaces, and the base
 * of the saved picture's file name. The work runs synchronously, and a completed task is returned
 * on both paths.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Newses;
using HtmlAgilityPack;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Galrerix.WebSite.CronJobs
{

    public class GetLastNewsJob : IJob
    {

        private readonly ILogger<GetLastNewsJob> _logger;
        private readonly IDataBaseContext _context;
        private readonly ISaveFileService _saveFile;


        public GetLastNewsJob(ILogger<GetLastNewsJob> logger, IDataBaseContext context, ISaveFileService saveFile)
        {
            _logger = logger;
            _context = context;
            _saveFile = saveFile;
        }

        public Task Execute(IJobExecutionContext context)
        {
            _logger.LogInformation("get last news from donyayekhodro ...");

            //see last new

            HtmlWeb web = new HtmlWeb();

            var html = web.Load(WebSites.DonyayeKhodro + "/");

            // The href is read from the first child of child node 1 of the first matched li. It is
            // an empty string when the attribute is absent.
            var hrefNews = html.DocumentNode.SelectNodes(@"//section[@id='box3']//li[1]")
                .First().ChildNodes[1].FirstChild.GetAttributeValue("href", "");


            HtmlWeb newsWeb = new HtmlWeb();

            var newsHtml = newsWeb.Load(WebSites.DonyayeKhodro + hrefNews);


            var url = hrefNews.Split("/");
            if (!_context.Newses.Any(c => c.Href == url.Last()))
            {

                var picture = newsHtml.DocumentNode.SelectSingleNode("//figure[@class='item-img']").ChildNodes[1]
                                .GetAttributeValue("src", "");
                // The picture's file name joins the slug with the text after the last dot of the
                // picture URL. For example, slug new-model and a picture ending in a.jpg give
                // new-model.jpg.
                var pictureName = url.Last() + "." + picture.Split(".").Last();
                News news = new News
                {
                    Href = url.Last(),
                    Name = url.Last().Replace("-", " "),
                    Body = newsHtml.DocumentNode.SelectSingleNode("//div[@class='item-body']").InnerHtml,
                    FeatureImage = _saveFile.DownloadFileFromUrl(picture, pictureName, "News")
                };
                _context.Newses.Add(news);
                // The picture is downloaded while the object initializer runs, before this save,
                // so the file is written even if the save fails.
                _context.SaveChanges();
                _logger.LogInformation("create new news in database  " + news.Name);
                return Task.CompletedTask;
            }
            _logger.LogInformation("news is exist...");

            return Task.CompletedTask;
        }
    }


}
