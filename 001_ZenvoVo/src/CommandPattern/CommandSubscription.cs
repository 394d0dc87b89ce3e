using System;
using System.Collections.ObjectModel;

namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// Attaches EventHandler to the event EventName of every element of ElementType that has a
    /// command. The handler decides the parameter and calls CommandService.ExecuteCommand.
    /// </summary>
    public class CommandSubscription
    {
        public static ObservableCollection<CommandSubscription> CommandSubscriptions { get; private set; }

        static CommandSubscription()
        {
            CommandSubscriptions = new ObservableCollection<CommandSubscription>();
            // A subscription added after an element got its command still reaches that element.
            CommandSubscriptions.CollectionChanged += (sender, e) => CommandService.AttachSubscriptions();
        }

        public Type ElementType { get; set; }
        public string EventName { get; set; }
        public Delegate EventHandler { get; set; }
    }
}
