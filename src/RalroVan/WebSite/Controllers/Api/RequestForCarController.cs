/*
 * Exposes authenticated JSON endpoints that record car buy and sell requests, reward the
 * requesting user with points, and open a paid order through the payment gateway service, plus
 * endpoints to retry payment and to confirm it on callback. Buy and sell requests follow the same
 * path: the request entity is added, a matching car supplies the base price, user points and the
 * request are saved, then SetRequestOrder saves a UserOrder and asks the gateway for a token. The
 * order's Id is the link between a gateway transaction and VerifyPaymentBuyCar, which finalizes
 * only unfinished buy or sell orders.
 */
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.CarRequests;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Units;
using RalroVan.Domain.Entities.User;
using RalroVan.Domain.ViewModels.CarRequest;
using RalroVan.Persistence.Context;
using RalroVan.WebSite.Models;
using Galrerix.Application.Services.PaymentGateway.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using System.Net;

namespace RalroVan.WebSite.Controllers.Api
{
    /// <summary>
    /// Every action requires a Bearer token unless it opts out with AllowAnonymous.
    /// </summary>
    [Route("api/[controller]/[action]")]
    [ApiExplorerSettings(IgnoreApi = false)]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class RequestForCarController : Controller
    {
        /// <summary>
        /// Request entities, cars, point settings and orders are all saved through this one
        /// context.
        /// </summary>
        private readonly DataBaseContext _context;
        private readonly UserManager<UserApp> _userManager;
        /// <summary>
        /// Issues payment tokens for new and retried orders and verifies transactions on callback.
        /// </summary>
        private readonly IPaymentGatewayService _payment;

        public RequestForCarController(DataBaseContext context, UserManager<UserApp> userManager, IPaymentGatewayService payment)
        {
            _context = context;
            _userManager = userManager;
            _payment = payment;
        }

        #region RequestForBuy
        [HttpPost]
        [AllowAnonymous]
        public async Task<IActionResult> RequestBuyCar(RequestForBuyCarViewModel request)
        {
            var result = new ResultDto<CarRequestResponse>();
            // The action allows anonymous calls, so authentication is checked here and a 401
            // carries a ResultDto body instead of the framework's bare challenge.
            if (!User.Identity.IsAuthenticated)
            {
                return Unauthorized(new ResultDto()
                {
                    IsSuccess = false,
                    Message = "لطفا ابتدا وارد حساب کاربری خود شوید"
                });
            }
            if (ModelState.IsValid)
            {
                var requestForBuy = new RequestForBuyCar()
                {
                    minPrice = request.minPrice,
                    CityId = request.CityId,
                    CreatedDate = DateTime.Now,
                    FullName = request.FullName,
                    ModelDiversityId = request.ModelDiversityId,
                    PhoneNumber = request.PhoneNumber,
                    UserId = User.GetUserId(),
                    ModelId = request.ModelId,
                    Description = request.Description
                };
                // Only tracked at this point; it is written by the SaveChangesAsync call further
                // down, which assigns the Id that the order later refers to.
                _context.RequestsForBuyCar.Add(requestForBuy);
                // The first car whose CarTypeId equals the requested ModelDiversityId provides the
                // price; with no match the method returns before SaveChangesAsync is reached.
                var car = await _context.Cars.FirstOrDefaultAsync(c => c.CarTypeId == request.ModelDiversityId);
                if (car == null)
                {
                    result.IsSuccess = false;
                    result.Message = Constant.NotFoundResult;
                    return Ok(result);
                }
                var user = await _userManager.FindByIdAsync(User.GetUserId());
                // The point reward per buy request comes from the first Units row.
                user.Point += _context.Units.First().BuyRequest;
                await _userManager.UpdateAsync(user);
                await _context.SaveChangesAsync();
                var price = CalculatePrice(car.Price);
                // The gateway response is not returned; the client receives only the confirmation
                // message below.
                await SetRequestOrder(OrderType.BuyRequest, price, requestForBuy.Id, "https://portal.example/");

                result.Message = Constant.SuccessResult;
                result.IsSuccess = true;
                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = "کاربر گرامی درخواست شما ثبت شد \n منتظر تماس کارشناسان ماشین تو باشید"
                });

            }
            else
            {
                // Reports only the first error of the first ModelState entry.
                result.Message = ModelState.First().Value.Errors.First().ErrorMessage;
                result.IsSuccess = false;
                return Ok(result);
            }
        }


        [HttpPost]
        public async Task<IActionResult> RequestSellCar(RequestForSellCarViewModel request)
        {


            if (ModelState.IsValid)
            {
                var sellRequest = new RequestForSellCar()
                {
                    CityId = request.CityId,
                    FullName = request.FullName,
                    CreatedDate = DateTime.Now,
                    OperationCount = request.OperationCount,
                    ModelDiversityId = request.ModelDiversityId,
                    UserId = User.Claims.Last().Value,
                    PhoneNumber = request.PhoneNumber,
                    SellPackageId = request.SellPackageId,
                    ModelId = request.ModelId
                };
                _context.RequestsForSellCar.Add(sellRequest);
                var car = await _context.Cars.FirstOrDefaultAsync(c => c.CarTypeId == request.ModelDiversityId);
                if (car == null)
                {
                    return Ok(new ResultDto()
                    {
                        Message = "Not found",
                        IsSuccess = false
                    });
                }
                var user = await _userManager.FindByIdAsync(User.GetUserId());
                user.Point += _context.Units.First().SellRequest;
                await _userManager.UpdateAsync(user);
                await _context.SaveChangesAsync();
                var price = CalculatePrice(car.Price);
                // Must follow SaveChangesAsync so that sellRequest.Id is already generated when it
                // becomes the order's RelatedId.
                await SetRequestOrder(OrderType.SellRequest, price, sellRequest.Id, "/");
                return Ok(new ResultDto()
                {
                    Message = Constant.SuccessResult,
                    IsSuccess = true
                });
            }
            return Ok(new ResultDto()
            {
                Message = "Error Happend",
                IsSuccess = false
            });
        }

        /// <summary>
        /// Integer division twice, so the result is price / 500 truncated; for example 1,234,567
        /// becomes 12,345 and then 2,469.
        /// </summary>
        private long CalculatePrice(long price)
        {
            var priceToman = price / 100;
            return priceToman / 5;
        }

        /// <summary>
        /// Saves an unfinished UserOrder owned by the current user and then requests a gateway
        /// token for it. The order is saved first because the gateway needs order.Id.
        /// </summary>
        private async Task<PaymentGatewayResponse> SetRequestOrder(OrderType type, long price, int relatedId, string callBackUrl)
        {
            var order = new UserOrder()
            {
                CreatedDate = DateTime.Now,
                IsFinally = false,
                OrderType = type,
                Price = price,
                UserId = User.GetUserId(),
                RelatedId = relatedId
            };
            await _context.UserOrders.AddAsync(order);
            // Generates order.Id before the payment request is built.
            await _context.SaveChangesAsync();
            return await _payment.GetPaymentToken(new PaymentRequest()
            {
                Price = price,
                OrderId = order.Id,
                CallBackUrl = callBackUrl
            });
        }
        #endregion

        #region PayCarOrder


        [HttpPost]
        public async Task<IActionResult> RepaymentCarOrder(int orderId)
        {
            // Filters by the current user's id, so an order belonging to another user returns
            // NotFound.
            var order = _context.UserOrders.FirstOrDefault(c => c.Id == orderId && c.UserId == User.GetUserId());
            var user = await GetCurrentUser();
            if (order == null)
                return NotFound();
            // A new token is requested for the same order and its stored price, so an unpaid order
            // can be paid again without creating another order.
            var result = await _payment.GetPaymentToken(new PaymentRequest()
            {
                CallBackUrl = "https://store.example/verifyPaymentBuyCar",
                OrderId = orderId,
                Price = order.Price,
                PhoneNumber = user.UserName
            });
            return Ok(new ResultDto<string>()
            {
                IsSuccess = true,
                Message = Constant.SuccessResult,
                Data = "https://nextpay.org/nx/gateway/payment/" + result.trans_id
            });
        }

        /// <summary>
        /// The leading slash makes this an absolute route outside the api/[controller]/[action]
        /// pattern. It is anonymous because the gateway redirects the payer here without a Bearer
        /// token.
        /// </summary>
        [HttpGet("/verifyPaymentBuyCar")]
        [AllowAnonymous]
        public async Task<IActionResult> VerifyPaymentBuyCar(string trans_id, [FromQuery(Name = "order_id")] int orderId, Int64 amount)
        {
            // Only buy or sell orders that are not yet final match, so a repeated callback for a
            // paid order returns the not-found result and leaves the order unchanged.
            var order = _context.UserOrders.FirstOrDefault(c => c.Id == orderId && (c.OrderType == OrderType.BuyRequest || c.OrderType == OrderType.SellRequest) && !c.IsFinally);
            if (order == null)
                return Ok(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            // The amount sent for verification is the price stored on the order, not a value from
            // the query string.
            var verifyResult = await _payment.VerifyPayment(new PaymentVerifyRequest()
            {
                Amount = order.Price,
                Trans_id = trans_id
            });
            // A code of 0 is the only result treated as a successful payment; anything else leaves
            // the order unfinished and open to RepaymentCarOrder.
            if (verifyResult.code == 0)
            {
                order.IsFinally = true;
                order.TransId = trans_id;
                await _context.SaveChangesAsync();
                return Ok(new ResultDto { IsSuccess = true, Message = Constant.SuccessResult });
            }
            return Ok(new ResultDto
            {
                Message = Constant.NotFoundResult,
                IsSuccess = false
            });
        }

        private async Task<UserApp> GetCurrentUser()
        {

            // Looks the user up by user name, using the value of the first claim in the principal.
            return await _userManager.FindByNameAsync(User.Claims.First().Value);

        }
        #endregion
    }
}
