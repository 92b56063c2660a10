using System.Collections.Generic;

namespace BrabeLio.Helper
{
    public class ErrorExceptionResult
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public string Body { get; set; }
    }

    /// <summary>
    /// ListItems carries the lines of a loaded file.
    /// </summary>
    public class ErrorExceptionResult<T> : ErrorExceptionResult where T : class
    {
        public List<T> ListItems { get; set; }
    }
}
