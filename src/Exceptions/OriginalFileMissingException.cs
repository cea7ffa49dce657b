/*
 * Signals that the file to pad does not exist at the given path.
 */
using System;

namespace Padder.Exceptions
{
    internal class OriginalFileMissingException : Exception
    {
    }
}
