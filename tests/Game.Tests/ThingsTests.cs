using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("engine")]
public class ThingsTests
{
    // The whole-case growth: a registered base piece starts 8 units down and hidden, rises back
    // to its place and ends visible.
    [Fact]
    public void CaseGrowthRaisesThingsBackToTheirPlace()
    {
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject areaRoot = new GameObject("StageArea");
        GameObject piece = new GameObject("piece");
        piece.transform.SetParent(areaRoot.transform);
        piece.transform.position = new Vector3(1, 2, 3);
        grow.SetWeddingArea(WeddingAreaType.Stage, 0, areaRoot);
        grow.AddGrowThing(piece, GrowThingType.Base, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();

        ani.InitAnimatTime();
        Assert.False(piece.activeSelf);
        Assert.Equal(-6f, piece.transform.position.y, 3);
        bool done = false;
        ani.OnComplate(() => done = true, false);
        ani.OnAniPlay(false);
        Assert.True(Host.RunUntil(() => done, 0.05f, 200));
        Assert.True(piece.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), piece.transform.position);
        grow.ClearAll();
        grow.EnableGrow = false;
    }

    // Areas that are switched off (other series) are left out of the growth.
    [Fact]
    public void CaseGrowthSkipsHiddenAreas()
    {
        Host.Reset();
        GrowThingManager grow = GrowThingManager.Instance;
        grow.ClearAll();
        grow.EnableGrow = true;
        GameObject areaRoot = new GameObject("StageArea2");
        GameObject piece = new GameObject("piece");
        piece.transform.SetParent(areaRoot.transform);
        grow.SetWeddingArea(WeddingAreaType.Stage, 1, areaRoot);
        grow.AddGrowThing(piece, GrowThingType.Prop, false, 0, GrowAniType.MoveUp, GrowAniType.MoveDown);
        areaRoot.SetActive(false);
        CaseAniManageTime ani = new GameObject("GrowAnimate").AddComponent<CaseAniManageTime>();
        Host.Step();

        ani.InitAnimatTime();
        Assert.Equal(0f, ani.Duration());
        Assert.Equal(Vector3.zero, piece.transform.position);
        grow.ClearAll();
        grow.EnableGrow = false;
    }
}
