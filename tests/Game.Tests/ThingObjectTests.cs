/*
 * Checks that ThingObject settings survive a trip through XML and a group layer change. MakeThing
 * builds a mesh thing with a halo material; each halo test resets the host and fills the shader
 * property table before making one, while the light test, which has no halo material, skips that
 * step. SaveAndReread puts the saved element inside a ThingSimple/ThingList document, turns it
 * into text and parses it again, so loading sees only what lasted as XML text. Loaded copies come
 * from the same MakeThing or MakeLight, so they start from the same defaults before LoadFromXml
 * applies the saved values.
 */
using System.Xml;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>
/// xUnit runs tests in one collection one at a time, which these need because they share static
/// engine state that Host.Reset clears.
/// </summary>
[Collection("engine")]
public class ThingObjectTests
{
    // A library thing as ThingManager loads one: a mesh with a halo material, its groups read from
    // the material.
    static ThingObject MakeThing()
    {
        var go = new GameObject("chair");
        go.AddComponent<MeshFilter>();
        // The material starts at white tint with emission off, so every test has a known baseline
        // for the values it changes.
        var mat = new Material(Shader.Find("Halo/Opaque"));
        mat.SetColor("_TintColor", Color.white);
        mat.SetFloat("_Brightness", 1f);
        mat.SetInt("_Use_Emiss", 0);
        mat.SetColor("_EmissColor", Color.black);
        mat.SetFloat("_EmissPower", 1f);
        go.AddComponent<MeshRenderer>().sharedMaterial = mat;
        ThingObject thing = go.AddComponent<ThingObject>();
        // The third and fourth arguments set the element name: a ThingSimple save writes T_55,
        // while a case save writes T_101 from the second argument.
        thing.InitThing("chair", "101", ThingObjectType.Thing, "55", "raw chair", 7);
        thing.InitMaterialProperty();
        return thing;
    }

    // Saved as ThingManager writes a ThingSimple file, read back as LoadThingSimple reads it.
    static XmlElement SaveAndReread(ThingObject thing, bool isThingSimple)
    {
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("ThingSimple");
        XmlElement list = doc.CreateElement("ThingList");
        // The last argument is the light range scale; 1.0 leaves values unscaled.
        list.AppendChild(thing.SaveToXml(doc, true, isThingSimple, 1.0f));
        root.AppendChild(list);
        doc.AppendChild(root);
        var reread = new XmlDocument();
        // Parsing the text again drops anything the saved element held only in memory.
        reread.LoadXml(doc.OuterXml);
        // The first child is the thing's own element, for example T_55.
        return (XmlElement)reread.SelectSingleNode("ThingSimple/ThingList").FirstChild;
    }

    [Fact]
    public void SimpleThingXmlKeepsPlacementGrowthAndMaterialSettings()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        ThingObject thing = MakeThing();
        thing.transform.localPosition = new Vector3(1.25f, 0.5f, -2f);
        thing.transform.localRotation = Quaternion.Euler(0, 90, 0);
        thing.transform.localScale = new Vector3(2f, 1f, 0.5f);
        thing.GTType = 2;
        thing.GTAniType = 3;
        thing.GTOutAniType = 4;
        var tint = new Color(1f, 0.5f, 0.25f, 1f);
        // These short keys map to shader properties; after loading, color shows up on _TintColor.
        thing.SetMateiralProperty(0, "color", tint);
        thing.SetMateiralProperty(0, "use_Emiss", 1);
        thing.SetMateiralProperty(0, "emiss_power", 2.5f);
        thing.SetMateiralPropertyOpen(0, "mask_g", false);

        XmlElement node = SaveAndReread(thing, true);
        Assert.Equal("T_55", node.Name);
        // The colour is written as Unity's Color.ToString text, with three decimals for each
        // channel.
        Assert.Equal("RGBA(1.000, 0.500, 0.250, 1.000)", ((XmlElement)node.SelectSingleNode("MatList/Material_0")).GetAttribute("color"));
        // A closed property is saved as an _open_ attribute with the value 0.
        Assert.Equal("0", ((XmlElement)node.SelectSingleNode("MatList/Material_0")).GetAttribute("_open_mask_g"));

        ThingObject loaded = MakeThing();
        loaded.LoadFromXml(node, true);
        Assert.Equal(new Vector3(1.25f, 0.5f, -2f), loaded.transform.localPosition);
        // The angle is compared to three decimals because turning a quaternion back into Euler
        // angles leaves float error.
        Assert.Equal(90f, loaded.transform.localEulerAngles.y, 3);
        Assert.Equal(new Vector3(2f, 1f, 0.5f), loaded.transform.localScale);
        Assert.Equal(2, loaded.GTType);
        Assert.Equal(3, loaded.GTAniType);
        Assert.Equal(4, loaded.GTOutAniType);
        HaloMaterial halo = loaded.GetMaterial(0);
        Assert.Equal(tint, (Color)halo.GetPropertyItem("color").Value);
        Assert.Equal(tint, halo.material.GetColor("_TintColor"));
        Assert.Equal(2.5f, (float)halo.GetPropertyItem("emiss_power").Value);
        Assert.True(loaded.IsUseEmiss);
        Assert.False(halo.GetPropertyItem("mask_g").IsOpen);
        // mask_r was never touched and stays open, so only mask_g's switch was carried over.
        Assert.True(halo.GetPropertyItem("mask_r").IsOpen);
    }

    // In a case every thing keeps its place, layer and hidden state, and a material records only
    // the open values changed from the library thing's own.
    [Fact]
    public void CaseXmlKeepsPlaceLayerHiddenAndOnlyChangedValues()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        ThingObject thing = MakeThing();
        // The library thing's saved colour is its open default (as LoadThingSimple sets it).
        thing.GetMaterial(0).SetProperty("color", Color.green, true);
        thing.SetMateiralProperty(0, "color", Color.red);
        thing.PlaceType = ThingObjectPlaceType.Wall;
        thing.SetLayer(3);
        thing.active = false;

        XmlElement node = SaveAndReread(thing, false);
        Assert.Equal("T_101", node.Name);
        XmlElement mat = (XmlElement)node.SelectSingleNode("MatList/Material_0");
        // Green is the saved default and red differs from it; nothing else changed, so color is
        // the only attribute.
        Assert.Equal(1, mat.Attributes.Count);
        Assert.Equal("RGBA(1.000, 0.000, 0.000, 1.000)", mat.GetAttribute("color"));

        ThingObject loaded = MakeThing();
        loaded.LoadFromXml(node, false);
        Assert.Equal(ThingObjectPlaceType.Wall, loaded.PlaceType);
        Assert.Equal(3, loaded.layer);
        Assert.True(loaded.isHide);
        Assert.Equal(Color.red, (Color)loaded.GetMaterial(0).GetPropertyItem("color").Value);

        // A thing on the hall floor writes no place, and loads as standing in the hall.
        thing.PlaceType = ThingObjectPlaceType.Hall;
        // The saved element is read only for its Property place attribute, which is empty for a
        // hall thing.
        Assert.Equal("", ((XmlElement)SaveAndReread(thing, false).SelectSingleNode("Property")).GetAttribute("place"));
    }

    // A thing group whose leaves lie on different layers, one of them in a sub-group, keeps those
    // layers when the group's layer is set.
    [Fact]
    public void ThingGroupWithMixedLeafLayersKeepsThem()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        ThingObject group = new GameObject("group").AddComponent<ThingObject>();
        group.InitThing("group", "900", ThingObjectType.Group);
        ThingObject sub = new GameObject("sub").AddComponent<ThingObject>();
        sub.InitThing("sub", "", ThingObjectType.Group);
        sub.ParentThing = group;
        ThingObject inSub = MakeThing();
        // Each leaf gets its own layer before it joins the group.
        inSub.SetLayer(1);
        inSub.ParentThing = sub;
        ThingObject direct = MakeThing();
        direct.SetLayer(2);
        direct.ParentThing = group;

        // Setting the group to 5 leaves the leaves' layers of 1 and 2 as they were.
        group.SetLayer(5);
        Assert.Equal(1, inSub.layer);
        Assert.Equal(2, direct.layer);
    }

    // A light keeps colour, intensity, angle, culling mask and its switched-off state; the range
    // is saved scaled by the hall's light scale, unless that scale is within 0.1 of 1.
    [Fact]
    public void LightXmlKeepsItsSettingsAndScalesTheRange()
    {
        Host.Reset();
        ThingObject light = MakeLight();
        light.thingLight.color = new Color(1f, 0.8f, 0.6f, 1f);
        light.thingLight.range = 4f;
        light.thingLight.intensity = 1.5f;
        light.thingLight.spotAngle = 40f;
        light.SetLightCullingMask(3);
        light.LightEnable = false;

        var doc = new XmlDocument();
        // A scale of 1.05 is within 0.1 of 1, so the range of 4 is written unscaled as "4".
        Assert.Equal("4", ((XmlElement)light.SaveToXml(doc, true, false, 1.05f).SelectSingleNode("Light")).GetAttribute("range"));
        // With a scale of 2 the range becomes 4 × 2 = 8, and the element is loaded directly
        // without being parsed again.
        XmlElement node = light.SaveToXml(doc, true, false, 2f);
        Assert.Equal("Light", node.Name);
        Assert.Equal("Spot", node.GetAttribute("type"));

        ThingObject loaded = MakeLight();
        loaded.LoadFromXml(node, false);
        Assert.Equal(new Color(1f, 0.8f, 0.6f, 1f), loaded.thingLight.color);
        Assert.Equal(8f, loaded.thingLight.range);
        Assert.Equal(1.5f, loaded.thingLight.intensity);
        Assert.Equal(40f, loaded.thingLight.spotAngle);
        Assert.Equal(3, loaded.cullingMask);
        Assert.False(loaded.LightEnable);
        // Switching the light off is checked both on the LightEnable flag and on the Light
        // component.
        Assert.False(loaded.GetComponent<Light>().enabled);
    }

    static ThingObject MakeLight()
    {
        var go = new GameObject("spot");
        // The light type is set before InitThing, and the saved type attribute reads Spot.
        go.AddComponent<Light>().type = LightType.Spot;
        ThingObject thing = go.AddComponent<ThingObject>();
        thing.InitThing("spot", "", ThingObjectType.Light);
        return thing;
    }
}

