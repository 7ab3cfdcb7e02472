using System.Collections.Generic;
using System.Xml;
using FenvoVan;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[Collection("engine")]
public class HallLayoutTests
{
    static CloseRegionHall Hall => CloseRegionManager.Instance.hallLayout;

    // Empty plan and history, as after loading a new hall.
    static CloseRegionHall NewHall()
    {
        Host.Reset();
        Hall.ClearAll();
        CRUndoManager.Instance.isDecorateMode = false;
        CRUndoManager.Instance.Reset();
        return Hall;
    }

    // Walls drawn as a chain from the first corner, as the plan editor sends them (model units, mm).
    static void DrawChain(params Vector2[] corners)
    {
        Hall.StartLine(corners[0].x, corners[0].y, corners[1].x, corners[1].y);
        for (int i = 2; i < corners.Length; i++)
        {
            Hall.ContinueLine(corners[i].x, corners[i].y);
        }
        Hall.EndLine();
    }

    static readonly Vector2[] Room = { new Vector2(0, 0), new Vector2(10000, 0), new Vector2(10000, 8000), new Vector2(0, 8000), new Vector2(0, 0) };

    [Fact]
    public void DrawnRoomIsFoundAndComesBackFromHallXml()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        Assert.Equal(4, hall.pointList.Count);
        Assert.Equal(4, hall.lineList.Count);
        CRRegion room = Assert.Single(hall.regionList);
        Assert.Equal(4, room.withPoints.Count);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
        Assert.True(room.IsInRegion(new Vector2(5000, 4000)));
        Assert.False(room.IsInRegion(new Vector2(12000, 4000)));
        room.hallHeight = 4500;
        hall.lineList[1].wallType = 1;

        // The hall file as WeddingManager writes it.
        var doc = new XmlDocument();
        XmlElement root = doc.CreateElement("WeddingHall");
        XmlElement version = doc.CreateElement("Version");
        version.InnerText = "3";
        root.AppendChild(version);
        Assert.True(hall.SaveToXml(doc, root));
        doc.AppendChild(root);
        Assert.False(hall.isEdited);
        Assert.Equal("10000", doc.SelectSingleNode("WeddingHall/HallPlan/PointList/P_2").Attributes["x"].Value);
        Assert.Equal("1", doc.SelectSingleNode("WeddingHall/HallPlan/LineList/L_2").Attributes["wtype"].Value);
        Assert.Equal(4, doc.SelectSingleNode("WeddingHall/HallPlan/RegionList/R_1").Attributes["plist"].Value.Split(',').Length);

        hall.ClearAll();
        Assert.Empty(hall.regionList);
        var reread = new XmlDocument();
        reread.LoadXml(doc.OuterXml);
        Assert.True(hall.LoadFromXml(reread.SelectSingleNode("WeddingHall").ChildNodes));

        Assert.Equal(3, hall.DataVersion);
        Assert.Equal(4, hall.pointList.Count);
        Assert.Equal(4, hall.lineList.Count);
        Assert.Equal(new Vector2(10000, 8000), hall.pointList[2].point);
        Assert.Equal(1, hall.lineList[1].wallType);
        room = Assert.Single(hall.regionList);
        Assert.Equal(4500f, room.hallHeight);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
        Assert.Same(room, hall.GetRegionIncludePoint(new Vector2(5000, 4000)));
    }

    [Fact]
    public void OpenChainOfWallsMakesNoRoom()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room[0], Room[1], Room[2], Room[3]);

        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);
        Assert.Null(hall.GetRegionIncludePoint(new Vector2(5000, 4000)));
    }

    [Fact]
    public void CornerDrawnNearAPointSnapsOntoItAndClosesTheRoom()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room[0], Room[1], Room[2], Room[3], new Vector2(250, -300));

        Assert.Equal(4, hall.pointList.Count);
        Assert.Single(hall.regionList);
    }

    [Fact]
    public void WallAcrossTheRoomSplitsItAndRemovingItMergesThemBack()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);
        CRLine divider = hall.StartLine(4000, 0, 4000, 8000);
        hall.EndLine();

        Assert.NotNull(divider);
        Assert.Equal(2, hall.regionList.Count);
        Assert.Equal(32000000f, Mathf.Abs(hall.GetRegionIncludePoint(new Vector2(2000, 4000)).area), 0);
        Assert.Equal(48000000f, Mathf.Abs(hall.GetRegionIncludePoint(new Vector2(7000, 4000)).area), 0);

        Assert.True(hall.RemoveLine(divider));
        CRRegion room = Assert.Single(hall.regionList);
        Assert.Equal(80000000f, Mathf.Abs(room.area), 0);
    }

    [Fact]
    public void RemovingAWallOfTheRoomRemovesTheRoom()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        Assert.True(hall.RemoveLine(hall.GetLineIncludePoint(new Vector2(10000, 4000))));
        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);
    }

    [Fact]
    public void WallOnTopOfAnotherIsRefused()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);

        Assert.Null(hall.StartLine(2000, 0, 8000, 0));
        Assert.Equal(4, hall.lineList.Count);
        Assert.Single(hall.regionList);
    }

    [Fact]
    public void UndoTakesBackTheClosingWallAndRedoRestoresIt()
    {
        CloseRegionHall hall = NewHall();
        DrawChain(Room);
        Assert.True(CRUndoManager.Instance.canUndo);

        Assert.True(CRUndoManager.Instance.Undo());
        Assert.Equal(3, hall.lineList.Count);
        Assert.Empty(hall.regionList);

        Assert.True(CRUndoManager.Instance.Redo());
        Assert.Equal(4, hall.lineList.Count);
        Assert.Single(hall.regionList);
    }
}
