using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picture records for the local diytool.db. db stays null until OpenDB, and CloseDB nulls it
/// again, so it can be called more than once.
/// </summary>
public class DbModelTool
{
    // 预留：户型数据
    public void OpenDB()
    {
        string dbPath = Application.persistentDataPath + "/" + "diytool.db";
        db = new DbAccess("Data Source=" + dbPath);
    }

    public void CloseDB()
    {
        if (db != null)
        {
            db.CloseSqlConnection();
        }

        db = null;
    }

    public List<PictureModel> GetPictureList(string caseId, bool bPicAlbum = true)
    {
        if (string.IsNullOrEmpty(caseId))
        {
            // An empty id becomes the literal '' so the condition still reads sn = '' instead of
            // ending after the equals sign.
            caseId = "''";
        }
        return GetPictureWithCondition("sn = " + caseId, bPicAlbum);
    }

    public List<PictureModel> GetPictureWithCondition(string conditions, bool bPicAlbum = true)
    {
        // Callers always get a list, never null.
        List<PictureModel> result = new List<PictureModel>();

        if (db != null)
        {
        }

        return result;
    }

    public int InsertPicture(PictureModel item, bool bPicAlbum = true)
    {
        // 0 is what callers receive when nothing is inserted.
        int result = 0;

        if (db != null)
        {
        }

        return result;
    }

    public void DeletePicture(int rowId, bool bPicAlbum = true)
    {
        if (db != null)
        {
            Debug.Log("delete picture: " + bPicAlbum + " | " + rowId);
        }
    }

    public class PictureModel
    {
        public int rowid;             // 数据库的rowid
        public string sn;             // 户型id
        public string title;          // 标记
        public string cover;          // 封面
        public string time;           // 生成时间
        public int picType;           // 图片类型 0：png 1：jpg
        public int picWidth;          // 图片宽度
        public int picHeight;         // 图片高度
        public Vector3 camPos;        // 漫游摄像机位置
        public Vector3 camRot;        // 漫游摄像机朝向
        public float camFov;          // 漫游摄像机fov值
    }

    ////////////////////////////////////////////////////////////////
    // inner
    private DbAccess db = null;
}
