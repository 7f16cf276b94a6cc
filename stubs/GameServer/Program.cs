// Stand-in of the game's server: entry point (filled by the server stand-in's work).
public static class Program
{
    public static void Main(string[] args) { }
}
