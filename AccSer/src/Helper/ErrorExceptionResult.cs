using System.Collections.Generic;
using System.Net;

namespace AccSer.Helper
{
    public class ErrorExceptionResult
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Whether the caller may go on to the next step after this result.
        /// </summary>
        public bool Continue { get; set; }
    }

    /// <summary>
    /// Item is used for a single result and ListItems for a list.
    /// </summary>
    public class ErrorExceptionResult<T> : ErrorExceptionResult where T : class
    {
        public T Item { get; set; }

        public List<T> ListItems { get; set; }

        public HttpStatusCode ErrorCode { get; internal set; }
    }
}
