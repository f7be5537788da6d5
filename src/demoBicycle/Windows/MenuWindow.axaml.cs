/*
 * Lists database orders, loaded with their type, address and ordered products, and opens an order
 * dialog either for a double-tapped order or for a blank one. Each Load call creates a new context
 * and rebinds the list, and Current holds the most recently constructed window.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using demoBicycle.Context;
using demoBicycle.Models;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace demoBicycle.Windows;

public partial class MenuWindow : Window
{
    DemoBicycleContext context = null;
    List<Order> orders = null;
    public static MenuWindow Current;
    public MenuWindow()
    {
        InitializeComponent();
        Load();
        Current = this;
    }

    public void Load()
    {
        // A new context on each call means a reload queries the database again instead of reusing
        // entities tracked by an earlier context.
        context = new DemoBicycleContext();
        orders = new List<Order>();

        orders = context.Orders
                   .Include(x => x.OrderType)
                   .Include(x => x.Adress)
                   .Include(x => x.OrderProducts)
                   .ThenInclude(x => x.Product).ToList();


        OrdersItemsControl.ItemsSource = orders;
    }

    private void Border_DoubleTapped(object? sender, TappedEventArgs e)
    {
        var border = sender as Border;
        var order = border.DataContext as Order;

        // A border whose DataContext isn't an Order gives null here, so no dialog opens.
        if (order == null)
            return;

        new OrderWindow(order).ShowDialog(this);
    }

    private void Button_Click(object? sender, RoutedEventArgs e)
    {
        new OrderWindow().ShowDialog(this);
    }
}
