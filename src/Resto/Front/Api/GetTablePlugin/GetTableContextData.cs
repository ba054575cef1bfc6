/*
 * Carries a verified coupon and its discount between payment callbacks.
 */
namespace Resto.Front.Api.GetTablePlugin

{
    public class GetTableContextData

    {
        public string coupon { get; set; }
        public decimal discount { get; set; }
    }
}
