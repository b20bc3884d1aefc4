/*
 * Declares a shared string-to-integer code map that stays null until assigned.
 */
using System.Collections.Generic;
using IntelliLock.Licensing;

internal class CodeIndexTable
{
    internal static Dictionary<string, int> ErrorCodes;
}
