/*
 * Maps the coupon service's JSON:API answer: lowercase property names match the JSON keys,
 * data.attributes carries the granted discount, and errors carries each failure and whether it may
 * be forced. Success is never read from JSON.
 */
using Newtonsoft.Json;

namespace GetTable
{
    /// <summary>The coupon service's answer: data on success, errors otherwise.</summary>
    public class Response
    {
        [JsonIgnore]
        public bool Success { get; set; }
        public ResponseData data { get; set; }
        public ResponseError[] errors { get; set; }
    }

    public class ResponseData
    {
        public ResponseAttributes attributes { get; set; }
    }

    public class ResponseAttributes
    {
        public decimal discount_sum { get; set; }
        public string description { get; set; }
    }

    public class ResponseError
    {
        public string status { get; set; }
        public string title { get; set; }
        public bool can_be_forced { get; set; }
    }
}
