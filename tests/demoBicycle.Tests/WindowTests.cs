using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using demoBicycle.Context;
using demoBicycle.Models;
using demoBicycle.Windows;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(demoBicycle.Tests.WindowTests))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace demoBicycle.Tests;

public class WindowTests
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    static MenuWindow ShowMenu()
    {
        var menu = new MenuWindow();
        menu.Show();
        menu.GetVisualDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        Dispatcher.UIThread.RunJobs();
        return menu;
    }

    static void Click(Window window, string content, int index = 0)
    {
        window.GetVisualDescendants().OfType<Button>().Where(b => b.Content as string == content).ElementAt(index)
            .RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    static List<string?> Texts(Window window) => window.GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();

    static List<Order> Listed(MenuWindow menu) => ((IEnumerable<Order>)menu.FindControl<ItemsControl>("OrdersItemsControl")!.ItemsSource!).ToList();

    [AvaloniaFact]
    public void MenuListsOrdersWithStatusAddressAndDeliveryDate()
    {
        var orders = new DemoBicycleContext().Orders.Include(x => x.OrderType).Include(x => x.Adress).ToList();
        var texts = Texts(ShowMenu());

        Assert.NotEmpty(orders);
        foreach (var order in orders)
        {
            Assert.Contains($"Статус заказа: {order.OrderType.Name}", texts);
            Assert.Contains($"Адрес пункта выдачи: {order.Adress.Name}", texts);
            Assert.Contains(order.OrderDeliviry.ToString(), texts);
        }
    }

    static T Named<T>(Window window, string name) where T : Control => window.FindControl<T>(name)!;

    static void Remove(int id)
    {
        using var context = new DemoBicycleContext();
        context.OrderProducts.Where(x => x.OrderId == id).ExecuteDelete();
        context.Orders.Where(x => x.Id == id).ExecuteDelete();
    }

    [AvaloniaFact]
    public void CreateSavesTheOrderWithItsLinesAndListsIt()
    {
        var menu = ShowMenu();
        Click(menu, "Создать");
        var window = (OrderWindow)menu.OwnedWindows.Single();
        var today = DateOnly.FromDateTime(DateTime.Now);
        Assert.Equal(today, DateOnly.FromDateTime(Named<DatePicker>(window, "OrderDatePicker").SelectedDate!.Value.DateTime));
        Assert.Equal(today, DateOnly.FromDateTime(Named<DatePicker>(window, "DeliveryDatePicker").SelectedDate!.Value.DateTime));

        Named<ComboBox>(window, "AdressComboBox").SelectedIndex = 1;
        Named<ComboBox>(window, "UserComboBox").SelectedIndex = 1;
        Named<ComboBox>(window, "OrderTypeComboBox").SelectedIndex = 0;
        Named<TextBox>(window, "CodeTextBox").Text = "9001";
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 2;
        Click(window, "+");
        window.GetVisualDescendants().OfType<NumericUpDown>().First().Value = 4;
        Click(window, "-", 1);
        Click(window, "Создать");

        var saved = new DemoBicycleContext().Orders.Include(x => x.OrderProducts).Single(x => x.Code == 9001);
        try
        {
            Assert.False(window.IsVisible);
            Assert.Equal((today, today, 2, 2, 1), (saved.OrderDate, saved.OrderDeliviry, saved.AdressId, saved.UserId, saved.OrderTypeId));
            var line = Assert.Single(saved.OrderProducts);
            Assert.Equal((1, 4), (line.ProductId, line.Amount));
            Assert.Contains(Listed(menu), x => x.Id == saved.Id);
        }
        finally
        {
            Remove(saved.Id);
        }
    }

    [AvaloniaFact]
    public void PlusAddsOnlyAChosenProductOnceAndCloseSavesNothing()
    {
        var count = new DemoBicycleContext().Orders.Count();
        var menu = ShowMenu();
        Click(menu, "Создать");
        var window = menu.OwnedWindows.Single();
        var lines = Named<ListBox>(window, "ProductsListBox");

        Click(window, "+");
        Assert.Equal(0, lines.ItemCount);
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        Assert.Equal(1, lines.ItemCount);

        Click(window, "Удалить");
        Click(menu, "Создать");
        Click(menu.OwnedWindows.Single(), "Выйти");
        Assert.Empty(menu.OwnedWindows);
        Assert.Equal(count, new DemoBicycleContext().Orders.Count());
    }
}
