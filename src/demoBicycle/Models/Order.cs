/*
 * Entity for an order: order and delivery dates, a numeric code, and foreign keys with navigations
 * for its address, user and status. OrderProducts starts as an empty list, so lines can be added
 * before the first save.
 */
using System;
using System.Collections.Generic;

namespace demoBicycle.Models;

public partial class Order
{
    public int Id { get; set; }

    public DateOnly OrderDate { get; set; }

    public DateOnly OrderDeliviry { get; set; }

    public int AdressId { get; set; }

    public int UserId { get; set; }

    public int Code { get; set; }

    public int OrderTypeId { get; set; }

    public virtual Adress Adress { get; set; } = null!;

    public virtual User User { get; set; } = null!;

    public virtual OrderType OrderType { get; set; } = null!;

    public virtual ICollection<OrderProduct> OrderProducts { get; set; } = new List<OrderProduct>();
}
