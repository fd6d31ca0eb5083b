/*
 * A named palette with an id and a list of eight-digit hex color strings, kept in preferences as
 * JSON by ApplicationModel.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class ColorTheme
{
    public string Name;
    public List<string> Colors;
    public string ColorThemeId;
    
    public ColorTheme(string colorThemeId, string name,List<string> colors)
    {
        Name = name;
        Colors = colors;
        ColorThemeId = colorThemeId;
    }
}
