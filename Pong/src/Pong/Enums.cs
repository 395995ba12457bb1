/*
 * Nested enums hold the game's named constants: queue targets, screen states, the entries of each
 * menu, player sides, stat and argument slots, search property slots and tutorial steps. Only
 * SearchProperties.LocalMultiPlayer is given an explicit value. Every other member's value is its
 * zero-based position, so inserting or reordering members shifts the integers any code casts to or
 * from. ScreenSide alone is stored as a short.
 */
namespace Pong
{
    public class Enums
    {
        public enum GameQueueTarget
        {
            StartRound,
            SplashToCopyright,
            CopyrightToMainMenu,
            ResetPlayers,
            ShowMatchWinner,
            ResetMatchForGamerJoined,
            BounceTop,
            BounceBottom,
            HaltButtonInput,
            ShowGamerJoined,
            ShowGamerLeft,
            JoinSelectedSession,
            ClearGamerJoined,
            ClearLoadingScreens,
            CreateSession_Local,
            CreateSession_XboxLive,
            ShowLocalPlayerLimitMessage,
            ShowRoundTime,
            ShowNewRecord_FastestWin,
            ShowNewRecord_LongestRound,
            EndRound
        }

        public enum GameState
        {
            Initialize,
            Splash,
            Copyright,
            MainMenu,
            CreditsScreen,
            DifficultyMenu,
            NetworkMenu, 
            NetworkMatchTypeMenu,
            SidesMenu,
            MatchmakingMenu,
            GamePlay,
            RoundOver,
        }

        public enum MainMenu
        {
            Purchase,
            Local,
            XboxLive,
            SystemLink,
            Tutorial,
            Credits,
            Exit,
        }

        public enum NetworkMenu
        {
            Matchmaking,
            CreateMatch, 
            MainMenu
        }

        public enum PauseMenu
        {
            Resume,
            Difficulty,
            InviteFriends,
            Controls,
            Quit,
        }

        public enum PauseMenuScreen
        {
            Main,
            Difficulty,
            Controls
        }

        public enum NetworkMatchTypeMenu
        {
            Public,
            InviteOnly,
            NetworkMenu 
        }

        public enum SidesMenu
        {
            Left,
            Right,
            MainMenu
        }

        public enum Difficulty
        {
            Easy,
            Normal,
            Hard,
            Insane,
            /// <summary>
            /// MainMenu is an entry in the difficulty list with value 4, after Insane (3), so the
            /// four levels keep the values 0 to 3.
            /// </summary>
            MainMenu
        }

        /// <summary>
        /// With short as the underlying type, None is 0, which is also the value of any ScreenSide
        /// field not yet assigned.
        /// </summary>
        public enum ScreenSide : short
        {
            None,
            Left,
            Right,
        }

        public enum RoundEndMenu
        {
            PlayAgain,
            Quit
        }

        public enum PlayerStats
        {
            MatchesWon,
            MatchesPlayed,
            RoundsWon,
            RoundsPlayed,
            ShotsFired,
            ShotsHit,
            Deflections,
            Score,
            LongestRoundSurvived,
            FastestRoundwon,
            /// <summary>
            /// Length takes the next value after FastestRoundwon (9), which is 10, the count of
            /// stats before it.
            /// </summary>
            Length //leave at end of enum or index returns wrong
        }

        /// <summary>
        /// The slot values are CurrentBuild 0, SessionState 1, Difficulty 2 and HostSide 3.
        /// LocalMultiPlayer is also set to 1, so it compares equal to SessionState.
        /// </summary>
        public enum SearchProperties
        {
            CurrentBuild,
            SessionState,
            Difficulty, 
            HostSide,
            // Not a slot: the match key written into slot CurrentBuild by both Create and BeginFind.
            LocalMultiPlayer = 1
        }

        public enum BulletFiredArgs
        {
            Top_Offset, 
            Top_Velocity,
            DetonationDistance_Top,
            DetonationDistance_Bottom,
            Bottom_Offset, 
            Bottom_Velocity, 
            /// <summary>
            /// Length is 6, the number of entries before it: the top slots are 0 and 1, the two
            /// detonation distances are 2 and 3, and the bottom slots are 4 and 5.
            /// </summary>
            Length
        }

        /// <summary>
        /// There is no Length member here, and the three slots are 0, 1 and 2.
        /// </summary>
        public enum BlasterFiredArgs
        {
            Offset,
            Velocity,
            DetonationDistance
        }

        /// <summary>
        /// Steps take values in declaration order from None (0) to Finished (22), so None is also
        /// the value of an unassigned field.
        /// </summary>
        public enum TutorialStep
        {
            None,
            Welcome,
            PaddleMovement_Explanation1,
            PaddleMovement_Explanation2,
            PaddleMovement_MoveUp,
            PaddleMovement_MoveDown,
            PaddleMovement_Deflect_Explanation,
            PaddleMovement_Deflect,
            FiringDualCannons_Explanation1,
            FiringDualCannons_Explanation2,
            FiringDualCannons,
            FiringBlaster_Explanation1,
            FiringBlaster_Explanation2,
            FiringBlaster,
            ChargeMeter_Explanation1,
            ChargeMeter_Explanation2,
            ChargeMeter_Explanation3,
            Supercharged_Explanation1,
            Supercharged_Explanation2,
            Supercharged_Explanation3,
            Supercharged_Explanation4,
            Supercharged,
            Finished
        }
    }
}
