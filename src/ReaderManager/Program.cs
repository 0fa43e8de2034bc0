/*
 * Starts a shared ReaderWorker and keeps the console process waiting until the user presses ENTER.
 */
using ReaderManager.BusinessLogic;
using System;

namespace ReaderManager
{
    public static class Program
    {
        /// <summary>
        /// The prompt is written only after worker.Start returns, so Start must not block.
        /// </summary>
        private static void Main(string[] args)
        {
            //Start worker
            worker.Start();
            Console.WriteLine("Working, press ENTER to quit...");

            //Quit loop on ENTER
            Console.ReadLine();
        }

        //Worker instance
        public static ReaderWorker worker = new ReaderWorker();
    }
}
