/*
 * Prints, for each path on the command line, the encoding that Encoding.GetStreamEncoding reports
 * for that file, and reports problems through a ConsoleMedia so each appears as a console line. A
 * missing file is reported and skipped before any stream is opened. A ZwException raised while
 * reading is reported the same way, and the loop goes on to the next path.
 */
using System;
using System.IO;

namespace ZwBase.Example
{
    ////
    //
    // ConsoleMedia
    //
    // the caller's media: writes one line to the console for each call it gets
    ////
    class ConsoleMedia : IExceptionMedia
    {
        /// <summary>
        /// Always answers Ignore, whatever the fault.
        /// </summary>
        public ExceptionResult SystemNoise(Exception se)
        {
            Console.WriteLine(se.Message);
            return ExceptionResult.Ignore;
        }

        public ExceptionResult Noise(IException e)
        {
            Console.WriteLine(((Exception)e).Message);
            return ExceptionResult.Ignore;
        }

        public void RecordSilently(IException e) { Console.WriteLine(((Exception)e).Message); }
        public void RecordEvent(string message) { Console.WriteLine(message); }
        public void RecordWarning(string message) { Console.WriteLine(message); }
        public void RecordError(string message) { Console.WriteLine(message); }
    }

    static class Program
    {
        /// <summary>
        /// prints each named file with the encoding its byte-order mark tells
        /// </summary>
        static void Main(string[] args)
        {
            IExceptionMedia media = new ConsoleMedia();
            foreach(string file in args)
            {
                if(!File.Exists(file))
                {
                    new FileNotExistsException("Program", "Main", file).Notify(media);
                    continue;
                }
                // Only ZwException is caught here, so any other exception from opening or reading
                // the file ends the program.
                try
                {
                    using(FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                        Console.WriteLine(file + ": " + Encoding.GetStreamEncoding(stream));
                }
                catch(ZwException e)
                {
                    e.Notify(media);
                }
            }
        }
    }
}
