/*
 * Checks that a skin added to SkinManager is created only when it is made current and shown, and
 * that a skin whose assembly cannot be loaded leaves its SkinObject null without throwing.
 * RecordingSkin writes each lifecycle call into a shared list, and the test checks that list.
 */
using System.Collections.Generic;
using Xunit;
using Yahoo.Messenger.YmCore;

namespace YmAppService.Tests
{
    /// <summary>
    /// Stands in for a skin assembly's skin object; records when it is loaded and unloaded.
    /// </summary>
    internal class RecordingSkin : SkinBase
    {
        /// <summary>
        /// Static, so calls on any instance the manager creates reach the test; nothing here clears
        /// it, so the exact-sequence check below relies on this being its only user.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public override void ShowUI(bool bVisible) { Calls.Add("ShowUI " + bVisible); }
        public override void Load() { Calls.Add("Load"); }
        public override void Unload() { Calls.Add("Unload"); }
    }

    public class SkinManagerTests
    {
        [Fact]
        public void Skins_AreLoadedByNameWhenCurrentAndAMissingSkinAssemblyIsTolerated()
        {
            SkinDefinition missing = new SkinDefinition("Other", "Yahoo.Messenger.Skins.YmOther", "Yahoo.Messenger.Skins.YmOtherSkin");
            SkinDefinition recording = new SkinDefinition("Recording", typeof(RecordingSkin).Assembly.GetName().Name, typeof(RecordingSkin).FullName);
            SkinManager.Current.Add(recording);
            SkinManager.Current.Add(missing);
            // Adding definitions creates no skin object, so Load has not run yet.
            Assert.Empty(RecordingSkin.Calls);

            SkinManager.Current.CurrentSkin = recording;
            SkinManager.ShowUI(true);
            SkinManager.Current.CurrentSkin = missing;
            SkinManager.ShowUI(true);

            Assert.IsType<RecordingSkin>(recording.SkinObject);
            Assert.Null(missing.SkinObject);
            // Making the missing skin current unloads the recording one, and the missing skin adds
            // nothing to the list.
            Assert.Equal(new[] { "Load", "ShowUI True", "Unload" }, RecordingSkin.Calls);
        }
    }
}
