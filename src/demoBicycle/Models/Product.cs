/*
 * Entity for a product, with an integer key and a non-nullable name.
 */
namespace demoBicycle.Models;

public partial class Product
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;
}
