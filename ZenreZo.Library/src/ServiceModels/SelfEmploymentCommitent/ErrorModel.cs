/*
 * Error payload with a code, per-language messages and an optional description.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class ErrorModel
    {
        public ErrorModel()
        {
            Message = new Dictionary<string, string>();
            Description = string.Empty;
        }

        public ErrorModel(string code, Dictionary<string, string> message, string? description = null) : this()
        {
            Message = message;
            // Overwrites the empty default set by this(), so Description is null when no
            // description is passed.
            Description = description;
            Code = code;
        }

        public string Code { get; set; } = string.Empty;

        public string GetMessage()
        {
            // Picks the "ru" entry. A null map or a missing key falls back to a fixed Russian
            // text, because FirstOrDefault yields a pair whose Value is null.
            return Message?.Where(w => w.Key == "ru").FirstOrDefault().Value ?? "Произошла ошибка";
        }

        public Dictionary<string, string>? Message { get; set; }

        public string? Description { get; set; }
    }
}
