namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// FreeType's FT_Pixel_Mode, stored in one byte of the native bitmap.
    /// </summary>
    public enum Pixel_Mode : byte
    {
        PIXEL_MODE_NONE = 0,
        PIXEL_MODE_MONO,
        PIXEL_MODE_GRAY,
        PIXEL_MODE_GRAY2,
        PIXEL_MODE_GRAY4,
        PIXEL_MODE_LCD,
        PIXEL_MODE_LCD_V,
        PIXEL_MODE_BGRA
    }
}
