/*
 * Drives the real menu and order windows on Avalonia's headless platform against the app's own
 * PostgreSQL database, then checks both the database and the menu's order list. The helpers show
 * the menu on its second tab and raise clicks and double-taps directly. They flush the UI
 * dispatcher after each action, so handlers and bindings have run before any assertion. The edit
 * and delete tests insert a known order with MakeOrder and delete it, with its id-10 rows, through
 * Remove in a finally block. The create test expects the first rows of each combo box to have ids
 * 1, 2 and 3 in order.
 */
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

namespace demoBicycle.Tests;

public class WindowTests
{
    /// <summary>
    /// The assembly's AvaloniaTestApplication attribute names this class, so every AvaloniaFact
    /// runs App on the headless platform.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    static MenuWindow ShowMenu()
    {
        var menu = new MenuWindow();
        menu.Show();
        // Single fails unless the menu has exactly one TabControl. Index 1 selects the second tab,
        // and its visual tree is where the order borders and buttons are searched.
        menu.GetVisualDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        // Runs queued dispatcher work, so the tab switch and its layout finish before the caller
        // looks for controls.
        Dispatcher.UIThread.RunJobs();
        return menu;
    }

    static void Click(Button button)
    {
        // Raising ClickEvent directly reaches the button's Click handlers without simulated
        // pointer input.
        button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // Handlers may queue work such as opening or closing windows; running it here lets
        // assertions see the result.
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Picks the first button, in visual-tree order, whose content is exactly that string. If no
    /// button matches, First throws.
    /// </summary>
    static void Click(Window window, string content) => Click(window.GetVisualDescendants().OfType<Button>().First(b => b.Content as string == content));

    /// <summary>
    /// FindControl returns null for an unknown name, so a misspelt name shows up as a
    /// NullReferenceException where the result is used.
    /// </summary>
    static T Named<T>(Window window, string name) where T : Control => window.FindControl<T>(name)!;

    // The control of type T (exactly, so not a NumericUpDown's RepeatButton) in the line of the product.
    static T InLine<T>(Window window, int productId) where T : Control
        => window.GetVisualDescendants().OfType<T>().First(c => c.GetType() == typeof(T) && c.DataContext is OrderProduct line && line.ProductId == productId);

    /// <summary>
    /// Copies whatever collection the menu has bound at the moment of the call. The cast fails if
    /// the items are not Orders.
    /// </summary>
    static List<Order> Listed(MenuWindow menu) => ((IEnumerable<Order>)menu.FindControl<ItemsControl>("OrdersItemsControl")!.ItemsSource!).ToList();

    /// <summary>
    /// Inserts one order with the given (product id, amount) lines and returns the id the database
    /// assigned on SaveChanges. EF Core fills each line's OrderId through the navigation and
    /// inserts the new address, user and status with the order.
    /// </summary>
    static int MakeOrder(params (int Product, int Amount)[] lines)
    {
        using var context = new DemoBicycleContext();
        // Its address, user and status get id 10, after a gap in the ids.
        var order = new Order { OrderDate = new DateOnly(2026, 1, 2), OrderDeliviry = new DateOnly(2026, 1, 9), Code = 7000,
            Adress = new Adress { Id = 10, Name = "Gap" }, User = new User { Id = 10, Name = "Gap" }, OrderType = new OrderType { Id = 10, Name = "Gap" } };
        foreach (var line in lines)
            order.OrderProducts.Add(new OrderProduct { ProductId = line.Product, Amount = line.Amount });
        context.Orders.Add(order);
        context.SaveChanges();
        return order.Id;
    }

    static OrderWindow Open(MenuWindow menu, int id)
    {
        // Raises DoubleTapped on the Border bound to that order. It then expects the menu to own
        // exactly one window, which must be an OrderWindow.
        menu.GetVisualDescendants().OfType<Border>().First(b => b.DataContext is Order order && order.Id == id)
            .RaiseEvent(new TappedEventArgs(InputElement.DoubleTappedEvent, null!));
        Dispatcher.UIThread.RunJobs();
        return (OrderWindow)menu.OwnedWindows.Single();
    }

    /// <summary>
    /// Deletes the lines, then the order, then the address, user and status it pointed to, so no
    /// row is removed while another still refers to it. ExecuteDelete runs as SQL without loading
    /// rows, and matching nothing is not an error.
    /// </summary>
    static void Remove(int id)
    {
        using var context = new DemoBicycleContext();
        context.OrderProducts.Where(x => x.OrderId == id).ExecuteDelete();
        context.Orders.Where(x => x.Id == id).ExecuteDelete();
        context.Adresses.Where(x => x.Id == 10).ExecuteDelete();
        context.Users.Where(x => x.Id == 10).ExecuteDelete();
        context.OrderTypes.Where(x => x.Id == 10).ExecuteDelete();
    }

    [AvaloniaFact]
    public void MenuListsOrdersWithStatusAddressAndDeliveryDate()
    {
        var orders = new DemoBicycleContext().Orders.Include(x => x.OrderType).Include(x => x.Adress).ToList();
        var texts = ShowMenu().GetVisualDescendants().OfType<TextBlock>().Select(t => t.Text).ToList();

        // Without at least one order the loop below would check nothing.
        Assert.NotEmpty(orders);
        foreach (var order in orders)
        {
            Assert.Contains($"Статус заказа: {order.OrderType.Name}", texts);
            Assert.Contains($"Адрес пункта выдачи: {order.Adress.Name}", texts);
            // DateOnly.ToString uses the current culture's short date, so this matches only text
            // formatted the same way.
            Assert.Contains(order.OrderDeliviry.ToString(), texts);
        }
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
        // With nothing chosen the save must be refused, and the window stays open.
        Click(window, "Создать");
        Assert.True(window.IsVisible);

        // Indices 1, 1 and 0 are expected below as ids 2, 2 and 1.
        Named<ComboBox>(window, "AdressComboBox").SelectedIndex = 1;
        Named<ComboBox>(window, "UserComboBox").SelectedIndex = 1;
        Named<ComboBox>(window, "OrderTypeComboBox").SelectedIndex = 0;
        // A code that is not an integer must also keep the window open.
        Named<TextBox>(window, "CodeTextBox").Text = "90x1";
        Click(window, "Создать");
        Assert.True(window.IsVisible);
        Named<TextBox>(window, "CodeTextBox").Text = "9001";
        // Product indices 0 and 2 become lines for products 1 and 3.
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 2;
        Click(window, "+");
        // Product 1's amount becomes 4, and the button in product 3's line removes that line, so
        // only (1, 4) should be saved.
        InLine<NumericUpDown>(window, 1).Value = 4;
        Click(InLine<Button>(window, 3));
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
            // Deletes the new order and its line even when an assertion fails.
            Remove(saved.Id);
        }
    }

    [AvaloniaFact]
    public void PlusAddsOnlyAChosenProductOnceAndCloseSavesNothing()
    {
        // Counting first lets closing without saving be checked as an unchanged number of orders.
        var count = new DemoBicycleContext().Orders.Count();
        var menu = ShowMenu();
        Click(menu, "Создать");
        var window = menu.OwnedWindows.Single();
        var lines = Named<ListBox>(window, "ProductsListBox");

        // With no product chosen, + must add nothing.
        Click(window, "+");
        Assert.Equal(0, lines.ItemCount);
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        // The same product is chosen again, and a second + for it must not add a second line.
        Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 0;
        Click(window, "+");
        Assert.Equal(1, lines.ItemCount);

        // Delete on an unsaved order must close its window; otherwise the Single call two lines
        // below would find two owned windows.
        Click(window, "Удалить");
        Click(menu, "Создать");
        Click(menu.OwnedWindows.Single(), "Выйти");
        Assert.Empty(menu.OwnedWindows);
        Assert.Equal(count, new DemoBicycleContext().Orders.Count());
    }

    [AvaloniaFact]
    public void EditSavesTheChangesAndExactlyTheLinesShown()
    {
        var id = MakeOrder((1, 1), (2, 2));
        try
        {
            var menu = ShowMenu();
            var window = Open(menu, id);
            Assert.Equal(new DateTimeOffset(2026, 1, 9, 0, 0, 0, TimeSpan.Zero), Named<DatePicker>(window, "DeliveryDatePicker").SelectedDate);
            // Index 2 for id 10 means each list holds two rows before the gap; a position of id
            // minus 1 would give 9.
            Assert.Equal((2, 2, 2), (Named<ComboBox>(window, "AdressComboBox").SelectedIndex, Named<ComboBox>(window, "UserComboBox").SelectedIndex, Named<ComboBox>(window, "OrderTypeComboBox").SelectedIndex));

            Named<TextBox>(window, "CodeTextBox").Text = "7001";
            // Product 2's line is then removed, and product 3 (index 2) is added with a default
            // amount expected to be 1.
            InLine<NumericUpDown>(window, 1).Value = 5;
            Click(InLine<Button>(window, 2));
            Named<ComboBox>(window, "ProductComboBox").SelectedIndex = 2;
            Click(window, "+");
            Click(window, "Создать");

            var saved = new DemoBicycleContext().Orders.Include(x => x.OrderProducts).Single(x => x.Id == id);
            // Untouched fields keep their values: order date 2026-01-02 and the id-10 foreign
            // keys.
            Assert.Equal((7001, new DateOnly(2026, 1, 2), 10, 10, 10), (saved.Code, saved.OrderDate, saved.AdressId, saved.UserId, saved.OrderTypeId));
            // The saved lines must equal those shown, with product 2's row deleted rather than
            // kept.
            Assert.Equal(new[] { (1, 5), (3, 1) }, saved.OrderProducts.OrderBy(x => x.ProductId).Select(x => (x.ProductId, x.Amount)));
            // The menu's list must show the new code.
            Assert.Equal(7001, Listed(menu).Single(x => x.Id == id).Code);
            Assert.False(window.IsVisible);
        }
        finally
        {
            Remove(id);
        }
    }

    [AvaloniaFact]
    public void DeleteRemovesTheOrderWithItsLines()
    {
        var id = MakeOrder((3, 2));
        try
        {
            var menu = ShowMenu();
            var window = Open(menu, id);
            Click(window, "Удалить");

            // A fresh context reads the database rather than anything tracked earlier.
            var context = new DemoBicycleContext();
            Assert.False(context.Orders.Any(x => x.Id == id));
            Assert.False(context.OrderProducts.Any(x => x.OrderId == id));
            Assert.DoesNotContain(Listed(menu), x => x.Id == id);
            Assert.False(window.IsVisible);
        }
        finally
        {
            // Runs even after a successful delete; it still clears any id-10 rows left behind.
            Remove(id);
        }
    }
}
