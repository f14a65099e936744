/*
 * Checks that YmGadgetSettings keeps a separate pinned-contact list for each UserName, and that a
 * new instance reading the same FileName gets those lists back.
 */
using System.IO;
using Xunit;
using Yahoo.Messenger.YmGadgetWPF;

namespace YmGadget.Tests
{
    public class YmGadgetSettingsTests
    {
        [Fact]
        public void PinnedContactsOfEachUserComeBackFromTheSettingsFile()
        {
            string file = Path.GetTempFileName();
            try
            {
                // one gadget run: alice pins two contacts, bob one, then bob unpins his
                YmGadgetSettings settings = new YmGadgetSettings { FileName = file };
                settings.UserName = "alice";
                settings.AddContact("carol");
                settings.AddContact("dave");
                // Adding carol a second time is expected to leave a single carol, kept in
                // insertion order, as the equality check after reloading demands.
                settings.AddContact("carol");
                settings.UserName = "bob";
                // Changing UserName changes which list Contacts shows, so bob starts empty.
                Assert.Empty(settings.Contacts);
                settings.AddContact("erin");
                settings.RemoveContact("erin");

                // the next run reads the file again
                YmGadgetSettings reloaded = new YmGadgetSettings { FileName = file };
                reloaded.UserName = "alice";
                Assert.Equal(new[] { "carol", "dave" }, reloaded.Contacts);
                reloaded.UserName = "bob";
                // Bob added and then removed erin, so his reloaded list is expected to be empty.
                Assert.Empty(reloaded.Contacts);
            }
            finally
            {
                // GetTempFileName creates the file on disk, so it is deleted even when an
                // assertion fails.
                File.Delete(file);
            }
        }
    }
}
