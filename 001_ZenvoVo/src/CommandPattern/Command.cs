using System;

namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// A command found by its name. A new command under the same name replaces this one, and this
    /// one's handlers get no more executions.
    /// </summary>
    public class Command
    {
        public Command(string name)
        {
            Name = name;
            CommandService.Register(this);
        }

        public string Name { get; private set; }

        public event EventHandler<ExecutedEventArgs> Executed;

        public void Execute(object parameter)
        {
            if (Executed != null)
            {
                Executed(this, new ExecutedEventArgs() { Parameter = parameter });
            }
        }
    }
}
