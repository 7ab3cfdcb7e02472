// Stand-in for the project's v2 info endpoints: one case or one hall layout with the things, materials and textures it uses.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public sealed partial class Server
    {
        void RouteCatalogue()
        {
            Route("GET", ApiV2 + "/program/mobile/(?<id>[^/]+)", true, CaseInfo);
            Route("GET", ApiV2 + "/house/type/mobile/(?<id>[^/]+)", true, HallLayoutInfo);
        }

        // program{..., hall_type, house | hall} from lists/program.json; ?house_id= or ?hall_id= picks another hall.
        Reply CaseInfo(Request req)
        {
            var item = Find("program", req.Match.Groups["id"].Value);
            if (item == null) return Json(0, "方案不存在");
            string houseId = req.Query["house_id"], hallId = req.Query["hall_id"];
            bool isLayout = houseId != null || (hallId == null && Text(item, "hall_type") == "1");
            var program = new JsonObject
            {
                ["name"] = Text(item, "name"),
                ["cover"] = Text(item, "cover"),
                ["asset_file"] = Text(item, "asset_file"),
                ["type"] = int.TryParse(Text(item, "type"), out int type) ? type : 0,
                ["music_url"] = Text(item, "music_url"),
                ["hall_type"] = isLayout ? 1 : 0,
            };
            if (isLayout)
            {
                var house = Find("house_type", houseId ?? Text(item, "house_id"));
                program["house"] = house == null ? null : Pick(house, "id", "hall", "hotel", "description", "asset_file", "painting_file");
            }
            else
            {
                var hall = Find("hall", hallId ?? Text(item, "hall_id"));
                program["hall"] = hall == null ? null : new JsonObject { ["id"] = hall["id"].DeepClone(), ["name"] = Text(hall, "name"), ["asset_file"] = Text(hall, "asset_file"), ["asset_lmd_file"] = Text(hall, "asset_lmd") };
            }
            var data = new JsonObject { ["program"] = program };
            AddThings(data, Text(item, "material_id"));
            return Json(1, "ok", data);
        }

        // house{..., hall_id, hall_resource} from lists/house_type.json with its things, ball[] and texture[].
        Reply HallLayoutInfo(Request req)
        {
            var item = Find("house_type", req.Match.Groups["id"].Value);
            if (item == null) return Json(0, "户型不存在");
            var house = Pick(item, "id", "hall", "hotel", "description", "asset_file", "painting_file", "app_house_image", "app_xml", "styles");
            string hallId = Text(item, "hall_id");
            house["hall_id"] = int.TryParse(hallId, out int hid) ? hid : 0;
            var hall = hid > 0 ? Find("hall", hallId) : null;
            house["hall_resource"] = hall == null ? null : new JsonObject { ["asset_file"] = Text(hall, "asset_file"), ["asset_lmd_file"] = Text(hall, "asset_lmd") };
            var data = new JsonObject { ["house"] = house };
            AddThings(data, Text(item, "material_id"));
            data["ball"] = new JsonArray(Ids(Text(item, "ball_id")).Select(id => Find("material_ball", id)).Where(b => b != null)
                .Select(b => (JsonNode)Pick(b, "id", "asset_file")).ToArray());
            data["texture"] = new JsonArray(Ids(Text(item, "texture_id")).Select(id => Find("texture", id)).Where(t => t != null)
                .Select(t => (JsonNode)Pick(t, "id", "asset_file", "is_tiling", "width", "height")).ToArray());
            return Json(1, "ok", data);
        }

        // combination[] for groups, simple[] for simple things and every group's children.
        void AddThings(JsonObject data, string ids)
        {
            var combination = new JsonArray();
            var simple = new Dictionary<string, JsonObject>();
            foreach (string id in Ids(ids))
            {
                var thing = Find("material", id);
                if (thing == null) continue;
                if (Text(thing, "type") == "2")
                {
                    combination.Add(Pick(thing, "id", "name", "asset_file", "category_id"));
                    foreach (var child in (thing["child"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                        simple.TryAdd(Text(child, "id"), Simple(child));
                }
                else
                {
                    simple.TryAdd(id, Simple(thing));
                }
            }
            data["combination"] = combination;
            data["simple"] = new JsonArray(simple.Values.Select(s => (JsonNode)s).ToArray());
        }

        // A simple thing names its raw model; things registered without the raw file get it from lists/original_material.json.
        JsonObject Simple(JsonObject thing)
        {
            string rawId = Text(thing, "original_id");
            var raw = Find("original_material", rawId);
            var o = Pick(thing, "id", "name", "asset_file", "category_id");
            o["original_id"] = int.TryParse(rawId, out int r) ? r : 0;
            o["original_name"] = thing["original_name"] != null ? Text(thing, "original_name") : Text(raw, "name");
            o["original_asset_file"] = thing["original_asset_file"] != null ? Text(thing, "original_asset_file") : Text(raw, "asset_file");
            return o;
        }

        JsonObject Find(string list, string id)
        {
            return string.IsNullOrEmpty(id) ? null : (ReadJson("lists/" + list + ".json") as JsonArray)?.OfType<JsonObject>().FirstOrDefault(i => i["id"]?.ToString() == id);
        }

        static JsonObject Pick(JsonObject from, params string[] keys)
        {
            var o = new JsonObject();
            foreach (string k in keys) o[k] = from[k]?.DeepClone() ?? "";
            return o;
        }

        static string Text(JsonObject o, string key) => o?[key]?.ToString() ?? "";

        static IEnumerable<string> Ids(string ids) => ids.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0);
    }
}
