/*
 * Runs timed game events from a fixed pool of GameQueue slots that is created once and then
 * recycled. Add starts an event timing at once, and AddSequential parks one in a numbered line.
 * Update is called once per frame: it shifts active timers past any pause, starts the
 * lowest-numbered parked event only while no other event runs, asks each slot whether its time is
 * up, and acts on each fired event by changing game state, calling into Game1 or queueing further
 * events. A slot returns to the free list as soon as it fires its last iteration, before its
 * action runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SharedCode;

namespace Pong
{
    /// <summary>
    /// The pool never grows. Each slot is either free (Available), waiting in the sequential line
    /// (Queued), or counting down (Active).
    /// </summary>
    public class QueueManager
    {
        /// <summary>
        /// Holds every slot in every state. Update, GetQueue and the sequence-ID helpers all scan
        /// this array in index order.
        /// </summary>
        private GameQueue[] m_queues;
        /// <summary>
        /// Holds only the slots that are free to hand out. Add and AddSequential dequeue from it,
        /// and Update and Reset enqueue slots back into it.
        /// </summary>
        private Queue<GameQueue> m_freeQueues;

        /// <summary>
        /// Creates all slots up front and marks each one free. If allocation fails, the exception
        /// is logged and the arrays may be left null.
        /// </summary>
        public QueueManager(int capacity)
        {
            try
            {
                m_queues = new GameQueue[capacity];
                m_freeQueues = new Queue<GameQueue>(capacity);

                for (int i = 0; i < m_queues.Length; i++)
                {
                    m_queues[i] = new GameQueue();
                    m_freeQueues.Enqueue(m_queues[i]);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Starts an event that times from startTime at once. It fires after the given duration in
        /// the given interval units, and repeats until its iterations run out. The args array is
        /// stored on the slot.
        /// </summary>
        public void Add(Enums.GameQueueTarget target, TimeSpan startTime, Shared.Interval interval, 
                                    int duration, int iterations = 1, params object[] args)
        {
            try
            {
                // When the pool is empty, the thrown exception is caught just below and logged, so
                // the event is dropped and the caller sees no error.
                if (m_freeQueues.Count > 0)
                {
                    // Only the fields set here are overwritten. m_sequenceID and
                    // m_OnSequentialActivated keep whatever the recycled slot last held, and Reset
                    // clears only the sequence ID and the update count.
                    GameQueue newQueue = m_freeQueues.Dequeue();
                    newQueue.m_startTime = startTime;
                    newQueue.m_target = target;
                    newQueue.m_interval = interval;
                    newQueue.m_duration = duration;
                    // Timing is measured from the startTime passed in. A start time far enough in
                    // the past makes the event fire on the next Update.
                    newQueue.m_State = GameQueue.QueueState.Active;
                    newQueue.m_iterations = iterations;
                    newQueue.m_args = args;
                }
                else
                    throw new Exception("No more free GameQueue instances in m_freeQueues");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Parks an event in a numbered line. It starts only when it holds the lowest sequence ID
        /// and no other event is active, and runs the optional callback at that moment.
        /// </summary>
        public void AddSequential(Enums.GameQueueTarget target, TimeSpan startTime, Shared.Interval interval, 
                                    int duration, int iterations, GameQueue.OnSequentialActivated onActivate = null, params object[] args)
        {
            try
            {
                if (m_freeQueues.Count > 0)
                {
                    GameQueue newQueue = m_freeQueues.Dequeue();
                    newQueue.m_startTime = startTime;
                    newQueue.m_target = target;
                    newQueue.m_interval = interval;
                    newQueue.m_duration = duration;
                    // Update overwrites m_startTime with the frame time when the event activates,
                    // so the startTime passed here does not decide when the countdown begins.
                    newQueue.m_State = GameQueue.QueueState.Queued;
                    newQueue.m_iterations = iterations;
                    newQueue.m_args = args;
                    newQueue.m_OnSequentialActivated = onActivate;
                    // Takes the number after the highest ID among parked events. With IDs 1 and 2
                    // parked, this event gets 3.
                    newQueue.m_sequenceID = GetNextAvailableSequenceID();
                }
                else
                    throw new Exception("No more free GameQueue instances in m_freeQueues");
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Puts every slot back to Available with sequence ID 0 and rebuilds the free list from all
        /// slots.
        /// </summary>
        public void Reset()
        {
            try
            {
                // The free list is cleared first so that slots which were already free are not
                // enqueued twice.
                m_freeQueues.Clear();

                for (int i = 0; i < m_queues.Length; i++)
                {
                    m_queues[i].Reset();
                    m_freeQueues.Enqueue(m_queues[i]);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Drives all events for one frame. The order matters: first the pause correction, then
        /// sequential activation, then firing and dispatch, slot by slot in array order.
        /// </summary>
        public void Update(Game1 game, GameTime gameTime)
        {
            try
            {
                TimeSpan currentTime = gameTime.TotalGameTime;

                // While paused, nothing is checked and nothing counts toward ByUpdates durations.
                if (Variables.mPaused)
                    return;

                // On the first unpaused frame, each active timer is pushed forward by the length
                // of the pause. For example, with a pause starting at 10s and play resuming at
                // 14s, a start time of 8s becomes 12s, so 2s of elapsed time is kept. Queued slots
                // are not shifted because they get a fresh start time on activation.
                if (Game1.mVariables.mPauseTime != TimeSpan.Zero)
                {
                    foreach(GameQueue gameQueue in m_queues)
                    {
                        if (gameQueue.m_State == GameQueue.QueueState.Active)
                            gameQueue.m_startTime = gameQueue.m_startTime.Add(currentTime.Subtract(Game1.mVariables.mPauseTime));
                    }
                    Game1.mVariables.mRoundTime = Game1.mVariables.mRoundTime.Add(currentTime.Subtract(Game1.mVariables.mPauseTime));
                    // Clearing the pause time makes the shift happen once per pause. It also stops
                    // TimeRemaining from adding the gap again.
                    Game1.mVariables.mPauseTime = TimeSpan.Zero;
                }

                // Set when any event is active, wherever its slot lies, or once a sequential
                // event starts or waits its turn in the scan. Slots later in the scan are then
                // held back, so only one sequential event starts per frame, and only while nothing
                // else runs.
                bool sequentialActive = Array.Exists(m_queues, q => q.m_State == GameQueue.QueueState.Active);
                for (int i = 0; i < m_queues.Length; i++)
                {
                    switch (m_queues[i].m_State)
                    {
                        case GameQueue.QueueState.Queued:
                            // The lowest ID is computed again for each parked slot. This lets a
                            // slot later in the scan see the decrement made earlier in the same
                            // pass.
                            if (m_queues[i].m_sequenceID == GetLowestSequenceID())
                            {
                                if (!sequentialActive)
                                {
                                    m_queues[i].m_State = GameQueue.QueueState.Active;
                                    m_queues[i].m_startTime = currentTime;
                                    if (m_queues[i].m_OnSequentialActivated != null)
                                        m_queues[i].m_OnSequentialActivated();
                                    // Moves every positive ID down by one, so the started event
                                    // drops to 0 and the next in line becomes 1. For example, IDs
                                    // 1, 2 and 3 become 0, 1 and 2.
                                    DecrementAllSequenceIDs();
                                }
                                sequentialActive = true;    // indicates that sequential call queues must wait
                            }
                            break;
                        case GameQueue.QueueState.Active:
                            sequentialActive = true;
                            break;
                    }
                    // Check returns true only for an active slot whose time is up. It also either
                    // restarts the slot for its next iteration or resets it to Available.
                    if (m_queues[i].Check(currentTime))
                    {
                        object[] args = m_queues[i].m_args;
                        // The slot goes back into the free list before its action runs, so an Add
                        // inside the action below may reuse this same slot. Its args are cleared
                        // on release.
                        if (m_queues[i].m_State == GameQueue.QueueState.Available)     // has it been reset?
                        {
                            m_queues[i].m_args = null;
                            m_freeQueues.Enqueue(m_queues[i]);
                        }

                        // The target is read once, when the switch is entered. A reuse of this
                        // slot by an Add inside a case therefore does not change which case runs.
                        switch (m_queues[i].m_target)
                        {
                            case Enums.GameQueueTarget.SplashToCopyright:
                                Game1.mVariables.mGameState = Enums.GameState.Copyright;
                                break;
                            case Enums.GameQueueTarget.CopyrightToMainMenu:
                                Game1.mVariables.mGameState = Enums.GameState.MainMenu;
                                // In trial mode the main menu opens with the purchase item already
                                // selected.
                                if (Guide.IsTrialMode)
                                    Menus.mMainMenu_SelectedItem = Enums.MainMenu.Purchase;
                                else
                                    Menus.mMainMenu_SelectedItem = Enums.MainMenu.Local;
                                break;
                            case Enums.GameQueueTarget.StartRound:
                                game.Round_Start();
                                break;
                            case Enums.GameQueueTarget.EndRound:
                                // Player reset is always scheduled 1 second out. The left paddle
                                // is tested first, so if both paddles had reached the goal count,
                                // only the left one would be credited with the match.
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.ResetPlayers, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 1, 1);

                                if (Game1.mVariables.Paddle_Left.m_goals >= Variables.mGoalsPerRound)
                                {
                                    Game1.mVariables.Paddle_Left.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon]++;
                                    Game1.mQueueManager.Add(Enums.GameQueueTarget.ShowMatchWinner, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 3, 1);
                                }
                                else if (Game1.mVariables.Paddle_Right.m_goals >= Variables.mGoalsPerRound)
                                {
                                    Game1.mVariables.Paddle_Right.m_Stats_Player[(int)Enums.PlayerStats.MatchesWon]++;
                                    Game1.mQueueManager.Add(Enums.GameQueueTarget.ShowMatchWinner, Shared.mGameTime.TotalGameTime, Shared.Interval.Seconds, 3, 1);
                                }
                                else
                                {
                                    // When neither side has reached the goal count, the next
                                    // round's countdown is queued instead of a match-winner event.
                                    Game1.mVariables.mGame.Round_QueueCountdown();
                                }
                                break;
                            case Enums.GameQueueTarget.ResetPlayers:
                                Game1.mVariables.Paddle_Left.ResetPlayer();
                                Game1.mVariables.Paddle_Right.ResetPlayer();

                                // This runs about 1 second after EndRound. It ends the match when
                                // either paddle's goals equal the goal count exactly.
                                if(Game1.mVariables.Paddle_Left.m_goals == Variables.mGoalsPerRound)
                                    Game1.mVariables.mGame.Match_End();
                                else if (Game1.mVariables.Paddle_Right.m_goals == Variables.mGoalsPerRound)
                                    Game1.mVariables.mGame.Match_End();
                                break;
                            case Enums.GameQueueTarget.ShowMatchWinner:
                                // Only the session host ends the game, so in a network match that
                                // call happens on the host's machine.
                                if (Game1.mNetworkHelper.NetworkSession.IsHost)
                                    Game1.mNetworkHelper.NetworkSession.EndGame();
                                break;
                            case Enums.GameQueueTarget.ResetMatchForGamerJoined:
                                if (Game1.mNetworkHelper.NetworkSession.IsHost)
                                    Game1.mNetworkHelper.NetworkSession.EndGame();
                                break;
                            case Enums.GameQueueTarget.JoinSelectedSession:
                                game.NetworkSession_JoinSelectedSession();
                                break;
                            case Enums.GameQueueTarget.ClearLoadingScreens:
                                Variables.mShowJoining = false;
                                Variables.mShowLoading = false;
                                break;
                            case Enums.GameQueueTarget.CreateSession_Local:
                                game.InitializeMatch(true);
                                game.NetworkSession_CreateLocal();
                                // The HaltButtonInput event has no action in this switch. For the
                                // 500 ms it stays in a slot, QueueExists and GetQueue report it.
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 500, 1);
                                break;
                            case Enums.GameQueueTarget.CreateSession_XboxLive:
                                // A running session search is aborted before a new session is
                                // created.
                                if (Variables.mSearching)
                                    game.NetworkSession_AbortSearch();
                                game.InitializeMatch(true);
                                game.NetworkSession_CreateXboxLive();
                                Game1.mQueueManager.Add(Enums.GameQueueTarget.HaltButtonInput, Shared.mGameTime.TotalGameTime, Shared.Interval.Milliseconds, 500, 1);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Returns the smallest positive sequence ID, or 1 when none is positive. For example, IDs
        /// 0, 3 and 2 give 2, and all zeros give 1.
        /// </summary>
        private int GetLowestSequenceID()
        {
            int lowestSequenceID = 0;

            try
            {
                for (int i = 0; i < m_queues.Length; i++)
                {
                    if (m_queues[i].m_sequenceID > 0)
                    {
                        if (lowestSequenceID == 0 || lowestSequenceID > m_queues[i].m_sequenceID)
                            lowestSequenceID = m_queues[i].m_sequenceID;
                    }
                }
                if (lowestSequenceID == 0)
                    lowestSequenceID = 1;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return lowestSequenceID;
        }

        /// <summary>
        /// Called only right after an event activates. IDs at 0, which belong to free and active
        /// slots, stay at 0.
        /// </summary>
        private void DecrementAllSequenceIDs()
        {
            try
            {
                for (int i = 0; i < m_queues.Length; i++)
                {
                    if (m_queues[i].m_sequenceID > 0)
                        m_queues[i].m_sequenceID = m_queues[i].m_sequenceID - 1;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// True when any slot that is not free has this target, whether it is queued or active.
        /// </summary>
        public bool QueueExists(Enums.GameQueueTarget target)
        {
            return GetQueue(target) != null;
        }

        /// <summary>
        /// Returns the first slot in array order that is not free and has the target, or null when
        /// there is none.
        /// </summary>
        public GameQueue GetQueue(Enums.GameQueueTarget target)
        {
            try
            {
                for (int i = 0; i < m_queues.Length; i++)
                {
                    if (m_queues[i].m_target == target && m_queues[i].m_State != GameQueue.QueueState.Available)
                        return m_queues[i];
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return null;
        }

        /// <summary>
        /// Collects all such slots in array order. The list is empty when none match.
        /// </summary>
        public List<GameQueue> GetQueues(Enums.GameQueueTarget target)
        {
            List<GameQueue> returnValue = new List<GameQueue>();
            
            try
            {
                for (int i = 0; i < m_queues.Length; i++)
                {
                    if (m_queues[i].m_target == target && m_queues[i].m_State != GameQueue.QueueState.Available)
                        returnValue.Add(m_queues[i]);
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Only Queued slots count, so IDs held by active or free slots are ignored. With nothing
        /// queued, the result is 1.
        /// </summary>
        public int GetNextAvailableSequenceID()
        {
            int sequenceID = 0;
            try
            {
                for (int i = 0; i < m_queues.Length; i++)
                {
                    if (m_queues[i].m_State == GameQueue.QueueState.Queued && m_queues[i].m_sequenceID > sequenceID)
                        sequenceID = m_queues[i].m_sequenceID;
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return sequenceID + 1;
        }
    }

    /// <summary>
    /// One reusable event slot. QueueManager writes its fields directly, and its own methods handle
    /// firing, repeating and release.
    /// </summary>
    public class GameQueue
    {
        internal TimeSpan m_startTime;
        internal Enums.GameQueueTarget m_target;
        internal Shared.Interval m_interval;
        internal int m_duration;
        internal QueueState m_State;
        public enum QueueState { Available, Queued, Active };
        internal int m_iterations;
        internal object[] m_args;

        public delegate void OnSequentialActivated();
        internal OnSequentialActivated m_OnSequentialActivated;

        internal int m_sequenceID;
        // Update calls counted so far for the ByUpdates interval.
        internal int m_updates;

        public GameQueue()
        {
        }

        /// <summary>
        /// Compares elapsed time with m_duration in the slot's own interval unit. On a hit, a slot
        /// with more than one iteration left restarts from currentTime. Otherwise the slot resets
        /// to Available.
        /// </summary>
        public bool Check(TimeSpan currentTime)
        {
            if (m_State != QueueState.Active)
                return false;

            bool returnValue = false;
            try
            {
                switch (m_interval)
                {
                    case Shared.Interval.Minutes:
                        // Minutes is the minutes component of the elapsed TimeSpan, not the total
                        // minutes.
                        returnValue = currentTime.Subtract(m_startTime).Minutes >= m_duration;
                        break;
                    case Shared.Interval.Seconds:
                        // The count is built from the minutes and seconds components. For example,
                        // an elapsed 1m05.25s gives 65, which reaches a duration of 3.
                        returnValue = (currentTime.Subtract(m_startTime).Minutes * 60) + currentTime.Subtract(m_startTime).Seconds >= m_duration;
                        break;
                    case Shared.Interval.Milliseconds:
                        // The same elapsed 1m05.25s gives 65250 here.
                        returnValue = (currentTime.Subtract(m_startTime).Minutes * 60000) + (currentTime.Subtract(m_startTime).Seconds * 1000) + currentTime.Subtract(m_startTime).Milliseconds >= m_duration;
                        break;
                    case Shared.Interval.ByUpdates:
                        // Counted in QueueManager.Update calls (one per frame, none while paused).
                        returnValue = ++m_updates >= m_duration;
                        break;
                }
                // For example, iterations 3 fires three times, and the count falls to 2 and then 1
                // before the final Reset.
                if (returnValue && m_iterations > 1)
                {
                    m_iterations--;
                    m_startTime = currentTime;
                    m_updates = 0;
                }
                else if (returnValue)
                {
                    Reset();
                }
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// m_args and m_sequenceID's callback are not touched here. QueueManager.Update clears
        /// m_args when it releases the slot.
        /// </summary>
        public void Reset()
        {
            try
            {
                m_State = QueueState.Available;
                m_sequenceID = 0;
                m_updates = 0;
            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }
        }

        /// <summary>
        /// Returns the time left before the next firing, truncated toward zero in the requested
        /// unit. The elapsed value from Shared.SubtractTime is treated as milliseconds by the
        /// arithmetic below.
        /// </summary>
        public int TimeRemaining(TimeSpan currentTime, Shared.Interval interval)
        {
            int returnValue = 0;

            TimeSpan startTime = m_startTime;

            try
            {
                // While a pause is pending, the same shift that Update will apply is used here, so
                // the remaining time holds still during the pause.
                if(Game1.mVariables.mPauseTime != TimeSpan.Zero)
                    startTime = startTime.Add(currentTime.Subtract(Game1.mVariables.mPauseTime));

                returnValue = Shared.SubtractTime(currentTime, startTime);
                switch (m_interval)
                {
                    case Shared.Interval.Minutes:
                        returnValue = m_duration * 60000 - returnValue;
                        break;
                    case Shared.Interval.Seconds:
                        returnValue = m_duration * 1000 - returnValue;
                        break;
                    case Shared.Interval.Milliseconds:
                        returnValue = m_duration - returnValue;
                        break;
                }
                // Integer division converts the result. For example, a Seconds duration of 3 with
                // 1200 ms elapsed leaves 1800, which reported in Seconds is 1. For Milliseconds
                // the value is returned unchanged.
                switch (interval)
                {
                    case Shared.Interval.Minutes:
                        returnValue = returnValue / 60000;
                        break;
                    case Shared.Interval.Seconds:
                        returnValue = returnValue / 1000;
                        break;
                }

            }
            catch (Exception ex)
            {
                Error.Write_Ex(ex);
            }

            return returnValue;
        }
    }
}
