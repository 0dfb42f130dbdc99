/*
 * User feedback made of free text and a Rating held as a byte, which limits it to 0 through 255.
 */
using ZalsaRen.PM.DJango.Common;
using Newtonsoft.Json;

namespace ZalsaRen.PM.DJango.Contracts
{
    public class Feedback
    {
        public byte Rating { get; set; }

        public string FeedbackDesc { get; set; }

        [JsonIgnore]
        public Error ErrorData { get; set; }
    }
}
