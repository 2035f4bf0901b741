using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace Galrerix.Tests;

public class CronScheduleTests : IClassFixture<SiteFactory>
{
    private readonly SiteFactory _site;

    public CronScheduleTests(SiteFactory site)
    {
        _site = site;
        _site.Settings["CronJobs:GetLastNewsJob"] = "0 0 0 2 1 ? 2099";
    }

    [Fact]
    public async Task EachJobRunsOnItsOwnCronSetting()
    {
        var scheduler = await _site.Services.GetRequiredService<ISchedulerFactory>().GetScheduler();
        async Task<string> Cron(string job) => ((ICronTrigger)Assert.Single(await scheduler.GetTriggersOfJob(new JobKey(job)))).CronExpressionString;
        Assert.Equal("0 0 0 2 1 ? 2099", await Cron("GetLastNewsJob"));
        Assert.Equal("0 0 0 1 1 ? 2099", await Cron("GetDivarAdsJob"));
    }
}
