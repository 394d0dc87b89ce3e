/*
 * Runs named commands for UI elements. Register fills a table of names. The first time an
 * element's attached Command is set, the element is recorded weakly, a button gets a Click
 * handler, and every CommandSubscription whose ElementType fits is hooked. AttachSubscriptions
 * repeats that hooking over every recorded element still alive, and each element's list of hooked
 * subscriptions keeps an event from getting a second handler. The name is read and looked up only
 * when an event fires, so renaming an element's command or registering the command later needs no
 * rewiring.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// Gives elements their command by name and runs it from their events. A button runs its
    /// command on Click with its CommandParameter; other events come through CommandSubscriptions.
    /// </summary>
    public static class CommandService
    {
        private static Dictionary<string, Command> _commands = new Dictionary<string, Command>();
        /// <summary>
        /// These are weak references, so recording an element does not keep it alive;
        /// AttachSubscriptions drops the collected ones.
        /// </summary>
        private static List<WeakReference> _elements = new List<WeakReference>();
        /// <summary>
        /// An entry here marks an element as set up and lists the subscriptions already hooked on
        /// it; the entry goes away with the element.
        /// </summary>
        private static ConditionalWeakTable<object, List<CommandSubscription>> _attached = new ConditionalWeakTable<object, List<CommandSubscription>>();

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(string), typeof(CommandService), new PropertyMetadata(OnCommandChanged));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object), typeof(CommandService), null);

        public static string GetCommand(DependencyObject element)
        {
            return (string)element.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject element, string value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static object GetCommandParameter(DependencyObject element)
        {
            return element.GetValue(CommandParameterProperty);
        }

        public static void SetCommandParameter(DependencyObject element, object value)
        {
            element.SetValue(CommandParameterProperty, value);
        }

        internal static void Register(Command command)
        {
            // A second command with the same name replaces the first.
            _commands[command.Name] = command;
        }

        /// <summary>
        /// Runs the command that sender has, with exactly the parameter given, null included.
        /// eventName names the event that raised it.
        /// </summary>
        public static void ExecuteCommand(object sender, object parameter, string eventName)
        {
            DependencyObject element = sender as DependencyObject;
            if (element == null) return;

            string name = GetCommand(element);
            Command command;
            // An empty name, or a name that was never registered, does nothing.
            if (string.IsNullOrEmpty(name) || !_commands.TryGetValue(name, out command)) return;

            command.Execute(parameter);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            List<CommandSubscription> done;
            // Only the first change of Command sets the element up, so a later change of name adds
            // no second Click handler.
            if (_attached.TryGetValue(d, out done)) return;

            _attached.Add(d, new List<CommandSubscription>());
            _elements.Add(new WeakReference(d));
            if (d is ButtonBase)
            {
                (d as ButtonBase).Click += (sender, args) => ExecuteCommand(sender, GetCommandParameter((DependencyObject)sender), "Click");
            }
            Attach(d);
        }

        internal static void AttachSubscriptions()
        {
            _elements.RemoveAll(w => !w.IsAlive);
            foreach (WeakReference reference in _elements.ToArray())
            {
                // Target can still be null here if the element was collected after the RemoveAll
                // above.
                object element = reference.Target;
                if (element != null) Attach(element);
            }
        }

        private static void Attach(object element)
        {
            List<CommandSubscription> done;
            // An element that was never given a Command has no entry and is skipped.
            if (!_attached.TryGetValue(element, out done)) return;
            foreach (CommandSubscription subscription in CommandSubscription.CommandSubscriptions)
            {
                // IsInstanceOfType also matches subclasses of ElementType.
                if (done.Contains(subscription) || !subscription.ElementType.IsInstanceOfType(element)) continue;

                // The event is looked up by name on the element's runtime type. If that type has
                // no such event, GetEvent gives null and this line throws before the subscription
                // is recorded.
                element.GetType().GetEvent(subscription.EventName).AddEventHandler(element, subscription.EventHandler);
                done.Add(subscription);
            }
        }
    }
}
