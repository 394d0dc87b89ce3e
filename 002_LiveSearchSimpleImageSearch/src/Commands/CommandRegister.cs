/*
 * Makes every Selector in the app raise commands when its selection changes. Init builds the
 * single instance once, which registers one CommandSubscription, and the handler passes the
 * changed selection to CommandService under the "SelectionChanged" name. App calls Init before
 * InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZenvoVo.CommandPattern;

namespace LiveSearch_SimpleImageSearch.Commands
{
    public class CommandRegister
    {
        static CommandRegister _commandRegister;

        private CommandRegister()
        {
            CommandSubscription.CommandSubscriptions.Add(new CommandSubscription
            {
                ElementType = typeof(Selector),
                EventName = "SelectionChanged",
                EventHandler = new SelectionChangedEventHandler(CommandSubscriptions_SelectionChanged)
            });
        }

        public static void Init()
        {
            // A second call finds the instance already built and adds no duplicate subscription.
            if (_commandRegister == null)
                _commandRegister = new CommandRegister();
        }

        private void CommandSubscriptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object parameter = null;
            // If nothing was added (for example, on clearing the selection), the parameter stays
            // null.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
                parameter = e.AddedItems[0];

            // When the added item is itself a UIElement, such as an item declared inside the
            // control, the index is sent instead; picking the third item sends 2.
            if (parameter != null && parameter is UIElement)
            {
                Selector selector = sender as Selector;
                parameter = selector.SelectedIndex;
            }

            CommandService.ExecuteCommand(sender, parameter, "SelectionChanged");
        }
    }
}
