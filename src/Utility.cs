namespace XnaValidate
{
#if DEBUG
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Output helpers for the validation app
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Write line to Console and Debug
        /// </summary>
        public static void WriteLine(string format, params object[] args)
        {
            string s = string.Format(format, args);
            Console.WriteLine(s);
            Debug.WriteLine(s);
        }
    }
#else // DEBUG
// xbox/release does nothing
    class Utility
    {
    }
#endif // DEBUG
}
