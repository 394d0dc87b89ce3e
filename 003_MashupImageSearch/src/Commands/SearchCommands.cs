/*
 * Holds five named Command objects as static properties, each created once by the static
 * constructor before the class is first used, so all other code shares the same instances.
 */
using ZenvoVo.CommandPattern;

namespace MashupImageSearch.Commands
{
    public static class SearchCommands
    {
        /// <summary>
        /// Setters are public, so any code can replace these instances after the constructor
        /// assigns them.
        /// </summary>
        public static Command Search { get; set; }
        public static Command ShowLargeImage { get; set; }
        public static Command Navigate { get; set; }
        public static Command ChangeService { get; set; }
        public static Command NavigateOriginalImage { get; set; }

        static SearchCommands()
        {
            Search = new Command("Search");
            Navigate = new Command("Navigate");
            ShowLargeImage = new Command("ShowLargeImage");
            ChangeService = new Command("ChangeService");
            NavigateOriginalImage = new Command("NavigateOriginalImage");
        }
    }
}
