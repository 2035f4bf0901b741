/*
 * Lists cooperation types and records cooperation requests. The submitted form is copied field by
 * field into a CooperationRequest entity and saved at once. The client then gets a ResultDto
 * carrying a Persian confirmation that includes the sender's name.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.ViewModels.CooperationsRequest;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity.UI.Services;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.Api;
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
public class CooperationController : ControllerBase
{
    private readonly DataBaseContext _context;

    public CooperationController(DataBaseContext context)
    {
        _context = context;
    }

    [HttpGet]
    public IActionResult GetCooperationType()
    {
      // Returns every cooperation type, with no filtering or ordering.
      var result= _context.CooperationTypes.ToList();
      return Ok(result);
    }

    [HttpPost]
    public IActionResult SubmitCooperationRequest(CooperationApiRequest request)
    {
        if (ModelState.IsValid)
        {
            try
            {
                var cooperationRequest = new CooperationRequest()
                {
                    CityId = request.CityId,
                    CooperationTypeId = request.CooperationTypeId,
                    Description = request.Description,
                    Family = request.Family,
                    PhoneNumber = request.PhoneNumber,
                    Name = request.Name,
                };
                // SaveChanges writes the row immediately. Any database error goes to the catch
                // block below.
                _context.CooperationRequests.Add(cooperationRequest);
                _context.SaveChanges();

                return Ok(new ResultDto()
                {
                    Message = request.Name +
                              " عزیز درخواست شما با موفقیت ثبت شد \n منتظر تماس کارشناسان ما باشید",
                    IsSuccess = true
                });
            }
            catch (Exception e)
            {
                // The exception is written to the console. The bare throw then rethrows it with
                // its original stack trace, so the caller still sees the failure.
                Console.WriteLine(e);
                throw;
            }
        }
        else
        {
            return BadRequest();
        }
    }
}
