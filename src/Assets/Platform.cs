/*
 * Holds named platform strings; Current returns the value of Other, so it reports "OTHER" unless
 * that static field is reassigned.
 */
namespace Assets
{
    public static class Platform
    {
        public static string Other = "OTHER";

        public static string Windows = "WINDOWS";
        public static string WindowsMobile = "WINDOWS_MOBILE";

        public static string Android = "ANDROID";

        public static string Current
        {
            get
            {
                return Other;
            }
        }
    }
}
