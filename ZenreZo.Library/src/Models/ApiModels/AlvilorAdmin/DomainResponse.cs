/*
 * Empty response type with only a parameterless constructor and no data.
 */
namespace ZenreZo.Library.Models.ApiModels.AlvilorAdmin
{
    public class DomainResponse
    {
        public DomainResponse()
        {
        }
    }
}
