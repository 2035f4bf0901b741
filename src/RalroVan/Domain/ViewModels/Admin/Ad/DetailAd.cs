/*
 * Read model for showing one ad in admin: related entities are flattened to display strings for
 * category, city, manufacturer, model and variant, while YearOfConstruction is a plain int, Images
 * keeps AdImage entities, and DefType and AdStatus stay typed enums.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.Admin.Ad
{
    public class DetailAd
    {
        public int Id { set; get; }
        public string Title { set; get; }

        public string AdCategory { set; get; }

        public DateTime CreatedDate { set; get; }

        public string City { set; get; }

        public string Manufacturer { set; get; }

        public string Model { set; get; }

        public string ModelDiversity { set; get; }

        public int YearOfConstruction { set; get; }

        public int Operation { set; get; }

        public string Color { set; get; }

        public string Insurance { set; get; }

        public DefType DefType { set; get; }

        public long Price { set; get; }


        public string Description { set; get; }

       
        public List<AdImage> Images { set; get; }

        public AdStatus AdStatus { set; get; }
    }
}
