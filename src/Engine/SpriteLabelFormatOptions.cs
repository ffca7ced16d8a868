/*
 * Flags with one bit each, combined by OR; for example, Colors | NewLines equals 9.
 */
using System;

namespace Engine
{
    [Flags]
    public enum SpriteLabelFormatOptions
    {
        None = 0,
        Colors = 1 << 0,
        Additive = 1 << 1,
        LargeIcons = 1 << 2,
        NewLines = 1 << 3,
        RedShortage = 1 << 4,
        WithZeroes = 1 << 5,
        Split = 1 << 6,
        NoValues = 1 << 7,
        NoIcons = 1 << 8
    }
}
