/*
 * Pairs a taxi park Id with the Activeate flag; the parameterless constructor leaves Id as
 * Guid.Empty and the flag false.
 */
using System;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class DisableEnableTaxiPark
    {
        public DisableEnableTaxiPark(Guid id, bool activeate)
        {
            Id = id;
            Activeate = activeate;
        }

        public DisableEnableTaxiPark()
        {
        }

        public Guid Id { get; set; }

        public bool Activeate { get; set; }
    }
}
