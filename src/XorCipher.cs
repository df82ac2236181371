/*
 * XORs every character of a string with a single integer key.
 */
using System;

internal sealed class XorCipher
{
    public static string XorCharacters(string text, int key)
    {
        int index = text.Length;
        char[] chars = text.ToCharArray();
        while (--index >= 0)
        {
            // Reapplying the same key restores the text, since only the key's low 16 bits survive
            // the char cast.
            chars[index] = (char)(chars[index] ^ key);
        }
        return new string(chars);
    }
}
