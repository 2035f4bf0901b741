/*
 * Fetches an external car-price page for the requested car, reads the prices out of its HTML and
 * returns them as a CalculateCarPriceViewModel. ShowPrice escapes each query value before building
 * the remote URL, loads the page with HtmlAgilityPack, then uses XPath selectors and fixed
 * child-node paths to fill the current, maximum and minimum prices and the list of other types
 * with their prices.
 */
using System.Diagnostics;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Common;
using RalroVan.Common.Dto;
using RalroVan.Domain.ViewModels.CalculatePrice;
using HtmlAgilityPack;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace RalroVan.WebSite.Controllers.Api;
[Route("api/[controller]/[action]")]
[ApiExplorerSettings(IgnoreApi = false)]
[ApiController]
[AllowAnonymous]
public class CalculateCarPriceController : ControllerBase
{

    [HttpGet]
    public async Task<IActionResult> ShowPrice([FromQuery] ShowPriceRequest request)
    {
        if (ModelState.IsValid)
        {
            // The stopwatch covers only setup and the remote page download, and the time is
            // written to the console.
            Stopwatch timer = new Stopwatch();
            timer.Start();
            var web = new HtmlWeb();
            web.UseCookies = true;
            // Every value goes through Escape so that slashes, ampersands or question marks in
            // user input stay inside their own path segment or query value.
            var bodyCondition = Escape(request.Bodycondition);
            var replacedParts = Escape(request.Replacedparts);
            var kilometer = Escape(Utils.ToEnglishNumber(request.Kilometer));

            var brand = Escape(request.Brand);
            var carModel = Escape(request.Model);
            var year = Escape(request.Year);
            var typeId = Escape(request.TypeId);
            // Uri.EscapeDataString leaves dots unescaped, and URL path resolution removes "." and
            // ".." segments, so such a value would change which remote path is requested.
            // Rejecting them keeps the brand/model/year/type shape of the path.
            if (new[] { brand, carModel, year, typeId }.Any(s => s is "." or ".."))
            {
                return BadRequest();
            }

            var htmlDocument = await web.LoadFromWebAsync(
                $"{WebSites.HamrahMechanic}/carprice/{brand}/{carModel}/{year}/{typeId}/?bodycondition={bodyCondition}&clr=ColorWhite&replacedparts={replacedParts}&kilometer={kilometer}");


            timer.Stop();
            Console.WriteLine("///////////////////////////////////////////////////////////////////////////////////////");
            Console.WriteLine("client download html as string done. " + timer.Elapsed.TotalSeconds + "s");
            // These selectors depend on the remote page's generated class names. A page without the
            // current price, such as the error page of an unknown car, answers not found.
            var currentPrice =
                htmlDocument.DocumentNode.SelectSingleNode("//span[@class='carprice-info_car-info__price-number__LW3Uc']")
                    ?.InnerText;
            if (currentPrice == null)
                return NotFound(new ResultDto { IsSuccess = false, Message = Constant.NotFoundResult });

            // The first matching strong element is taken as the maximum and the last as the
            // minimum. A single match therefore gives both the same value.
            var maxPrice = htmlDocument.DocumentNode.SelectNodes(
                    "//strong[@class='carprice-info_price__number__F1wHU']")
                .First().InnerText;

            var minPrice = htmlDocument.DocumentNode.SelectNodes(
                    "//strong[@class='carprice-info_price__number__F1wHU']")
                .Last().InnerText;

            // Rows are taken from the table's first child node, which the loop treats as the row
            // container.
            var rows = htmlDocument.DocumentNode.SelectSingleNode("//table[@class='priceList_table__ThTF6']")
                .ChildNodes.First().ChildNodes;

            CalculateCarPriceViewModel model = new CalculateCarPriceViewModel()
            {
                CurrentPrice = currentPrice,
                MaxPrice = maxPrice,
                MinPrice = minPrice,
                AnotherTypesList = new List<AnotherTypes>()
            };
            // HtmlAgilityPack's ChildNodes also counts text nodes. These fixed index paths
            // therefore hold only when there is no whitespace between the tags: name and type name
            // are the first two children of the first cell, and the price sits inside the second
            // cell.
            foreach (var node in rows)
            {
                var name = node.ChildNodes[0].ChildNodes[0].ChildNodes[0].InnerText;
                var typeName = node.ChildNodes[0].ChildNodes[0].ChildNodes[1].InnerText;
                var price = node.ChildNodes[1].ChildNodes[0].ChildNodes[0].InnerText;
                model.AnotherTypesList.Add(new AnotherTypes()
                {
                    Name = name,
                    TypeName = typeName,
                    Price = price
                });
            }

            return Ok(model);
        }

        return BadRequest();
    }

    /// <summary>
    /// A null value becomes an empty string, so a missing query field yields an empty segment or
    /// parameter rather than an exception.
    /// </summary>
    private static string Escape(object? value)
    {
        return Uri.EscapeDataString(value?.ToString() ?? string.Empty);
    }
}
