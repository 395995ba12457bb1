using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace SharedCode
{
    /// <summary>
    /// The game's error log. Write_Ex never throws: it counts the exception and keeps it until
    /// Debugging.UpdateExceptions writes it to the error output.
    /// </summary>
    public static class Error
    {
        /// <summary>
        /// Exceptions logged since the program started.
        /// </summary>
        public static int mCount;
        /// <summary>
        /// Logged exceptions not yet written out; at most mMaxPending are kept.
        /// </summary>
        public static readonly List<Exception> mPending = new List<Exception>();
        const int mMaxPending = 64;

        public static void Write_Ex(Exception ex)
        {
            try
            {
                lock (mPending)
                {
                    mCount++;
                    mPending.Add(ex);
                    // With no frame running to write them out, the oldest is written now.
                    if (mPending.Count > mMaxPending)
                    {
                        Console.Error.WriteLine(mPending[0]);
                        mPending.RemoveAt(0);
                    }
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Writes the exceptions logged by Error once per frame.
    /// </summary>
    public static class Debugging
    {
        public static ContentManager mContent;

        public static void LoadContent(ContentManager content)
        {
            mContent = content;
        }

        public static void UpdateExceptions()
        {
            try
            {
                lock (Error.mPending)
                {
                    foreach (Exception ex in Error.mPending)
                    {
                        Console.Error.WriteLine(ex);
                    }
                    Error.mPending.Clear();
                }
            }
            catch
            {
            }
        }
    }
}
