/*
 * Exercises the Padder console program in-process: each test calls its entry point with redirected
 * Console streams, passes arguments and keyboard input, then checks the printed text and the
 * "_padN" files written beside the source. Every test instance gets its own temporary folder,
 * which Dispose deletes recursively. A padded file is expected to be the source repeated end to
 * end until it fills the requested megabit size.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Padder.Tests
{
    // One class, so the tests that swap Console never run side by side.
    public class ProgramTests : IDisposable
    {
        private const int KiloByte = 1024;
        /// <summary>
        /// xUnit creates a new instance per test, so each test starts with an empty folder.
        /// </summary>
        private readonly string _folder = Directory.CreateTempSubdirectory("padder").FullName;

        public void Dispose() => Directory.Delete(_folder, true);

        private static string Run(string input, params string[] args)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(input));
            // Main takes a single string[] parameter, so args is wrapped in an object[]; the null
            // target works because the entry point is static.
            Assembly.Load("Padder").EntryPoint.Invoke(null, new object[] {args});
            return output.ToString();
        }

        private string MakeRom(string name, int kiloBytes)
        {
            var bytes = new byte[kiloBytes * KiloByte];
            // Seeding with the size makes the contents repeatable for a given size while still
            // being distinct from zeros.
            new Random(kiloBytes).NextBytes(bytes);
            var path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// This uses plain string ordering rather than numeric ordering, so "game_pad128.vb" sorts
        /// before "game_pad16.vb".
        /// </summary>
        private string[] Written() =>
            Directory.GetFiles(_folder, "*_pad*").Select(Path.GetFileName).OrderBy(x => x).ToArray();

        private void AssertPadded(string source, int megabit)
        {
            var original = File.ReadAllBytes(source);
            var padded = File.ReadAllBytes(source.Replace(".vb", $"_pad{megabit}.vb"));
            // One megabit is 128 KiB, so 16 megabits gives 2048 KiB.
            Assert.Equal(megabit * 128 * KiloByte, padded.Length);
            // Stepping by the source length checks each copy; a 1024 KiB source in a 16 megabit
            // file is checked at offsets 0 and 1024 KiB.
            for (var offset = 0; offset < padded.Length; offset += original.Length)
            {
                Assert.True(original.AsSpan().SequenceEqual(padded.AsSpan(offset, original.Length)));
            }
        }

        [Fact]
        public void NoArgumentsPrintsMenuWaitsForEnterThenReportsMissingFile()
        {
            // The newline stands in for the Enter key that the menu waits for.
            var output = Run("\n");

            Assert.StartsWith("**** Padder ****", output);
            Assert.Contains("Usage: Padder.exe FilePath [PadSize]", output);
            Assert.EndsWith("Could not find file to pad" + Environment.NewLine, output);
        }

        [Fact]
        public void PadsToEverySizeWhenNoSizeIsGiven()
        {
            var source = MakeRom("game.vb", 1024);

            Assert.Equal("All done" + Environment.NewLine, Run("", source));

            Assert.Equal(new[] {"game_pad128.vb", "game_pad16.vb", "game_pad32.vb", "game_pad64.vb"}, Written());
            foreach (var megabit in new[] {16, 32, 64, 128})
            {
                AssertPadded(source, megabit);
            }
        }

        [Fact]
        public void PadsToOneSize()
        {
            var source = MakeRom("game.vb", 1024);

            Assert.Equal("All done" + Environment.NewLine, Run("", source, "128"));

            Assert.Equal(new[] {"game_pad128.vb"}, Written());
            AssertPadded(source, 128);
        }

        [Fact]
        public void PadsToSeveralSizes()
        {
            var source = MakeRom("game.vb", 1024);

            Assert.Equal("All done" + Environment.NewLine, Run("", source, "128", "64"));

            Assert.Equal(new[] {"game_pad128.vb", "game_pad64.vb"}, Written());
            AssertPadded(source, 64);
            AssertPadded(source, 128);
        }

        [Fact]
        public void MissingFileIsReportedAndNothingWritten()
        {
            Assert.Equal("Could not find file to pad" + Environment.NewLine, Run("", Path.Combine(_folder, "none.vb")));
            Assert.Empty(Written());
        }

        [Theory]
        [InlineData(5000)]
        [InlineData(2048 * KiloByte + 1)]
        public void UnsupportedSizeIsReportedAndNothingWritten(int length)
        {
            var source = Path.Combine(_folder, "odd.vb");
            File.WriteAllBytes(source, new byte[length]);

            Assert.Equal("File size is not supported" + Environment.NewLine, Run("", source, "16"));
            Assert.Empty(Written());
        }

        [Fact]
        public void SmallerTargetIsSkippedAndEqualSizeWrittenAsOneCopy()
        {
            // 4096 KiB is exactly 32 megabits, so a 16 megabit target is smaller and skipped,
            // while 32 produces one unchanged copy.
            var source = MakeRom("big.vb", 4096);

            Assert.Equal("All done" + Environment.NewLine, Run("", source, "16", "32"));

            Assert.Equal(new[] {"big_pad32.vb"}, Written());
            Assert.Equal(File.ReadAllBytes(source), File.ReadAllBytes(Path.Combine(_folder, "big_pad32.vb")));
        }

        [Fact]
        public void RelativePathIsResolvedAgainstTheProgramFolder()
        {
            // A unique name keeps this file from clashing with anything else in the shared program
            // folder.
            var name = $"relative{Guid.NewGuid():N}.vb";
            var source = Path.Combine(AppContext.BaseDirectory, name);
            File.WriteAllBytes(source, new byte[16 * KiloByte]);
            var workingDirectory = Directory.GetCurrentDirectory();
            // Moving to the temp folder means the file would not be found if the name were
            // resolved against the working directory.
            Directory.SetCurrentDirectory(_folder);
            try
            {
                Assert.Equal("All done" + Environment.NewLine, Run("", name, "16"));
                Assert.True(File.Exists(source.Replace(".vb", "_pad16.vb")));
            }
            finally
            {
                // These files sit in the program folder, which Dispose does not clean, so they are
                // removed here.
                Directory.SetCurrentDirectory(workingDirectory);
                File.Delete(source);
                File.Delete(source.Replace(".vb", "_pad16.vb"));
            }
        }
    }
}
