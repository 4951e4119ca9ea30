// Stand-ins for the string decoders and the start-up call that an obfuscator added to Esnek.
// The hidden strings are not decoded here: every decoder returns an empty string (the bool one
// returns false), and the start-up call does nothing. A job that reaches one stops there.
public static class HiddenStrings
{
    public static string Get(int id) { return ""; }
    public static bool GetFlag(int id) { return false; }
}

namespace Tu1HjI4DqQNBCbaWYr
{
    public static class opy9hufcGmkRdNZV6o
    {
        public static void NadmSwYzgvvvf() { }
    }
}

public static class StringTable
{
    public static string Get(int id) { return ""; }
}

public static class EncodedStrings
{
    public static string Get(int id) { return ""; }
}

namespace Sabit
{
    public static class Values
    {
        public static string Text(int id) { return ""; }
        public static bool Flag(int id) { return false; }
    }
}

namespace Esnek.BLL
{
    // GenericHandler reads its lock-command form keys through this decoder.
    public partial class GenericHandler
    {
        private static string HiddenKey(string id) { return ""; }
    }
}
