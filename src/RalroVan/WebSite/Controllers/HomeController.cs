/*
 * Gathers loosely related site endpoints. There are the home and error pages and a seeding action
 * that creates one fixed user with a password hashed from configuration and adds it to the admin
 * role. Two upload actions pass each posted file to the save-file service with a watermark. A role
 * grant, a payment status view and an admin-only purge of Divar ads complete the set. Identity
 * managers come from the constructor or per action through [FromServices]; the logger parameter is
 * accepted but not stored.
 */
using System.Diagnostics;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.User;
using RalroVan.WebSite.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Galrerix.WebSite.Models;
using RalroVan.Persistence.Context;

namespace RalroVan.WebSite.Controllers
{
    public class HomeController : Controller
    {
        private readonly RoleManager<IdentityRole> _roleManager;
        private readonly UserManager<UserApp> _userManager;
        public HomeController(ILogger<HomeController> logger, RoleManager<IdentityRole> roleManager,
            UserManager<UserApp> userManager)
        {
            _roleManager = roleManager;
            _userManager = userManager;
        }

        public IActionResult Index()
        {
            return View();
        }




        [HttpGet("/set-admin")]
        public async Task<IActionResult> SetAdmin([FromServices] IConfiguration configuration)
        {
            // The Id and user name are fixed, so a second call asks CreateAsync to add a user that
            // already exists; that failure is returned as 400 with the result text.
            string userId = "c8a7e064-1c93-478d-9450-bd1858c2e40c";
            var passwordHasher = new PasswordHasher<UserApp>();
            var user = new UserApp()
            {
                Id = userId,
                Email = "site.admin@mail.example",
                NormalizedEmail = "site.admin@mail.example",
                FullName = "admin admini",
                EmailConfirmed = true,
                UserName = "adminad",
                NormalizedUserName = "adminad",
                PasswordHash = passwordHasher.HashPassword(null, configuration["Admin:Password"]),
                SecurityStamp = String.Empty
            };

            // No password is passed, so the PasswordHash set above is the one stored.
            var createResult = await  _userManager.CreateAsync(user);
            Console.WriteLine(createResult);
            if (!createResult.Succeeded)
                return BadRequest(createResult.ToString());
            // The role result is only written to the console, so the response is the same whether
            // or not the role assignment succeeded.
            var roleResult = await _userManager.AddToRoleAsync(user, "admin");
            Console.WriteLine(roleResult);
            return Content("ook");
        }



        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Prefers the current Activity id and falls back to the request trace identifier, so
            // the error page normally has an id to show.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }

        [HttpPost("/compress")]
        public async Task<IActionResult> TestCompress(IFormFileCollection files, [FromServices] ISaveFileService _saveFile)
        {
            // Each file is awaited in turn before the next starts; an empty collection returns 200
            // with nothing saved.
            foreach (var file in files)
            {
                await _saveFile.UploadFileWithWaterMark(new SaveFileServiceRequestWithWaterMark()
                {
                    File = file,
                    FolderName = "Ads",
                    WaterMark = "galrerix.com"
                });
            }
        
            return Ok();
        }
    
    
        [HttpGet("/image")]
        public async Task<IActionResult> Image()
        {
            return View();
        }
   
        [HttpPost("/image")]
        public async Task<IActionResult> Image(IFormFileCollection files, [FromServices] ISaveFileService saveFileService)
        {
            // Same upload loop as above but into the Ads3 folder, then re-renders the upload view
            // without a model.
            foreach (var file in files)
            {
                await saveFileService.UploadFileWithWaterMark(new SaveFileServiceRequestWithWaterMark()
                {
                    File = file,
                    FolderName = "Ads3",
                    WaterMark = "Galrerix.com"
                });
            }

            return View();
        }


        [HttpGet("/add-role")]
        [Authorize(Roles = "admin")]
        public async Task<IActionResult> AddRole([FromServices] UserManager<UserApp> _manager)
        {
            // Looks up the user whose id is DataBaseContext.SiteUserId and adds it to the Seller
            // role; the IdentityResult itself becomes the response body.
            var user = await _manager.FindByIdAsync(DataBaseContext.SiteUserId);
            var result = await _manager.AddToRoleAsync(user, "Seller");
            return Ok(result);
        }

        [HttpGet("PaymentStatus")]
        public IActionResult PaymentStatus(PaymentStatus model)
        {
            return View(model);
        }

        [HttpGet("/rm-ads-divar")]
        [Authorize(Roles = "admin")]
        public IActionResult RemoveDivarAds([FromServices] IDataBaseContext _context, [FromServices] ISaveFileService _saveFile)
        {
            // Images are loaded with their ads so their file names are in memory for deleting the
            // files below.
            var imagesWithDivarAd = _context.AdImages.Include(c => c.Ad).Where(c => c.Ad.AdType == AdType.Divar)
                .ToList();
            var dataDivarAds = _context.Ads.Where(c => c.AdType == AdType.Divar)
                .ToList();

       
            // RemoveRange only marks rows for deletion; the image files are deleted from the Ads
            // folder before SaveChanges commits the row removals.
            _context.Ads.RemoveRange(dataDivarAds);
            _context.AdImages.RemoveRange(imagesWithDivarAd);
            _saveFile.DeleteFile(imagesWithDivarAd.Select(c=>c.ImageName).ToList(), "Ads");

            _context.SaveChanges();
            
            
            // The count reported is of ads removed, not of images.
            return Content("data removed "+dataDivarAds.Count);
        }
    }
}
