/*
 * Holds one failure as code, module and message for JSON output.
 */
using System;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Common
{
    public class Error
    {
        public ErrorCodes ErrorCode { get; set; }
        public ErrorModule ErrorModule { get; set; }
        public string ErrorMessage { get; set; }

		/// <summary>
		/// Keeps the exception for the caller but leaves it out of serialized JSON.
		/// </summary>
		[JsonIgnore]
		public Exception OnPremiseException { get; set; }
    }
}
