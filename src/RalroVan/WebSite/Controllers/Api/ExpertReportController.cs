/*
 * Stores requests for an expert car report from users authenticated with a Bearer token. The
 * posted view model is copied into a RequestForCarExpertReport, linked to the caller through a
 * claim value, and saved.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.ExpertCar;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.CarRequest;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.Api;
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
[Authorize(AuthenticationSchemes = "Bearer")]
public class ExpertReportController : ControllerBase
{
    private readonly DataBaseContext _context;
    private readonly UserManager<UserApp> _userManager;
    public ExpertReportController(DataBaseContext context, UserManager<UserApp> userManager )
    {
        _context = context;
        _userManager = userManager;
    }

    /// <summary>
    /// A valid model saves the request and returns a ResultDto. An invalid model returns 200 with
    /// no body.
    /// </summary>
    [HttpPost]
    public IActionResult RequestForCarExpertReport(RequestForCarExpertReportViewModel request)
    {
        if (ModelState.IsValid)
        {
          
            var carExpertReport = new RequestForCarExpertReport()
            {
                
                CityId = request.CityId,
                AddressDetail = request.AddressDetail,
                FullName = request.FullName,
                ModelDiversityId = request.ModelDiversityId,
                PhoneNumber = request.PhoneNumber,
                UserAppId = User.Claims.Last().Value,
                ModelId = request.ModelId,
            };
            _context.RequestCarExpertReports.Add(carExpertReport);
            _context.SaveChanges();

            return Ok(new ResultDto()
            {
                IsSuccess = true,
                Message = "اطلاعات با موفقیت ذخیره شد"
            });
        }

        return Ok();
    }
    
    
    /// <summary>
    /// Looks up the user whose name equals the value of the first claim on the token.
    /// </summary>
    private async Task<UserApp> GetCurrentUser()
    {
        return await _userManager.FindByNameAsync(User.Claims.First().Value);
    }

}
