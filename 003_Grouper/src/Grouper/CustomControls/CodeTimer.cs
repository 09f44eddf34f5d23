/*
 * Measures wall-clock time from construction to Dispose and prints the name with whole elapsed
 * milliseconds, so a using block times its body.
 */
using System;

namespace Grouper.CustomControls {
    public class CodeTimer : IDisposable {
        public DateTime start;
        public string name;

        public CodeTimer(string n) {
            start = DateTime.Now;
            name = n;
        }

        public void Dispose() {
            TimeSpan end = DateTime.Now - start;
            Console.WriteLine("Code Time for " + name + " " + (long)end.TotalMilliseconds);
        }
    }
}
