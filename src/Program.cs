/*
 * Console entry point that turns arguments into a file path and target sizes, hands them to Padder
 * and reports the outcome. Main fills the size map first, prints usage only when there are no
 * arguments, and waits for Enter. It then still attempts padding. With no arguments the path is
 * null, File.Exists returns false, and the run ends with the missing-file message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Padder.Exceptions;

namespace Padder
{
    /// <summary>
    /// Values are target sizes in kilobytes, so 2048 KB equals 16 Mbit, and Padder casts them
    /// straight to int.
    /// </summary>
    internal enum BitSize
    {
        Mbit16 = 2048,
        Mbit32 = 4096,
        Mbit64 = 8192,
        Mbit128 = 16384
    }

    internal class Program
    {
        /// <summary>
        /// This map must be filled before GetSizeArgs or GetBitSizes read it, which is why Main
        /// sets it up first.
        /// </summary>
        private static Dictionary<string, BitSize> _argumentBitSizeMap;

        static void Main(string[] args)
        {
            SetupArgumentBitSizeMap();

            PrintMenu(args);

            TryPadFile(args);
        }

        private static void TryPadFile(string[] args)
        {
            // Only the two padding exceptions are caught, so other errors such as I/O failures
            // propagate out of Main.
            try
            {
                PadFile(args);
                Console.WriteLine("All done");
            }
            catch (OriginalFileMissingException)
            {
                Console.WriteLine("Could not find file to pad");
            }
            catch (WrongFileSizeException)
            {
                Console.WriteLine("File size is not supported");
            }
        }

        private static void PrintMenu(string[] args)
        {
            if (!args.Any())
            {
                Console.WriteLine("**** Padder ****");
                Console.WriteLine("Usage: Padder.exe FilePath [PadSize]");
                Console.WriteLine("FilePath: Absolute path to vb file");
                Console.WriteLine("PadSize: Target file size in mbit (16, 32, 64, 128, 256)");
                Console.WriteLine("Example 1 (pad to every size): Padder.exe hyperfighting.vb");
                Console.WriteLine("Example 2 (pad to one size): Padder.exe dragonhopper.vb 128");
                Console.WriteLine("Example 3 (pad to multiple sizes): Padder.exe goldeneye.vb 128 64");
                Console.WriteLine("***************");
                Console.ReadLine();
            }
        }

        private static void SetupArgumentBitSizeMap()
        {
            _argumentBitSizeMap = new Dictionary<string, BitSize>
            {
                {"16", BitSize.Mbit16},
                {"32", BitSize.Mbit32},
                {"64", BitSize.Mbit64},
                {"128", BitSize.Mbit128}
            };
        }

        private static void PadFile(string[] args)
        {
            var padder = new Padder();
            var filePath = GetFilePath(args);
            var bitSizes = GetBitSizes(args);
            padder.Pad(filePath, bitSizes);
        }

        private static BitSize[] GetBitSizes(string[] args)
        {
            var sizeArgs = GetSizeArgs(args);
            if (sizeArgs.Any())
            {
                // Output order comes from the map, not from the arguments, and a repeated argument
                // yields one size.
                return _argumentBitSizeMap.Where(x => sizeArgs.Contains(x.Key)).Select(x => x.Value).ToArray();
            }

            // If no recognised size was given, the file is padded to all four sizes.
            return new[] {BitSize.Mbit16, BitSize.Mbit32, BitSize.Mbit64, BitSize.Mbit128};
        }

        private static string[] GetSizeArgs(string[] args)
        {
            // Any argument matching a key counts as a size, and values outside the map are dropped
            // silently.
            return args.Where(x => _argumentBitSizeMap.Keys.Contains(x)).ToArray();
        }

        private static string GetFilePath(string[] args)
        {
            // The first argument is always taken as the path, and relative paths resolve against
            // the application base directory rather than the working directory.
            var filePath = args.FirstOrDefault();

            if (filePath != null && !Path.IsPathRooted(filePath))
            {
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            }

            return filePath;
        }
    }
}
