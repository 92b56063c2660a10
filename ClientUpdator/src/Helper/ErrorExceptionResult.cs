/*
 * Result wrappers that pair a success flag with error text and a raw body; the generic form adds a
 * single item, a list and an HTTP status code that only this assembly can set.
 */
using System.Collections.Generic;
using System.Net;

namespace ClientUpdator.Helper
{
    public class ErrorExceptionResult
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public string Body { get; set; }
    }

    public class ErrorExceptionResult<T> : ErrorExceptionResult where T : class
    {
        public T Item { get; set; }

        public List<T> ListItems { get; set; }

        public HttpStatusCode ErrorCode { get; internal set; }
    }
}
