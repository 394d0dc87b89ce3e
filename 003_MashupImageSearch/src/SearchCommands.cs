/*
 * Declares the application's named commands as static properties and creates them once through a
 * single static instance.
 */
using ZenvoVo.CommandPattern;

namespace MashupImageSearch
{
    public class SearchCommands : ZenvoVo.CommandPattern.Commands
    {
        public static SearchCommands Current { get; set; }

        public static Command Search { get; set; }
        public static Command ShowLargeImage { get; set; }
        public static Command Navigate { get; set; }
        public static Command ChangeService { get; set; }
        public static Command NavigateOriginalImage { get; set; }

        /// <summary>
        /// Current is built first, so the instance constructor has filled every static command
        /// before CommandEventRegister.Init runs.
        /// </summary>
        static SearchCommands()
        {
            SearchCommands.Current = new SearchCommands();
            CommandEventRegister.Init();
        }

        /// <summary>
        /// Each new instance replaces the static commands, so handlers attached to earlier Command
        /// objects no longer hear later executions through these properties.
        /// </summary>
        public SearchCommands()
        {
            SearchCommands.Search = CreateCommand("Search");
            SearchCommands.Navigate = CreateCommand("Navigate");
            SearchCommands.ShowLargeImage = CreateCommand("ShowLargeImage");
            SearchCommands.ChangeService = CreateCommand("ChangeService");
            SearchCommands.NavigateOriginalImage = CreateCommand("NavigateOriginalImage");
        }
    }
}
