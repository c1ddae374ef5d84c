/*
 * Base outcome: Success starts true, and passing an ErrorModel stores it and sets Success to
 * false.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class SelfEmpCommitentResponse
    {
        public SelfEmpCommitentResponse()
        {
            Success = true;
        }

        public SelfEmpCommitentResponse(ErrorModel error) : this()
        {
            Error = error;
            Success = false;
        }

        public bool Success { get; set; }

        public ErrorModel? Error { get; set; }
    }
}
