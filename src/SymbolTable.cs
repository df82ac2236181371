/*
 * Holds one shared static map from string keys to integer ids.
 */
using System.Collections.Generic;

internal class SymbolTable
{
    internal static Dictionary<string, int> SymbolIds;
}
