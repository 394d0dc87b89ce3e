using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZenvoVo.CommandPattern;

namespace MashupImageSearch
{
    /// <summary>
    /// Registers one global SelectionChanged subscription for every Selector so selection changes
    /// are routed to commands.
    /// </summary>
    public class CommandEventRegister
    {
        private static CommandEventRegister _commandRegister;

        private CommandEventRegister()
        {
            // See Also: How to subscribe other different types of event parameters? 
            // http://zenvovo.codeplex.com/wikipage?title=How%20to%20subscribe%20other%20different%20types%20of%20event%20parameters?
            CommandSubscription.CommandSubscriptions.Add(
                    new CommandSubscription()
                    {
                        ElementType = typeof(Selector),
                        EventName = "SelectionChanged",
                        EventHandler = new SelectionChangedEventHandler(CommandSubscriptions_SelectionChanged)
                    });
        }

        /// <summary>
        /// Creates the registrar at most once, so the subscription is added only on the first call;
        /// not guarded against concurrent calls.
        /// </summary>
        public static void Init()
        {
            if (_commandRegister == null)
                _commandRegister = new CommandEventRegister();

        }

        private void CommandSubscriptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object commandArgs = null;
            // With no added items, such as when a selection is cleared, the command runs with a
            // null argument.
            if (e.AddedItems != null && e.AddedItems.Count > 0)
                commandArgs=e.AddedItems[0];

            // When the selected item is itself a UI element, such as a TextBlock inside a
            // ComboBox, its index is passed instead so commands receive a plain value.
            if (commandArgs!=null && commandArgs is UIElement)
            {
                // There are two solutions which are to pass a parameter to the 'command', 
                // first one is to pass the dependency element like TextBlock through the command parameter or 
                // second one is to pass a value through it. 

                // Pass a value to the command parameters.
                commandArgs = (sender as Selector).SelectedIndex;
            }

            // The command is looked up by the event name "SelectionChanged" on the sender.
            CommandService.ExecuteCommand(sender, commandArgs, "SelectionChanged");
        }
    }
}
