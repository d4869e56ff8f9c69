using Avalonia;
using Avalonia.Media;

namespace Lorlemex.Verity.Fonts;

public static class AppBuilderExtension
{
    /// <summary>
    /// Sets up the Verity fonts for the application.
    /// </summary>
    /// <param name="appBuilder">The AppBuilder instance that is used to configure and initialize
    /// an application using Avalonia.</param>
    /// <returns>The configured AppBuilder instance with the custom settings applied.</returns>
    public static AppBuilder WithVerityFonts(this AppBuilder appBuilder)
    {
        // The fonts are registered through ConfigureFonts so the collection is added when the font
        // manager is set up, before any screen looks up these typefaces by name.
        return appBuilder.ConfigureFonts(fontManager =>
        {
            fontManager.AddFontCollection(new VerityFontCollection());
        });
    }
} 
