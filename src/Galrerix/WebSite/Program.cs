/*
 * Configures and runs the web host: database, file, payment and SMS services, Identity with cookie
 * and JWT bearer sign-in, MVC with Newtonsoft JSON, and scheduled jobs. After that it creates the
 * schema and maps the routes. Every service must be registered before Build; after Build, the
 * middleware runs in the order it is added.
 */
using System.Text;
using Galrerix.WebSite.CronJobs;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Quartz;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Application.Services.SmSSender;
using RalroVan.Common;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.User;
using RalroVan.Persistence.Context;

var builder = WebApplication.CreateBuilder(args);
var configuration = builder.Configuration;

// The base addresses of the sites the scrapers and cron jobs read.
WebSites.Load(configuration.GetSection("WebSites"));

builder.Services.AddDbContext<DataBaseContext>(options =>
    options.UseSqlite(configuration.GetConnectionString("Default")));
// Points the interface at the same scoped DataBaseContext, so services and Identity's stores in
// one request share one change tracker.
builder.Services.AddScoped<IDataBaseContext>(services => services.GetRequiredService<DataBaseContext>());
builder.Services.AddScoped<ISaveFileService, SaveFileService>();
builder.Services.AddHttpClient<IPaymentGatewayService, PaymentGatewayService>();
builder.Services.AddHttpClient<ISmsService, SmsService>();

builder.Services.AddIdentity<UserApp, IdentityRole>()
    .AddEntityFrameworkStores<DataBaseContext>()
    .AddDefaultTokenProviders();
builder.Services.ConfigureApplicationCookie(options => options.LoginPath = "/r-a-admin");
builder.Services.AddAuthentication().AddJwtBearer("Bearer", options =>
    options.TokenValidationParameters = new TokenValidationParameters
    {
        ValidIssuer = configuration["Jwt:Issuer"],
        ValidAudience = configuration["Jwt:Audience"],
        IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(configuration["Jwt:Key"]))
    });

// Ignore skips a reference that loops back, so an Ad and its AdImages serialize instead of
// throwing.
builder.Services.AddControllersWithViews().AddNewtonsoftJson(options =>
    options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore);

// Each cron job runs on the cron expression under CronJobs:{job name}.
builder.Services.AddQuartz(quartz =>
{
    // Each job is identified by its class name and needs a matching key under CronJobs.
    void Schedule<TJob>() where TJob : IJob
    {
        // Read here, not inside the trigger lambda: the compiler keeps one delegate for that lambda
        // across the type arguments, so every job would get the first job's expression.
        var cron = configuration[$"CronJobs:{typeof(TJob).Name}"];
        quartz.ScheduleJob<TJob>(trigger => trigger.WithCronSchedule(cron),
            job => job.WithIdentity(typeof(TJob).Name));
    }

    Schedule<GetDivarAdsJob>();
    Schedule<GetLastNewsJob>();
    Schedule<BamaPriceJob>();
    Schedule<RemoveExpireInstantAd>();
    Schedule<RemoveExpireLadderAd>();
});
builder.Services.AddQuartzHostedService();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the tables only when the database does not exist. It applies no
    // migrations, so model changes never reach an existing database.
    scope.ServiceProvider.GetRequiredService<DataBaseContext>().Database.EnsureCreated();
}

if (!app.Environment.IsDevelopment())
{
    app.UseExceptionHandler("/Home/Error");
}

app.UseStaticFiles();
app.UseRouting();
// Must sit between routing and authorization, so the user is known when endpoint rules are
// checked.
app.UseAuthentication();
app.UseAuthorization();

// Mapped before the default route, so a first segment that names an existing area goes to that
// area, whose default controller is Products.
app.MapControllerRoute("areas", "{area:exists}/{controller=Products}/{action=Index}/{id?}");
app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

app.Run();

public partial class Program { }
