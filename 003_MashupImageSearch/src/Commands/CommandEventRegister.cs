using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using ZenvoVo.CommandPattern;


namespace MashupImageSearch.Commands
{
    public class CommandEventRegister
    {
        private static CommandEventRegister _commandRegister;

        /// <summary>
        /// Registers one SelectionChanged subscription for every Selector, so ListBox and ComboBox
        /// alike raise commands.
        /// </summary>
        private CommandEventRegister()
        {
            //Selector
            CommandSubscription.CommandSubscriptions.Add(
                new CommandSubscription()
                {
                    ElementType = typeof(Selector),
                    EventName = "SelectionChanged",
                    EventHandler = new SelectionChangedEventHandler(CommandSubscriptions_SelectionChanged)
                }
                );
        }

        public static void Init()
        {
            // Not locked, so Init should run on the UI thread; later calls add no second
            // subscription.
            if (_commandRegister == null)
                _commandRegister = new CommandEventRegister();
        }


        private void CommandSubscriptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            Object args = null;
            // Only the first added item is passed on; when the selection is cleared, args stays
            // null.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
                args = e.AddedItems[0];
            //if args is not null and the args(selected item) is a container, 
            //we should hand over the index of the item instead,
            //otherwise , we shall get the datacontext of container instead of container itself
            //and don't know which container we are handling
            if (args != null && args is UIElement)
            {
                // SelectedIndex stands in for a UIElement item, so the handler can tell which
                // container was picked; it is -1 if nothing is selected.
                args = (sender as Selector).SelectedIndex;
            }
            CommandService.ExecuteCommand(sender, args, "SelectionChanged");
        }
    }
}
