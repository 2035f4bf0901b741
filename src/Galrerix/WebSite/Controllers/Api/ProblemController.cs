/*
 * Accepts anonymous problem reports and stores them, and lists all stored reports to admins.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Dto;
using Galrerix.Domain.Entities.Problems;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
public class ProblemController : Controller
{
    private readonly IDataBaseContext _context;
    public ProblemController(IDataBaseContext context)
    {
        _context = context;
    }

    [HttpPost]
    [AllowAnonymous]
    public IActionResult SubmitProblem(Problem model)
    {
        // An invalid model returns a bare 400 and nothing is saved.
        if (!ModelState.IsValid) return BadRequest();
        _context.Problems.Add(model);
        _context.SaveChanges();
        // Success returns a ResultDto with IsSuccess true and a fixed message.
        return Ok(new ResultDto()
        {
            Message = "گزارش مشکل شما با موفقیت ثبت و به تیم فنی سایت ارجاع شد",
            IsSuccess = true
        }); 
    }

    /// <summary>
    /// Returns every stored report in one unpaged list.
    /// </summary>
    [HttpGet]
    [Authorize(Roles = "admin")]
    public IActionResult GetAllProblems()
    {
        var problems = _context.Problems.ToList();
        return Ok(problems);
    }
}
