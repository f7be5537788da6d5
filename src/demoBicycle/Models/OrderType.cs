/*
 * Entity for an order status, with an integer key and a non-nullable name.
 */
namespace demoBicycle.Models;

public partial class OrderType
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;
}
