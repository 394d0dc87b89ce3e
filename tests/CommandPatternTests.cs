/*
 * Checks how CommandService ties elements to named Command objects. An element gets a command name
 * and a parameter through attached setters. Raising the element's event then runs the Command of
 * that name that exists at that moment, with the stored parameter. A CommandSubscription adds an
 * event of another element type to this wiring.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xunit;
using ZenvoVo.CommandPattern;

namespace ZenvoVo.Tests
{
    public class CommandPatternTests
    {
        /// <summary>
        /// A type of its own, so the subscription added in the second test, keyed by ElementType,
        /// matches nothing else.
        /// </summary>
        private class SubscribedComboBox : ComboBox { }

        /// <summary>
        /// Records each parameter that the command's Executed event receives, in order.
        /// </summary>
        private static List<object> Listen(Command command)
        {
            List<object> parameters = new List<object>();
            command.Executed += (sender, e) => parameters.Add(e.Parameter);
            return parameters;
        }

        [Fact]
        public void A_button_runs_the_command_of_its_name_with_its_parameter_and_a_new_command_replaces_the_old()
        {
            List<object> first = Listen(new Command("CommandPatternTests.Click"));
            Button button = new Button();
            CommandService.SetCommand(button, "CommandPatternTests.Click");
            CommandService.SetCommandParameter(button, "cat");
            button.PerformClick();

            // A second Command registered under the same name takes over. The first list keeps
            // only its single entry, so the second click reached only the new command.
            List<object> second = Listen(new Command("CommandPatternTests.Click"));
            button.PerformClick();

            Assert.Equal(new object[] { "cat" }, first);
            Assert.Equal(new object[] { "cat" }, second);
        }

        [Fact]
        public void A_subscription_added_after_the_element_got_its_command_reaches_it_and_passes_a_null_parameter_on()
        {
            List<object> received = Listen(new Command("CommandPatternTests.Select"));
            SubscribedComboBox combo = new SubscribedComboBox();
            combo.Items.Add(new TextBlock());
            CommandService.SetCommand(combo, "CommandPatternTests.Select");

            // The subscription is added after SetCommand, yet the selection change below still
            // runs the command.
            CommandSubscription.CommandSubscriptions.Add(new CommandSubscription
            {
                ElementType = typeof(SubscribedComboBox),
                EventName = "SelectionChanged",
                EventHandler = new SelectionChangedEventHandler((sender, e) => CommandService.ExecuteCommand(sender, null, "SelectionChanged"))
            });
            combo.SelectedIndex = 0;

            // A null parameter passed to ExecuteCommand reaches the handler as null.
            Assert.Equal(new object[] { null }, received);
        }
    }
}
