/*
 * Entity for an address, with an integer key and a non-nullable name.
 */
namespace demoBicycle.Models;

public partial class Adress
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;
}
