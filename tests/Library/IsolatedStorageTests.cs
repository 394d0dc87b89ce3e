/*
 * Walks one file through IsolateStorageHelper: save, append, load, exists, listing and delete.
 * StorePosition Application and Site are mixed freely, and the expectations need both to reach the
 * same file.
 */
using System.IO.IsolatedStorage;
using Xunit;
using Zenvovo.IsolatedStorage;

namespace ZenvoVo.Tests.Library
{
    public class IsolatedStorageTests
    {
        [Fact]
        public void A_file_is_saved_appended_loaded_listed_and_deleted()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The directory is created through the store first, before the helper saves a file
                // into it.
                store.CreateDirectory("notes/old");
                IsolateStorageHelper.Save("notes/old/a.txt", "black", StorePosition.Application);
                IsolateStorageHelper.Append("notes/old/a.txt", " cat", StorePosition.Site);

                Assert.Equal("black cat", IsolateStorageHelper.Load("notes/old/a.txt", StorePosition.Application));
                Assert.True(IsolateStorageHelper.IsExists("notes/old/a.txt", StorePosition.Site));
                // Listings of the whole store give paths from the root, while GetFiles gives bare
                // names within the folder given.
                Assert.Contains("notes/old", IsolateStorageHelper.GetAllDirectories(store));
                Assert.Contains("notes/old/a.txt", IsolateStorageHelper.GetAllFiles("*.txt", store));
                Assert.Equal(new[] { "a.txt" }, IsolateStorageHelper.GetFiles("*.txt", store, "notes/old"));

                IsolateStorageHelper.Delete("notes/old/a.txt", StorePosition.Site);
                Assert.False(IsolateStorageHelper.IsExists("notes/old/a.txt", StorePosition.Site));
                // Loading a missing file returns an empty string.
                Assert.Equal("", IsolateStorageHelper.Load("notes/old/a.txt", StorePosition.Site));
            }
        }
    }
}
