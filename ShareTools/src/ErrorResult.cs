/*
 * Operation outcome: success flag, optional message, and returned text lines.
 */
using System.Collections.Generic;

namespace ShareTools
{
	public class ErrorResult
	{
		public bool IsSuccess { get; set; }
		public string ErrorMessage { get; set; }

		public List<string> Body { get; set; }
	}
}
