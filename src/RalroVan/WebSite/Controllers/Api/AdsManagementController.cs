/*
 * Serves a signed-in user's car ads over a JSON API: listing, reading, creating, editing and
 * deleting their own ads and images, plus paid promotions of an ad. Each owner-scoped query
 * compares the ad's UserAppId with Utils.GetUserId(User), so callers only read or change rows they
 * own. Uploaded images go through ISaveFileService, which stores a watermarked file in the "Ads"
 * folder and returns the name saved on AdImage; deletions remove both the rows and those files.
 * Promotions take two steps: InstantAds or LadderAdsAsync reuse or create an unfinished UserOrder
 * and return a gateway URL built from a payment token, and the gateway later calls the anonymous
 * VerifyInstant or VerifyLadder route, which verifies the payment, finalises the order and sets
 * the ad's promotion times.
 */
using RalroVan.Application.Services.PaymentGateway;
using Galrerix.Application.Services.PaymentGateway.Models;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.Message;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.Ad;
using RalroVan.Domain.ViewModels.CarRequest;
using RalroVan.Persistence.Context;
using RalroVan.WebSite.Controllers;
using HtmlAgilityPack;
using Jint.Parser;
using Galrerix.WebSite.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Security.Claims;

namespace RalroVan.WebSite.Controllers.Api
{
    /// <summary>
    /// Actions are reached at api/AdsManagement/{ActionName} and need a Bearer-authenticated user
    /// unless marked AllowAnonymous; the two verify actions replace this route with absolute paths.
    /// </summary>
    [Route("api/[controller]/[action]")]
    [ApiController]
    [Authorize(AuthenticationSchemes =  "Bearer")]
    [ApiExplorerSettings(IgnoreApi =false)]
    public class AdsManagementController : ControllerBase
    {
        /// <summary>
        /// One EF Core context per request for ads, images, orders, cars and units, so a single
        /// SaveChangesAsync persists every change tracked on it up to that point.
        /// </summary>
        private readonly DataBaseContext _context;
        /// <summary>
        /// Stores uploads with a watermark and deletes stored files by name within a folder, always
        /// "Ads" in this controller.
        /// </summary>
        private readonly ISaveFileService _saveFileService;
        /// <summary>
        /// Issues payment tokens whose trans_id is appended to the gateway payment URL, and
        /// verifies a transaction against an amount; a VerifyPayment code of 0 is treated as
        /// success.
        /// </summary>
        private readonly IPaymentGatewayService _paymentGatewayService;
        /// <summary>
        /// Used here only through FindByIdAsync, to load the caller for the phone number or user
        /// name sent to the gateway.
        /// </summary>
        private readonly UserManager<UserApp> _userManager;

        public AdsManagementController(DataBaseContext context, ISaveFileService saveFileService,
            IPaymentGatewayService paymentGatewayService, UserManager<UserApp> userManager)
        {
            _context = context;
            _saveFileService = saveFileService;
            _paymentGatewayService = paymentGatewayService;
            _userManager = userManager;

        }
        /// <summary>
        /// Lists the caller's ads as flat view models for a listing screen.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<IEnumerable<AdApiViewModel>>> GetAds()
        {
            var data = await _context.Ads.Include(c => c.Images).Include(c => c.AdCategory).Include(c => c.AdStatusMessage).Where(c => c.UserAppId == Utils.GetUserId(User)).Select(c => new AdApiViewModel
            {
                Id = c.Id,
                Title = c.Title,
                AdType = c.AdType,
                CreatedTime = c.CreatedDate,
                FeatureImage = $"{Request.Scheme}://{Request.Host}/Media/Ads/" + (c.Images.FirstOrDefault(a => a.IsDefaultImage).ImageName ?? "default.png"),
                Price = c.Price,
                operation = c.Operation,
                AdStatus = c.AdStatus,
                Problem = c.AdStatusMessage.Message ?? "",
                Category = c.AdCategory.Name,

            }).ToListAsync();
            return Ok(data);
        }

        /// <summary>
        /// Returns the full Ad entity with its images, model and city; an id owned by another user
        /// gives the same 404 as an id that does not exist, so the two cases look alike to the
        /// caller.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> GetAd(int id)
        {
            var data = await _context.Ads.Include(c => c.Images).Include(c => c.Model).Include(c => c.City)
                .FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == Utils.GetUserId(User));
            if (data == null)
            {
                return NotFound();
            }

            return Ok(data);
        }

        /// <summary>
        /// Returns the relative path of the default ad image for any id.
        /// </summary>
        private string GetFeatureImageSrc(int id)
        {
            
            return "/Media/Ads/default.png";
        }

        /// <summary>
        /// Updates an owned ad from form data, reconciles its image list and sets AdStatus to
        /// Edited. Outcomes: failed validation gives 204, an unknown id gives 200 with IsSuccess
        /// false, and another user's ad gives 400 carrying the not-found message.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Edit( [FromForm] EditAdRequest request)
        {
            if (ModelState.IsValid)
            {

                // AdExists runs its own Any query across all users; ownership is checked only
                // after FindAsync loads the row.
                if (AdExists(request.Id))
                {
                    var ad = await _context.Ads.FindAsync(request.Id);

                    if (ad.UserAppId != Utils.GetUserId(User))
                    {
                        return BadRequest(new ResultDto
                        {
                            Message = Constant.NotFoundResult,
                            IsSuccess = false
                        });
                    }

                    ad.ModelId = request.ModelId;
                    ad.YearOfConstructionId = request.yearOfConstructionId;
                    ad.Description = request.Description;
                    ad.Title = request.Title;
                    ad.Price = request.Price;
                    ad.Operation = request.operation;
                    // Every edit sets the status to Edited, whatever the previous status was.
                    ad.AdStatus=AdStatus.Edited;
                    ad.CityId = request.CityId;
                    ad.Color = request.Color;
                    ad.ModelDiversityId = request.ModelDiversityId;
                    ad.Insurance = request.Insurance;
                    ad.DefType = request.DefType;
                    ad.DocStatus = request.DocStatus;
                    ad.DocType = request.DocType;
                    ad.BodyStatus = request.BodyStatus;                    

                    // Each listed image is an existing image the client keeps; only images whose
                    // AdId matches this ad are changed, so an id belonging to another ad is
                    // skipped.
                    if (request.Images != null)
                    {
                        foreach (var image in request.Images)
                        {
                            var findImage = await _context.AdImages.FindAsync(image.Id);

                            if (findImage != null && findImage.AdId == ad.Id)
                            {
                                findImage.IsDefaultImage = image.IsDefaultImage;
                                findImage.ImageAlt = ad.Title;
                                _context.AdImages.Update(findImage);
                            }
                            


                        }
                        // RemoveAdImages must run before new images are added: those are saved one
                        // by one below, and if they were already in the database they would be
                        // absent from request.Images and deleted straight away.
                        RemoveAdImages(ad.Id, request.Images);
                    }
                    else
                    {
                        // A null Images list means no image is kept, so every stored image of the
                        // ad is removed.
                        RemoveAdImages(ad.Id, request.Images);
                    }

                    // Each new upload is watermarked and stored, and its row is saved at once; the
                    // Order value and default flag come straight from the client.
                    if (request.NewImages != null)
                    {
                        foreach (var newImage in request.NewImages)
                        {
                            _context.AdImages.Add(
                                new AdImage
                                {
                                    AdId = ad.Id,
                                    ImageName = await _saveFileService.UploadFileWithWaterMark(
                                        new SaveFileServiceRequestWithWaterMark
                                        {
                                            File = newImage.ImageName,
                                            FolderName = "Ads",
                                            WaterMark = "Galrerix.com",
                                        }),
                                    ImageAlt = ad.Title,
                                    IsDefaultImage = newImage.IsDefaultImage,
                                    Order = newImage.Order,
                                });
                            await _context.SaveChangesAsync();
                        }
                    }

                    // Persists the field changes, flag updates and image removals queued above;
                    // when no new images were sent this is the only save.
                    await _context.SaveChangesAsync();

                    return Ok(new ResultDto
                    {
                        IsSuccess = true,
                        Message = Constant.SuccessResult
                    });
                }
                else
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = Constant.NotFoundResult
                    });
                }
            }
            
            // Reached only when model binding or validation fails.
            return NoContent();
        }
        /// <summary>
        /// Creates a Pending ad for the caller and stores its uploaded images. When
        /// CheckUserHaveFreeAd returns false the ad also gets a new unpaid order of 15000 and the
        /// response carries the gateway URL; otherwise a plain success result is returned. Failed
        /// validation gives 400.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> PostAd( [FromForm] CreateAdRequest request)
        {
            if (ModelState.IsValid)
            {
                // The user is loaded for the phone number sent in the payment request.
                var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));

                if (!CheckUserHaveFreeAd())
                {
                    // The body type comes from the first car whose CarTypeId equals the requested
                    // ModelDiversityId; First throws when nothing matches, and
                    // Enum.Parse<BodyType> throws unless BodyTypeEnglish exactly matches a member
                    // name, because the parse is case-sensitive.
                    var bodyTypeName = _context.Cars.First(c => c.CarTypeId == request.ModelDiversityId)
                        .BodyTypeEnglish;

                    var ad = new Ad
                    {
                        Title = request.Title,
                        AdCategoryId = request.AdCategoryId,
                        AdType = AdType.Normal,
                        AdStatus = AdStatus.Pending,
                        CityId = request.CityId,
                        Color = request.Color,
                        CreatedDate = DateTime.Now,
                        DefType = request.DefType,
                        Description = request.Description,
                        Insurance = request.Insurance,
                        ModelDiversityId = request.ModelDiversityId,
                        ModelId = request.ModelId,
                        Price = request.Price,
                        YearOfConstructionId = request.YearOfConstruction,
                        Operation = request.operation,
                        BodyType = Enum.Parse<BodyType>(bodyTypeName),
                        DocStatus = request.DocStatus,
                        DocType = request.DocType,
                        BodyStatus = request.BodyStatus,
                        UserAppId = Utils.GetUserId(User)

                    };

                    // A blank ExpertUserId, or the literal text "string", leaves the ad with no
                    // expert assigned.
                    if (!string.IsNullOrEmpty(request.ExpertUserId) && request.ExpertUserId != "string")
                    {
                        ad.ExpertUserId = request.ExpertUserId;
                    }



                    _context.Ads.Add(ad);

                    // Saved before the images so the database assigns ad.Id, which each AdImage
                    // row references.
                    await _context.SaveChangesAsync();

                    // Each uploaded image is watermarked, stored and saved as its own row, keeping
                    // the client's Order and default flag.
                    foreach (var item in request.Images)
                    {
                        _context.AdImages.Add(
                            new AdImage
                            {
                                AdId = ad.Id,
                                ImageName = await _saveFileService.UploadFileWithWaterMark(
                                    new SaveFileServiceRequestWithWaterMark
                                    {
                                        File = item.ImageName,
                                        FolderName = "Ads",
                                        WaterMark = "Galrerix.com"
                                    }),
                                ImageAlt = ad.Title,
                                IsDefaultImage = item.IsDefaultImage,
                                Order = item.Order
                            });
                        await _context.SaveChangesAsync();
                    }

                    // The order points at the ad through RelatedId with OrderType.Ad and starts
                    // with IsFinally false.
                    var order = new UserOrder
                    {
                        IsFinally = false,
                        OrderType = OrderType.Ad,
                        Price = 15000,
                        UserId = Utils.GetUserId(User),
                        RelatedId = ad.Id,
                    };
                    _context.UserOrders.Add(order);
                    await _context.SaveChangesAsync();

                    // The order is saved first so its generated Id can be sent to the gateway as
                    // OrderId.
                    var getPaymentToken = await _paymentGatewayService.GetPaymentToken(new PaymentRequest
                    {
                        CallBackUrl = "http://car.melsavan.com/",
                        OrderId = order.Id,
                        Price = 15000,
                        PhoneNumber = user.PhoneNumber
                    });

                    // The response carries a fixed message, the 15000 price and the gateway URL
                    // formed from the token's trans_id; IsSuccess is not set.
                    return Ok(new ResultDto<CarRequestResponse>
                    {
                        Message = "کاربر گرامی تعداد آگهی های رایگان شما به اتمام رسیده است",
                        Data = new CarRequestResponse
                        {
                            Price = 15000,
                            GetWayUrl = "https://nextpay.org/nx/gateway/payment/" + getPaymentToken.trans_id
                        }
                    });

                }
                else
                {

                    // In this branch the body type is looked up by ModelId, and when no car
                    // matches, the name "sedan" is parsed instead.
                    var bodyTypeName = _context.Cars.FirstOrDefault(c => c.ModelId == request.ModelId)
                        ?.BodyTypeEnglish;
                    var ad = new Ad
                    {
                        Title = request.Title,
                        AdCategoryId = request.AdCategoryId,
                        AdType = AdType.Normal,
                        AdStatus = AdStatus.Pending,
                        CityId = request.CityId,
                        Color = request.Color,
                        CreatedDate = DateTime.Now,
                        DefType = request.DefType,
                        Description = request.Description,
                        Insurance = request.Insurance,
                        ModelDiversityId = request.ModelDiversityId,
                        ModelId = request.ModelId,
                        Price = request.Price,
                        YearOfConstructionId = request.YearOfConstruction,
                        Operation = request.operation,
                        UserAppId = Utils.GetUserId(User),
                        BodyType = Enum.Parse<BodyType>(bodyTypeName ?? "sedan") ,
                        DocStatus = request.DocStatus,
                        DocType = request.DocType,
                        BodyStatus = request.BodyStatus,

                    };

                    if (!string.IsNullOrEmpty(request.ExpertUserId) && request.ExpertUserId != "string")
                    {
                        ad.ExpertUserId = request.ExpertUserId;
                    }
                    _context.Ads.Add(ad);

                    // Saved here for the same reason as in the other branch: the images below need
                    // the generated ad.Id.
                    await _context.SaveChangesAsync();

                    // Image handling matches the other branch: one watermarked upload and one
                    // saved row per item.
                    foreach (var item in request.Images)
                    {
                        _context.AdImages.Add(
                            new AdImage
                            {
                                AdId = ad.Id,
                                ImageName = await _saveFileService.UploadFileWithWaterMark(
                                    new SaveFileServiceRequestWithWaterMark
                                    {
                                        File = item.ImageName,
                                        FolderName = "Ads",
                                        WaterMark = "Galrerix.com"
                                    }),
                                ImageAlt = ad.Title,
                                IsDefaultImage = item.IsDefaultImage,
                                Order = item.Order
                            });
                        await _context.SaveChangesAsync();
                    }
                    return Ok(new ResultDto
                    {
                        Message = Constant.SuccessResult,
                        IsSuccess = true
                    });
                }

                
            }
            return BadRequest();
        }

        /// <summary>
        /// Returns a payment link for an ad's listing fee, reusing the caller's unfinished Ad-type
        /// order for that ad, or creating one priced from the first Units row's AdPrice.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> RetrieveAdPayment(int AdId)
        {
            var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));

            // Matches on user, ad id, OrderType.Ad and IsFinally false, so repeated calls reuse
            // one open order instead of adding new ones.
            var findOrder = await _context.UserOrders.FirstOrDefaultAsync(c =>
                c.UserId == user.Id && c.IsFinally == false && c.RelatedId == AdId && c.OrderType==OrderType.Ad);

            if (findOrder == null)
            {
                findOrder = new UserOrder
                {
                    IsFinally = false,
                    OrderType = OrderType.Ad,
                    Price = _context.Units.First().AdPrice,
                    UserId = Utils.GetUserId(User),
                    RelatedId = AdId,
                };
                _context.UserOrders.Add(findOrder);
                await _context.SaveChangesAsync();
            }



            // The gateway request and the response both use a fixed amount of 15000, independent
            // of the order's stored Price.
            var getPaymentToken = await _paymentGatewayService.GetPaymentToken(new PaymentRequest
            {
                CallBackUrl = "http://car.melsavan.com/",
                OrderId = findOrder.Id,
                Price = 15000,
                PhoneNumber = user.PhoneNumber
            });

            return Ok(new ResultDto<CarRequestResponse>
            {
                Message = Constant.SuccessResult,
                Data = new CarRequestResponse
                {
                    Price = 15000,
                    GetWayUrl = "https://nextpay.org/nx/gateway/payment/" + getPaymentToken.trans_id
                },
                IsSuccess = true
            });
        }

        /// <summary>
        /// Decides which branch PostAd takes; it returns true on every call, so PostAd creates ads
        /// without an order.
        /// </summary>
        private bool CheckUserHaveFreeAd()
        {
            var lastAd = _context.Ads.Where(c => c.UserAppId == Utils.GetUserId(User))
                .OrderBy(c => c.CreatedDate).LastOrDefault();



            return true;
        }

        /// <summary>
        /// Deletes an owned ad with all its image rows and files; an ad not found for this user
        /// gives 200 with IsSuccess false.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteAd([FromQuery] int id)
        {
            var ad = await _context.Ads.FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == Utils.GetUserId(User));

            if (ad == null)
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult
                });
            }


            var adImage = _context.AdImages.Where(c => c.AdId == ad.Id)
                .ToList();
           
            // Files are deleted from storage before the row removals are persisted by the single
            // SaveChangesAsync below.
            _saveFileService.DeleteFile(adImage.Select(c=>c.ImageName).ToList(),"Ads");
            _context.AdImages.RemoveRange(adImage);
            _context.Ads.Remove(ad);



            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                IsSuccess = true,
                Message = Constant.SuccessResult
            });


        }

        /// <summary>
        /// Deletes one image after checking ownership through the parent ad's UserAppId; a missing
        /// image and an image on another user's ad give the same not-found result.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteAdImage([FromQuery]int id)
        {
            var image = await _context.AdImages.FindAsync(id);

            if (image == null || !await _context.Ads.AnyAsync(c => c.Id == image.AdId && c.UserAppId == Utils.GetUserId(User)))
            {
                return Ok(new ResultDto()
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult
                });
            }

            _saveFileService.DeleteFile(image.ImageName, "Ads");
            _context.AdImages.Remove(image);

            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                IsSuccess = true,
                Message = Constant.SuccessResult
            });
        }

        /// <summary>
        /// AllowAnonymous overrides the controller's Bearer requirement, so categories can be read
        /// without signing in; all AdCategory rows are returned unfiltered.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public IActionResult GetAdCategories()
        {
            var categories = _context.AdCategories.ToList();
            return Ok(categories);
        }

        

        /// <summary>
        /// Checks existence across all users; callers check ownership separately.
        /// </summary>
        private bool AdExists(int id)
        {
            return _context.Ads.Any(e => e.Id == id);
        }

        /// <summary>
        /// Starts payment for the instant promotion of an owned ad and returns an object whose url
        /// field points at the gateway page for this transaction.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> InstantAds([FromQuery] int id, [FromServices] Microsoft.Extensions.Hosting.IHostEnvironment _env)
        {
            var ads = await _context.Ads.FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == Utils.GetUserId(User));
            var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));

            if (ads == null)
            {
                return Ok(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }

            // An open Instant order for this ad and user is reused, keeping its stored Price, so
            // repeated calls don't pile up orders.
            var order = await GetExistOrder(ads.Id, OrderType.Instant);

            if (order == null)
            {

                // A new order takes InstantPrice from the first Units row.
                order = new UserOrder
                {
                    OrderType = OrderType.Instant,
                    RelatedId = ads.Id,
                    Price = _context.Units.FirstOrDefault().InstantPrice,
                    UserId = Utils.GetUserId(User),

                };

                _context.UserOrders.Add(order);
                await _context.SaveChangesAsync();
            }
            // user.UserName is sent as the phone number, and the callback targets the
            // verifyInstant route below.
            var getPaymentToken = await _paymentGatewayService.GetPaymentToken(new PaymentRequest
            {
                CallBackUrl = "https://galrerix.com/verifyInstant",
                OrderId = order.Id,
                PhoneNumber = user.UserName,
                Price = order.Price
            });


            return Ok(new
            {
                url = "https://nextpay.org/nx/gateway/payment/" + getPaymentToken.trans_id
            });
        }

        /// <summary>
        /// Absolute, anonymous route that the gateway calls with trans_id, order_id, np_status and
        /// amount as query values.
        /// </summary>
        [HttpGet("/verifyInstant")]
        [AllowAnonymous]
        public async Task<IActionResult> VerifyInstant(string trans_id, int order_id, string np_status, int amount)
        {
            // A missing trans_id or np_status gives 400 without touching the database; the value
            // of np_status is not inspected, the verification call decides the outcome.
            if (!string.IsNullOrEmpty(trans_id) && !string.IsNullOrEmpty(np_status))
            {
                // Only unfinalised orders match, so a repeat callback for an order that is already
                // verified gets 404 and cannot renew the promotion.
                var order = await _context.UserOrders.FirstOrDefaultAsync(c => c.Id == order_id && c.IsFinally == false);


                if (order == null)
                {
                    return NotFound();
                }

                var ad = await _context.Ads.FirstOrDefaultAsync(c => c.Id == order.RelatedId);

                if (ad == null)
                {
                    return NotFound();
                }



                // Verification uses the order's stored Price, not the amount query value.
                var verify = await _paymentGatewayService.VerifyPayment(new PaymentVerifyRequest
                {
                    Amount = order.Price,
                    Trans_id = trans_id
                });

                // On success the order is finalised and the ad is marked instant until 24 hours
                // after the server's local time, e.g. a payment verified at 10:00 expires at 10:00
                // the next day; both changes go in one save.
                if (verify.code == 0)
                {
                    order.IsFinally = true;


                    ad.InstantExpireTime = DateTime.Now.AddHours(24);
                    ad.IsInstant = true;
                    _context.Ads.Update(ad);
                    _context.Update(order);
                    await _context.SaveChangesAsync();

                    return RedirectToAction("PaymentStatus", "Home", new PaymentStatus
                    {
                        Status = true,
                        Url = "/"
                    });

                }

                // Any other code leaves the order open, so a later InstantAds call reuses it for a
                // new payment attempt.
                return RedirectToAction("PaymentStatus", "Home", new PaymentStatus
                {
                    Status = false,
                    Url = "/"
                });
            }

            return BadRequest();

        }

        /// <summary>
        /// Same flow as InstantAds for the ladder promotion, using OrderType.Ladder, the first
        /// Units row's LadderPrice and the verifyledder callback.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> LadderAdsAsync([FromQuery] int id, [FromServices] Microsoft.Extensions.Hosting.IHostEnvironment _env)
        {
            var ads = await _context.Ads.FirstOrDefaultAsync(c => c.Id == id && c.UserAppId == Utils.GetUserId(User));
            var user = await _userManager.FindByIdAsync(Utils.GetUserId(User));

            if (ads == null)
            {
                return Ok(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }

            var order = await GetExistOrder(ads.Id, OrderType.Ladder);

            if (order == null)
            {

                order = new UserOrder
                {
                    OrderType = OrderType.Ladder,
                    RelatedId = ads.Id,
                    Price = _context.Units.FirstOrDefault().LadderPrice,
                    UserId = Utils.GetUserId(User),

                };

                _context.UserOrders.Add(order);
                await _context.SaveChangesAsync();
            }
            var getPaymentToken = await _paymentGatewayService.GetPaymentToken(new PaymentRequest
            {
                CallBackUrl = "https://galrerix.com/verifyledder",
                OrderId = order.Id,
                PhoneNumber = user.UserName,
                Price = order.Price
            });


            return Ok(new
            {
                url = "https://nextpay.org/nx/gateway/payment/" + getPaymentToken.trans_id
            });
        }

        /// <summary>
        /// Callback for ladder payments; it checks the query values, order and ad the same way as
        /// VerifyInstant.
        /// </summary>
        [HttpGet("/verifyledder")]
        [AllowAnonymous]
        public async Task<IActionResult> VerifyLadder(string trans_id, int order_id, string np_status, int amount)
        {
            if (!string.IsNullOrEmpty(trans_id) && !string.IsNullOrEmpty(np_status))
            {
                var order = await _context.UserOrders.FirstOrDefaultAsync(c => c.Id == order_id && c.IsFinally == false);


                if (order == null)
                {
                    return NotFound();
                }

                var ad = await _context.Ads.FirstOrDefaultAsync(c => c.Id == order.RelatedId);

                if (ad == null)
                {
                    return NotFound();
                }



                // As in VerifyInstant, the amount checked is the order's stored Price.
                var verify = await _paymentGatewayService.VerifyPayment(new PaymentVerifyRequest
                {
                    Amount = order.Price,
                    Trans_id = trans_id
                });

                if (verify.code == 0)
                {
                    order.IsFinally = true;


                    // A verified ladder payment sets LadderTime to now and LadderExpireTime to six
                    // hours later, e.g. 14:30 gives 20:30.
                    ad.LadderExpireTime = DateTime.Now.AddHours(6);
                    ad.LadderTime = DateTime.Now;
                   _context.Ads.Update(ad);
                    _context.Update(order);
                    await _context.SaveChangesAsync();

                    return RedirectToAction("PaymentStatus", "Home", new PaymentStatus
                    {
                        Status = true,
                        Url = "/"
                    });

                }

                return RedirectToAction("PaymentStatus", "Home", new PaymentStatus
                {
                    Status = false,
                    Url = "/"
                });
            }

            return BadRequest();
        }

        /// <summary>
        /// Finds the caller's unfinished order of the given type for an ad, or null; InstantAds and
        /// LadderAdsAsync use it to avoid duplicate open orders.
        /// </summary>
        private async Task<UserOrder> GetExistOrder(int adId, OrderType type)
        {
            return await _context.UserOrders.FirstOrDefaultAsync(c =>
            c.UserId == Utils.GetUserId(User) && c.IsFinally == false && c.RelatedId == adId && c.OrderType == type);
        }


        /// <summary>
        /// Removes the ad's images whose Id is absent from activeImages, e.g. stored ids 4, 5 and 6
        /// with request ids 4 and 6 remove only 5. Rows are only marked for removal and the
        /// caller's SaveChangesAsync persists them, but the files are deleted immediately.
        /// </summary>
        private void RemoveAdImages(int adId, List<EditAdImageRequest> activeImages)
        {
            var findAdImages = _context.AdImages.Where(c => c.AdId == adId).ToList();

            List<AdImage> InActiveAdImages = new();

            if (findAdImages != null)
            {
                // A null list is treated as empty, so every stored image of the ad is removed.
                if (activeImages == null)
                {
                    activeImages = new List<EditAdImageRequest>();
                }
                foreach (var adImage in findAdImages)
                {



                    if (activeImages.FirstOrDefault(c => c.Id == adImage.Id) == null)
                    {
                        InActiveAdImages.Push(adImage);
                    }
                }

                // The removals are queued for the caller's next SaveChangesAsync, while the
                // matching stored files are deleted right away by name.
                _context.AdImages.RemoveRange(InActiveAdImages);
                _saveFileService.DeleteFile(InActiveAdImages.Select(c=>c.ImageName).ToList(), "Ads");
            }
            
            
        }



        

         
    }
}
