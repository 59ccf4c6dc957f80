// Generated from Properties/AndroidManifest.xml and Resources/ by aapt (R.java); do not edit.
namespace BelviRen.Android
{
    public partial class Resource
    {
        public partial class Attribute
        {
        }
        public partial class Drawable
        {
            public const int icon = 0x7f020000;
        }
        public partial class Style
        {
            public const int Theme_Splash = 0x7f030000;
        }
    }
}
