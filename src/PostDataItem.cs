/*
 * Holds the fields one upload record carries for a thing, group, case or hall layout. The
 * constructor fixes the type. Strings and lists start empty rather than null, so fields left unset
 * are empty values.
 */
using System.Collections.Generic;

/// <summary>
/// 上传记录：物品、组合、方案、户型提交到服务器的字段
/// </summary>
public class PostDataItem
{
    /// <summary>
    /// Material and ThingSimple share one value, so a record built with either holds the same type.
    /// </summary>
    public PDThingType type;
    public string id = string.Empty;
    public string name = string.Empty;
    public string cover = string.Empty;
    public string description = string.Empty;
    public int category_id;
    public string raw_id = string.Empty;
    public List<string> childs = new List<string>();
    public List<string> mat_childs = new List<string>();
    public List<string> tex_childs = new List<string>();
    public string hotel_name = string.Empty;
    public string hall_id = string.Empty;
    public bool hall_is_layout;
    public string layout_hall_id = string.Empty;
    public string painting_file = string.Empty;
    public string styles = string.Empty;
    public string app_hall_image_file = string.Empty;
    public bool has_app_hall_image;
    public bool has_app_hall_txt;
    public int app_hall_table_num;

    public PostDataItem(PDThingType type)
    {
        this.type = type;
    }
}
