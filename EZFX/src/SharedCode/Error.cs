using System;

namespace EZFX.SharedCode
{
    /// <summary>
    /// The emitters' error log: hands the exception to the game's SharedCode.Error.
    /// </summary>
    public static class Error
    {
        public static void Write_Ex(Exception ex)
        {
            global::SharedCode.Error.Write_Ex(ex);
        }
    }
}
