/*
 * Serves the admin login form at a fixed route and, on post, checks the user name and password
 * through the Identity sign-in manager, redirecting on success or redisplaying the form with an
 * error on failure.
 */
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.Admin;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers;

[ApiExplorerSettings(IgnoreApi = true)]
public class AccountController : Controller
{
    private readonly SignInManager<UserApp> _signInManager;
    public AccountController(SignInManager<UserApp> signInManager)
    {
        _signInManager = signInManager;
    }

    [HttpGet("r-a-admin")]
    public IActionResult Index(string? returnUrl)
    {
        return View();
    }

    [HttpPost("r-a-admin")]
    public async Task<IActionResult> Index(AdminLoginViewModel model, string? returnUrl)
    {
        if (ModelState.IsValid)
        {
            // isPersistent keeps the auth cookie across browser sessions; the last argument
            // enables lockout, so failed attempts count toward locking the account.
            var loginResult = await _signInManager.PasswordSignInAsync(model.UserName, model.Password, isPersistent: true, true);

            if (loginResult.Succeeded)
            {
                // Only local return URLs are followed; an off-site or missing returnUrl falls
                // through to /Admincp.
                if (Url.IsLocalUrl(returnUrl))
                    return Redirect(returnUrl);
                return Redirect("/Admincp");
            }
            ModelState.AddModelError("Password", "نام کاربری یا کلمه عبور اشتباه است");
            return View(model);
        }

        return View(model);
    }
}
