using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace GetTable
{
    /// <summary>The coupon service's client: each call posts JSON to server + path and reads the JSON:API answer, for 4xx answers too.</summary>
    public static class GetTableMethods
    {
        private static readonly HttpClient client = new HttpClient();
        private static string key, deskUid, server, pathVerify, pathServe, pathReturn;

        public static event Action<string> OnLog;

        public static void Init(string key, string deskUid, string server, string pathVerify, string pathServe, string pathReturn)
        {
            GetTableMethods.key = key;
            GetTableMethods.deskUid = deskUid;
            GetTableMethods.server = server.TrimEnd('/');
            GetTableMethods.pathVerify = pathVerify;
            GetTableMethods.pathServe = pathServe;
            GetTableMethods.pathReturn = pathReturn;
        }

        public static Response VerifyCoupon(string coupon, string waiter, DateTime time, DateTime openTime, int guests, decimal sum, GetTableCheck[] checks, bool force)
        {
            // Anonymous property names become the JSON keys, so open_time and the lowercase names
            // here are exactly what the service receives.
            return Post(pathVerify, new { coupon, waiter, time, open_time = openTime, guests, sum, checks, force });
        }

        public static Response ServeCoupon(string coupon, DateTime servedAt, DateTime closedAt)
        {
            return Post(pathServe, new { coupon, served_at = servedAt, closed_at = closedAt });
        }

        public static Response RefundCoupon(string coupon)
        {
            return Post(pathReturn, new { coupon });
        }

        // A connection failure is thrown to the caller.
        private static Response Post(string path, object body)
        {
            var json = JsonConvert.SerializeObject(body);
            var request = new HttpRequestMessage(HttpMethod.Post, server + path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.Add("X-Api-Key", key);
            request.Headers.Add("X-Desk-Uid", deskUid);
            OnLog?.Invoke($"POST {request.RequestUri} {json}");

            using (var answer = client.SendAsync(request).GetAwaiter().GetResult())
            {
                var text = answer.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                OnLog?.Invoke($"{(int)answer.StatusCode} {text}");
                // A body that Json.NET reads as null, such as an empty one, becomes an empty
                // Response, while a body that is not JSON throws.
                var response = JsonConvert.DeserializeObject<Response>(text) ?? new Response();
                // Success is set from the status code after parsing, so a 4xx answer keeps its
                // parsed errors and only Success tells it apart.
                response.Success = answer.IsSuccessStatusCode;
                return response;
            }
        }
    }
}
