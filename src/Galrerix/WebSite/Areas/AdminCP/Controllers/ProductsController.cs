/*
 * Admin-only MVC controller that lists, shows, creates, edits and deletes shop products, keeping
 * each product's pictures as Image rows linked by RelatedId plus the RelatedType "Product" and
 * storing the files through the save-file service under the "Product" folder. Every form action
 * fills the two category drop-downs in ViewBag before it validates, so a redisplayed form still
 * has its choices. Create and Edit save the product first, so its Id exists before image rows
 * point at it. Edit replaces the whole picture set only when new files arrive, and Delete removes
 * the rows before the files.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Shop;
using Galrerix.Domain.ViewModels.ShopViewModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace Galrerix.WebSite.Areas.AdminCP.Controllers
{
    /// <summary>
    /// Routes live under the AdminCP area, only users in the "admin" role reach any action, and the
    /// controller is left out of API description.
    /// </summary>
    [Area("AdminCP")]
    [Authorize(Roles = "admin")]
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ProductsController : Controller
    {
        /// <summary>
        /// All actions read and write products, categories and images through this context and
        /// commit with explicit SaveChanges calls.
        /// </summary>
        private readonly IDataBaseContext _context;   
        /// <summary>
        /// Stores uploaded files and deletes them by path list and folder; the string returned by
        /// UploadFile is what goes into ImageSrc.
        /// </summary>
        private readonly ISaveFileService _saveFile;   
        public ProductsController(IDataBaseContext context, ISaveFileService saveFile)
        {
            _context=context;
            _saveFile=saveFile;
        }
        public ActionResult Index()
        {
            // Projects each product with its category objects; Image takes the ImageSrc of the
            // first Image row whose RelatedId matches the product and whose RelatedType is
            // "Product", giving one picture per listed product.
            var model=_context.Products.Include(c=>c.ProductCategory).Include(c=>c.ProductCarCategory).Select(c=>new ProductViewModel
            {
                CreateDate=c.CreateDate,
                Description = c.Description,
                Name=c.Name,
                Price=c.Price,
                ProductCarCategoryId=c.ProductCarCategoryId,
                ProductCategoryId=c.ProductCategoryId,
                ShortDescription=c.ShortDescription,
                Count=c.Count,
                Image=_context.Images.First(s=>s.RelatedId==c.Id && s.RelatedType=="Product").ImageSrc,
                ProductCarCategory=c.ProductCarCategory,
                Id=c.Id,
                ProductCategory=c.ProductCategory
            }).ToList();
            return View(model);
        }
        public ActionResult Details(int id )
        {
            var model=_context.Products.Include(c=>c.ProductCategory).Include(c=>c.ProductCarCategory).FirstOrDefault(c=>c.Id==id);
            if (model == null)
                return NotFound();
            // All image paths for this product reach the view through ViewBag.Images, separate
            // from the product entity passed as the model.
            ViewBag.Images=_context.Images.Where(s=>s.RelatedId==id && s.RelatedType=="Product").Select(c=>c.ImageSrc).ToList();
            return View(model);
        }
        public ActionResult Create()
        {
            // Each SelectList uses Id as the option value and Name as the shown text.
            ViewBag.ProductCarCategories = new SelectList(_context.ProductCarCategories.ToList(),"Id","Name");
            ViewBag.ProductCategories = new SelectList(_context.Categories.ToList(),"Id","Name");
            return View();
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(AddProductViewModel model)
        {
            // Built before the validity check so that returning View(model) on invalid input still
            // renders both drop-downs.
            ViewBag.ProductCarCategories = new SelectList(_context.ProductCarCategories.ToList(),"Id","Name");
            ViewBag.ProductCategories = new SelectList(_context.Categories.ToList(),"Id","Name");
            if (ModelState.IsValid)
            {
                var product = new Product
                {
                    Name =model.Name,
                    Price=model.Price,
                    ProductCarCategoryId=model.ProductCarCategoryId,
                    ProductCategoryId=model.ProductCategoryId,
                    Description=model.Description,
                    ShortDescription=model.ShortDescription,
                    CreateDate=DateTime.Now
                };
                _context.Products.Add(product);
                // This save makes the database assign product.Id, which the image rows below need
                // as their RelatedId.
                _context.SaveChanges();
                // Each posted file is stored under "Product" and gets its own Image row; for three
                // files that is three uploads and three further SaveChanges calls after the
                // product's own save.
                foreach (var item in model.Images)
                {
                    Image image=new Image
                {
                    RelatedType="Product",
                    RelatedId=product.Id,
                    ImageSrc=_saveFile.UploadFile(new SaveFileServiceRequest
                    {
                        File=item,
                        FolderName="Product"
                    }),
                };
                _context.Images.Add(image);
                _context.SaveChanges();
                }
                return RedirectToAction(nameof(Index));
            }
            return View(model);
        }
        public ActionResult Edit(int id)
        {
            ViewBag.ProductCarCategories = new SelectList(_context.ProductCarCategories.ToList(),"Id","Name");
            ViewBag.ProductCategories = new SelectList(_context.Categories.ToList(),"Id","Name");
            // OldImages carries the current image paths so the form can show them; the Id filter
            // is applied to the projected view model.
            var model=_context.Products.Select(c=>new EditProductViewModel
            {
                CreateDate=c.CreateDate,
                Description = c.Description,
                Name=c.Name,
                Price=c.Price,
                ProductCarCategoryId=c.ProductCarCategoryId,
                ProductCategoryId=c.ProductCategoryId,
                ShortDescription=c.ShortDescription,
                OldImages=_context.Images.Where(s=>s.RelatedId==c.Id && s.RelatedType=="Product").Select(c=>c.ImageSrc).ToList(),
                Id=c.Id,
            }).FirstOrDefault(c=>c.Id==id);
            if (model == null)
                return NotFound();
            return View(model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Edit(int id, EditProductViewModel model)
        {
            ViewBag.ProductCarCategories = new SelectList(_context.ProductCarCategories.ToList(),"Id","Name");
            ViewBag.ProductCategories = new SelectList(_context.Categories.ToList(),"Id","Name");
            if (ModelState.IsValid)
            {
                // Loads the stored entity by the route id rather than model.Id; CreateDate and
                // Count are not assigned, so they keep their stored values.
                var product=_context.Products.FirstOrDefault(c=>c.Id==id);
                if (product == null)
                    return NotFound();
                product.Name =model.Name;
                product.Price=model.Price;
                product.ProductCarCategoryId=model.ProductCarCategoryId;
                product.ProductCategoryId=model.ProductCategoryId;
                product.Description=model.Description;
                product.ShortDescription=model.ShortDescription;
                _context.Products.Update(product);
                _context.SaveChanges();
                // When no files are posted, the existing pictures stay; when files are posted, all
                // old files and rows give way to the new set.
                if (model.Images!=null)
                {
                    var images=_context.Images.Where(c=>c.RelatedId==product.Id && c.RelatedType=="Product").ToList();
                    // Old files are deleted from storage first, and their row removal is only
                    // staged on the context here, to be committed by a later SaveChanges.
                    _saveFile.DeleteFile(images.Select(c=>c.ImageSrc).ToList(),"Product");
                    _context.Images.RemoveRange(images);
                    foreach (var item in model.Images)
                    {
                        Image image=new Image
                        {
                            RelatedType="Product",
                            RelatedId=product.Id,
                            ImageSrc=_saveFile.UploadFile(new SaveFileServiceRequest
                            {
                                File=item,
                                FolderName="Product"
                            }),
                        };
                        _context.Images.Add(image);
                        _context.SaveChanges();
                    }
                }
                return RedirectToAction(nameof(Index));
            }
            return View(model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Delete(int id)
        {
            try
            {
                var product=_context.Products.FirstOrDefault(c=>c.Id==id);
                if (product == null)
                    return NotFound();
                // The image rows are read before removal so that their paths are still at hand for
                // deleting the files after the commit.
                var images=_context.Images.Where(c=>c.RelatedId==product.Id && c.RelatedType=="Product").ToList();
                _context.Images.RemoveRange(images);
                _context.Products.Remove(product);
                // The product and its image rows go out in one SaveChanges, and the files are
                // deleted only after it returns, so a failed save leaves the stored files in
                // place.
                _context.SaveChanges();
                _saveFile.DeleteFile(images.Select(c=>c.ImageSrc).ToList(),"Product");
                return RedirectToAction(nameof(Index));
            }
            catch
            {
                throw;
            }
        }
    }
}
