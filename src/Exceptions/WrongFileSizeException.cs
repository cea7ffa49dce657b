/*
 * Signals that the input length is not a supported whole-kilobyte size.
 */
using System;

namespace Padder.Exceptions
{
    internal class WrongFileSizeException : Exception
    {
    }
}
