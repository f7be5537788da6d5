/*
 * Entity for a user, with an integer key and a non-nullable name.
 */
namespace demoBicycle.Models;

public partial class User
{
    public int Id { get; set; }

    public string Name { get; set; } = null!;
}
