// Stand-in for the vendor's economy SDK: a purchase made with real money, at its price.
namespace Economy
{
    public class RealMoneyPurchase
    {
        public decimal? ItemPrice { get; set; }
    }
}
