/*
 * Accepts a form post that asks to register an exhibition. It saves the uploaded document image
 * through the file-save service and records the request in the database as unconfirmed. The
 * controller keeps no state beyond the injected service and context.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Dto;
using RalroVan.Common.Services.SaveFile;
using Galrerix.Domain.Entities.Exhibitions;
using Galrerix.Domain.ViewModels.Exhibitions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Galrerix.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[AllowAnonymous()]
[ApiController()]
public class ExhibitionsController : Controller
{
    private readonly ISaveFileService _saveFileService;
    private readonly IDataBaseContext _context;


    public ExhibitionsController(ISaveFileService saveFileService, IDataBaseContext context)
    {
        _saveFileService = saveFileService;
        _context = context;
    }


    #region ExhibitionRequest

    [HttpPost()]
    public IActionResult ExhibitionRequest([FromForm] ExhibitionApiRequest request)
    {
        if (ModelState.IsValid)
        {
            // The document is uploaded into the ExhibitionDoc folder while the entity is being
            // built, so the file is written before SaveChanges runs. DocImage stores whatever
            // value UploadFile returns.
            _context.ExhibitionRequests.Add(new ExhibitionRequest()
            {
                Name = request.Name,
                Address = request.Address,
                CityId = request.CityId,
                DocImage = _saveFileService.UploadFile(new SaveFileServiceRequest()
                {
                    File = request.DocImage,
                    FolderName = "ExhibitionDoc"
                }),
                ExhibitionName = request.ExhibitionName,
                ExhibitionType = request.ExhibitionType,
                Family = request.Family,
                IsConfirm = false,
                Mobile = request.Mobile,
                Phone = request.Phone
            });
            // Only after SaveChanges does the caller get a ResultDto with IsSuccess true and a
            // fixed confirmation message. A request that fails model validation gets an empty 400
            // instead.
            _context.SaveChanges();
            return Ok(new ResultDto()
            {
                Message = "کاربر گرامی درخواست شما ثبت شد\n منتظر تماس کارشناس مربوطه باشید",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    #endregion
}
