/*
 * Serves the bearer-token API for seller accounts. It registers a phone-number user as a seller,
 * lets a seller edit shop and bank details, and lists, creates, edits and removes that seller's
 * products and their images. It also reports finalized orders that contain the seller's products.
 * Almost every action first resolves the caller's SellerAgent from the user id in the token, then
 * filters products by SellerAgentId so a seller only touches their own rows. Product images live
 * in the shared Images set, linked by RelatedId plus a RelatedType string, and their files are
 * written or deleted through the save-file service.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Application.Services.SmSSender;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Common.Services.SaveFile;
using Galrerix.Domain.ViewModels.SellerAgentViewModel;
using RalroVan.Domain.Entities.Media;
using Galrerix.Domain.Entities.Sellers;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Dtoes;
using RalroVan.Domain.ViewModels.Ad;
using Galrerix.Domain.ViewModels.ShopViewModel;
using Jint.Parser;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace Galrerix.WebSite.Controllers.Api;

[Route("api/[controller]/[action]")]
[ApiController]
[Authorize(Roles = "Seller", AuthenticationSchemes = "Bearer")]
[ApiExplorerSettings(IgnoreApi = false)]
public class SellerController : ControllerBase
{
    #region ctor

    /// <summary>
    /// Database context shared by every action; each action stages its changes and commits them
    /// with SaveChangesAsync.
    /// </summary>
    private readonly IDataBaseContext _context;
    /// <summary>
    /// Identity user manager, used to look up, create and assign roles to UserApp accounts.
    /// </summary>
    private readonly UserManager<UserApp> _userManager;
    /// <summary>
    /// Sends the seller-registration SMS after a seller agent row is saved.
    /// </summary>
    private readonly ISmsService _smsService;
    /// <summary>
    /// Uploads product and document images and deletes their files when image rows are removed.
    /// </summary>
    private readonly ISaveFileService _saveFileService;

    /// <summary>
    /// All four services come from dependency injection, and the controller keeps no other state
    /// between requests.
    /// </summary>
    public SellerController(IDataBaseContext context, UserManager<UserApp> userManager
        , ISmsService smsService, ISaveFileService saveFileService)
    {
        _context = context;
        _userManager = userManager;
        _smsService = smsService;
        _saveFileService = saveFileService;
    }

    #endregion


    /// <summary>
    /// Returns finalized orders that contain at least one product owned by the calling seller.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> getUserFinalOrders(int page)
    {
        // First throws if the caller has no SellerAgent row, so this action assumes a completed
        // seller registration.
        var sellerAgent =  _context.SellerAgents.First(c => c.UserAppId == Utils.GetUserId(User));
        // Each returned order carries all of its items with their products, including items for
        // other sellers' products, because the seller filter only decides which orders match.
        var res =  _context.UserOrders.
            Include(c =>c.OrderItems).ThenInclude(c => c.Product).
            Where(c => c.IsFinally == true && c.OrderItems.Any(c => c.Product.SellerAgentId == sellerAgent.Id)).ToList();
        return Ok(res);
    }
    #region Become Sseller
    /// <summary>
    /// Open to anonymous callers; it creates or reuses an account keyed by phone number, gives it
    /// the seller role and adds a SellerAgent row.
    /// </summary>
    [HttpPost]
    [AllowAnonymous]
    public async Task<IActionResult> BecomeASeller(BecomeASellerRequest request)
    {
        // An invalid model skips all work and falls through to an empty 200 response, not a
        // BadRequest.
        if (ModelState.IsValid)
        {
            // Accounts created here use the phone number as user name, so a match on either field
            // finds the existing account.
            var userExists = await _userManager.Users.AnyAsync(c => c.PhoneNumber == request.PhoneNumber || c.UserName == request.PhoneNumber);
            if (userExists)
            {
                var user = await _userManager.Users.FirstAsync(c => c.PhoneNumber == request.PhoneNumber || c.UserName == request.PhoneNumber);
                var hasSellerAgent = _context.SellerAgents.Any(c => c.UserAppId == user.Id);
                // One SellerAgent per user: a second registration for the same account returns a
                // failure result and changes nothing.
                if (hasSellerAgent)
                {
                    return Ok(new ResultDto()
                    {
                        Message = "کاربر گرامی فروشگاهی با این مشخصات قبلا ثبت شده است",
                        IsSuccess = false
                    });
                }

                // The role is added before the SellerAgent row is staged, so a failed role
                // assignment leaves no seller row behind.
                var res = await _userManager.AddToRoleAsync(user, "seller");
                if (res.Succeeded)
                {
                    _context.SellerAgents.Add(new SellerAgent()
                    {
                        Address = request.Address,
                        CityId = request.CityId,
                        Phone = request.Phone,
                        UserAppId = user.Id
                    });
                    // The SMS is sent only after the seller row is committed, so a failed save
                    // sends no message.
                    await _context.SaveChangesAsync();
                    await _smsService.SendInfoSellerAgent(request.PhoneNumber,
                        request.Name + " " + request.Family);

                    return Ok(new ResultDto()
                    {
                        Message = $"{request.Name} عزیز درخواست ثبت فروشگاه شما در پلتفرم خودرویی (ماشین تو) با موفقیت ثبت شد\r\nظرف 24 ساعت آینده منتظر تماس کارشناس ما باشید",
                        IsSuccess = true
                    });
                }
                else
                {
                    return Ok(new ResultDto()
                    {
                        IsSuccess = false,
                        Message = "کاربر گرامی خطایی رخ داد"
                    });
                }
            }

            // Creates the account without a password, with the phone number as user name and name
            // plus family as full name.
            var createRes = await _userManager.CreateAsync(new UserApp()
            {
                PhoneNumber = request.PhoneNumber,
                FullName = request.Name + " " + request.Family,
                UserName = request.PhoneNumber
            });

            if (createRes.Succeeded)
            {
                // Reloads the new account from the store to get its id for the role assignment and
                // the SellerAgent link.
                var user = await _userManager.Users.FirstAsync(c => c.PhoneNumber == request.PhoneNumber || c.UserName == request.PhoneNumber);
                var res = await _userManager.AddToRoleAsync(user, "seller");
                if (res.Succeeded)
                {
                    _context.SellerAgents.Add(new SellerAgent()
                    {
                        Address = request.Address,
                        CityId = request.CityId,
                        Phone = request.Phone,
                        UserAppId = user.Id
                    });
                    await _context.SaveChangesAsync();

                }
                else
                {
                    return Ok(new ResultDto()
                    {
                        IsSuccess = false,
                        Message = "کاربر گرامی خطایی رخ داد"
                    });
                }
                // Reached only when the role assignment and save succeeded, because the failure
                // branch above returns early.
                await _smsService.SendInfoSellerAgent(request.PhoneNumber,
                    request.Name + " " + request.Family);
                return Ok(new ResultDto()
                {
                    Message = $" درخواست ثبت فروشگاه شما در پلتفرم خودرویی (ماشین تو) با موفقیت ثبت شد\r\nظرف 24 ساعت آینده منتظر تماس کارشناس ما باشید",
                    IsSuccess = true
                });
            }
            else
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "کاربر گرامی خطایی رخ داد"
                });
            }
        }

        return Ok();
    }

    #endregion

    #region Product

    /// <summary>
    /// Lists the caller's products, optionally filtered by a name substring, in pages of 10.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> GetProduct(string query, int page = 1)
    {
        var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));

        var sellerAgent = await _context.SellerAgents.FirstAsync(c => c.UserAppId == user.Id);
        // Category navigations are included so they can be copied into the view model.
        var res = _context.Products.Include(c => c.ProductCarCategory).Include(c => c.ProductCategory).
            Where(c => c.SellerAgentId == sellerAgent.Id).AsQueryable();


        // An empty or null query returns every product of the seller.
        if (!string.IsNullOrEmpty(query))
        {
            res = res.Where(c => c.Name.Contains(query)).AsQueryable();
        }

        var result = new PaginationListDto<ProductViewModel>();
        result.CurrentPage = page;
        // Image takes the first image linked to each product. The projection is materialized into
        // a list, so all matching products are loaded and then paged in memory by ToPaged with
        // page size 10.
        result.Data = res.Select(c => new ProductViewModel()
        {
            CreateDate = c.CreateDate,
            Description = c.Description,
            Name = c.Name,
            Price = c.Price,
            ProductCarCategoryId = c.ProductCarCategoryId,
            ProductCategoryId = c.ProductCategoryId,
            ShortDescription = c.ShortDescription,
            Count = c.Count,
            Image = _context.Images.First(s =>
                s.RelatedId == c.Id && s.RelatedType == "Product"
            ).ImageSrc,
            ProductCarCategory = c.ProductCarCategory,
            Id = c.Id,
            ProductCategory = c.ProductCategory,
           Status = c.IsAvailable,
           OffPrice = c.OffPrice,
           LimitOrder = c.LimitOrder,
           CooperationPrice = c.CooperationPrice
        }).AsEnumerable().ToList().ToPaged(page, 10, out var rowCount);
        // RowsCount receives the number of pages, not rows: for example 23 matching products give
        // 23 / 10 = 2.3, rounded up to 3.
        result.RowsCount = (int)GetPageCount(rowCount, 10);
        return Ok(result);
    }

    /// <summary>
    /// Divides in decimal so the remainder is kept and Math.Ceiling can round a partial last page
    /// up.
    /// </summary>
    private decimal GetPageCount(decimal rowsCount, decimal pageSize)
    {
        var res = (rowsCount / pageSize);
        return Math.Ceiling(res);
    }

    /// <summary>
    /// Updates the caller's shop name and bank details and stores any uploaded document images as
    /// image rows linked to the seller agent.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditSellerProfile([FromForm] EditSellerProfileRequest request)
    {
        if (ModelState.IsValid)
        {
            var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));
            // A missing user or seller agent returns a failure result instead of throwing.
            if (user == null)
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "کاربری یافت نشد"
                });

            var sellerAgent =
                await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == user.Id);
            if (sellerAgent == null)
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "فروشگاهی یافت نشد"
                });
            sellerAgent.ShopName = request.ShopName;
            sellerAgent.Shaba = request.Shaba;
            sellerAgent.BankName = request.BankName;
            sellerAgent.CartId = request.CartId;
            sellerAgent.CartUserName = request.CartUserName;
            // Document images are optional; each file is uploaded to the SellerDocImages folder
            // and its stored path saved with RelatedType "sellerAgent".
            if (request.DocImages != null)
            {
                foreach (var item in request.DocImages)
                {
                    _context.Images.Add(new RalroVan.Domain.Entities.Media.Image()
                    {
                        ImageSrc = _saveFileService.UploadFile(new SaveFileServiceRequest()
                            { File = item, FolderName = "SellerDocImages" }),
                        RelatedId = sellerAgent.Id,
                        RelatedType = "sellerAgent",
                    });
                }
            }

            _context.SellerAgents.Update(sellerAgent);
            // One save commits both the profile fields and the new document image rows.
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = $"کاربر گرامی اطلاعات با موفقیت ثبت شد \n منتظر تماس کارشناس ما باشید",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Sets a product's sale price after checking that the product belongs to the caller.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditPrice(ChangeProductPriceRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            // Filtering by SellerAgentId makes another seller's product id look the same as a
            // missing one.
            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }

            // Zero or negative prices are rejected, and the product is left unchanged.
            if (request.Price <= 0)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا قیمت محصول را وارد کنید"
                });
            }

            product.Price = request.Price;
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = "قیمت محصول با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    
    /// <summary>
    /// Same flow as EditPrice, but the value is written to CooperationPrice.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditCooperationPrice(ChangeProductPriceRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }

            if (request.Price <= 0)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا قیمت همکاری محصول را وارد کنید"
                });
            }

            product.CooperationPrice = request.Price;
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = "قیمت همکاری محصول با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }


    /// <summary>
    /// Sets a product's discounted price from query-string values after the same ownership check.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> SetOffer([FromQuery] int productId,  [FromQuery] long offPrice)
    {
        var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

        var product = _context.Products.FirstOrDefault(c => c.Id == productId && c.SellerAgentId == sellerAgent.Id);
        if (product == null)
        {
            return Ok(new ResultDto()
            {
                Message = "محصولی یافت نشد",
                IsSuccess = false
            });
        }

        // offPrice is stored as given, with no range or model validation, unlike the price and
        // count edits.
        product.OffPrice = offPrice;
        _context.Products.Update(product);
        await _context.SaveChangesAsync();
        return Ok(new ResultDto()
        {
            Message = Constant.SuccessResult,
            IsSuccess = true
        });
    }

    /// <summary>
    /// Sets a product's stock count after the ownership check.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditCount(ChangeProductCountRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }


            // Only positive counts are accepted, so this action can never set stock to zero.
            if (request.Count <= 0)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا موجودی محصول را وارد کنید"
                });
            }

            product.Count = request.Count;
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = "موجودی محصول با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Sets a product's order limit, reusing the count request; the limit must be positive.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditLimitOrder(ChangeProductCountRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }


            if (request.Count <= 0)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا میزان محدودیت سفارش را وارد کنید"
                });
            }

            product.LimitOrder = request.Count;
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = " میزان محدودیت سفارش  با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Turns a product's availability on or off after the ownership check.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditStatus(ChangeProductStatusRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }


            // A product with zero or negative stock can be made unavailable but not available; for
            // example Count 0 with Status true is refused.
            if (product.Count <= 0 && request.Status)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا ابتدا موجودی محصول را افزایش دهید"
                });
            }

            product.IsAvailable = request.Status;
            _context.Products.Update(product);
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = "وضعیت محصول با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Deletes one of the caller's products together with its image rows and files.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> RemoveProduct(RemoveProductRequest request)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent = await _context.SellerAgents.FirstOrDefaultAsync(c => c.UserAppId == Utils.GetUserId(User));

            var product = _context.Products.FirstOrDefault(c => c.Id == request.Id && c.SellerAgentId == sellerAgent.Id);
            if (product == null)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }

            _context.Products.Remove(product);
            // The product's image rows are loaded before the save so their file paths are still
            // known afterwards.
            var imagesList = _context.Images.Where(c => c.RelatedId == product.Id && c.RelatedType == "Product").ToList();
            _context.Images.RemoveRange(imagesList);
            await _context.SaveChangesAsync();
            // Files are deleted only after the save succeeds, so a failed save leaves the files on
            // disk for the surviving rows.
            _saveFileService.DeleteFile(imagesList.Select(c => c.ImageSrc).ToList(), "Product");
            return Ok(new ResultDto()
            {
                Message = "محصول با موفقیت حذف شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Creates a product owned by the caller, then stores its uploaded images with a watermark.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> CreateProduct([FromForm] CreateProductViewModel model)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent =
                _context.SellerAgents.First(c => c.UserAppId == Utils.GetUserId(User));

            // New products start available, and ShortDescription is filled from Description.
            var product = new RalroVan.Domain.Entities.Shop.Product()
            {
                Name = model.Name,
                CreateDate = DateTime.Now,
                Description = model.Description,
                ShortDescription = model.Description,
                IsAvailable = true,
                Price = model.Price,
                ProductCarCategoryId = model.ProductCarCategoryId,
                ProductCategoryId = model.ProductCategoryId,
                SellerAgentId = sellerAgent.Id,
                CooperationPrice = model.CooperationPrice
            };
            _context.Products.Add(product);
            // This first save assigns product.Id, which the image rows below need as their
            // RelatedId.
            await _context.SaveChangesAsync();
            // Each image's IsDefaultImage flag becomes the row's feature-image marker, and the
            // product name is used as alt text.
            foreach (var item in model.Images)
            {
                _context.Images.Add(new Image()
                {
                    IsFeatureImage = item.IsDefaultImage,
                    ImageSrc = await _saveFileService.UploadFileWithWaterMark(new()
                    {
                        File = item.ImageName,
                        FolderName = "Product",
                        WaterMark = "galrerix.com"
                    }),
                    Alt = product.Name,
                    RelatedId = product.Id,
                    RelatedType = "Product"
                });
            }

            // The second save commits all image rows at once.
            await _context.SaveChangesAsync();

            return Ok(new ResultDto()
            {
                Message = "محصول با موفقیت ثبت شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Edits a product's fields and reconciles its image set: kept images are updated, omitted ones
    /// removed, and new uploads added.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> EditProduct([FromForm] EditProductViewModel model)
    {
        if (ModelState.IsValid)
        {
            var sellerAgent =
                _context.SellerAgents.First(c => c.UserAppId == Utils.GetUserId(User));

            // Ownership is checked first, so an id owned by another seller returns the not-found
            // result before anything is loaded or changed.
            var isOwnProduct = await _context.Products
                .AnyAsync(c => c.Id == model.Id && c.SellerAgentId == sellerAgent.Id);
            if (!isOwnProduct)
            {
                return Ok(new ResultDto()
                {
                    Message = "محصولی یافت نشد",
                    IsSuccess = false
                });
            }

            var product = await _context.Products.FirstAsync(c => c.Id == model.Id);
            product.Name = model.Name;
            product.Description = model.Description;
            product.ShortDescription = model.Description;
            product.Price = model.Price;
            product.ProductCarCategoryId = model.ProductCarCategoryId;
            product.ProductCategoryId = model.ProductCategoryId;
            product.CooperationPrice = model.CooperationPrice;
            _context.Products.Update(product);
            // The field changes are committed before the image work, so they persist even if image
            // handling fails later.
            await _context.SaveChangesAsync();

            // Each listed image that exists for this product gets its feature flag and alt text
            // refreshed; ids that do not match one of this product's images are ignored.
            if (model.Images != null)
            {
                foreach (var image in model.Images)
                {
                    var item = await _context.Images.FirstOrDefaultAsync(c =>
                        c.Id == image.Id && c.RelatedId == product.Id && c.RelatedType == "Product");

                    if (item != null)
                    {
                        item.IsFeatureImage = image.IsDefaultImage;
                        item.Alt = product.Name;
                    _context.Images.Update(item);
                    }
                }

                // Every current image whose id is not in model.Images is removed. When
                // model.Images is null, the else branch removes all of the product's images.
                RemoveAdImages(product.Id, model.Images);
            }
            else
            {
                RemoveAdImages(product.Id, model.Images);
            }

            // New uploads are watermarked into the Product folder like in CreateProduct.
            foreach (var item in model.NewImages)
            {
                _context.Images.Add(new Image()
                {
                    IsFeatureImage = item.IsDefaultImage,
                    ImageSrc = await _saveFileService.UploadFileWithWaterMark(new()
                    {
                        File = item.ImageName,
                        FolderName = "Product",
                        WaterMark = "galrerix.com"
                    }),
                    Alt = product.Name,
                    RelatedId = product.Id,
                    RelatedType = "Product"
                });
            }
            // Commits the image updates, removals and new rows together. The files of removed
            // images were already deleted inside RemoveAdImages, before this save.
            await _context.SaveChangesAsync();
            return Ok(new ResultDto()
            {
                Message = "محصول با موفقیت ویرایش شد",
                IsSuccess = true
            });
        }

        return BadRequest();
    }

    /// <summary>
    /// Stages removal of every image of product Id that is not listed in activeImages and deletes
    /// those files right away. The caller must call SaveChangesAsync afterwards to remove the rows.
    /// </summary>
    void RemoveAdImages(int Id, List<EditAdImageRequest> activeImages)
    {
        // ToList never returns null, so the null check below always passes.
        var allImages = _context.Images
            .Where(c => c.RelatedId == Id && c.RelatedType == "Product").ToList();
        
        var removeImages = new List<Image>();
        if (allImages != null)
        {
            // A null list is treated as empty, so every image of the product is marked for
            // removal.
            if (activeImages == null)
            {
                activeImages = new List<EditAdImageRequest>();
            }
            foreach (var image in allImages)
            {

                {
                    // Matches by image id only; for example stored ids 4, 5 and 6 with active ids
                    // 4 and 6 mark only image 5.
                    var res = activeImages.FirstOrDefault(c => c.Id == image.Id);

                    if (res == null)
                    {
                        removeImages.Push(image);
                    }
                }
            }

            _context.Images.RemoveRange(removeImages);
            // File deletion happens here and does not wait for the caller's save to commit the row
            // removals.
            _saveFileService.DeleteFile(removeImages.Select(c => c.ImageSrc).ToList(),
                "Product");
        }
    }

    #endregion
}
