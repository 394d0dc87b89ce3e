/*
 * Holds five static Command objects, each built once with its name in the static constructor,
 * which the view model subscribes to by their Executed events.
 */
using ZenvoVo.CommandPattern;

namespace LiveSearch_SimpleImageSearch.Commands
{
    public static class SearchCommands
    {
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
