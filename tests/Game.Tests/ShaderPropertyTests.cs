/*
 * Tests the halo shader property table, the decorate table that loads with it, and the item and
 * HaloMaterial model built on both. FindGroup looks a group up by its alias. MakeHalo turns a
 * material into a HaloMaterial's groups. The tables are static, so each test resets the host and
 * calls InitShaderProperty before it reads them. The "engine" collection keeps these tests from
 * running in parallel with other tests that touch the same engine state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("engine")]
public class ShaderPropertyTests
{
    /// <summary>
    /// Scans group indices 0 to GetHaloGroupNums() - 1 and compares each group's
    /// BaseProperty.ByName. It returns null when nothing matches, which the table test uses to show
    /// that hidden entries were never registered.
    /// </summary>
    static ShaderPropertyBaseGroup FindGroup(string name)
    {
        for (int i = 0; i < ShaderPropertyTable.GetHaloGroupNums(); i++)
        {
            if (ShaderPropertyTable.GetHaloGroup(i).BaseProperty.ByName == name) return ShaderPropertyTable.GetHaloGroup(i);
        }
        return null;
    }

    // Builds a HaloMaterial's groups from a material the way ThingObject.InitMaterialFromObject does.
    static HaloMaterial MakeHalo(Material mat)
    {
        HaloMaterial halo = new HaloMaterial(mat);
        for (int n = 0; n < ShaderPropertyTable.GetHaloGroupNums(); n++)
        {
            ShaderPropertyBaseGroup baseGroup = ShaderPropertyTable.GetHaloGroup(n);
            ShaderPropertyType type = baseGroup.BaseProperty.ShaderType;
            ShaderPropertyGroup group = null;
            // Base and mask groups always get a switch item with value 1. Any other group needs
            // the material to have its SelfName property, whose int value becomes the switch.
            if (type == ShaderPropertyType.BaseGroup || type == ShaderPropertyType.MaskGroup)
                group = new ShaderPropertyGroup(new ShaderPropertyItem(baseGroup.BaseProperty, 1));
            else if (mat.HasProperty(baseGroup.BaseProperty.SelfName))
                group = new ShaderPropertyGroup(new ShaderPropertyItem(baseGroup.BaseProperty, mat.GetInt(baseGroup.BaseProperty.SelfName)));
            // A group whose switch is missing from the material is left out of ShaderGroupList
            // altogether, so none of its items can be found later.
            if (group == null) continue;
            foreach (ShaderPropertyBase p in baseGroup.childs)
            {
                // Mask children start at 0 and opened. Other children are added only when the
                // material has them and they hold floats or colours; textures and vectors are
                // skipped.
                if (type == ShaderPropertyType.MaskGroup) { var item = new ShaderPropertyItem(p, 0); item.IsOpen = true; group.childs.Add(item); }
                else if (p.ValueType == ShaderPropertyValueType.Float && mat.HasProperty(p.SelfName)) group.childs.Add(new ShaderPropertyItem(p, mat.GetFloat(p.SelfName)));
                else if (p.ValueType == ShaderPropertyValueType.Color && mat.HasProperty(p.SelfName)) group.childs.Add(new ShaderPropertyItem(p, mat.GetColor(p.SelfName)));
            }
            halo.ShaderGroupList.Add(group);
        }
        return halo;
    }

    [Fact]
    public void Halo_table_parses_groups_types_ranges_and_skips_hidden_entries()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        // The second call checks that re-initialising does not append the entries again: the group
        // count must still be 5.
        ShaderPropertyTable.InitShaderProperty();

        Assert.Equal(5, ShaderPropertyTable.GetHaloGroupNums());
        Assert.Null(FindGroup("use_Anim"));
        // An index one past the last group yields null rather than throwing.
        Assert.Null(ShaderPropertyTable.GetHaloGroup(5));
        Assert.Equal(ShaderPropertyType.BaseGroup, FindGroup("base").BaseProperty.ShaderType);
        Assert.Equal(ShaderPropertyType.Keyword, FindGroup("use_Detail").BaseProperty.ShaderType);
        Assert.Equal(ShaderPropertyType.Property, FindGroup("use_Emiss").BaseProperty.ShaderType);
        Assert.All(FindGroup("mask").childs, c => Assert.Equal(ShaderPropertyType.MaskGroup, c.ShaderType));
        Assert.Equal(4, FindGroup("base").childs.Count);
        // "cutoff" is one of the hidden entries, so it has no lookup entry either.
        Assert.Null(ShaderPropertyTable.GetShaderProperty("cutoff"));

        ShaderPropertyBase color = ShaderPropertyTable.GetShaderProperty("color");
        Assert.Equal(ShaderPropertyValueType.Color, color.ValueType);
        Assert.Equal(ShaderPropertyOpen.Always, color.ShaderOpen);
        Assert.Equal("_TintColor", color.SelfName);
        Assert.Equal(ShaderPropertyOpen.Disable, ShaderPropertyTable.GetShaderProperty("main_tex").ShaderOpen);
        Assert.Equal(ShaderPropertyValueType.Texture, ShaderPropertyTable.GetShaderProperty("main_tex").ValueType);
        Assert.Equal(ShaderPropertyValueType.Vector4, ShaderPropertyTable.GetShaderProperty("tiling").ValueType);
        ShaderPropertyBase power = ShaderPropertyTable.GetShaderProperty("emiss_power");
        // This 0 to 5 range is the one SetProperty clamps to in the HaloMaterial test.
        Assert.Equal(0f, power.FloatMin);
        Assert.Equal(5f, power.FloatMax);
        Assert.True(ShaderPropertyTable.BelongToHaloShader("Halo/Opaque"));
        // A decorate shader name does not count as a halo shader.
        Assert.False(ShaderPropertyTable.BelongToHaloShader("Halo/Imat/Common"));
    }

    [Fact]
    public void Decorate_table_loads_with_the_halo_table_and_links_vector_components()
    {
        Host.Reset();
        // Only the halo table is initialised, yet every decorate lookup below works, so it loads
        // along with the halo table.
        ShaderPropertyTable.InitShaderProperty();

        // Membership is a number here: 2 for an Imat2 shader, 0 for a shader outside the decorate
        // table.
        Assert.Equal(2, DecorateShaderPropertyTable.BelongToDecorateShader("Halo/Imat2/Glass"));
        Assert.Equal(0, DecorateShaderPropertyTable.BelongToDecorateShader("Halo/Opaque"));
        Assert.Null(DecorateShaderPropertyTable.GetShaderGroup("Halo/Opaque"));
        ShaderPropertyBaseGroup imat = DecorateShaderPropertyTable.GetShaderGroup("Halo/Imat/Glass");
        ShaderPropertyBaseGroup imat2 = DecorateShaderPropertyTable.GetShaderGroup("Halo/Imat2/Common");
        Assert.Equal("imat", imat.BaseProperty.ByName);
        Assert.Equal(ShaderPropertyValueType.Texture, imat.childs.Find(c => c.ByName == "main_tex").ValueType);
        Assert.Equal(ShaderPropertyValueType.Vector2, imat2.childs.Find(c => c.ByName == "offset").ValueType);

        ShaderPropertyBase smrao = imat2.childs.Find(c => c.ByName == "smrao");
        // Components are linked to their vector by Parent and come back in table order: x, y, then
        // z.
        List<ShaderPropertyBase> parts = imat2.childs.FindAll(c => c.Parent == smrao);
        Assert.Equal(new[] { "vx", "vy", "vz" }, parts.ConvertAll(c => c.ByName).ToArray());
        Assert.Equal("Open_Metallic", parts[0].SelfName);
        Assert.Equal(ShaderPropertyValueType.Float, parts[0].ValueType);
        // The z component is disabled, which is why its item refuses to open in the next test.
        Assert.Equal(ShaderPropertyOpen.Disable, parts[2].ShaderOpen);
        // Names shared by both groups resolve to the first group's entry.
        Assert.Same(imat.childs.Find(c => c.ByName == "tilingx"), DecorateShaderPropertyTable.GetShaderProperty("tilingx"));
    }

    [Fact]
    public void Item_values_clamp_floats_and_write_components_through_to_the_parent_vector()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        ShaderPropertyBaseGroup imat2 = DecorateShaderPropertyTable.GetShaderGroup("Halo/Imat2/Common");
        // The vector item holds the whole Vector4, and its component items are tied to it only
        // through Parent.
        ShaderPropertyItem smrao = new ShaderPropertyItem(imat2.childs.Find(c => c.ByName == "smrao"), new Vector4(0.1f, 0.2f, 0.3f, 1f));
        ShaderPropertyItem metal = new ShaderPropertyItem(imat2.childs.Find(c => c.ByName == "vx"), 0f) { Parent = smrao };
        ShaderPropertyItem ao = new ShaderPropertyItem(imat2.childs.Find(c => c.ByName == "vz"), 0f) { Parent = smrao };

        // The x item was built with 0 but reads 0.1, so a component reads its value from the
        // parent vector's x.
        Assert.Equal(0.1f, (float)metal.Value);
        // 1.5 is clamped to 1, and the 1 is written back into x of the parent, giving (1, 0.2,
        // 0.3, 1).
        metal.Value = 1.5f;
        Assert.Equal(1f, (float)metal.Value);
        Assert.Equal(new Vector4(1f, 0.2f, 0.3f, 1f), (Vector4)smrao.Value);
        // The default value keeps the 0.1 that was read when the item was built, so later writes
        // leave it alone.
        Assert.Equal(0.1f, (float)metal.DefaultValue);

        metal.IsOpen = true;
        // Opening vz has no effect because its entry is Disable: IsOpen stays false.
        ao.IsOpen = true;
        Assert.True(metal.IsOpen);
        Assert.False(ao.IsOpen);

        // The clone's value is independent of the original, while the original's open state is
        // carried over to it.
        ShaderPropertyItem copy = metal.Clone();
        copy.Value = 0.5f;
        Assert.Equal(1f, (float)metal.Value);
        Assert.True(copy.IsOpen);
    }

    [Fact]
    public void HaloMaterial_applies_values_to_its_material_and_lods()
    {
        Host.Reset();
        ShaderPropertyTable.InitShaderProperty();
        Material mat = new Material(Shader.Find("Halo/Opaque"));
        mat.SetColor("_TintColor", Color.white);
        mat.SetInt("_Use_Emiss", 1);
        mat.SetFloat("_EmissPower", 1f);
        mat.SetInt("Use_Detail", 0);
        // The LOD material is copied from mat after the values are set, so both start out equal.
        Material lod = new Material(mat);
        HaloMaterial halo = MakeHalo(mat);
        // Once it is registered, every SetProperty below writes to the LOD material as well as to
        // mat.
        halo.AddLod(lod);

        Assert.Null(halo.GetPropertyItem("use_Mask"));
        Assert.Equal(1, (int)halo.GetPropertyItem("use_Emiss").Value);

        // 9 goes over emiss_power's maximum, so 5 reaches both materials.
        halo.SetProperty("emiss_power", 9f);
        Assert.Equal(5f, mat.GetFloat("_EmissPower"));
        Assert.Equal(5f, lod.GetFloat("_EmissPower"));

        // The third argument also stores the colour as the item's OpenDefaultValue.
        halo.SetProperty("color", Color.red, true);
        Assert.Equal(Color.red, mat.GetColor("_TintColor"));
        Assert.Equal(Color.red, (Color)halo.GetPropertyItem("color").OpenDefaultValue);

        // Keyword groups turn into an enabled shader keyword, not a float, on both materials.
        halo.SetProperty("use_Detail", 1);
        Assert.True(mat.IsKeywordEnabled("Use_Detail"));
        Assert.True(lod.IsKeywordEnabled("Use_Detail"));

        // Without changing the value only the material follows (the lights-on emission switch).
        halo.SetProperty("use_Emiss", 0, false, false);
        Assert.Equal(0, mat.GetInt("_Use_Emiss"));
        Assert.Equal(1, (int)halo.GetPropertyItem("use_Emiss").Value);

        // Mask flags live in the model only.
        halo.SetPropertyOpen("mask_g", false);
        // Closing mask_g first means the later value neither reopens it nor adds a _G property to
        // the material.
        halo.SetProperty("mask_g", 1);
        Assert.False(halo.GetPropertyItem("mask_g").IsOpen);
        Assert.False(mat.HasProperty("_G"));
    }
}
