namespace XnaValidate
{
#if DEBUG
    using System;
    using System.IO;

    /// <summary>
    /// Program class.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Main entry point for the program.
        /// </summary>
        /// <param name="args">
        /// First arg is the source folder spec.
        /// Second arg is the log file spec.
        /// Third arg is the optional recurse qualifier.
        /// </param>
        /// <returns>1 = bad args; 0 = success; otherwise the count of failed files</returns>
        [STAThread]
        private static int Main(string[] args)
        {
            int iRes = 0;
            bool bRecurse = false;

            if (2 > args.Length || 3 < args.Length)
            {
                ShowUsage();

                return 1;
            }

            // Cleanse the input arguments
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = args[i].ToLower();
            }

            // Check for invalid args . . .
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-?")
                {
                    ShowUsage();

                    return 1;
                }
            }

            // 1st arg MUST be an valid path OR single XML file
            if (!(Directory.Exists(args[0]) || File.Exists(args[0])))
            {
                Console.WriteLine("The folder or file you specified" +
                    " '{0}' doesn't exist.", args[0]);

                ShowUsage();

                return 1;
            }

            // Check for the optional recurse qualifier
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "-r")
                {
                    bRecurse = true;
                    continue;
                }

                ShowUsage();

                return 1;
            }

            Validate validate;

            try
            {
                validate = new Validate(args[0], bRecurse, args[1]);

                iRes = validate.Start();
            }
            catch (Exception ex)
            {
                Utility.WriteLine("{0}", ex.Message);

                ++iRes;
            }

            return iRes;
        }

        private static void ShowUsage()
        {
            Console.WriteLine("USAGE: XnaValidate src logfile [-r]\n");
            Console.WriteLine("\tsrc is either an XML file or a folder");
            Console.WriteLine("\tcontaining XML files. To run the tool");
            Console.WriteLine("\ton the current directory, set src=\".\".\n");
            Console.WriteLine("\tlogfile is the complete error log.\n");
            Console.WriteLine("\t-r is a recursive validation.\n");
        }
    }
#else // DEBUG
// xbox/release does nothing
    public class Program
    {
    }
#endif // DEBUG
}
