/*
 * Computes a 32-bit hash of a string by folding in each UTF-16 character in turn; a null string
 * hashes to 0.
 */
namespace Discovery
{
    internal sealed class FnvHasher
    {
        internal static uint ComputeHash(string text)
        {
            uint result;
            if (text != null)
            {
                uint hash = 0x811C9DC5U;
                for (int index = 0; index < text.Length; index++)
                {
                    // Each character is XORed in before the multiply, and the product wraps modulo
                    // 2^32 in an unchecked context.
                    hash = (text[index] ^ hash) * 16777619U;
                }
                result = hash;
            }
            else
            {
                result = 0U;
            }
            return result;
        }
    }
}
