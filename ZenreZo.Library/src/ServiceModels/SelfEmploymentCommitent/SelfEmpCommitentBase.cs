/*
 * Adds a typed Data payload and a Message to SelfEmpCommitentResponse, with constructors and
 * setters for success and failure.
 */
namespace ZenreZo.Library.ServiceModels.SelfEmploymentCommitent
{
    public class SelfEmpCommitentBase<T> : SelfEmpCommitentResponse
    {
        public SelfEmpCommitentBase(T data)
        {
            Data = data;
            Success = true;
        }

        public SelfEmpCommitentBase(ErrorModel error) : base(error)
        {
        }

        /// <summary>
        /// base(error) stores the error and clears Success, and then Success is set back to true,
        /// so the result reads as successful while Error stays filled.
        /// </summary>
        public SelfEmpCommitentBase(T data, ErrorModel error) : base(error)
        {
            Data = data;
            Success = true;
        }

        public SelfEmpCommitentBase() {}

        public T Data { get; set; }

        public void Successfull(T data)
        {
            Data = data;
            Success = true;
        }

        /// <summary>
        /// Changes only Success and Message; the inherited Error object stays as it was.
        /// </summary>
        public void Error(string message = "") {
            Success = false;
            Message = message;
        }

        public string Message { get; set; }
    }
}
