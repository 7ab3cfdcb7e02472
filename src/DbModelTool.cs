/*
 * Keeps picture records in a local SQLite file under the app's persistent data folder, in two
 * tables that share one column layout and are chosen by a flag. OpenDB has to run first: it opens
 * the DbAccess handle and creates both tables, and while the handle is null the query methods
 * return an empty list or 0 and deletion does nothing. Reads map columns to PictureModel by
 * position, and inserts bind the fields as parameters and report the new rowid.
 */
using UnityEngine;
using System.Collections.Generic;

public class DbModelTool
{
    // 预留：户型数据
    public void OpenDB()
    {
        string dbPath = Application.persistentDataPath + "/" + "diytool.db";
        db = new DbAccess("Data Source=" + dbPath);
        foreach (string table in new string[] { TableName(true), TableName(false) })
        {
            // Column order is fixed here, and both the reader indexes and the positional INSERT
            // depend on it, so a new column has to be added in all three places.
            db.ExecuteQuery("CREATE TABLE IF NOT EXISTS " + table + " (sn TEXT, title TEXT, cover TEXT, time TEXT, picType INTEGER, picWidth INTEGER, picHeight INTEGER, "
                + "camPosX REAL, camPosY REAL, camPosZ REAL, camRotX REAL, camRotY REAL, camRotZ REAL, camFov REAL)");
        }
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
        // The id is pasted into the condition unquoted, so callers pass it in SQL literal form; an
        // empty id becomes '', which matches rows whose sn is an empty string.
        if (string.IsNullOrEmpty(caseId))
        {
            caseId = "''";
        }
        return GetPictureWithCondition("sn = " + caseId, bPicAlbum);
    }

    public List<PictureModel> GetPictureWithCondition(string conditions, bool bPicAlbum = true)
    {
        List<PictureModel> result = new List<PictureModel>();

        if (db != null)
        {
            // rowid is selected first, so every table column is read one index later than its
            // place in CREATE TABLE; the conditions text goes into the WHERE clause as given.
            Microsoft.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("SELECT rowid, * FROM " + TableName(bPicAlbum) + " WHERE " + conditions + " ORDER BY rowid");
            while (reader.Read())
            {
                PictureModel item = new PictureModel();
                item.rowid = reader.GetInt32(0);
                item.sn = reader.GetString(1);
                item.title = reader.GetString(2);
                item.cover = reader.GetString(3);
                item.time = reader.GetString(4);
                item.picType = reader.GetInt32(5);
                item.picWidth = reader.GetInt32(6);
                item.picHeight = reader.GetInt32(7);
                // Columns 8 to 10 give the camera position and 11 to 13 its Euler rotation.
                item.camPos = new Vector3(reader.GetFloat(8), reader.GetFloat(9), reader.GetFloat(10));
                item.camRot = new Vector3(reader.GetFloat(11), reader.GetFloat(12), reader.GetFloat(13));
                item.camFov = reader.GetFloat(14);
                result.Add(item);
            }
        }

        return result;
    }

    public int InsertPicture(PictureModel item, bool bPicAlbum = true)
    {
        int result = 0;

        if (db != null)
        {
            // Null strings are stored as empty text.
            db.ExecuteQuery("INSERT INTO " + TableName(bPicAlbum) + " VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13)",
                item.sn ?? string.Empty, item.title ?? string.Empty, item.cover ?? string.Empty, item.time ?? string.Empty, item.picType, item.picWidth, item.picHeight,
                item.camPos.x, item.camPos.y, item.camPos.z, item.camRot.x, item.camRot.y, item.camRot.z, item.camFov);
            // Asked on the same connection right after the insert, this yields the new row's id; 0
            // comes back when no connection is open.
            Microsoft.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("SELECT last_insert_rowid()");
            if (reader.Read())
            {
                result = reader.GetInt32(0);
            }
        }

        return result;
    }

    public void DeletePicture(int rowId, bool bPicAlbum = true)
    {
        if (db != null)
        {
            Debug.Log("delete picture: " + bPicAlbum + " | " + rowId);
            db.ExecuteQuery("DELETE FROM " + TableName(bPicAlbum) + " WHERE rowid = @p0", rowId);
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
    // 相册图片与相机视角分表保存
    private static string TableName(bool bPicAlbum)
    {
        return bPicAlbum ? "picture" : "camera";
    }

    private DbAccess db = null;
}
