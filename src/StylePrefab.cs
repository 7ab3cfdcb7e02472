/*
 * StyleHallTyple groups the StylePrefab entries for one HallElementType and looks one up by
 * styleName or takes the first entry. StylePrefab holds a style's names, its sort type and its
 * path strings.
 */
using FenvoVan;
using System.Collections.Generic;

public class StyleHallTyple
{
    //这里指目前的大厅操作的对象
    public HallElementType elementType;
    public List<StylePrefab> multiStyles;
    public StyleHallTyple()
    {
    }
    /// <summary>
    /// With useDefault set, the name is ignored and the first entry is returned. Otherwise the
    /// first exact styleName match is returned. The method returns null when the list is empty or
    /// nothing matches.
    /// </summary>
    public StylePrefab GetStylePrefab(string name, bool useDefault = false)
    {
        StylePrefab stylePrefab = null;
        if (useDefault)
        {
            if (multiStyles.Count > 0)
            {
                stylePrefab = multiStyles[0];
            }
        }
        else
        {
            foreach (var item in multiStyles)
            {
                if (item.styleName == name)
                {
                    stylePrefab = item;
                    break;
                }
            }
        }
        return stylePrefab;
    }
}
public class StylePrefab
{
    public string styleName;
    public string byStyleName;
    public SortTyple sortTyple;
    public string template1Path;
    public string pillarTemp1Path;
    public string template2Path;
    public string pillarTemp2Path;
    public string fillTempPath;
    public string styleImagePath;
    public StylePrefab()
    {
    }
}
