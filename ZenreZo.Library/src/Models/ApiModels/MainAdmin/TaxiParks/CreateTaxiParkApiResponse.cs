/*
 * Returns the id of a newly created taxi park.
 */
using System;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class CreateTaxiParkApiResponse
    {
        /// <summary>
        /// This is the only constructor, so every instance is built with an id.
        /// </summary>
        public CreateTaxiParkApiResponse(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; set; }
    }
}
