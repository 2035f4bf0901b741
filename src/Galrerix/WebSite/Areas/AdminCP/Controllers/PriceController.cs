/*
 * Edits a single Unit record as the admin price page. GET shows the first row of Units, and POST
 * writes the posted Unit back and reloads the page.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Units;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Galrerix.WebSite.Areas.AdminCP.Controllers
{
    [Area("AdminCP")]
    [Authorize(Roles = "admin")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class PriceController : Controller
    {
        private readonly IDataBaseContext _context;
        public PriceController(IDataBaseContext context)
        {
            _context = context;
        }

        public IActionResult Index()
        {
            // First throws when Units is empty, so this page needs at least one row to exist.
            var model = _context.Units.First();

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public IActionResult Index(Unit unit)
        {

            // There is no try/catch here, so a failing save propagates instead of showing the form
            // again.
            _context.Units.Update(unit);
            _context.SaveChanges();
            return RedirectToAction(nameof(Index));
        }
    }
}
