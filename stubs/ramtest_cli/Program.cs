/*
 * ramtest_cli - a stand-in for the memory test engine used by RAM Test Pro.
 *
 * The real test engine is not available here, so this small console program
 * takes its place. It speaks the same protocol to the GUI but runs only a
 * simple fill-and-verify test:
 *
 *   ramtest_cli threads totalMemoryMB "configFilePath" MaxErrorsAllowedPipe
 *               WheaDetectEnNum MemoryReallocationNum largePages(0/1)
 *               SoundErrorNum SoundErrorChoiseNum
 *
 * It splits totalMemoryMB evenly over the threads (at least 1 MB each), reads
 * the test lines between "[Tests=" and "]" in the config file, and runs them
 * in file order, pass after pass, until it is killed or the error count
 * reaches MaxErrorsAllowedPipe (0 or less = no limit). Each test fills every
 * thread's block with a pattern taken from the test line, in parallel, then
 * verifies it and counts mismatched 64-bit words as errors.
 *
 * Output on stdout, one line each, flushed at once, and appended to
 * logs/log.txt under the working directory:
 *   CYCLE n       pass n (from 1) starts
 *   PROGRESS p    percent of the current pass done
 *   ERRORS n      total errors so far (when it changes)
 *   BANDWIDTH x   MB/s of the test just done (invariant culture, F1)
 *   anything else is a status message.
 *
 * Setting the environment variable RAMTEST_STUB_FAULTS=N (N >= 1) flips one
 * bit in N words after each fill, standing in for faulty memory.
 */

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace ramtest_cli
{
    internal static class Program
    {
        private const ulong IndexMix = 0x9E3779B97F4A7C15UL;

        private static StreamWriter log;

        /// <summary>
        /// Parses the arguments, loads the config and runs test passes until
        /// killed or until the error limit is reached.
        /// </summary>
        private static int Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            OpenLog();

            if (args.Length < 3 || !int.TryParse(args[0], out int threads) || !long.TryParse(args[1], out long totalMb))
            {
                Emit("Usage: ramtest_cli threads totalMemoryMB \"configFilePath\" MaxErrorsAllowedPipe WheaDetectEnNum "
                    + "MemoryReallocationNum largePages(0/1) SoundErrorNum SoundErrorChoiseNum");
                return 1;
            }
            string configPath = args[2];
            int maxErrors = IntArg(args, 3);
            bool reallocate = IntArg(args, 5) == 1;
            // args[7] and args[8] are sound settings used by the GUI only.
            threads = Math.Max(1, threads);
            long mbPerThread = Math.Max(1, totalMb / threads);
            int.TryParse(Environment.GetEnvironmentVariable("RAMTEST_STUB_FAULTS"), out int faults);

            if (!File.Exists(configPath))
            {
                Emit($"Config file not found: {configPath}");
                return 1;
            }
            List<string> tests = LoadTests(configPath);
            if (tests.Count == 0)
            {
                Emit($"No tests found in config file: {configPath}");
                return 1;
            }

            Emit($"Starting test engine stand-in: {threads} threads, {mbPerThread * threads} MB total "
                + $"({mbPerThread} MB per thread), config \"{configPath}\" ({tests.Count} tests), "
                + $"max errors {(maxErrors > 0 ? maxErrors.ToString() : "unlimited")}");
            if (IntArg(args, 4) == 1)
            {
                Emit("WHEA error detection is not available in this stand-in");
            }
            if (IntArg(args, 6) == 1)
            {
                Emit("Large pages are not available in this stand-in, using normal pages");
            }
            if (faults > 0)
            {
                Emit($"Fault stand-in active: {faults} bit flip(s) per test");
            }

            ulong[][] blocks = null;
            long totalErrors = 0;
            for (int pass = 1; ; pass++)
            {
                if (blocks == null || reallocate)
                {
                    blocks = null;
                    GC.Collect();
                    blocks = Allocate(threads, mbPerThread);
                    if (blocks == null)
                    {
                        return 1;
                    }
                }
                Emit($"CYCLE {pass}");
                Emit("PROGRESS 0");

                for (int t = 0; t < tests.Count; t++)
                {
                    string name = $"{t + 1}/{tests.Count}: {tests[t]}";
                    Emit($"Test {name}");

                    var watch = Stopwatch.StartNew();
                    long errors = RunTest(blocks, PatternOf(tests[t]), faults, pass * 1000 + t);
                    double seconds = Math.Max(watch.Elapsed.TotalSeconds, 1e-6);
                    double megabytes = 2.0 * blocks.Length * blocks[0].Length * 8 / 1048576.0;
                    Emit("BANDWIDTH " + (megabytes / seconds).ToString("F1", CultureInfo.InvariantCulture));

                    if (errors > 0)
                    {
                        totalErrors += errors;
                        Emit($"{errors} error(s) found in test {name} (pass {pass})");
                        Emit($"ERRORS {totalErrors}");
                    }
                    Emit($"PROGRESS {(t + 1) * 100 / tests.Count}");

                    if (maxErrors > 0 && totalErrors >= maxErrors)
                    {
                        Emit($"Max errors reached ({maxErrors}), test stopped");
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Fills every block in parallel with the pattern, flips bits when
        /// faults are asked for, then verifies every block in parallel.
        /// Returns the number of mismatched words.
        /// </summary>
        private static long RunTest(ulong[][] blocks, ulong pattern, int faults, int seed)
        {
            var errors = new long[blocks.Length];
            RunParallel(blocks.Length, i => Fill(blocks[i], pattern));
            if (faults > 0)
            {
                InjectFaults(blocks, faults, seed);
            }
            RunParallel(blocks.Length, i => errors[i] = Verify(blocks[i], pattern));

            long sum = 0;
            foreach (long e in errors)
            {
                sum += e;
            }
            return sum;
        }

        /// <summary>
        /// Runs work(0..count-1) on one thread each and waits for all of them.
        /// </summary>
        private static void RunParallel(int count, Action<int> work)
        {
            var workers = new Thread[count];
            for (int i = 0; i < count; i++)
            {
                int index = i;
                workers[i] = new Thread(() => work(index)) { IsBackground = true };
                workers[i].Start();
            }
            foreach (Thread worker in workers)
            {
                worker.Join();
            }
        }

        /// <summary>
        /// Writes pattern ^ (i * IndexMix) into word i of the block.
        /// </summary>
        private static void Fill(ulong[] block, ulong pattern)
        {
            ulong mix = 0;
            for (int i = 0; i < block.Length; i++)
            {
                block[i] = pattern ^ mix;
                mix += IndexMix;
            }
        }

        /// <summary>
        /// Counts the words of the block that do not hold what Fill wrote.
        /// </summary>
        private static long Verify(ulong[] block, ulong pattern)
        {
            long bad = 0;
            ulong mix = 0;
            for (int i = 0; i < block.Length; i++)
            {
                if (block[i] != (pattern ^ mix))
                {
                    bad++;
                }
                mix += IndexMix;
            }
            return bad;
        }

        /// <summary>
        /// Flips one bit in each of 'faults' distinct words, spread over the blocks.
        /// </summary>
        private static void InjectFaults(ulong[][] blocks, int faults, int seed)
        {
            var random = new Random(seed);
            for (int b = 0; b < blocks.Length; b++)
            {
                ulong[] block = blocks[b];
                int count = faults / blocks.Length + (b < faults % blocks.Length ? 1 : 0);
                count = Math.Min(count, block.Length);
                if (count == 0)
                {
                    continue;
                }
                int step = block.Length / count;
                int start = random.Next(step);
                for (int k = 0; k < count; k++)
                {
                    block[start + k * step] ^= 1UL << random.Next(64);
                }
            }
        }

        private static ulong[][] Allocate(int threads, long mbPerThread)
        {
            try
            {
                var blocks = new ulong[threads][];
                for (int i = 0; i < threads; i++)
                {
                    blocks[i] = new ulong[checked((int)(mbPerThread * 1048576 / sizeof(ulong)))];
                }
                return blocks;
            }
            catch (Exception ex) when (ex is OutOfMemoryException || ex is OverflowException)
            {
                Emit($"Could not allocate {mbPerThread} MB per thread: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Reads the test lines between "[Tests=" and "]" from the config file.
        /// </summary>
        private static List<string> LoadTests(string path)
        {
            var tests = new List<string>();
            bool inTests = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw;
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }
                line = line.Trim();

                if (line.StartsWith("[Tests=", StringComparison.Ordinal))
                {
                    inTests = true;
                    line = line.Substring("[Tests=".Length).Trim();
                }
                if (!inTests || line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("]", StringComparison.Ordinal))
                {
                    inTests = false;
                    continue;
                }
                if (line.EndsWith("]", StringComparison.Ordinal))
                {
                    inTests = false;
                    line = line.TrimEnd(']').Trim();
                }
                if (line.Length > 0)
                {
                    tests.Add(line);
                }
            }
            return tests;
        }

        /// <summary>
        /// Takes the first 0x... argument of a test line as its pattern, or
        /// the FNV-1a 64 hash of the line when there is none.
        /// </summary>
        private static ulong PatternOf(string test)
        {
            Match hex = Regex.Match(test, @"0[xX]([0-9A-Fa-f]{1,16})(?![0-9A-Fa-f])");
            if (hex.Success && ulong.TryParse(hex.Groups[1].Value, NumberStyles.AllowHexSpecifier, null, out ulong value))
            {
                return value;
            }

            ulong hash = 14695981039346656037UL;
            foreach (char c in test)
            {
                hash ^= c;
                hash *= 1099511628211UL;
            }
            return hash;
        }

        private static int IntArg(string[] args, int index)
        {
            return index < args.Length && int.TryParse(args[index], out int value) ? value : 0;
        }

        private static void OpenLog()
        {
            try
            {
                Directory.CreateDirectory("logs");
                var stream = new FileStream(Path.Combine("logs", "log.txt"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                log = new StreamWriter(stream) { AutoFlush = true };
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                log = null;
            }
        }

        /// <summary>
        /// Writes one line to stdout and to the log, flushing both at once.
        /// </summary>
        private static void Emit(string line)
        {
            if (log != null)
            {
                try
                {
                    log.WriteLine(line);
                }
                catch (IOException)
                {
                    log = null;
                }
            }
            try
            {
                Console.Out.WriteLine(line);
                Console.Out.Flush();
            }
            catch (IOException)
            {
                // The reader of stdout has gone away: nobody is listening any more.
                Environment.Exit(1);
            }
        }
    }
}
