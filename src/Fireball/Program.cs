namespace Fireball
{
#if WINDOWS || XBOX
    static class Program
    {
        static void Main(string[] args)
        {
            using (BrivoLor game = new BrivoLor())
            {
                game.Run();
            }
        }
    }
#endif
}
