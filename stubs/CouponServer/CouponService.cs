// Stand-in for the coupon web service, which can't be reached from here: verify, serve and refund on loopback, coupons kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CouponServer
{
    public class Coupon
    {
        public string code;
        public decimal sum;
        public string description;
        public DateTime expires;
        public bool served;
    }

    public class CouponService
    {
        public const string PathVerify = "/braratro/v1/coupons/verify", PathServe = "/braratro/v1/coupons/serve", PathRefund = "/braratro/v1/coupons/refund";

        private readonly HttpListener listener = new HttpListener();
        private readonly string key;
        private readonly Dictionary<string, Coupon> coupons;

        public CouponService(string url, string key, string couponsFile)
        {
            this.key = key;
            coupons = JsonConvert.DeserializeObject<List<Coupon>>(File.ReadAllText(couponsFile)).ToDictionary(c => c.code);
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop() => listener.Close();

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; } // stopped
                var request = context.Request;
                var body = JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                var answer = Answer(request.Url.AbsolutePath, request.Headers["X-Api-Key"], body, out var status);
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private object Answer(string path, string apiKey, JObject body, out int status)
        {
            if (apiKey != key)
                return Error(401, "Неверный ключ API", false, out status);
            if (path != PathVerify && path != PathServe && path != PathRefund)
                return Error(404, "Нет такого метода", false, out status);
            if (!coupons.TryGetValue((string)body["coupon"] ?? "", out var coupon))
                return Error(404, "Купон не найден", false, out status);

            if (path == PathRefund)
            {
                if (!coupon.served)
                    return Error(422, "Купон не был погашен", false, out status);
                coupon.served = false;
                return Success(coupon, coupon.sum, out status);
            }
            if (coupon.served)
                return Error(422, "Купон уже погашен", false, out status);
            if (path == PathServe)
            {
                coupon.served = true;
                return Success(coupon, coupon.sum, out status);
            }
            if (coupon.expires < DateTime.Today && !(bool)body["force"])
                return Error(422, $"срок действия истёк {coupon.expires:dd.MM.yyyy}", true, out status);
            return Success(coupon, Math.Min(coupon.sum, (decimal)body["sum"]), out status);
        }

        private static object Success(Coupon coupon, decimal discount, out int status)
        {
            status = 200;
            return new { data = new { type = "coupons", id = coupon.code, attributes = new { discount_sum = discount, coupon.description } } };
        }

        private static object Error(int code, string title, bool canBeForced, out int status)
        {
            status = code;
            return new { errors = new[] { new { status = code.ToString(), title, can_be_forced = canBeForced } } };
        }

        public static void Main(string[] args)
        {
            var url = args.Length > 0 ? args[0] : "http://127.0.0.1:8088/";
            var key = args.Length > 1 ? args[1] : "YOUR_API_KEY";
            new CouponService(url, key, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "coupons.json"));
            Console.WriteLine($"Coupon service listening on {url}; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
