namespace ZenvoVo.CommandPattern
{
    /// <summary>
    /// Base of a set of commands.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Gives a new command of that name, which replaces any earlier one.
        /// </summary>
        protected Command CreateCommand(string name)
        {
            return new Command(name);
        }
    }
}
