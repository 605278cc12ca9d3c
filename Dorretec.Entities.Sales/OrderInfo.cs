/*
 * Plain order record: a string identifier and a decimal total, both settable.
 */
namespace Dorretec.Entities.Sales
{
    public class OrderInfo
    {
        public string OrderId { get; set; }
        public decimal OrderTotal { get; set; }
    }
}
