namespace GetTable
{
    /// <summary>One line of the order's check, as the coupon service takes it.</summary>
    public class GetTableCheck
    {
        public string category { get; set; }
        public string name { get; set; }
        public decimal total { get; set; }
    }
}
