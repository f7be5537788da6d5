/*
 * Editor window that creates, updates or deletes one order and its product lines. Load fills the
 * combo boxes from a fresh database context and binds the list box to the in-memory product
 * collection. The editing constructor then swaps in another context and reads the stored order and
 * its lines from it. Save and delete work through that context and refresh the menu window before
 * closing.
 */
using Avalonia.Controls;
using demoBicycle.Context;
using demoBicycle.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace demoBicycle.Windows;

public partial class OrderWindow : Window
{
    /// <summary>
    /// The entity that is saved. In edit mode it is read from the same context that later calls
    /// SaveChanges, so changes to its fields are tracked.
    /// </summary>
    Order order = null;
    /// <summary>
    /// Working copy of the order's lines, which the list box shows. Save writes it back, so adding
    /// or removing entries has no effect until then.
    /// </summary>
    ObservableCollection<OrderProduct> products = new ObservableCollection<OrderProduct>();
    DemoBicycleContext context = null;
    bool IsEdit = false;
    public OrderWindow()
    {
        InitializeComponent();
        Load();
        // Seeds today's date for both date fields through bindings. The saved values are read from
        // the pickers into the order field.
        DataContext = new Order() { OrderDate= DateOnly.FromDateTime(DateTime.Now), OrderDeliviry = DateOnly.FromDateTime(DateTime.Now)};

    }
    public OrderWindow(Order order)
    {
        InitializeComponent();
        Load();
        // Replaces the context made by Load, so the order and its lines come from the context that
        // saves them.
        context = new DemoBicycleContext();
        this.order = context.Orders.First(x => x.Id == order.Id);
        IsEdit = true;


        OrderDatePicker.SelectedDate = new DateTimeOffset(this.order.OrderDate, TimeOnly.MinValue, TimeSpan.Zero);
        DeliveryDatePicker.SelectedDate = new DateTimeOffset(this.order.OrderDeliviry, TimeOnly.MinValue, TimeSpan.Zero);
        AdressComboBox.SelectedItem = AdressComboBox.Items.OfType<Adress>().FirstOrDefault(x => x.Id == this.order.AdressId);
        UserComboBox.SelectedItem = UserComboBox.Items.OfType<User>().FirstOrDefault(x => x.Id == this.order.UserId);
        CodeTextBox.Text = Convert.ToString(this.order.Code);
        OrderTypeComboBox.SelectedItem = OrderTypeComboBox.Items.OfType<OrderType>().FirstOrDefault(x => x.Id == this.order.OrderTypeId);
        // Include loads each line's Product so the list can show it.
        var productOrders = context.OrderProducts.Include(x => x.Product).Where(x => x.OrderId == this.order.Id);
        foreach (var item in productOrders)
        {
            products.Add(item);
        }
    }

    public async Task Load()
    {

        context = new DemoBicycleContext();
        order = new Order();
        // The sets are bound directly, so filling each box runs a database query.
        AdressComboBox.ItemsSource = context.Adresses;
        UserComboBox.ItemsSource = context.Users;
        OrderTypeComboBox.ItemsSource = context.OrderTypes;
        ProductComboBox.ItemsSource = context.Products;
        ProductsListBox.ItemsSource = products;
    }

    private void Button_Click(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        Close();
    }

    private void Button_Click_1(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Без адреса, пользователя или статуса, или с нечисловым кодом заказ не сохраняется; нетронутый код (null) Convert.ToInt32 читает как 0
        if (AdressComboBox.SelectedItem == null || UserComboBox.SelectedItem == null || OrderTypeComboBox.SelectedItem == null
            || (CodeTextBox.Text != null && !int.TryParse(CodeTextBox.Text, out _)))
        {
            return;
        }
        // Both date pickers must hold a value, because .Value on an empty selection throws.
        order.OrderDate = DateOnly.FromDateTime(OrderDatePicker.SelectedDate.Value.DateTime);
        order.OrderDeliviry = DateOnly.FromDateTime(DeliveryDatePicker.SelectedDate.Value.DateTime);
        order.AdressId = (AdressComboBox.SelectedItem as Adress).Id;
        order.UserId = (UserComboBox.SelectedItem as User).Id;
        order.Code = Convert.ToInt32(CodeTextBox.Text);
        order.OrderTypeId = (OrderTypeComboBox.SelectedItem as OrderType).Id;


        if (IsEdit)
        {
            // Edit mode deletes every stored line and re-adds the collection, so the database ends
            // up matching the list.
            context.OrderProducts.RemoveRange(context.OrderProducts.Where(x => x.OrderId == order.Id));
        }
        else
        {
            context.Orders.Add(order);
        }
        foreach (var product in products)
        {
            // Lines link through the Order navigation, so a new order's generated key reaches them
            // on SaveChanges.
            context.OrderProducts.Add(new OrderProduct { Order = order, ProductId = product.ProductId, Amount = product.Amount });
        }
        context.SaveChanges();
        MenuWindow.Current.Load();
        Close();
    }

    private void Button_Click_2(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // An unsaved order has nothing stored to delete, so the window just closes.
        if (!IsEdit)
        {
            Close();
            return;
        }
        var productOrders = context.OrderProducts.Where(x => x.OrderId == order.Id);
        // Lines are removed together with their order before the single SaveChanges.
        context.OrderProducts.RemoveRange(productOrders);
        context.Orders.Remove(order);
        context.SaveChanges();
        MenuWindow.Current.Load();
        Close();
    }

    private void Button_Click_3(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        var selectedProduct = ProductComboBox.SelectedItem as Product;

        if (selectedProduct != null)
        {
            // Проверяем, есть ли уже такой продукт в OrderProduct
            if (products.Any(x => x.ProductId == selectedProduct.Id))
            {
                return;
            }

            var newOrderProduct = new OrderProduct
            {
                Product = selectedProduct,
                ProductId = selectedProduct.Id,
                Amount = 1,
            };

            products.Add(newOrderProduct);

            // Clearing the selection lets the next product be picked from scratch.
            ProductComboBox.SelectedItem = null;
        }
    }

    private void Button_Click_4(object? sender, Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Each row's button takes the row's OrderProduct as its DataContext, which identifies the
        // line to drop.
        if (sender is Button button && button.DataContext is OrderProduct product)
        {
            products.Remove(product);
        }
    }
}
