/*
 * Checks that an Error serialized with Json.NET holds only its code, module and message, with both
 * enums written as numbers and the attached OnPremiseException left out.
 */
using System;
using Newtonsoft.Json;
using Xunit;
using ZalsaRen.PM.DJango.Common;

namespace Tests.Common
{
    public class ErrorTests
    {
        [Fact]
        public void SerializedErrorCarriesCodeModuleAndMessageButNotTheException()
        {
            var error = new Error
            {
                ErrorCode = ErrorCodes.NoRecordsFound,
                ErrorModule = ErrorModule.Matter,
                ErrorMessage = "No results found",
                OnPremiseException = new InvalidOperationException("server detail")
            };

            var json = JsonConvert.SerializeObject(error);

            Assert.Equal("{\"ErrorCode\":1008,\"ErrorModule\":3,\"ErrorMessage\":\"No results found\"}", json);
        }
    }
}
