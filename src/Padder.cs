/*
 * Reads a file, checks that its length is a listed whole number of kilobytes, then writes one
 * output file for each requested size. Each output repeats the original bytes until the target
 * length is filled. Pad runs the steps in order: read, validate, then loop over the sizes. Each
 * BitSize value is used directly as its target kilobyte count. Sizes smaller than the original are
 * skipped without error, and every output is written beside the source file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Padder.Exceptions;

namespace Padder
{
    internal class Padder
    {
        public void Pad(string path, params BitSize[] targetBitSizes)
        {
            var originalBytes = GetOriginalBytes(path);
            ValidateByteLength(originalBytes.Length);

            CreatePaddedFiles(originalBytes, path, targetBitSizes);
        }

        private void CreatePaddedFiles(byte[] originalBytes, string path, params BitSize[] targetBitSizes)
        {
            foreach (var bitSize in targetBitSizes)
            {
                CreatePaddedFile(originalBytes, (int) bitSize, path, bitSize);
            }
        }

        private void CreatePaddedFile(byte[] originalBytes, int targetKiloBytesCount, string path, BitSize bitSize)
        {
            // Validation only lets through lengths that are a whole number of kilobytes and land
            // exactly on a listed kilobyte count, so this division leaves no remainder.
            var originalKiloBytesCount = CalculateKiloBytesCount(originalBytes.Length);
            // A target equal to the original size writes a plain copy, and a smaller target writes
            // nothing.
            if (targetKiloBytesCount >= originalKiloBytesCount)
            {
                var paddedBytes = GetPaddedBytes(originalBytes, targetKiloBytesCount, originalKiloBytesCount);
                WritePaddedFile(paddedBytes, path, bitSize);
            }
        }

        private void WritePaddedFile(byte[] paddedBytes, string sourceFilePath, BitSize bitSize)
        {
            File.WriteAllBytes(GetTargetPath(sourceFilePath, bitSize), paddedBytes);
        }

        private static string GetTargetPath(string sourceFilePath, BitSize bitSize)
        {
            var directory = Path.GetDirectoryName(sourceFilePath);
            var sourceFileName = Path.GetFileNameWithoutExtension(sourceFilePath);
            // For example, Mbit64 gives "64", so "game.vb" becomes "game_pad64.vb" in the same
            // directory.
            var sizeSuffix = bitSize.ToString().Replace("Mbit", "");
            var extension = Path.GetExtension(sourceFilePath);

            var targetFileName = $"{sourceFileName}_pad{sizeSuffix}{extension}";
            return Path.Combine(directory, targetFileName);
        }

        private static byte[] GetPaddedBytes(byte[] originalBytes, int targetKiloBytesCount, int originalKiloBytesCount)
        {
            var paddedBytes = new byte[targetKiloBytesCount * 1024];
            // Both sizes are powers of two in kilobytes and the target is at least the original,
            // so the copies fill the buffer exactly. For example, a 2048 KB original padded to
            // 8192 KB gives 4 copies, at offsets 0, 2 MB, 4 MB and 6 MB.
            for (int i = 0; i < (targetKiloBytesCount / originalKiloBytesCount); i++)
            {
                originalBytes.CopyTo(paddedBytes, i * originalKiloBytesCount * 1024);
            }

            return paddedBytes;
        }

        private void ValidateByteLength(int bytesCount)
        {
            var kiloBytesCount = CalculateKiloBytesCount(bytesCount);

            var supportedSizes = new[] {16, 32, 64, 128, 256, 512, 1024, 2048, 4096, 8192, 16384};
            // The remainder check is needed because integer division alone would accept 16 KB plus
            // 100 bytes. An empty file fails because 0 is not in the list, which also keeps the
            // later division by the original kilobyte count from dividing by zero.
            if (bytesCount % 1024 != 0 || !supportedSizes.Contains(kiloBytesCount))
            {
                throw new WrongFileSizeException();
            }
        }

        private static int CalculateKiloBytesCount(int bytesCount)
        {
            return bytesCount / 1024;
        }

        private static byte[] GetOriginalBytes(string path)
        {
            if (!File.Exists(path))
            {
                throw new OriginalFileMissingException();
            }
            return File.ReadAllBytes(path);
        }
    }
}
