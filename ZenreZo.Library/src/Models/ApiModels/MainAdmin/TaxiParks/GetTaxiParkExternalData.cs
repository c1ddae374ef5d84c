/*
 * Flat view of one taxi park's id, name, domain, database name, active flag and creation time.
 */
using System;

namespace ZenreZo.Library.Models.ApiModels.MainAdmin.TaxiParks
{
    public class GetTaxiParkExternalData
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DomainName { get; set; }
        public string DataBaseName { get; set; }
        public bool isActive { get; set; }
        public DateTime CreateDate { get; set; }
    }
}
