/*
 * Saves the left paddle's stats under six combinations of player, game mode and difficulty, then
 * loads each combination back. It also reads the save file as XML to check its layout. The player,
 * the menu selections, the stats array and the storage globals are all shared game state, so each
 * is captured first and put back in the finally block. The save file's original bytes are put back
 * there too.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SharedCode;
using Xunit;

namespace Pong.Tests
{
    /// <summary>
    /// The stats file's rules, beyond the match-end save of job 11: one entry per profile, mode and
    /// difficulty in one file, whether the paddle's player is a session's or a signed-in profile, and
    /// none for the tutorial. The file is put back as it was.
    /// </summary>
    [Collection("Game")]
    public class StatsRuleTests
    {
        private readonly GameFixture mGame;
        public StatsRuleTests(GameFixture game) { mGame = game; }

        [Fact]
        public void EachProfileModeAndDifficultyKeepsItsOwnStatsAndTheTutorialNeitherSavesNorLoads()
        {
            string result = mGame.Get(() =>
            {
                Paddle paddle = Game1.mVariables.Paddle_Left;
                Enums.MainMenu mode = Menus.mMainMenu_SelectedItem;
                Enums.Difficulty difficulty = Menus.mDifficulty_SelectedItem;
                int[] stats = paddle.m_Stats_Player;
                PlayerBase player = paddle.m_player;
                StorageDevice device = Variables.mStorageDevice;
                StorageContainer container = Variables.mStorageContainer;
                // Before the main menu the game has not asked for its storage device yet.
                if (device == null) { Variables.mStorageDevice = Guide.EndShowStorageDeviceSelector(Guide.BeginShowStorageDeviceSelector(PlayerIndex.One, null, null)); }
                // PlayerStats_Load runs before Variables.mStorageContainer.Path is read on the
                // next line, which needs the container to be set.
                Menus.mMainMenu_SelectedItem = Enums.MainMenu.Local;
                paddle.PlayerStats_Load();
                string file = Path.Combine(Variables.mStorageContainer.Path, "savegame.sav");
                // Null when there was no save file, which tells the finally block to delete the
                // file rather than rewrite it.
                byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
                // A local session supplies a network gamer, so stats can be keyed by a session
                // player as well as by a signed-in profile.
                NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, Gamer.SignedInGamers.Take(1), 2, 0, new NetworkSessionProperties());
                PlayerBase gamer = new NetworkPlayer(session.LocalGamers[0]);
                PlayerBase signedIn = new LocalPlayer(Gamer.SignedInGamers[0]);
                Action<PlayerBase, Enums.MainMenu, Enums.Difficulty> use = (p, m, d) =>
                {
                    paddle.m_player = p;
                    Menus.mMainMenu_SelectedItem = m;
                    Menus.mDifficulty_SelectedItem = d;
                };
                // Fills the array with -1 first, so Distinct shows what the load did: ten saved
                // values come back as a list, a key never saved loads ten zeros as "0", and a load
                // that writes nothing leaves "-1".
                Func<PlayerBase, Enums.MainMenu, Enums.Difficulty, string> load = (p, m, d) =>
                {
                    use(p, m, d);
                    paddle.m_Stats_Player = Enumerable.Repeat(-1, 10).ToArray();
                    paddle.PlayerStats_Load();
                    return string.Join(",", paddle.m_Stats_Player.Distinct());
                };
                try
                {
                    // A null player is stored under CPU: this first entry, Local and Normal, is
                    // the one the XPath CPU/Local/Normal reads back as 100 and 101.
                    foreach (var entry in new[] { Tuple.Create((PlayerBase)null, Enums.MainMenu.Local, Enums.Difficulty.Normal, 100),
                        Tuple.Create((PlayerBase)null, Enums.MainMenu.Local, Enums.Difficulty.Hard, 200),
                        Tuple.Create((PlayerBase)null, Enums.MainMenu.SystemLink, Enums.Difficulty.Normal, 300),
                        Tuple.Create(gamer, Enums.MainMenu.Local, Enums.Difficulty.Normal, 400),
                        Tuple.Create(signedIn, Enums.MainMenu.Local, Enums.Difficulty.Easy, 600),
                        Tuple.Create((PlayerBase)null, Enums.MainMenu.Tutorial, Enums.Difficulty.Easy, 500) })
                    {
                        use(entry.Item1, entry.Item2, entry.Item3);
                        // Each entry saves its base plus the index, e.g. 100 gives 100 to 109, so
                        // every value is distinct and index 0 (matches won) can be told apart from
                        // 1 (matches played).
                        paddle.m_Stats_Player = Enumerable.Repeat(entry.Item4, 10).Select((v, i) => v + i).ToArray();
                        paddle.PlayerStats_Save();
                    }
                    XmlDocument doc = new XmlDocument();
                    doc.Load(file);
                    // The tutorial's 500 entry never shows: its load yields -1 and the file has no
                    // CPU/Tutorial node.
                    return string.Join(" ", load(null, Enums.MainMenu.Local, Enums.Difficulty.Normal), load(null, Enums.MainMenu.Local, Enums.Difficulty.Hard),
                        load(null, Enums.MainMenu.SystemLink, Enums.Difficulty.Normal), load(gamer, Enums.MainMenu.Local, Enums.Difficulty.Normal),
                        load(signedIn, Enums.MainMenu.Local, Enums.Difficulty.Easy),
                        load(null, Enums.MainMenu.Local, Enums.Difficulty.Easy), load(null, Enums.MainMenu.Tutorial, Enums.Difficulty.Easy),
                        doc.DocumentElement.SelectSingleNode("CPU/Local/Normal/MatchesWon").InnerText, doc.DocumentElement.SelectSingleNode("CPU/Local/Normal/MatchesPlayed").InnerText,
                        doc.DocumentElement.SelectSingleNode("CPU/Tutorial") == null);
                }
                finally
                {
                    if (before == null) { File.Delete(file); } else { File.WriteAllBytes(file, before); }
                    use(player, mode, difficulty);
                    paddle.m_Stats_Player = stats;
                    session.Dispose();
                    // The storage device and container go back last, including null when the game
                    // had not chosen a device yet.
                    Variables.mStorageDevice = device;
                    Variables.mStorageContainer = container;
                }
            });
            // Each entry loads what it saved (in order: the array's index 0 is matches won, 1 matches
            // played); a key never saved loads zeros; the tutorial's stats are neither saved nor loaded.
            Assert.Equal("100,101,102,103,104,105,106,107,108,109 200,201,202,203,204,205,206,207,208,209 300,301,302,303,304,305,306,307,308,309 "
                + "400,401,402,403,404,405,406,407,408,409 600,601,602,603,604,605,606,607,608,609 0 -1 100 101 True", result);
        }
    }
}
