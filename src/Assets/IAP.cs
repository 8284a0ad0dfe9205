using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets
{
    /// <summary>
    /// List of available products
    /// </summary>
    public class IAP
    {
        /// <summary>
        /// Public and mutable; every caller shares this one list of six packs and can change it.
        /// </summary>
        public static List<IAPItem> Items = new List<IAPItem>();

        /// <summary>
        /// Runs once, before the first use of Items, so the packs exist on first read.
        /// </summary>
        static IAP()
        {
            // Packs run from cheapest to dearest. Title stays empty, and Description, price values
            // and StoreProduct stay unset here. NormalPrice is display text only and is never
            // parsed into NormalPriceValue.
            Items.Add(new IAPItem()
            {
                Id = "Coins1",
                IdSpecial = "Coins1_special1",
                Title = string.Empty,
                Coins = 1000000,
                Diamonds = 0,
                Image = "MoneyCount1",
                NormalPrice = "1,99 €",
                Magnet = false
            });

            // Coins2 is the first pack that also grants diamonds.
            Items.Add(new IAPItem()
            {
                Id = "Coins2",
                IdSpecial = "Coins2_special1",
                Title = string.Empty,
                Coins = 2000000,
                Diamonds = 200,
                Image = "MoneyCount2",
                NormalPrice = "2,99 €",
                Magnet = false
            });

            Items.Add(new IAPItem()
            {
                Id = "Coins3",
                IdSpecial = "Coins3_special1",
                Title = string.Empty,
                Coins = 4000000,
                Diamonds = 500,
                Image = "MoneyCount3",
                NormalPrice = "4,99 €",
                Magnet = false
            });

            // From here on Magnet is true, so only the three dearest packs carry the magnet
            // feature.
            Items.Add(new IAPItem()
            {
                Id = "Coins4",
                IdSpecial = "Coins4_special1",
                Title = string.Empty,
                Coins = 10000000,
                Diamonds = 1500,
                Image = "MoneyCount4",
                NormalPrice = "9,99 €",
                Magnet = true
            });

            Items.Add(new IAPItem()
            {
                Id = "Coins5",
                IdSpecial = "Coins5_special1",
                Title = string.Empty,
                Coins = 25000000,
                Diamonds = 4000,
                Image = "MoneyCount5",
                NormalPrice = "19,99 €",
                Magnet = true,
            });


            // Largest pack: 100,000,000 coins for 49,99 €, about 2,000,000 per euro against about
            // 500,000 for Coins1. This is still well within int range.
            Items.Add(new IAPItem()
            {
                Id = "Coins6",
                IdSpecial = "Coins6_special1",
                Title = string.Empty,
                Coins = 100000000,
                Diamonds = 12000,
                Image = "MoneyCount6",
                NormalPrice = "49,99 €",
                Magnet = true
            });
        }
    }

    /// <summary>
    /// Ingapp purhase item definition
    /// </summary>
    public class IAPItem
    {
        /// <summary>
        /// Gets or sets Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets special Id
        /// </summary>
        public string IdSpecial { get; set; }

        /// <summary>
        /// Gets or sets item title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets item description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets item image name
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// Gets or sets normal local final price
        /// </summary>
        public string NormalPrice { get; set; }

        /// <summary>
        /// Gets or sets normal value after sale
        /// </summary>
        public decimal NormalPriceValue { get; set; }

        /// <summary>
        /// Gets or sets local final price
        /// </summary>
        public string SpecialOfferPrice { get; set; }

        /// <summary>
        /// Gets or sets value after sale
        /// </summary>
        public decimal SpecialOfferPriceValue { get; set; }

        /// <summary>
        /// Gets or sets amount of coins
        /// </summary>
        public int Coins { get; set; }

        /// <summary>
        /// Gets or sets amount of diamonds
        /// </summary>
        public int Diamonds { get; set; }

        /// <summary>
        /// Gets or sets AppStore definition of product
        /// </summary>
        public Product StoreProduct { get; set; }

        /// <summary>
        /// Gets or sets magnet feature enabled
        /// </summary>
        public bool Magnet { get; set; }
    }
}
