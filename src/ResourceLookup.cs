using System.Collections.Generic;

/// <summary>
/// The game's strings by key: scene labels, content paths and sound names.
/// </summary>
static class ResourceLookup
{
    /// <summary>
    /// Title{0} is a format pattern that takes one argument. The entry ending in a slash is a
    /// folder prefix for a file name, and "/" separates the numbers in the recorder's counter
    /// label.
    /// </summary>
    static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
    {
        // Scene labels
        { -1626429740, "Scene" },
        { -1626429573, "Title" },
        { -1626429595, "Character_Intro" },
        { -1626429620, "Battle" },
        { -1626430284, "Result" },
        { -1626430302, "Splash" },
        { -1626430322, "Slideshow" },
        // Music, under Content/Audio/BGM
        { -1626430205, "Theme" },
        { -1626429961, "Ramiel" },
        { -1626429974, "Metatron" },
        // Sound effects, under Content/Audio/SE/<folder>
        { -1626430087, "System" },
        { -1626431399, "Start" },
        { -1626431029, "Boss_Intro" },
        { -1626430036, "Charge_1" },
        { -1626430046, "Charge_2" },
        { -1626430064, "Hit" },
        // Pictures
        { -1626431041, "Graphics/Titles/Title{0}" },
        { -1626431076, "Graphics/Titles/Quote" },
        { -1626431362, "Graphics/Titles/Press_Start" },
        { -1626430177, "Graphics/Pictures/White_Square" },
        { -1626431110, "Graphics/Pictures/Ending" },
        { -1626431142, "Graphics/Pictures/Result" },
        { -1626431179, "Graphics/Slides/" },
        { -1626430642, "Slide1" },
        { -1626431198, "Graphics/Intro/Ramiel" },
        { -1626431231, "Graphics/Intro/Metatron" },
        { -1626431004, "Graphics/Intro/Uriel" },
        { -1626429753, "Graphics/Fonts/Digits" },
        { -1626429785, "Graphics/Pictures/Cooldown_Frame" },
        { -1626429813, "Digits" },
        // Text
        { -1626429731, "/" },
        { -1626430079, "Type is not an enum" },
    };

    /// <summary>
    /// There is no fallback: a key missing from the table throws KeyNotFoundException.
    /// </summary>
    public static string Get(int key)
    {
        return Strings[key];
    }
}
