// Stand-in for the DevExpress skin library (commercial, not served): Program.Main registers its
// skins, and no control of the program uses a skin, so Register does nothing.
namespace DevExpress.UserSkins
{
    public static class BonusSkins
    {
        public static void Register()
        {
        }
    }

    public static class TouchSkins
    {
        public static void Register()
        {
        }
    }
}
