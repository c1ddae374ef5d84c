/*
 * Declares DriverTransactions, an empty class with no fields, properties or methods.
 */
namespace ZenreZo.Library.Models.ApiModels.Drivers
{
    public class DriverTransactions
    {
    }
}
