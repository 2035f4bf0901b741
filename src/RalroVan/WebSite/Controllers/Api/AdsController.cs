/*
 * Serves read-only ad data as JSON to anonymous callers, always querying only ads whose status is
 * Accepted through the injected DataBaseContext. Carousel-style endpoints project ads into
 * AdCarouselItemViewModel and build image URLs from the current request's scheme and host plus the
 * Media/Ads path. GetAds is the search endpoint: it composes optional filters and a sort order on
 * one query, then pages the result in memory and reports a page count. Other actions return single
 * ads, recent ads, per-body-type counts and the first price unit.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using RalroVan.Common;
using RalroVan.Domain.Dtoes;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.ViewModels.Ad;
using RalroVan.Persistence.Context;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Net.Http.Headers;
using Newtonsoft.Json;
using IResult = Microsoft.AspNetCore.Http.IResult;

namespace RalroVan.WebSite.Controllers.Api
{
	/// <summary>
	/// Routes resolve to api/Ads/{action}, so each public action is reached by its own method name
	/// and anonymous access is allowed for all of them.
	/// </summary>
	[AllowAnonymous]
	[ApiExplorerSettings(IgnoreApi = false)]
	[Route("api/[controller]/[action]")]
	[ApiController]
	public class AdsController : ControllerBase
	{
		private readonly DataBaseContext _context;

		public AdsController(DataBaseContext context)
		{
			_context = context;
		}

		[HttpGet]
		public async Task<IActionResult> GetInstantAds()
		{
			// The query runs when ToList is called: it takes the ten newest accepted instant ads,
			// falls back to default.png when no image is marked as default, and reads the city and
			// category names inside the projection.
			var instantAds = _context.Ads.Where(c => c.AdStatus == AdStatus.Accepted &&  c.IsInstant)
				.Include(c => c.Images)
                .OrderByDescending(c => c.CreatedDate)
                .Take(10).Select(c =>new AdCarouselItemViewModel()
				{
					Price = c.Price,
					DocType = c.DocType,
					City = c.City.Name,
					Id = c.Id,
					Operation = c.Operation,
					Title = c.Title,
					Image = $"{Request.Scheme}://{Request.Host}/Media/Ads/" + (c.Images.FirstOrDefault(al=>al.IsDefaultImage).ImageName ?? "default.png"),
					DefType = c.DefType.ToString(),
					CategoryName = c.AdCategory.Name,
					IsInstant = c.IsInstant
				
				}).ToList();


			return Ok(instantAds);
		}


		[HttpGet]
		public async Task<IActionResult> GetLadderAds()
		{
			// Ladder ads are those with any LadderTime set; the ten most recently created are
			// returned as entities without Include, so navigation properties are not loaded here.
			var ladderAds = _context.Ads.Where(c => c.AdStatus == AdStatus.Accepted && c.LadderTime != null).OrderByDescending(c=>c.CreatedDate).Take(10).ToList();
			return Ok(ladderAds);
		}



		[HttpGet]
		public async Task<IActionResult> GetAds([FromQuery] AdApiQueryParam request)
		{
			// Each optional filter below is appended to this one IQueryable, so all the supplied
			// criteria combine with AND.
			var ads = _context.Ads.Include(c => c.City)
				.Include(c => c.ModelDiversity)
				.Include(c => c.Model)
				.Include(c => c.Images)
				.Include(c => c.AdCategory)
				.Include(c => c.YearOfConstruction)
				.Where(c => c.AdStatus == AdStatus.Accepted).AsQueryable();

			//search

			if (!string.IsNullOrEmpty(request.Query))
			{
				ads = ads.Where(c => c.Title.Contains(request.Query));

			}
			//city
			if (request.CityId != null)
			{
				// Comma-separated ids are matched as text, so "3,7" keeps ads whose CityId renders
				// as "3" or "7"; the same scheme is used for model types, models and colors.
				var cities = request.CityId.Split(",");
				ads = ads.Where(c => cities.Contains(c.CityId.ToString()));
			}
			//type
			if (!string.IsNullOrEmpty(request.ModelTypes))
			{
				var types = request.ModelTypes.Split(",");
				ads = ads.Where(c => types.Contains(c.ModelDiversityId.ToString()));
			}
			//models
			if (!string.IsNullOrEmpty(request.Models))
			{
				var types = request.Models.Split(",");
				ads = ads.Where(c => types.Contains(c.ModelId.ToString()));
			}
			// def type
			if (request.DefType != Domain.Entities.Cars.DefType.NoMatter)
			{
				ads = ads.Where(c => c.DefType == request.DefType);
			}

			//price
			if (request.MaxPrice != null)
			{
				// The price range filter applies only when both MinPrice and MaxPrice are given,
				// and both bounds are inclusive; a single bound on its own changes nothing, and
				// the same holds for operation and year.
				if (request.MinPrice != null)
				{
					ads = ads.Where(c => c.Price >= request.MinPrice && c.Price <= request.MaxPrice);
				}

			}

			//operation
			if (request.MaxOperation != null)
			{
				if (request.MinOperation != null)
				{
					ads = ads.Where(c => c.Operation >= request.MinOperation && c.Operation <= request.MaxOperation);
				}

			}

			//year of model
			if (request.MaxYear != null)
			{
				if (request.MinYear != null)
				{
					ads = ads.Where(c => c.YearOfConstruction.CarYear >= request.MinYear && c.YearOfConstruction.CarYear <= request.MaxYear);
				}

			}

			//body Type
			if (!string.IsNullOrEmpty(request.BodyType))
			{
				// BodyType arrives as an enum member name; a name that is not a BodyType member
				// makes Enum.Parse throw.
				ads = ads.Where(c => c.BodyType == Enum.Parse<BodyType>(request.BodyType));
			}

			//ad category Id
			if (request.CategoryId != 0)
			{
				// A CategoryId of 0 means no category filter.
				ads = ads.Where(c => c.AdCategoryId == request.CategoryId);
			}


			if (!string.IsNullOrEmpty(request.Colors))
			{
				var colors = request.Colors.Split(",");
				ads = ads.Where(c =>  colors.Contains(c.Color));
			}
			// A Sort value that matches none of these cases leaves the query without any ordering.
			switch (request.Sort)
			{
				case SortType.Newest:
					{
						ads = ads.OrderByDescending(c => c.LadderTime).ThenByDescending(c => c.CreatedDate);
						break;

					}
				case SortType.Oldest:
					{
						ads = ads.OrderBy(c => c.CreatedDate).ThenByDescending(c => c.LadderTime);
						break;

					}
				case SortType.PriceHighToLow:
					{
						ads = ads.OrderByDescending(c => c.Price).ThenByDescending(c=>c.LadderTime);
						break;

					}
				case SortType.PriceLowToHigh:
					{
						ads = ads.OrderBy(c => c.Price).ThenByDescending(c=>c.LadderTime);
						break;

					}
                                case SortType.Instant:
                                    {
                                        // Instant sorting also narrows the results to instant ads,
                                        // unlike the other cases, which only reorder.
                                        ads = ads.Where(c => c.IsInstant).OrderByDescending(c => c.LadderTime).ThenByDescending(c => c.CreatedDate);
                                        break;

                                    }

                        	}			




			var pagedAds = new PaginationListDto<AdCarouselItemViewModel>();

			pagedAds.CurrentPage = request.Page;

			var rowsCount = 0;
			// AsEnumerable moves paging and projection into memory; ToPaged takes page
			// request.Page at 16 rows per page and returns the total row count through rowsCount.
			// DocType becomes one fixed label for DocStatus.Free and another for every other
			// status.
			pagedAds.Data = ads.AsEnumerable().ToPaged(request.Page, 16, out rowsCount).Select(c => new AdCarouselItemViewModel()
			{
				Price = c.Price,
				DocType = c.DocStatus == DocStatus.Free ? "آزاد" : "در رهن",
				City = c.City.Name,
				Id = c.Id,
				Operation = c.Operation,
				Title = c.Title,
				Image = $"{Request.Scheme}://{Request.Host}/Media/Ads/" + (c.Images.FirstOrDefault(al => al.IsDefaultImage)?.ImageName ?? "default.png"),
				DefType = c.DefType.ToString(),
				CategoryName = c.AdCategory.Name,
				IsInstant = c.IsInstant
			}).ToList();
			// RowsCount actually carries the number of pages, not rows; for example, 33 matching
			// rows give 3 pages.
			pagedAds.RowsCount = (int)GetPageCount(rowsCount, 16);

			return Ok(pagedAds);
		}

		/// <summary>
		/// Divides in decimal so the remainder is kept, then rounds up: 33 / 16 = 2.0625, which
		/// becomes 3, and 0 rows give 0 pages.
		/// </summary>
		private decimal GetPageCount(decimal rowsCount, decimal pageSize)
		{
			return decimal.Ceiling(rowsCount / pageSize);
		}

		[HttpGet]
		public async Task<IActionResult> GetSimilarAds(int modelId, int currentId)
		{
			// Returns up to four of the newest accepted ads for the same model while excluding the
			// ad being viewed; the earlier Take(10) only caps the rows before the final Take(4).
			var ads = await _context.Ads.Where(c => c.AdStatus == AdStatus.Accepted &&c.ModelId == modelId && c.Id != currentId)
				.OrderByDescending(c => c.CreatedDate).Include(c => c.Images).OrderByDescending(c => c.CreatedDate).Take(10).Select(c =>
					new AdCarouselItemViewModel()
					{
						Price = c.Price,
						DocType = c.DocType,
						City = c.City.Name,
						Id = c.Id,
						Operation = c.Operation,
						Title = c.Title,
						Image = $"{Request.Scheme}://{Request.Host}/Media/Ads/" + (c.Images.FirstOrDefault(al => al.IsDefaultImage).ImageName ?? "default.png"),
						DefType = c.DefType.ToString(),
						CategoryName = c.AdCategory.Name,
						IsInstant = c.IsInstant
					}).Take(4).ToListAsync();


			return Ok(ads);
		}


		[HttpGet]
		public async Task<ActionResult> GetAd(int id)
		{
			// AsNoTracking detaches the loaded graph, so the changes made to UserApp below affect
			// only the response and are never saved.
			var ad = await  _context.Ads.AsNoTracking().Include(c => c.Images)
				.Include(c => c.City)
				.Include(c => c.UserApp)
				.Include(c => c.Model)
				.ThenInclude(c => c.Manufacturer)
				.Include(c => c.ModelDiversity)
				.ThenInclude(c => c.CarYear)
				.FirstOrDefaultAsync(c => c.Id == id);


			if (ad == null)
			{
				return NotFound();
			}

			// Clears the owner's password hash and stamps before serializing, so they are not sent
			// back in the JSON.
			if (ad.UserApp != null)
			{
				ad.UserApp.PasswordHash = null;
				ad.UserApp.SecurityStamp = null;
				ad.UserApp.ConcurrencyStamp = null;
			}

			return Ok(ad);
		}

		[HttpGet]
		public async Task<ActionResult> GetLastAd()
        {
            // Unlike the carousel projections, the image URL here has no default.png fallback, and
            // ModelName joins the model diversity's type name with the display name of the body
            // type.
            var ads = await _context.Ads.Where(c => c.AdStatus == AdStatus.Accepted).OrderByDescending(c => c.CreatedDate).Include(c => c.Images.Where(al => al.IsDefaultImage)).Take(4).Select(c => new AdApiViewModel
            {
                AdType = c.AdType,	
                Price = c.Price,
                DocStatus = c.DocStatus,
                Image = Request.Scheme + "://" + Request.Host + "/Media/Ads/" + c.Images.FirstOrDefault(al => al.IsDefaultImage).ImageName,
				City = c.City.Name,
				ModelName = c.ModelDiversity.CarTypeName + " " + c.BodyType.GetDisplayName(),
                IsInstant = c.IsInstant

            }).ToListAsync();
            if (ads == null)
            {
                return NotFound();
            }

            return Ok(ads);
		}

		[HttpGet]
		public IActionResult GetAdsByBodyTypeCount()
		{
			
			// Each property runs its own count query over accepted ads, so this builds one summary
			// from six database round trips.
			var data = new BodyTypeCount()
			{
				Convertible = _context.Ads.Count(c=> c.BodyType == BodyType.convertible && c.AdStatus == AdStatus.Accepted) ,
                Coupe = _context.Ads.Count(c => c.BodyType == BodyType.coupe && c.AdStatus == AdStatus.Accepted),
                Hatchback = _context.Ads.Count(c => c.BodyType == BodyType.hatchback && c.AdStatus == AdStatus.Accepted),
                Pickup = _context.Ads.Count(c => c.BodyType == BodyType.pickup && c.AdStatus == AdStatus.Accepted),
                Sedan = _context.Ads.Count(c => c.BodyType == BodyType.sedan && c.AdStatus == AdStatus.Accepted),
                Suv = _context.Ads.Count(c => c.BodyType == BodyType.suv && c.AdStatus == AdStatus.Accepted),

            };

			return Ok(data);
		}



		[HttpGet]
		public IActionResult GetPriceUnit()
		{
			// Returns the first Units row with no ordering, or null when the table is empty.
			return Ok(_context.Units.FirstOrDefault());
		}
		 ///<summary>
	/// Get Image Src
	///</summary>
	private string GetFeatureImageSrc(int id)
	{
		// Uses the ad's image flagged as default; when there is none, the URL points to
		// default.png under the same media path.
		var image = this._context.AdImages.FirstOrDefault(c => c.AdId == id && c.IsDefaultImage);

		if (image != null)
		{
			return Request.Scheme + "://" + Request.Host + "/Media/Ads/" + image.ImageName;
		}

		return Request.Scheme + "://" + Request.Host + "/Media/Ads/" + "default.png";

	}
	}
}
