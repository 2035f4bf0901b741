/*
 * Anonymous JSON endpoints for signing in and for resetting a password. Login checks the name and
 * password through SignInManager and passes a matching user to CreateToken, which signs a JWT with
 * HMAC-SHA256 using the Jwt settings in configuration. A reset takes two calls: ResetPassword
 * sends a numeric code from Identity's phone token provider, and ResetPasswordVerify checks it
 * under the same purpose before setting the new password. Every outcome is returned with status
 * 200, and only ResultDto.IsSuccess tells success from failure.
 */
using System.Security.Claims;
using System.Text;
using System.Text.Json.Nodes;
using RalroVan.Application.Services.SmSSender;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.Admin;
using RalroVan.Domain.ViewModels.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace RalroVan.WebSite.Controllers.Api;
/// <summary>
/// Issues the JWTs of the "Bearer" scheme and resets a password with a code sent by SMS.
/// </summary>
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
[AllowAnonymous]
public class UserController : ControllerBase
{
    private readonly UserManager<UserApp> _userManager;
    private readonly SignInManager<UserApp> _signInManager;
    private readonly IConfiguration _configuration;
    private readonly ISmsService _smsService;
    /// <summary>
    /// Both reset calls must use this value, because a phone code verifies only under the purpose
    /// string it was generated with.
    /// </summary>
    private const string ResetPasswordPurpose = "ResetPassword";

    public UserController(UserManager<UserApp> userManager, SignInManager<UserApp> signInManager, IConfiguration configuration,
        ISmsService smsService)
    {
        _userManager = userManager;
        _signInManager = signInManager;
        _configuration = configuration;
        _smsService = smsService;
    }

    [HttpPost]
    public async Task<IActionResult> Login(AdminLoginViewModel model)
    {
        var user = await _userManager.FindByNameAsync(model.UserName);
        // With lockoutOnFailure each wrong password counts toward Identity's lockout, and a
        // locked-out user also gets this reply; an unknown name and a wrong password give the same
        // message.
        if (user == null || !(await _signInManager.CheckPasswordSignInAsync(user, model.Password, lockoutOnFailure: true)).Succeeded)
        {
            return Ok(new ResultDto<string>
            {
                IsSuccess = false,
                Message = "نام کاربری یا کلمه عبور اشتباه است"
            });
        }

        return Ok(new ResultDto<string>
        {
            IsSuccess = true,
            Message = Constant.SuccessResult,
            Data = await CreateToken(user)
        });
    }

    /// <summary>
    /// Sends a short code by SMS to the user whose phone number or user name is given.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> ResetPassword(UserResetPasswordRequest request)
    {
        var user = await FindByPhoneNumber(request.PhoneNumber);
        if (user == null)
        {
            return Ok(new ResultDto { IsSuccess = false, Message = "کاربری با این شماره یافت نشد" });
        }

        // The phone provider derives a short time-based numeric code from the user's security
        // stamp and this purpose, so it is valid only within a limited time window.
        var code = await _userManager.GenerateUserTokenAsync(user, TokenOptions.DefaultPhoneProvider, ResetPasswordPurpose);
        // When the match came through the user name and no phone number is stored, the code goes
        // to the value the caller sent.
        await _smsService.SendResetPasswordCode(user.PhoneNumber ?? request.PhoneNumber, code);
        return Ok(new ResultDto { IsSuccess = true, Message = "کد بازیابی رمز عبور برای شما ارسال شد" });
    }

    /// <summary>
    /// Checks the SMS code and sets the new password.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> ResetPasswordVerify(UserResetPasswordVerify request)
    {
        var user = await FindByPhoneNumber(request.PhoneNumber);
        // A missing code is sent as an empty string, which fails verification and returns the same
        // invalid-code reply.
        if (user == null || !await _userManager.VerifyUserTokenAsync(user, TokenOptions.DefaultPhoneProvider, ResetPasswordPurpose, request.Code ?? ""))
        {
            return Ok(new ResultDto { IsSuccess = false, Message = "کد وارد شده معتبر نمی باشد" });
        }

        // The SMS code already proved the request, so a reset token is generated and used at once;
        // ResetPasswordAsync still runs the password validators and renews the security stamp, so
        // the same SMS code no longer verifies afterwards.
        var result = await _userManager.ResetPasswordAsync(user, await _userManager.GeneratePasswordResetTokenAsync(user), request.NewPassword);
        // On failure the Identity errors are returned one per line; for example, a password that
        // is both too short and lacks a digit gives two lines.
        return Ok(new ResultDto
        {
            IsSuccess = result.Succeeded,
            Message = result.Succeeded ? "رمز عبور شما با موفقیت تغییر کرد" : string.Join("\n", result.Errors.Select(e => e.Description))
        });
    }

    private Task<UserApp> FindByPhoneNumber(string phoneNumber)
    {
        // Compares the same input with both the phone number and the user name. If several users
        // match, the first row the database returns is taken, in no defined order.
        return _userManager.Users.FirstOrDefaultAsync(c => c.PhoneNumber == phoneNumber || c.UserName == phoneNumber);
    }

    /// <summary>
    /// The payload is written in order: the user name first, then the roles and the registered
    /// claims, and the user id last, as the controllers read User.Claims.First() and Last().
    /// </summary>
    private async Task<string> CreateToken(UserApp user)
    {
        var roles = await _userManager.GetRolesAsync(user);
        var now = DateTime.UtcNow;
        // Roles are always written as a JSON array, even when there are none or only one.
        // JsonObject keeps insertion order, which gives the claim order described above.
        var payload = new JsonObject
        {
            [ClaimTypes.Name] = user.UserName,
            [ClaimTypes.Role] = new JsonArray(roles.Select(role => JsonValue.Create(role)).ToArray<JsonNode>()),
            [JwtRegisteredClaimNames.Exp] = EpochTime.GetIntDate(now.AddMinutes(_configuration.GetValue<int>("Jwt:LifetimeMinutes"))),
            [JwtRegisteredClaimNames.Nbf] = EpochTime.GetIntDate(now),
            [JwtRegisteredClaimNames.Iat] = EpochTime.GetIntDate(now),
            [JwtRegisteredClaimNames.Iss] = _configuration["Jwt:Issuer"],
            [JwtRegisteredClaimNames.Aud] = _configuration["Jwt:Audience"],
            [ClaimTypes.NameIdentifier] = user.Id
        };
        // The key is the UTF-8 bytes of Jwt:Key. If Jwt:LifetimeMinutes is missing, GetValue<int>
        // gives 0 and exp equals iat. With 60, exp is iat plus 3600 seconds.
        var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["Jwt:Key"]));
        return new JsonWebTokenHandler().CreateToken(payload.ToJsonString(),
            new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
    }
}
