/*
 * Clears the instant flag on accepted ads whose InstantExpireTime is earlier than now. It sets the
 * expiry to null and IsInstant to false, then logs how many ads matched. A null expiry never
 * satisfies the comparison, so cleared ads are not picked up on later runs.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Services.SaveFile;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Quartz;

namespace Galrerix.WebSite.CronJobs
{

    public class RemoveExpireInstantAd : IJob
    {

        private readonly ILogger<RemoveExpireInstantAd> _logger;
        private readonly IDataBaseContext _context;
        private readonly ISaveFileService _saveFile;


        public RemoveExpireInstantAd(ILogger<RemoveExpireInstantAd> logger, IDataBaseContext context, ISaveFileService saveFile)
        {
            _logger = logger;
            _context = context;
            _saveFile = saveFile;
        }

        public Task Execute(IJobExecutionContext context)
        {
            _logger.LogInformation("get ads expires instant...");

            var models = _context.Ads.Where(c => c.AdStatus == RalroVan.Domain.Entities.Ads.AdStatus.Accepted &&
            c.InstantExpireTime < DateTime.Now).ToList();
            foreach (var ad in models)
            {
                ad.InstantExpireTime = null;
                ad.IsInstant = false;
                // Each ad is saved on its own. An exception part way leaves the earlier ads
                // already cleared and skips the log line.
                _context.Ads.Update(ad);
                _context.SaveChanges();
            }

            _logger.LogInformation($"{models.Count} ads found and remove instant times done.");

            return Task.CompletedTask;
        }
    }


}
