/*
 * Gives admin users in the AdminCP area pages to list, create, edit and delete discount records.
 * Each action reads or writes the injected context's Discounts set, and every write calls
 * SaveChanges before redirecting to Index. The Create and Edit posts catch any exception, record
 * its message as a form-wide error and show the submitted values again. The GET Edit and POST
 * Delete actions return 404 when no discount has the given id.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Discounts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrerix.WebSite.Areas.AdminCP.Controllers
{
    /// <summary>
    /// These attributes limit every action to the admin role and leave the controller out of API
    /// explorer listings.
    /// </summary>
    [Area("AdminCP")]
    [Authorize(Roles = "admin")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class DiscountController : Controller
    {
        private readonly IDataBaseContext _context;

        public DiscountController(IDataBaseContext context)
        {
            _context = context;
        }
        // GET: DiscountController
        public ActionResult Index()
        {
            // Loads every discount into memory for the view, with no filtering or paging.
            var model = _context.Discounts.ToList();
            return View(model);
        }


        public ActionResult Create()
        {
            return View();
        }

        // POST: Discount/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(Discount reqDiscount)
        {
            try
            {
                // The insert reaches the store only when SaveChanges runs, so a failure there is
                // also caught below.
                _context.Discounts.Add(reqDiscount);
                _context.SaveChanges();

                return RedirectToAction(nameof(Index));
            }
            catch (Exception e)
            {
                // The empty key makes this a model-level error that is not tied to any field, and
                // the posted values are sent back so the form keeps them.
                ModelState.AddModelError(string.Empty, e.Message);
                return View(reqDiscount);
            }
        }

        // GET: Discount/Edit/5
        public ActionResult Edit(int id)
        {
            var item = _context.Discounts.FirstOrDefault(x => x.Id == id);
            if (item is null)
            {
                return NotFound();
            }

            return View(item);
        }

        // POST: Discount/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(int id, Discount discount)
        {
            try
            {
                // Update marks the posted entity as modified by the key it carries; the route id
                // is not used to locate the row.
                _context.Discounts.Update(discount);
                _context.SaveChanges();

                return RedirectToAction(nameof(Index));
            }
            catch (Exception e)
            {
                ModelState.AddModelError(string.Empty, e.Message);
                return View(discount);
            }
        }

        // POST: Discount
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                // Looking the row up first means a missing id gives 404 instead of an exception
                // from Remove.
                var item = _context.Discounts.FirstOrDefault(x => x.Id == id);
                if (item is null)
                {
                    return NotFound();
                }
                _context.Discounts.Remove(item);
                _context.SaveChanges();
                return RedirectToAction(nameof(Index));
            }
            catch
            {
                throw;
            }
        }
    }
}
