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
}
