/*
 * Gathers optional profiling data in static tables: named stopwatches, one memory snapshot per
 * label, and hit counters, whose updates share one lock. Calls to the Conditional("PROFILER")
 * methods are dropped by the compiler unless that symbol is defined where they are called. This
 * includes the static constructor's call to ClearBuffers, so without it the tables are never
 * created. Reports stops the overall stopwatch and builds text for the three tables, split into
 * chunks of about ten rows. Run stands apart: it times one action and writes a line to the console
 * at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

public static class Benchmark
{
    /// <summary>
    /// Every public Conditional method checks this first and, when it is false, returns without
    /// touching any state; Run ignores it.
    /// </summary>
    private static bool isEnabled = true;

    private const string LINE_72CHARS = "------------------------------------------------------------------------";
    private const string LINE_BREAK = "\n";

    public static class Micro
    {
        private static readonly int splitOutput;
        private static readonly object syncRoot;
        /// <summary>
        /// Set by Milestone(label). MilestoneStage builds a stage label only while this is
        /// non-empty, and Milestone() sets it to null to end the milestone.
        /// </summary>
        private static string lastMilestoneLabel;
        private static string lastMilestoneStageLabel;
        /// <summary>
        /// Shared sequence number that both MilestoneStage and Run increment, so their numbers
        /// interleave.
        /// </summary>
        private static int autoIncrement;

        static Micro()
        {
            splitOutput = 10;
            syncRoot = new object();
            lastMilestoneLabel = string.Empty;
            lastMilestoneStageLabel = string.Empty;
            ClearBuffers();
        }

        [Conditional("PROFILER")]
        private static void ClearBuffers()
        {
            // Replaces the tables rather than clearing them; mainStopwatch measures from type
            // initialization until Reports stops it.
            stopwatches = new Dictionary<string, Stopwatch>();
            memoryUsages = new Dictionary<string, long>();
			counters = new Dictionary<string, long>();
            mainStopwatch = new Stopwatch();
            mainStopwatch.Start();
        }

        [Conditional("PROFILER")]
        public static void Start(string label)
        {
            if (!isEnabled)
            {
                return;
            }

            lock (syncRoot)
            {
                // The first use of a label creates and starts a stopwatch. The stopwatch stays in
                // the table after End, so a later Start reuses it.
                if (!stopwatches.ContainsKey(label))
                {
                    var stopwatch = new Stopwatch();
                    stopwatches.Add(label, stopwatch);
                    stopwatch.Start();
                }
                else
                {
                    // For a repeated label, Restart zeroes the existing stopwatch and starts it
                    // again.
                    stopwatches[label].Restart();
                }
            }
        }

        [Conditional("PROFILER")]
        public static void Milestone(string label)
        {
            if (!isEnabled)
            {
                return;
            }

            lastMilestoneLabel = label;
        }

        [Conditional("PROFILER")]
        public static void Milestone()
        {
            // Ends the current milestone; later MilestoneStage calls do nothing until a new label
            // is set.
            if (isEnabled && !string.IsNullOrEmpty(lastMilestoneLabel))
            {
                lastMilestoneLabel = null;
            }
        }

        [Conditional("PROFILER")]
        public static void MilestoneStage(string stageLabel)
        {
            if (!isEnabled)
            {
                return;
            }

            if (!string.IsNullOrEmpty(lastMilestoneLabel))
            {
                // Example: after Milestone("Load") and three earlier increments,
                // MilestoneStage("Parse") gives "Load - Stage : Parse [4]".
                lastMilestoneStageLabel = string.Format(CultureInfo.InvariantCulture, "{0} - Stage : {1} [{2}]", lastMilestoneLabel, stageLabel, ++autoIncrement);
            }
        }

        [Conditional("PROFILER")]
        public static void MilestoneStage()
        {
            if (isEnabled && !string.IsNullOrEmpty(lastMilestoneStageLabel))
            {
                lastMilestoneStageLabel = null;
            }
        }

        [Conditional("PROFILER")]
        public static void End(string label)
        {
            if (!isEnabled)
            {
                return;
            }

            lock (syncRoot)
            {
                // The dictionary indexer throws KeyNotFoundException if Start was never called for
                // this label.
                var stopwatch = stopwatches[label];
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Builds one row per stopwatch and starts a new chunk, with its own header, once the
        /// counter passes splitOutput. With 11 labels, the first chunk holds rows 1 to 10, and the
        /// eleventh row starts the second chunk, which also gets the overall line.
        /// </summary>
        private static ICollection<string> PrintOutputTiming()
        {
            var counter = 0;
            var breakLines = new List<string>();
            string lineBreaker = LINE_BREAK;
            var printOut = new StringBuilder(lineBreaker);

            foreach (KeyValuePair<string, Stopwatch> pair in stopwatches)
            {
                var stopwatch = pair.Value;
                if (++counter > splitOutput)
                {
                    breakLines.Add(printOut.ToString() + "\n");
                    printOut = new StringBuilder(lineBreaker);
                    counter = 0;
                }

                string elapsedMessage;
                // A watch that is still running is stopped here, so its elapsed time is fixed in
                // the report, and it is marked Running rather than Finish.
                if (stopwatch.IsRunning)
                {
                    stopwatch.Stop();
                    elapsedMessage = "Running";
                }
                else
                    elapsedMessage = "Finish";

                printOut.AppendFormat("{0,-30}: {1} [{2}] - {3}\n", pair.Key, stopwatch.Elapsed, stopwatch.ElapsedTicks, elapsedMessage);
            }

            printOut.AppendLine(LINE_BREAK);
            printOut.AppendFormat("Benchmarking Overall Done : {0} [{1}]\n", mainStopwatch.Elapsed, mainStopwatch.ElapsedTicks);

            breakLines.Add(printOut.ToString());

            return breakLines;
        }

        [Conditional("PROFILER")]
        public static void Memory(string label, bool autoPrint = false)
        {
            if (!isEnabled)
            {
                return;
            }

            lock (syncRoot)
            {
                // Only the first snapshot per label is kept. GetTotalMemory(false) reads the heap
                // size without forcing a collection.
                if (!memoryUsages.ContainsKey(label))
                    memoryUsages.Add(label, System.GC.GetTotalMemory(false));

                // The table is emptied after the report is built, so the next Memory call starts a
                // fresh set.
                if (autoPrint)
                {
                    foreach (string pair in PrintOutputMemory())
                    {
                    }

                    memoryUsages.Clear();
                }
            }
        }

        private static ICollection<string> PrintOutputMemory()
        {
            var counter = 0;
            var breakLines = new List<string>();
            string lineBreaker = "Memory Usage Analysis (bytes)\n" + LINE_BREAK;
            var printOut = new StringBuilder(lineBreaker);

            foreach (var pair in memoryUsages)
            {
                if (++counter > splitOutput)
                {
                    breakLines.Add(printOut.ToString() + "\n");
                    printOut = new StringBuilder(lineBreaker);
                    counter = 0;
                }

                printOut.AppendFormat("{0,-30}: {1,12} [{2,11}]\n", DisplayMemory(pair.Value), pair.Key, pair.Value);
            }

            printOut.AppendLine(LINE_BREAK);

            long totalMemory = (from pair in memoryUsages
                                select pair.Value).Sum();

            printOut.AppendFormat("Total Memory Usages       : {0,12} [{1,11}]\n", DisplayMemory(totalMemory), totalMemory);
            breakLines.Add(printOut.ToString());

            return breakLines;
        }

        /// <summary>
        /// Divides by 1024 until the value is below 1024 or the unit reaches GB. For example,
        /// 5,242,880 becomes 5,120 KB, then 5 MB, giving "5.00 MB". Values below 1024, including
        /// negatives, stay in bytes: -2048 shows as "-2,048.00 B", and zero as ".00 B".
        /// </summary>
        private static string DisplayMemory(double memory)
        {
            string[] units = { "B", "KB", "MB", "GB" };
            int i = 0;
            while (memory >= 1024 && i + 1 < units.Length)
            {
                i++;
                memory /= 1024;
            }
            return String.Format(NumberFormatInfo.InvariantInfo, "{0:#,#.00} {1}", memory, units[i]);
        }

        [Conditional("PROFILER")]
        public static void Count(string label)
        {
            if (!isEnabled)
            {
                return;
            }

            lock (syncRoot)
            {
                // A label's first call stores 1, and each later call adds one.
                if (counters.ContainsKey(label))
                {
                    counters[label]++;
                }
                else
                {
                    counters.Add(label, 1);
                }
            }
        }

        private static ICollection<string> PrintOutputCount()
        {
            var counter = 0;
            var breakLines = new List<string>();
            string lineBreaker = "Counter Analysis\n" + LINE_BREAK;
            var printOut = new StringBuilder(lineBreaker);

            foreach (KeyValuePair<string, long> pair in counters)
            {
                if (++counter > splitOutput)
                {
                    breakLines.Add(printOut.ToString() + "\n");
                    printOut = new StringBuilder(lineBreaker);
                    counter = 0;
                }

                printOut.AppendFormat("{0,-30}: {1}\n", pair.Key, pair.Value);
            }
            printOut.AppendLine();

            breakLines.Add(printOut.ToString());

            return breakLines;
        }

        [Conditional("PROFILER")]
        public static void Reports()
        {
            if (!isEnabled)
            {
                return;
            }

            // Stopped before the lock, so the overall time excludes report building.
            mainStopwatch.Stop();

            lock (syncRoot)
            {
                foreach (string prints in PrintOutputTiming())
                {
                }

                foreach (string prints in PrintOutputMemory())
                {
                }

                foreach (string prints in PrintOutputCount())
                {
                }
            }
        }

        /// <summary>
        /// Not Conditional and not gated by IsEnabled. The memory figure is the change in
        /// GetTotalMemory without a forced collection, so memory freed during the action can make
        /// it negative. If the action throws, the exception passes through and nothing is printed.
        /// </summary>
        public static void Run(string label, Action action)
        {
            var stopwatch = new Stopwatch();

            long startMemory = System.GC.GetTotalMemory(false);
            stopwatch.Start();

            action();

            stopwatch.Stop();

            var printOut = new StringBuilder();
            string elapsedMemory = DisplayMemory(System.GC.GetTotalMemory(false) - startMemory);

            printOut.AppendFormat("{0,-30} Elapsed Time: {1} [{2}], Elapsed Memory : {3}\n", label + " : [Iteration " + ++autoIncrement + "]", stopwatch.Elapsed, stopwatch.ElapsedTicks, elapsedMemory);
            Console.Write(printOut.ToString());
        }

        private static Dictionary<string, Stopwatch> stopwatches;
        private static Dictionary<string, long> memoryUsages;
        private static Dictionary<string, long> counters;
        private static Stopwatch mainStopwatch;
    }

    /// <summary>
    /// Turning this off makes later profiling calls return at once; data already gathered stays in
    /// the tables.
    /// </summary>
    public static bool IsEnabled
    {
        get
        {
            return isEnabled;
        }

        set
        {
            isEnabled = value;
        }
    }
}
