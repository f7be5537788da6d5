/*
 * Entity Framework Core context that maps six entity sets to a local PostgreSQL database. Each
 * instance sets up its own connection in OnConfiguring, so callers create it with no options.
 */
using demoBicycle.Models;
using Microsoft.EntityFrameworkCore;

namespace demoBicycle.Context;

public partial class DemoBicycleContext : DbContext
{
    public virtual DbSet<Adress> Adresses { get; set; }

    public virtual DbSet<Order> Orders { get; set; }

    public virtual DbSet<OrderProduct> OrderProducts { get; set; }

    public virtual DbSet<OrderType> OrderTypes { get; set; }

    public virtual DbSet<Product> Products { get; set; }

    public virtual DbSet<User> Users { get; set; }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        => optionsBuilder.UseNpgsql("Host=localhost;Database=demoBicycle;Username=postgres;Password=postgres");

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        // Order lines are keyed by the (OrderId, ProductId) pair, so one order can hold each
        // product at most once.
        modelBuilder.Entity<OrderProduct>(entity => entity.HasKey(e => new { e.OrderId, e.ProductId }));
    }
}
