/*
 * Tests SaveHandler.saveData's bookkeeping on its own, then the save file's writes and reads in
 * the running game. The second test deletes CRIMSON.XML under SaveDevice.RootFolder before each
 * step, so the file's presence afterwards proves that step wrote it. It changes Guide.IsTrialMode
 * and the shared save, and its finally block restores trial mode, deletes the file, installs a
 * fresh save and rebuilds the medals.
 */
using System.IO;
using System.Linq;
using EasyStorage;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace ProjectCrimsonNinja.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        readonly GameFixture game;
        public SaveTests(GameFixture game) { this.game = game; }

        [Fact]
        public void SaveDataKeepsDistinctLevelsAndBestTruncatedTimes()
        {
            SaveHandler.saveData data = new SaveHandler.saveData();
            // Repeated level and collectible imprints are ignored, so each list keeps a single
            // entry.
            data.ImprintLevel(2, 3);
            data.ImprintLevel(2, 3);
            data.ImprintCollectible(1, 1);
            data.ImprintCollectible(1, 1);
            Assert.Single(data.levelsComplete);
            Assert.Single(data.collectiblesCollected);
            Assert.True(data.ContainsLevel(2, 3) && data.ContainsCollectible(1, 1));
            Assert.False(data.ContainsLevel(3, 2));

            // Times are given in frames at 60 per second and kept as whole seconds, truncated:
            // 7325 / 60 = 122.08 gives 122; a record is replaced only by a strictly lower
            // truncated time.
            data.AddTime(0, 1, 7325);   // 122 s
            data.AddTime(0, 1, 9000);   // slower: kept at 122
            data.AddTime(0, 2, 659);    // 10 s
            data.AddTime(0, 2, 610);    // 10.16 truncates to 10, not lower: kept
            data.AddTime(0, 2, 599);    // 9 s: better
            Assert.Equal(122, data.ReturnTime(0, 1));
            Assert.Equal(9, data.ReturnTime(0, 2));
            // An unrecorded level returns 0, and the total of 131 is 122 + 9 over the two records.
            Assert.Equal(0, data.ReturnTime(4, 4));
            Assert.Equal(131, data.ReturnTotalTime());
            Assert.Equal(2, data.AmountOfTimeRecords);
        }

        [Fact]
        public void OnlyThePaidGameSavesOnPurchaseLevelLoadAndMedalAndLoadsWhenTheDeviceIsSelected()
        {
            string file = Path.Combine(SaveDevice.RootFolder, "Mute Crimson", "CRIMSON.XML");
            game.Home();
            try
            {
                // In trial a level load writes nothing; the purchase writes the save.
                game.Do(() => { if (File.Exists(file)) File.Delete(file); });
                game.Play(0, 1);
                Assert.False(File.Exists(file));
                game.Home();
                // Leaving trial mode stands for the purchase; the wait allows up to 5 s for the
                // file to appear.
                game.Do(() => Guide.IsTrialMode = false);
                game.Wait(() => File.Exists(file), 5);

                game.Do(() => File.Delete(file));
                game.Play(0, 2);
                Assert.True(File.Exists(file));
                // The file is XML, and loading level (0, 2) records 2 as LastChapter.
                Assert.Contains("<LastChapter>2</LastChapter>", File.ReadAllText(file));

                game.Home();
                game.Do(() =>
                {
                    File.Delete(file);
                    // The medals are rebuilt before GameComplete is set, so medal 1 unlocks during
                    // this test and the save that unlock triggers can be checked.
                    game.Game.Components.OfType<MedalHandler>().First().BuildMedals();
                    SaveHandler.GameSaveData.GameComplete = true;
                });
                game.Wait(() => MedalHandler.medalList[1].Unlocked, 5);
                Assert.True(File.Exists(file));

                game.Do(() =>
                {
                    // A save with LastLevel 4 is written and memory is reset, so only reading the
                    // file back after the device prompt can restore 4.
                    SaveHandler.GameSaveData = new SaveHandler.saveData { LastLevel = 4 };
                    SaveHandler.Save();
                    SaveHandler.GameSaveData = new SaveHandler.saveData();
                    SaveHandler.SaveDevice.PromptForDevice();
                });
                game.Wait(() => SaveHandler.GameSaveData.LastLevel == 4, 5);
            }
            finally
            {
                game.Do(() =>
                {
                    Guide.IsTrialMode = true;
                    File.Delete(file);
                    SaveHandler.GameSaveData = new SaveHandler.saveData();
                    // The medals are rebuilt against the fresh save, so the unlock from this test
                    // is not carried into later ones.
                    game.Game.Components.OfType<MedalHandler>().First().BuildMedals();
                });
                game.Home();
            }
        }
    }
}
