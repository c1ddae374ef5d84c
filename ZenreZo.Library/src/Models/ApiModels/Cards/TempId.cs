/*
 * Declares TempId, an empty class that holds no fields or properties.
 */
namespace ZenreZo.Library.Models.ApiModels.Cards
{
    public class TempId
    {
    }
}
