/*
 * Serves the current user's shop cart over bearer-authenticated API calls. These calls read the
 * one open shop order and correct it against stock, add, change and remove items, attach a
 * discount code and shipping details, then send the user to a payment gateway and close the order
 * when the gateway calls back. Each cart call first finds the open order through GetActiveOrder,
 * which matches the current user, IsFinally false and the store order type. Totals are never
 * stored per item. CalculatOrdersPrice sums current product prices on each call, and SubmitCart,
 * SetOrderDiscount and CloseOrder each rewrite Price and FinalPrice from that sum. All methods
 * share one DataBaseContext, so entities loaded by a helper are the same tracked instances the
 * caller later saves.
 */
using RalroVan.Application.Services.PaymentGateway;
using RalroVan.Application.Services.SmSSender;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Persistence.Context;
using Galrerix.Domain.ViewModels.OrdersViewModel;
using Galrerix.WebSite.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace RalroVan.WebSite.Controllers.Api
{
    /// <summary>
    /// The route template gives URLs such as api/Orders/AddToCart. The Bearer requirement covers
    /// every action except VerifyProductOrder, which opts out with AllowAnonymous and sets its own
    /// absolute route.
    /// </summary>
    [Route("api/[controller]/[action]")]
    [ApiController]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class OrdersController : ControllerBase
    {
        /// <summary>
        /// One context per request, shared by the helpers below. Changes made by one step are saved
        /// by whichever SaveChanges runs next.
        /// </summary>
        private readonly DataBaseContext _context;
        private IPaymentGatewayService _payeGatewayService;
        private readonly ISmsService _smsService;

        public OrdersController(DataBaseContext context, IPaymentGatewayService payeGatewayService, ISmsService smsService)
        {
            _context = context;
            _payeGatewayService = payeGatewayService;
            _smsService = smsService;
        }


        ///////////نمایش سبد خرید فعال کاربر///////////
        [HttpGet]
        public async Task<IActionResult> GetUserActiveCart()
        {
            // The order comes back with its OrderItems loaded and tracked. The edits below change
            // that tracked instance directly.
            var activeOrder = await GetActiveOrder();

            // Each correction made while reading the cart adds a message here. The list goes back
            // as correctResults, so the client can show why the cart changed.
            List<string> listOfErrors = new(); // لیست خطاها را ایجاد می کنیم

            // Stays 0 unless the order's discount is active and passes the minimum price check.
            // This value is only reported to the client and is never saved.
            long discountAmount = 0; // مبلغ تخغیف را صفر قرار می دهیم

            if (activeOrder == null) // اگر سفارشی یافت نشد
            {
                var order = await GetActiveOrder();
                return Ok(order); // نتیجه را برمیگردانیم

            }


            // Both flags must be set. An order with HaveDiscount true but a null DiscountId skips
            // this check.
            if (activeOrder.HaveDiscount && activeOrder.DiscountId != null) // اگر کد تخفیف داشت و سفارش دارای تخفیف بود
            {
                var discount = await _context.Discounts.FirstOrDefaultAsync(c => c.Id == activeOrder.DiscountId); // دریافت تخفیف مربوط به سفارش

                // A deactivated code is removed from the order and saved at once. FinalPrice is
                // set to 0, not to the total; SubmitCart rewrites both prices before payment.
                if (!discount.IsActive) // اگر تخفیف فعال نبود
                {
                    listOfErrors.Add("متاسفانه کد تخفیف غیر قابل استفاده می باشد"); // یک خطا به لیست خطا ها اضافه می کنیم

                    activeOrder.HaveDiscount = false; // دارای تخفیف نیست
                    activeOrder.FinalPrice = 0; // مبلغ تخفیف را حذف می کنیم
                    activeOrder.DiscountId = null; // کد تخفیف برابر نال قرار می گیرد

                    _context.UserOrders.Update(activeOrder); // سفارش را بروز رسانی می کنیم

                    await _context.SaveChangesAsync(); // ذخیره سازی تغییرات
                }

                // This total is taken before the stock corrections below, so it uses the counts
                // the user had asked for.
                var totalOrderPrice = CalculatOrdersPrice(activeOrder.Id); // دریافت مبلغ کل سفارش

                // IsActive is read from the same entity as above. When the code was just removed
                // as inactive, neither branch runs and discountAmount stays 0.
                if (discount.IsActive && discount.DiscountPriceType == DiscountPriceType.نقدی) // اگر قیمت تخفیف دریافتی   نقدی بود
                {
                    discountAmount = discount.Price; // مبلغ تخفیف دریافتی را دریافت می کنیم
                }

                if (discount.IsActive && discount.DiscountPriceType == DiscountPriceType.درصدی) // اگر قیمت تخفیف دریافتی   درصدی بود
                {
                    // The division is integer division on long and runs before the multiply.
                    // Example: total 12,345 with Price 10 gives 12,345 / 100 = 123, then 123 * 10
                    // = 1,230.
                    discountAmount = totalOrderPrice / 100 * discount.Price; // مبلغ تخفیف دریافتی را دریافت می کنیم
                }

                // MinPrice 0 means no minimum. Example: MinPrice 500,000 and total 320,000 add the
                // message, zero the amount and detach the code. This check also runs for an
                // inactive code, so both messages can appear.
                if (discount.MinPrice != 0 && discount.MinPrice > totalOrderPrice) // اگر تخفیف حداقل مبلغ داشت و مجموع خرید کمتر از حداقل بود
                {
                    listOfErrors.Add("برای استفاده از این کد تخفیف مجموع سفارش شما باید بیش از " + discount.MinPrice.ToString("#,0") + " باشد "); // یک خطا به لیست خطا ها اضافه می کنیم

                    discountAmount = 0; // مبلغ تخفیف را صفر قرار می دهیم
                    activeOrder.HaveDiscount = false; // دارای تخفیف نیست
                    activeOrder.FinalPrice = 0; // مبلغ تخفیف را حذف می کنیم
                    activeOrder.DiscountId = null; // کد تخفیف برابر نال قرار می گیرد

                    _context.UserOrders.Update(activeOrder); // سفارش را بروز رسانی می کنیم

                    await _context.SaveChangesAsync(); // ذخیره سازی تغییرات
                }

            }


            // Only items asking for more than current stock are loaded. Product is included so its
            // name, stock and availability flag can be read below.
            var orderItemList = await _context.OrderItems.Include(c => c.Product).Where(c => c.OrderId == activeOrder.Id && c.Product.Count < c.Count).ToListAsync(); // دریافت آیتم های سفارشی که تعداد انها بیش از موجودی کالا می باشد

            foreach (var orderItem in orderItemList) // بررسی لیست آیتم های سفارشی که تعداد انها بیش از موجودی کالا می باشد
            {
                // A product with zero stock, or one marked unavailable, is removed from the cart
                // entirely rather than reduced.
                if (orderItem.Product.Count == 0 || !orderItem.Product.IsAvailable) // اگر تعداد موجودی محصول یا در دسترس بودن محصول 0 یا مساوی با غلط بود
                {
                    listOfErrors.Add("کاربر گرامی محصول " + orderItem.Product.Name + " در حال حاضر نا موجود می باشد"); // یک خطا به لیست خطا ها اضافه می کنیم
                    _context.OrderItems.Remove(orderItem); // آیتم سفارش را حذف می کنیم
                }

                else if (orderItem.Product.Count < orderItem.Count) // اگر موجودی محصول از تعداد درخواست شده در سفارش کمتر بود
                {
                    listOfErrors.Add($"کاربر گرامی میزان موجودی محصول {orderItem.Product.Name} در حال حاضر {orderItem.Product.Count} عدد می باشد \n امکان سفارش بیش از این مقدار مقدور نمی باشد"); // یک خطا به لیست خطا ها اضافه می کنیم

                    orderItem.Count = orderItem.Product.Count; // موجودی محصول را در سبد خرید جایگزین می کنیم

                    _context.OrderItems.Update(orderItem); // سبد خرید را بروز رسانی می کنیم
                }

                // Saves once per corrected item. By the time the query below runs, every removal
                // and reduction is in the database.
                await _context.SaveChangesAsync(); // ذخیره سازی تغییرات

            }

            // The projection runs in the database. Id is the product id, which UpdateCartAsync and
            // DeleteOrderItem take as their key. Price uses OffPrice when it is nonzero, the same
            // rule as CalculatOrdersPrice. Image is the first image row with RelatedType "Product"
            // for that product. Max reports stock, so the client can cap its quantity input.
            var result = await _context.OrderItems.Include(c => c.Order).Include(c => c.Product).Where(
                c => c.OrderId == activeOrder.Id).Select(c =>
                new OrderViewModel
                {
                    Id = c.ProductId,
                    Count = c.Count,
                    Price = c.Product.OffPrice != 0 ? c.Product.OffPrice : c.Product.Price,
                    Image = _context.Images.Where(s => s.RelatedId == c.ProductId && s.RelatedType == "Product").FirstOrDefault().ImageSrc,
                    OrderId = c.OrderId,
                    Name = c.Product.Name,
                    Max = c.Product.Count
                }).ToListAsync(); // دریافت تمامی آیتم های سفارش

            // The shipping fields come from the order itself, so a client can prefill the address
            // form with what SetOrderAddress last saved.
            var finalresult = new
            {
                orderItems = result,
                correctResults = listOfErrors,
                discountAmount = discountAmount,
                userName = activeOrder.FullName,
                phoneNumber = activeOrder.PhoneNumber,
                fullAddress = activeOrder.FullAddress,
                postalCode = activeOrder.PostCode
            };

            return Ok(finalresult);
        }



        /// <summary>
        /// The product must exist and the count must be positive before an open order is looked up
        /// or created. If the product is already in the open order, neither branch below runs: the
        /// success message returns without changing the count, and UpdateCartAsync is the call that
        /// changes quantities.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> AddToCart(AddToCartRequest request)
        {
            var product = await _context.Products.FindAsync(request.Id);

            if (product == null)
            {
                return BadRequest(new ResultDto
                {
                    IsSuccess = false,
                    Message = Constant.NotFoundResult
                });
            }

            if (request.Count <= 0)
            {
                return BadRequest(new ResultDto
                {
                    Message = "مقدار ورودی نباید کمتر از 1 باشد",
                    IsSuccess = false
                });
            }

            // Loaded with OrderItems included, which the Any check below relies on.
            var activeOrder = await GetActiveOrder();

            if (activeOrder == null)
            {
                // The new order is saved before the stock and limit checks. A rejected first
                // request still leaves an empty open order behind, and later calls reuse it.
                var id = await CreateOrder();

                // Rejections here return 200 with IsSuccess false, not BadRequest, so clients must
                // read IsSuccess.
                if (request.Count > product.Count)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $"تعداد درخواستی شما بیش از موجودی انبار است \n حد اکثر موجودی انبار {product.Count} عدد می باشد"
                    });
                }

                // LimitOrder caps the count of one cart line. Example: with LimitOrder 2, a
                // request for 3 is refused even when stock is 10.
                if (request.Count > product.LimitOrder)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $"تعداد درخواستی شما بیش از محدودیت سفارش هر کاربر می باشد \n حد اکثر میزان سفارش برای این محصول  {product.LimitOrder} عدد می باشد"
                    });
                }

                // Each product appears once per order. Later changes to its quantity go through
                // UpdateCartAsync.
                var orderItem = new OrderItem
                {
                    Count = request.Count,
                    OrderId = id,
                    ProductId = request.Id
                };
                await _context.OrderItems.AddAsync(orderItem);

                await _context.SaveChangesAsync();
            }

            else if (!activeOrder.OrderItems.Any(c => c.ProductId == request.Id))
            {
                if (request.Count > product.Count)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $"تعداد درخواستی شما بیش از موجودی انبار است \n حد اکثر موجودی انبار {product.Count} عدد می باشد"
                    });
                }

                if (request.Count > product.LimitOrder)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $" حد اکثر میزان سفارش برای این محصول  {product.LimitOrder} عدد می باشد"
                    });
                }

                var orderItem = new OrderItem
                {
                    Count = request.Count,
                    OrderId = activeOrder.Id,
                    ProductId = request.Id
                };
                await _context.OrderItems.AddAsync(orderItem);

                await _context.SaveChangesAsync();
            }

            return Ok(new ResultDto
            {
                IsSuccess = true,
                Message = "محصول به سبد خرید شما اضافه شد"
            });
        }




        [HttpPost]
        public async Task<IActionResult> SetOrderAddress(AddOrderAddressRequest request)
        {
            // Only a request that passes model validation reaches the lookup. Otherwise the method
            // returns a bare 400.
            if (ModelState.IsValid)
            {
                //دریافت سفارش مورد نظر

                var order = await _context.UserOrders.FirstOrDefaultAsync(c => c.Id == request.Id && c.IsFinally == false && c.UserId == Utils.GetUserId(User));

                // The lookup requires the order to belong to the current user and not be
                // finalized. An id for someone else's order gets the same "not found" reply as a
                // missing one.
                if (order == null)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "سفارشی یافت نشد!"
                    });
                }

                // The contact details live on the order. VerifyProductOrder later reads
                // PhoneNumber and FullName from here for the SMS.
                order.FullName = request.FullName;
                order.FullAddress = request.FullAddress;
                order.PhoneNumber = request.PhoneNumber;
                order.PostCode = request.PostCode;

                // The order is tracked from the query above, so SaveChanges writes these fields
                // without an Update call.
                await _context.SaveChangesAsync();

                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = "اطلاعات با موفقیت برای این سفارش ثبت شد \n درحال انتقال به درگاه پرداخت"
                });
            }

            return BadRequest();

        }



        [HttpPost]
        public async Task<IActionResult> UpdateCartAsync(UpdateCartRequest request)
        {
            // request.Id is a product id. The line is looked up by product inside the user's open
            // order.
            var activeOrder = await GetActiveOrder();
            if (activeOrder == null)
                return NotFound(new ResultDto { Message = Constant.NotFoundResult, IsSuccess = false });

            var orderItem = await _context.OrderItems.FirstOrDefaultAsync(c => c.ProductId == request.Id && c.OrderId == activeOrder.Id);

            // The product is needed for the stock and LimitOrder checks.
            var product = await _context.Products.FindAsync(request.Id);



            if (orderItem == null)
            {
                return NotFound(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }

            // This reloads the order and checks ownership and IsFinally. The line already came
            // from the user's open order, so it normally passes.
            var result = await CheckUserAccessOrder(orderItem.OrderId);

            if (result)
            {

                // Same checks in the same order as AddToCart: positive count, then stock, then
                // LimitOrder. Each failure returns before anything is saved.
                if (request.Count <= 0)
                {
                    return BadRequest(new ResultDto
                    {
                        Message = "مقدار ورودی نباید کمتر از 1 باشد",
                        IsSuccess = false
                    });
                }

                if (request.Count > product.Count)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $"تعداد درخواستی شما بیش از موجودی انبار است \n حد اکثر موجودی انبار {product.Count} عدد می باشد"
                    });
                }

                if (request.Count > product.LimitOrder)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = $" حد اکثر میزان سفارش برای این محصول  {product.LimitOrder} عدد می باشد"
                    });
                }

                // The line is tracked, so assigning Count and saving is enough.
                orderItem.Count = request.Count;

                await _context.SaveChangesAsync();

                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = "سبد خرید شما بروز رسانی شد"
                });
            }

            return NotFound(new ResultDto
            {
                Message = Constant.NotFoundResult,
                IsSuccess = false
            });
        }


        /// <summary>
        /// Despite its name, cartId is matched against ProductId within the open order, the same
        /// key the cart listing returns as Id.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteOrderItem([FromQuery] int cartId)
        {
            var activeOrder = await GetActiveOrder();
            if (activeOrder == null)
                return NotFound(new ResultDto { Message = Constant.NotFoundResult, IsSuccess = false });

            var orderItem = await _context.OrderItems.FirstOrDefaultAsync(c => c.ProductId == cartId && c.OrderId == activeOrder.Id);

            if (orderItem == null)
            {
                return NotFound(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }

            var result = await CheckUserAccessOrder(orderItem.OrderId);

            if (result)
            {
                _context.OrderItems.Remove(orderItem);

                await _context.SaveChangesAsync();

                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = "محصول از سبد خرید شما حذف شد"
                });
            }

            return NotFound(new ResultDto
            {
                Message = Constant.NotFoundResult,
                IsSuccess = false
            });
        }


        /// <summary>
        /// Here cartId is an order id, looked up directly on UserOrders. A finalized order returns
        /// an empty 200 before any ownership check.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SubmitCart([FromQuery] int cartId)
        {
            var order = await _context.UserOrders.FindAsync(cartId);

            if (order == null)
            {
                return NotFound(new ResultDto
                {
                    Message = Constant.NotFoundResult,
                    IsSuccess = false
                });
            }

            if (order.IsFinally)
            {
                return Ok();
            }

            var result = await CheckUserAccessOrder(cartId);

            if (result)
            {
                // The total is recomputed from current product prices, so changes since the cart
                // was viewed are charged.
                var price = CalculatOrdersPrice(order.Id);

                // The code is checked again at submit because it may have been turned off or
                // changed since SetOrderDiscount. Each failure returns before the gateway is
                // contacted.
                if (order.HaveDiscount)
                {
                    var discount = _context.Discounts.FirstOrDefault(c => c.Id == order.DiscountId);

                    if (discount == null)
                    {
                        return Ok(new ResultDto
                        {
                            IsSuccess = false,
                            Message = "متاسفانه کد تخفیف یافت نشد"
                        });
                    }

                    if (!discount.IsActive)
                    {
                        return Ok(new ResultDto
                        {
                            IsSuccess = false,
                            Message = "متاسفانه کد تخفیف غیر قابل استفاده می باشد"
                        });
                    }

                    if (discount.DiscountType != DiscountType.تخفیف_سفارش)
                    {
                        return Ok(new ResultDto
                        {
                            IsSuccess = false,
                            Message = "کد تخفیف وارد شده برای این بخش نمی باشد!"
                        });
                    }

                    if (discount.MinPrice != 0 && discount.MinPrice > price)
                    {
                        return Ok(new ResultDto
                        {
                            Message = "برای استفاده از این کد تخفیف مجموع سفارش شما باید بیش از " + discount.MinPrice.ToString("#,0") + " باشد ",
                            IsSuccess = false
                        });
                    }

                    // Fixed-amount code: for example, 200,000 with Price 30,000 gives FinalPrice
                    // 170,000.
                    if (discount.DiscountPriceType == DiscountPriceType.نقدی)
                    {
                        order.Price = price;
                        order.FinalPrice = price - discount.Price;
                        order.HaveDiscount = true;
                        order.DiscountId = discount.Id;

                        _context.Update(order);
                        await _context.SaveChangesAsync();

                    }

                    if (discount.DiscountPriceType == DiscountPriceType.درصدی)
                    {
                        // Percentage code, with integer division first: 250,050 / 100 = 2,500,
                        // times 10 gives 25,000 off, so FinalPrice is 225,050.
                        var discountPrice = (price / 100) * discount.Price;

                        order.Price = price;
                        order.FinalPrice = price - discountPrice;
                        order.HaveDiscount = true;
                        order.DiscountId = discount.Id;

                        _context.Update(order);
                        await _context.SaveChangesAsync();
                    }


                }

                else
                {
                    // With no discount, both prices equal the recomputed total.
                    order.Price = price;
                    order.FinalPrice = price;

                    _context.Update(order);
                    await _context.SaveChangesAsync();
                }

                // The amount charged is the FinalPrice just saved. The callback address points at
                // the /verifyProductOrder route below, which reads the order id back.
                var paymentResponse = await _payeGatewayService.GetPaymentToken(new PaymentRequest
                {
                    CallBackUrl = "https://shop.example/verifyProductOrder",
                    OrderId = order.Id,
                    Price = order.FinalPrice
                });


                // The client is expected to send the browser to the gateway's payment page, built
                // from the returned trans_id.
                return Ok(new
                {
                    redirectUrl = "https://nextpay.org/nx/gateway/payment/" + paymentResponse.trans_id
                });
            }

            // Reached when the order belongs to another user.
            return Ok(new ResultDto
            {
                IsSuccess = false,
                Message = "سفارش مربوطه برای شما نمی باشد!"
            });
        }



        /// <summary>
        /// Works synchronously. A valid model passes, in order, the ownership, code lookup, active,
        /// type, same-code and minimum-price checks, and only then are both prices rewritten and
        /// saved.
        /// </summary>
        [HttpPost]
        public IActionResult SetOrderDiscount(SetOrderDiscountRequest request)
        {
            if (ModelState.IsValid)
            {
                //دریافت سفارش مورد نظر
                var order = _context.UserOrders.FirstOrDefault(c => c.Id == request.OrderId && c.IsFinally == false && c.UserId == Utils.GetUserId(User));

                if (order == null)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "سفارشی یافت نشد!"

                    });
                }


                //دریافت تخفیف کد وارد شده توسط کاربر
                var discount = _context.Discounts.FirstOrDefault(c => c.Code.ToLower() == request.Code.ToLower());

                //اگر تخفیفی یافت نشد پیام خطا ارسال شود
                if (discount == null)
                {
                    // Codes are matched without regard to case, by lowering both sides.
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "متاسفانه کد تخفیف یافت نشد"
                    });
                }

                if (!discount.IsActive) // اگر تخفیف فعال نبود
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "متاسفانه کد تخفیف غیر قابل استفاده می باشد"
                    });
                }

                // Only codes of the تخفیف_سفارش type apply to a whole order. Other types are
                // refused here and again in SubmitCart.
                if (discount.DiscountType != DiscountType.تخفیف_سفارش)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "کد تخفیف وارد شده برای این بخش نمی باشد!"
                    });
                }

                // Only re-applying the code already on this order is refused. A different valid
                // code replaces the current one.
                if (order.DiscountId == discount.Id)
                {
                    return Ok(new ResultDto
                    {
                        IsSuccess = false,
                        Message = "کاربر گرامی کد تخفیف تنها یکبار قابل استفاده است!"
                    });
                }


                // The total comes from the order's current lines and prices, the same sum
                // SubmitCart and CloseOrder use.
                var totalOrderPrice = CalculatOrdersPrice(request.OrderId);

                // MinPrice 0 means no minimum. Otherwise the total must reach it, and the message
                // formats MinPrice with thousands separators.
                if (discount.MinPrice != 0 && discount.MinPrice > totalOrderPrice)
                {
                    return Ok(new ResultDto
                    {
                        Message = "برای استفاده از این کد تخفیف مجموع سفارش شما باید بیش از " + discount.MinPrice.ToString("#,0") + " باشد ",
                        IsSuccess = false
                    });
                }

                // Example: total 120,000 with Price 20,000 stores Price 120,000 and FinalPrice
                // 100,000.
                if (discount.DiscountPriceType == DiscountPriceType.نقدی) // اگر قیمت تخفیف دریافتی   نقدی بود
                {
                    order.Price = totalOrderPrice;
                    order.FinalPrice = totalOrderPrice - discount.Price;
                    order.HaveDiscount = true;
                    order.DiscountId = discount.Id;

                    _context.UserOrders.Update(order);
                    _context.SaveChanges();
                }

                if (discount.DiscountPriceType == DiscountPriceType.درصدی) // اگر قیمت تخفیف دریافتی   درصدی بود
                {
                    // The division happens first. Example: 99 / 100 = 0, so a 10 percent code on a
                    // 99 total takes nothing off.
                    var discountPrice = totalOrderPrice / 100 * discount.Price; // مبلغ تخفیف دریافتی را دریافت می کنیم

                    order.Price = totalOrderPrice;
                    order.FinalPrice = totalOrderPrice - discountPrice;
                    order.HaveDiscount = true;
                    order.DiscountId = discount.Id;

                    _context.UserOrders.Update(order);
                    _context.SaveChanges();
                }

                return Ok(new ResultDto
                {
                    IsSuccess = true,
                    Message = "کد تخفیف با موفقیت اعمال شد"
                });
            }

            // An invalid model gets an empty 200 here, while SetOrderAddress returns 400 in the
            // same case.
            return Ok();
        }

        /// <summary>
        /// A single database SUM over the order's lines. Each unit costs OffPrice when it is
        /// nonzero, otherwise Price. Example: 2 × 50,000 with OffPrice 0, plus 1 line at OffPrice
        /// 40,000, gives 140,000.
        /// </summary>
        private long CalculatOrdersPrice(int orderId)
        {
            var orderPrice = _context.OrderItems.Include(c => c.Product).Where(c => c.OrderId == orderId).Sum(c =>
                (c.Product.OffPrice != 0 ? c.Product.OffPrice : c.Product.Price) * c.Count); // محاسبه مبلغ کل سبد خرید

            return orderPrice;
        }


        //تائید سفارش و پرداخت شده
        [AllowAnonymous]
        [HttpGet("/verifyProductOrder")]
        public async Task<IActionResult> VerifyProductOrder(string trans_id, int order_id, string np_status, int amount)
        {
            // Anonymous because the gateway sends the user's browser here without a token.
            // trans_id and np_status must both be present, otherwise 400.
            if (!string.IsNullOrEmpty(trans_id) &&
                !string.IsNullOrEmpty(np_status))
            {
                // Only an unfinalized order matches, so a repeated callback after a successful
                // close gets 404.
                var order = await _context.UserOrders.FirstOrDefaultAsync(c => c.Id == order_id && !c.IsFinally);

                if (order == null)
                {
                    return NotFound();
                }

                // The amount sent for checking is the stored FinalPrice that SubmitCart charged,
                // not a query value.
                var paymentVerifyResult = await _payeGatewayService.VerifyPayment(new Galrerix.Application.Services.PaymentGateway.Models.PaymentVerifyRequest
                {
                    Amount = order.FinalPrice,
                    Trans_id = trans_id
                });

                // The gateway's code 0 is the only result treated as paid. Any other code
                // redirects with Status false and leaves the order open.
                if (paymentVerifyResult.code == 0)
                {
                    //پرداخت شده و بستن سفارش
                    await CloseOrder(order.Id);

                    // The SMS goes to the phone and name saved by SetOrderAddress, after the order
                    // is closed.
                    await _smsService.SendOrderSms(order.PhoneNumber, order.FullName);

                    // The PaymentStatus object becomes route values, so Status and Url reach the
                    // Home PaymentStatus action as query parameters.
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
        /// Acts only on store-type orders. The order is marked finalized, and its prices are
        /// recomputed from current product prices at callback time, then reduced by the stored
        /// discount in the same way SubmitCart does.
        /// </summary>
        private async Task CloseOrder(int orderId)
        {

            var order = _context.UserOrders.FirstOrDefault(c => c.Id == orderId && c.OrderType == OrderType.خرید_از_فروشگاه);

            if (order != null)
            {
                var price = CalculatOrdersPrice(order.Id);

                // Once saved, GetActiveOrder no longer finds this order, so the user's next
                // AddToCart starts a new one.
                order.IsFinally = true;

                // These values stand when the order has no discount, and the discount branches
                // overwrite them.
                order.FinalPrice = price;

                order.Price = price;

                if (order.HaveDiscount)
                {
                    if (order.DiscountId != null)
                    {
                        var discount = _context.Discounts.FirstOrDefault(c => c.Id == order.DiscountId);

                        if (discount.DiscountPriceType == DiscountPriceType.نقدی)
                        {
                            order.Price = price;
                            order.FinalPrice = price - discount.Price;
                            _context.Update(order);
                            await _context.SaveChangesAsync();

                        }

                        if (discount.DiscountPriceType == DiscountPriceType.درصدی)
                        {
                            var discountPrice = (price / 100) * discount.Price;
                            order.Price = price;
                            order.FinalPrice = price - discountPrice;
                            _context.Update(order);
                            await _context.SaveChangesAsync();
                        }
                    }
                }


                // Covers the path with no discount, where no earlier save ran, and persists
                // IsFinally and both prices.
                await _context.SaveChangesAsync();

            }
        }

        /// <summary>
        /// Returns true only when the order exists, belongs to the current user and is not
        /// finalized. Every cart change in this class passes through it or an equal query.
        /// </summary>
        private async Task<bool> CheckUserAccessOrder(int orderId)
        {
            var order = await _context.UserOrders.FindAsync(orderId);
            var userId = Utils.GetUserId(User);

            if (order == null || order.UserId != userId || order.IsFinally)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Includes OrderItems, which AddToCart uses to see whether a product is already in the
        /// cart. There is no ordering, so if several open store orders exist, the database decides
        /// which one is returned.
        /// </summary>
        private async Task<UserOrder?> GetActiveOrder()
        {
            var userId = Utils.GetUserId(User);

            return await _context.UserOrders.Include(c => c.OrderItems).FirstOrDefaultAsync(c => c.IsFinally == false && c.UserId == userId && c.OrderType == OrderType.خرید_از_فروشگاه);
        }

        /// <summary>
        /// The order is saved at once so the database-generated Id is set and can be returned for
        /// the first cart line. CreatedDate uses server local time.
        /// </summary>
        private async Task<int> CreateOrder()
        {
            var userId = Utils.GetUserId(User);
            var order = new UserOrder
            {
                CreatedDate = DateTime.Now,
                IsFinally = false,
                UserId = userId,
                OrderType = OrderType.خرید_از_فروشگاه
            };
            _context.UserOrders.Add(order);
            await _context.SaveChangesAsync();

            return order.Id;
        }
    }
}
