/*
 * Exposes an HTTP API for unused-car listings and the watermarked images attached to them. Cars
 * live in the UnusedCars set. Their images sit in the shared Images set and are tied to a car only
 * by RelatedId plus the RelatedType string "UnUsedCar", so every query, insert and delete repeats
 * that pair. Create and Edit save the car before adding images: each new file goes through the
 * save-file service with a watermark, and the returned path is stored. Edit and Delete drop stale
 * image rows and their stored files, while the anonymous actions return view models with
 * Shamsi-formatted dates.
 */
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Common.Services.SaveFile;
using RalroVan.Domain.Entities.Media;
using Galrerix.Domain.Entities.UnUsedCars;
using RalroVan.Domain.ViewModels.Ad;
using Galrerix.Domain.ViewModels.UnUsedCar;
using Jint.Parser;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Galrerix.WebSite.Controllers.Api
{
    /// <summary>
    /// The whole controller needs the admin role on a Bearer token; only the actions marked
    /// AllowAnonymous are public.
    /// </summary>
    [Route("api/[controller]/[action]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer", Roles = "admin")]
    [ApiExplorerSettings(IgnoreApi = false)]
    public class UnUsedCarController : Controller
    {
        /// <summary>
        /// Database context shared by every action; changes queued on it are written only by the
        /// SaveChangesAsync calls inside each action.
        /// </summary>
        private readonly IDataBaseContext _context;
        /// <summary>
        /// Stores uploaded image files, adding a watermark, and deletes stored files by path within
        /// a folder; this controller always uses the "UnUsedCar" folder.
        /// </summary>
        private readonly ISaveFileService _saveFileService;

        public UnUsedCarController(IDataBaseContext context, ISaveFileService saveFileService)
        {
            _context = context;
            _saveFileService = saveFileService;
        }

        [HttpGet]
        public IActionResult Index()
        {
            // Builds one view model per car, each with its images loaded by a nested query on
            // RelatedId and RelatedType, and converts CreatedTime to a Shamsi string. It returns
            // the same projection as GetUnUsedCarList, but only to callers with the admin role.
            var unUsedCarsList = _context.UnusedCars.Select(c => new UnUsedCarViewModel()
            {
                Id = c.Id,
                Name = c.Name,
                CreatedTime = ShamsiDate.ToShamsi(c.CreatedTime),
                Description = c.Description,
                FinalPrice = c.FinalPrice,
                Images = _context.Images
                .Where(d => d.RelatedId == c.Id && d.RelatedType == "UnUsedCar").ToList(),
                IsAvailable = c.IsAvailable,
                PhoneNumberToCall = c.PhoneNumberToCall,
                PrePayment = c.PrePayment,
                PriceType = c.PriceType
            }).ToList();

            return Ok(unUsedCarsList);
        }

        /// <summary>
        /// Creates a car from form data, then uploads and links any images sent with it. Returns
        /// 400 with no body when model validation fails.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Create([FromForm] CreateUnUsedCarRequest request)
        {
            if (ModelState.IsValid)
            {
                // PriceType is derived from the price rather than sent by the client: a FinalPrice
                // of 0 gives ConsultationPrice, and a FinalPrice of 1500 gives SetPrice.
                UnUsedCar unUsedCar = new UnUsedCar()
                {
                    Name = request.Name,
                    FinalPrice = request.FinalPrice,
                    CreatedTime = DateTime.Now,
                    Description = request.Description,
                    IsAvailable = request.IsAvailable,
                    PrePayment = request.PrePayment,
                    PhoneNumberToCall = request.PhoneNumberToCall,
                    PriceType = request.FinalPrice == 0 ? UnUsedCarPriceType.ConsultationPrice : UnUsedCarPriceType.SetPrice
                };
                _context.UnusedCars.Add(unUsedCar);
                // This first save assigns the car its Id, which the image rows below need as
                // RelatedId.
                await _context.SaveChangesAsync();
                if (request.Images != null)
                {
                    foreach (var item in request.Images)
                    {
                        // Each upload is awaited one after another; the stored value is the path
                        // returned by the save-file service, and the car name becomes the image
                        // Alt text.
                        _context.Images.Add(new Image()
                        {
                            IsFeatureImage = item.IsDefaultImage,
                            ImageSrc = await _saveFileService.UploadFileWithWaterMark(new SaveFileServiceRequestWithWaterMark()
                            {
                                File = item.ImageName,
                                FolderName = "UnUsedCar",
                                WaterMark = "galrerix.com",
                            }),
                            Alt = request.Name,
                            RelatedId = unUsedCar.Id,
                            RelatedType = "UnUsedCar"
                        });
                    }
                }
                // Writes all queued image rows in one save; when Images is null this save has
                // nothing to write.
                await _context.SaveChangesAsync();
                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = RalroVan.Common.Constant.SuccessResult
                });
            }
            else
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Replaces every editable field of an existing car, then reconciles its images in three
        /// steps: update the kept images, remove the images left out, and add the newly uploaded
        /// ones.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Edit([FromForm] EditUnUsedCarRequest request)
        {
            if (ModelState.IsValid)
            {
                // FindAsync looks up the car by primary key; a missing car is reported with 200
                // and IsSuccess false, not with a 404.
                var unUsedCar = await _context.UnusedCars.FindAsync(request.Id);
                if(unUsedCar == null)
                {
                    return Ok(new ResultDto
                    {
                        Message = RalroVan.Common.Constant.NotFoundResult,
                        IsSuccess = false
                    });
                }
                unUsedCar.Name = request.Name;
                unUsedCar.FinalPrice = request.FinalPrice;
                // CreatedTime is reset to the current time on every edit, so an edited car counts
                // as newest in GetLastUnUsedCarList.
                unUsedCar.CreatedTime = DateTime.Now;
                unUsedCar.Description = request.Description;
                unUsedCar.IsAvailable = request.IsAvailable;
                unUsedCar.PrePayment = request.PrePayment;
                unUsedCar.PhoneNumberToCall = request.PhoneNumberToCall;
                // Applies the same rule as Create: a price of 0 switches the car to
                // ConsultationPrice, and any other price switches it to SetPrice.
                unUsedCar.PriceType = request.FinalPrice == 0 ? UnUsedCarPriceType.ConsultationPrice : UnUsedCarPriceType.SetPrice;

                _context.UnusedCars.Update(unUsedCar);

                await _context.SaveChangesAsync();
                // Images lists the existing images the client wants to keep; each match found by
                // Id gets its feature flag and the car's current name as Alt.
                if (request.Images is not null)
                {
                    foreach (var item in request.Images)
                    {
                        var image = await _context.Images.FirstOrDefaultAsync(c => c.Id == item.Id);
                        if (image != null)
                        {
                            image.IsFeatureImage = item.IsDefaultImage;
                            image.Alt = unUsedCar.Name;
                            _context.Images.Update(image);
                        }
                    }
                    // Deletes every stored image of this car whose Id is not in the kept list. For
                    // example, with stored images 5, 6 and 7 and a kept list of 5 and 7, image 6
                    // is removed.
                    RemoveAdImages(unUsedCar.Id, request.Images);
                }
                else
                {
                    // With no kept list, RemoveAdImages treats the list as empty, so all of the
                    // car's existing images are removed.
                    RemoveAdImages(unUsedCar.Id, request.Images);
                }
                // NewImages holds fresh uploads; they are added after the removal step, so they
                // are never matched against the kept list.
                if (request.NewImages is not null)
                {
                    foreach (var item in request.NewImages)
                    {
                        _context.Images.Add(new Image()
                        {
                            IsFeatureImage = item.IsDefaultImage,
                            ImageSrc = await _saveFileService.UploadFileWithWaterMark(new SaveFileServiceRequestWithWaterMark()
                            {
                                File = item.ImageName,
                                FolderName = "UnUsedCar",
                                WaterMark = "galrerix.com",
                            }),
                            Alt = unUsedCar.Name,
                            RelatedId = unUsedCar.Id,
                            RelatedType = "UnUsedCar"
                        });
                    }
                }
                // One save commits the image updates, the removals and the new images together.
                await _context.SaveChangesAsync();
                return Ok(new ResultDto
                {
                    Message = RalroVan.Common.Constant.SuccessResult,
                    IsSuccess = true
                });
            }
            else
            {
                return BadRequest();
            }
        }

        /// <summary>
        /// Deletes a car together with all of its image rows and stored files; an unknown id
        /// returns 200 with IsSuccess false.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Delete([FromQuery]int unUsedCarId)
        {
            var unUsedCar = await _context.UnusedCars.FindAsync(unUsedCarId);

            if (unUsedCar == null)
            {
                return Ok(new ResultDto
                {
                    Message = RalroVan.Common.Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
            // Loads the images first so their stored paths are known before the rows are removed.
            var images = _context.Images.Where(c => c.RelatedId == unUsedCarId && c.RelatedType == "UnUsedCar").ToList();

            // Stored files are deleted right away, before SaveChangesAsync commits the row
            // removals below.
            _saveFileService.DeleteFile(images.Select(c => c.ImageSrc).ToList(), "UnUsedCar");

            _context.Images.RemoveRange(images);
            _context.UnusedCars.Remove(unUsedCar);

            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                Message = RalroVan.Common.Constant.SuccessResult,
                IsSuccess = true
            });
        }

        /// <summary>
        /// Sets a new FinalPrice for an existing car, binding the request by the ApiController
        /// defaults.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ChangePrice(ChangePriceUnUsedCar request)
        {
            var unUsedCar = await _context.UnusedCars.FindAsync(request.Id);
            if (unUsedCar == null)
            {
                return Ok( new ResultDto
                {
                    Message = RalroVan.Common.Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
            // Only FinalPrice is written here; PriceType keeps its current value and is switched
            // separately by ChangePriceType.
            unUsedCar.FinalPrice = request.Price;

            _context.UnusedCars.Update(unUsedCar);
            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                IsSuccess = true,
                Message = RalroVan.Common.Constant.SuccessResult
            });
        }
        /// <summary>
        /// Flips a car between ConsultationPrice and SetPrice without touching FinalPrice.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ChangePriceType([FromQuery]int unUsedCarId)
        {
            var unUsedCar = await _context.UnusedCars.FindAsync(unUsedCarId);
            if (unUsedCar == null)
            {
                return Ok(new ResultDto
                {
                    Message = RalroVan.Common.Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
            // Any type other than ConsultationPrice becomes ConsultationPrice, and
            // ConsultationPrice becomes SetPrice.
            unUsedCar.PriceType = (unUsedCar.PriceType == UnUsedCarPriceType.ConsultationPrice ? UnUsedCarPriceType.SetPrice : UnUsedCarPriceType.ConsultationPrice);

            _context.UnusedCars.Update(unUsedCar);
            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                Message = RalroVan.Common.Constant.SuccessResult,
                IsSuccess = true
            });
        }
        /// <summary>
        /// Toggles the availability flag, so calling it twice restores the original value.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> ChangeIsAvailable([FromQuery]int unUsedCarId)
        {
            var unUsedCar = await _context.UnusedCars.FindAsync(unUsedCarId);
            if (unUsedCar == null)
            {
                return Ok(new ResultDto
                {
                    Message = RalroVan.Common.Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
            unUsedCar.IsAvailable = !unUsedCar.IsAvailable;

            _context.UnusedCars.Update(unUsedCar);
            await _context.SaveChangesAsync();

            return Ok(new ResultDto
            {
                Message = RalroVan.Common.Constant.SuccessResult,
                IsSuccess = true
            });
        }

        /// <summary>
        /// Public list of all cars with their images; it has no filter on IsAvailable and no fixed
        /// order.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public IActionResult GetUnUsedCarList()
        {
            var unUsedCarsList = _context.UnusedCars.Select(c => new UnUsedCarViewModel()
            {
                Id = c.Id,
                Name = c.Name,
                CreatedTime = ShamsiDate.ToShamsi(c.CreatedTime),
                Description = c.Description,
                FinalPrice = c.FinalPrice,
                Images = _context.Images
                .Where(d => d.RelatedId == c.Id && d.RelatedType == "UnUsedCar").ToList(),
                IsAvailable = c.IsAvailable,
                PhoneNumberToCall = c.PhoneNumberToCall,
                PrePayment = c.PrePayment,
                PriceType = c.PriceType
            }).ToList();

            return Ok(unUsedCarsList);
        }

        /// <summary>
        /// Public list of the ten most recently created or edited cars.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public IActionResult GetLastUnUsedCarList()
        {
            // Ordering and Take(10) run before the projection, so only those ten cars load their
            // images.
            var unUsedCarsList = _context.UnusedCars.OrderByDescending(c => c.CreatedTime).Take(10).Select(c => new UnUsedCarViewModel()
            {
                Id = c.Id,
                Name = c.Name,
                CreatedTime = ShamsiDate.ToShamsi(c.CreatedTime),
                Description = c.Description,
                FinalPrice = c.FinalPrice,
                Images = _context.Images
                .Where(d => d.RelatedId == c.Id && d.RelatedType == "UnUsedCar").ToList(),
                IsAvailable = c.IsAvailable,
                PhoneNumberToCall = c.PhoneNumberToCall,
                PrePayment = c.PrePayment,
                PriceType = c.PriceType
            }).ToList();

            return Ok(unUsedCarsList);
        }
        /// <summary>
        /// Public detail view of one car by id.
        /// </summary>
        [HttpGet]
        [AllowAnonymous]
        public async Task<IActionResult> GetDetailUnUsedCar(int id)
        {

            // The id filter is applied to the projected view model and matches on the copied Id.
            var unUsedCar = await _context.UnusedCars.Select(c => new UnUsedCarViewModel()
            {
                Id = c.Id,
                Name = c.Name,
                CreatedTime = ShamsiDate.ToShamsi(c.CreatedTime),
                Description = c.Description,
                FinalPrice = c.FinalPrice,
                Images = _context.Images
                .Where(d => d.RelatedId == c.Id && d.RelatedType == "UnUsedCar").ToList(),
                IsAvailable = c.IsAvailable,
                PhoneNumberToCall = c.PhoneNumberToCall,
                PrePayment = c.PrePayment,
                PriceType = c.PriceType
            }).FirstOrDefaultAsync(c => c.Id == id);

            if (unUsedCar == null)
            {
                // Unlike the admin actions, a missing car here returns a 404 status carrying the
                // ResultDto.
                return NotFound(new ResultDto
                {
                    Message = RalroVan.Common.Constant.NotFoundResult,
                    IsSuccess = false
                });
            }
            return Ok(unUsedCar);
        }
        #region MyRegion

        /// <summary>
        /// Removes each image of the given car whose Id is absent from activeImages, deleting both
        /// the rows and the stored files. Row removal is only queued; the caller's SaveChangesAsync
        /// commits it.
        /// </summary>
        private void RemoveAdImages(int Id, List<EditAdImageRequest> activeImages)
        {
            var images = _context.Images.Where(c => c.RelatedId == Id && c.RelatedType == "UnUsedCar").ToList();
            var removeImages = new List<Image>();
            if (images is not null)
            {
                // A null list is replaced by an empty one, which marks every image of the car for
                // removal.
                if (activeImages == null)
                {
                    activeImages = new List<EditAdImageRequest>();
                }
                foreach (var item in images)
                {
                    // An image stays only if some entry in activeImages has the same Id; any other
                    // image is collected for removal.
                    if (activeImages.FirstOrDefault(c => c.Id == item.Id) == null)
                    {
                        removeImages.Push(item);
                    }
                }
                _context.Images.RemoveRange(removeImages);
                // Files are deleted from storage at once, while the row removals wait for the
                // caller's next save.
                _saveFileService.DeleteFile(removeImages.Select(c => c.ImageSrc).ToList(), "UnUsedCar");
            }
        }
        #endregion
    }
}
