namespace A
{
    // The code looks up many of its own strings by number through these two classes; the strings
    // themselves are not in this repository. They are declared so their callers compile: they hold
    // no data and decode nothing, and every lookup gives an empty string.
    public static class ccfbe070562bdecd7818395637032dc40
    {
        public static string cc97828ee225aff5703698cdaf12b4cb0(int id) => string.Empty;
    }

    public static class EncodedStrings
    {
        public static string Get(int id) => string.Empty;
    }
}
