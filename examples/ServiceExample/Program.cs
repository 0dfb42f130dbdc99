using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalsaRen.PM.DJango.Common;
using ZalsaRen.PM.DJango.Contracts;
using ZalsaRen.PM.DJango.OnPremise.Alrodor.Service;
using ZalsaRen.PM.DJango.Security;

namespace ServiceExample
{
    /// <summary>
    /// Does WCF's part for one MobilityDataService operation: builds the request the app would send,
    /// signed with the header and body hashes, calls the operation in-process and prints its answer.
    /// Usage: ServiceExample FIRM EMAIL PASSWORD OPERATION [BODY-JSON]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine("usage: ServiceExample FIRM EMAIL PASSWORD OPERATION [BODY-JSON]");
                return;
            }

            string operation = args[3], content = args.Length > 4 ? args[4] : "{}";
            var token = new TokenHelper();
            var header = new RequestHeader
            {
                MessageType = operation,
                MessageId = Guid.NewGuid().ToString(),
                Timestamp = Utility.GetTimestamp(),
                Email = args[1],
                Password = args[2],
                FirmID = args[0]
            };
            // TokenManager hashes the body text, then the header fields with the stored password in
            // the place of Password (for ForgotPwdLoginCheck the hash of the forgot-password secret).
            header.BodyHash = token.GenerateToken(new List<string> { content });
            string password = operation == "ForgotPwdLoginCheck" ? token.GenerateToken(new List<string> { args[2] }) : args[2];
            header.MessageHash = token.GenerateToken(new List<string> { header.MessageType, header.MessageId, header.Timestamp, header.Email, password, header.BodyHash });
            var request = new DJangoRequest { Header = header, Body = new RequestBody { MessageContent = content } };

            object result = typeof(MobilityDataService).GetMethod(operation).Invoke(new MobilityDataService(), new object[] { request });
            if (result is Task task)
            {
                task.Wait();
                result = task.GetType().GetProperty("Result").GetValue(task);
            }

            Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
            // ErrorData is left out of the JSON of most answers; a list carries it on its first item.
            object first = result is IList list && list.Count > 0 ? list[0] : result;
            var error = first?.GetType().GetProperty("ErrorData")?.GetValue(first);
            if (error != null)
            {
                Console.WriteLine("ErrorData: " + JsonConvert.SerializeObject(error));
            }
        }
    }
}
