/*
 * Keeps each model's painted artworks as PNG files under persistentDataPath/PaintTexture/, one
 * subfolder per model name, and loads them back as textures. SavePngInLocal writes the newest
 * painting as "0new_<name>.png", after first renaming the previous one to a numbered
 * "<name>_<n>.png"; the last number used is kept in PlayerPrefs under the folder name. LocalPng
 * fills textureDir with one preview texture per folder. GetHistoryList loads every PNG of one
 * folder into HistoryList, and SetFavorite, ChanelFavorite and ClearPng then change that list
 * along with the files on disk. The coroutines have to be started by a MonoBehaviour, and the most
 * recently constructed object becomes the shared instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;

public class LoadRes
{
    /// <summary>
    /// 记录服装图片文件夹名所对应的SpriteMake组建加载的图片
    /// 贴花功能时再使用此key取出图片替换原有的图片，
    /// 即可叠加贴花功能，并且不会影响服装
    /// </summary>
    public Dictionary<string, Texture2D> textureDir;
    public MeshRenderer material;
    public static LoadRes instance;
    /// <summary>
    /// Switches the shared instance to one of the two slots in instances; the slot must have been filled
    /// first or instance becomes null.
    /// </summary>
    static public void SetNowIns(int nowLoadRes)
    {
        instance = instances[nowLoadRes];
    }

    //本地存储路径
    string PathURL;

    /// <summary>
    /// Constructing one replaces the shared instance. PathURL ends in a slash, so the methods below
    /// append a folder name and "/" to it directly.
    /// </summary>
    public LoadRes()
    {
        Debug.LogError("LoadRes----------");
        instance = this;
        textureDir = new Dictionary<string, Texture2D>();
        PathURL = Application.persistentDataPath + "/PaintTexture/";
        Debug.LogWarning("PathURL: " + PathURL);
    }
    /// <summary>
    /// Two slots read by SetNowIns; the constructor does not write to them.
    /// </summary>
    public static LoadRes[] instances = new LoadRes[2];
    /// <summary>
    /// 清除作画记录
    /// </summary>
    public IEnumerator ClearAllPng(Action action)
    {

        // Runs as a coroutine and yields a frame after each model folder, so the file deletion is
        // spread over several frames.
        DirectoryInfo root = new DirectoryInfo(PathURL);
        foreach (var dic in root.GetDirectories())
        {
            foreach (var file in dic.GetFiles())
            {
                // Files whose name holds "_favorite" are kept, so a folder that has favourites
                // survives the clear.
                if(!file.Name.Contains("_favorite"))
                    file.Delete();//删除文件夹中的所有图像
            }
            yield return 0;
            // The folder itself is deleted only when nothing is left in it.
            if (dic.GetFiles().Length == 0)
                dic.Delete(true);//删除文件件本身
            // The counter is reset to 1 for every folder, whether or not it was emptied;
            // SavePngInLocal then skips numbers still held by kept favourites.
            PlayerPrefs.SetInt(dic.Name, 1);
        }
        yield return 0;
        foreach (var folder in root.GetDirectories())
        {
            Debug.LogError("shengxia: "+folder.Name);
        }
        PlayerPrefs.Save();
        // The in-memory lists are emptied as well, so HistoryList and textureDir hold nothing
        // until GetHistoryList or LocalPng runs again.
        if (HistoryList != null)
        {
            HistoryList.Clear();
        }
        if(this.textureDir !=null)
            this.textureDir.Clear();
        if (HistoryList != null)
        {
            foreach (var tmp in HistoryList)
            {
                if (tmp.name.Contains("_favorite"))
                    continue;
                HistoryList.Remove(tmp);
            }
        }
        yield return 0;
        // The callback runs once, after every folder has been handled and one more frame has
        // passed.
        action();
    }
    /// <summary>
    /// Deletes one artwork file and its HistoryList entry, then reports through action. It passes
    /// true when the list is then empty, and in that case the folder is deleted, its counter reset
    /// to 1 and its textureDir entry removed; otherwise it passes false. When the folder or the
    /// file is missing, nothing is deleted and action is not called.
    /// </summary>
    public IEnumerator ClearPng(string pngsName, Texture2D tmpTex, Action<bool> action)
    {
        if (Directory.Exists(PathURL + pngsName)
            && File.Exists(PathURL + pngsName + "/" + tmpTex.name))
        {
            File.Delete(PathURL + pngsName + "/" + tmpTex.name);
            yield return 0;
            HistoryList.Remove(tmpTex);
            // Emptiness is judged from HistoryList rather than from the folder, so the list must
            // hold this folder's textures as GetHistoryList loaded them.
            if (HistoryList.Count == 0)
            {
                Directory.Delete(PathURL + pngsName, true);
                yield return 0;
                PlayerPrefs.SetInt(pngsName, 1);
                PlayerPrefs.Save();
                if (HistoryList != null)
                {
                    HistoryList.Clear();
                }
                if (this.textureDir != null)
                    this.textureDir.Remove(pngsName);
                yield return 0;
                action(true);
            }
            else
            {
                action(false);
            }
        }
        yield return 0;

    }
    /// <summary>
    /// Renames both the texture and its file by inserting "_favorite" before the last dot, e.g.
    /// "cat_3.png" becomes "cat_3_favorite.png". The texture name is changed only once the move has
    /// succeeded, so it stays in step with the disk.
    /// </summary>
    public void SetFavorite(string pngsName, Texture2D tmpTex)
    {
        var file = new FileInfo(PathURL + pngsName + "/" + tmpTex.name);
        try
        {

            // For a name without a dot, LastIndexOf returns -1 and Insert throws; the catch then
            // leaves both the file and the texture name unchanged.
            var newName = tmpTex.name.Insert(tmpTex.name.LastIndexOf('.'), "_favorite");
            file.MoveTo(Path.Combine(PathURL + pngsName + "/" + newName));
            tmpTex.name = newName;
            Debug.LogWarning("rename sucess");
        }
        catch (Exception ex)
        {
            Debug.LogError("ex: " + ex);
        }
    }
    /// <summary>
    /// Strips every "_favorite" from the name and renames the file to match; again the texture name
    /// changes only after the move.
    /// </summary>
    public void ChanelFavorite(string pngsName, Texture2D tmpTex)
    {
        var file = new FileInfo(PathURL + pngsName + "/" + tmpTex.name);
        try
        {
            var newName = System.Text.RegularExpressions.Regex.Replace(
                tmpTex.name,
                "_favorite",
                string.Empty);
            // If a file with the stripped name already exists, MoveTo throws and the texture keeps
            // its "_favorite" name.
            file.MoveTo(Path.Combine(PathURL + pngsName + "/"
                + newName));
            tmpTex.name = newName;
            Debug.LogWarning("rename sucess");
        }
        catch (Exception ex)
        {
            Debug.LogError("ex: " + ex);
        }

    }
    /// <summary>
    /// 存储名字，用于查找sprite
    /// </summary>
    public IEnumerator GetHistoryList(string pngName)
    {
        // A new list is assigned before any file is read, so callers see it empty or only partly
        // filled until the coroutine finishes. A missing folder leaves it empty.
        HistoryList = new List<Texture2D>();
        if (Directory.Exists(PathURL + pngName + "/"))
        {
            DirectoryInfo dir = new DirectoryInfo(PathURL + pngName + "/");
            var files = dir.GetFiles();
            // For a folder "cat", ordinal order puts "0new_cat.png", the current painting, ahead
            // of "cat_2.png". It compares numbers character by character, so "cat_10.png" comes
            // before "cat_2.png".
            Array.Sort(files, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            for (int i = 0; i < files.Length; i++)
            {
                // Compares the last three characters of the name, e.g. "cat_2.png" gives "png";
                // files with any other ending are skipped.
                if (files[i].Name.Remove(0, files[i].Name.Length - 3) == "png")
                {
                    WWW www = new WWW("file://" + PathURL + pngName + "/" + files[i].Name);
                    yield return www;
                    Texture2D tmp = www.texture;
                    // The texture takes its file name, which SetFavorite, ChanelFavorite and
                    // ClearPng use to find the file again.
                    tmp.name = files[i].Name;
                    HistoryList.Add(tmp);
                }
            }
        }
    }
    /// <summary>
    /// 清空历史图片列表
    /// </summary>
    public void DistortyHistoryList()
    {
        HistoryList.Clear();
    }

    public List<Texture2D> HistoryList;
    /// <summary>
    /// 保存图片到磁盘
    /// </summary>
    /// <param name="pngName"></param>
    /// <param name="curPng"></param>
    public void SavePngInLocal(string pngName, Texture2D curPng)
    {
        // textureDir is updated before the null check, so a null curPng still replaces the entry
        // with null while nothing is written to disk.
        if (textureDir.ContainsKey(pngName))
        {
            textureDir[pngName] = curPng;

        }
        else
        {
            textureDir.Add(pngName, curPng);
        }
        if(curPng == null)
        {
            Debug.LogWarning("curPng == null");
            return;
        }

        byte[] bytes = curPng.EncodeToPNG();
        //名字重复 先处理名字 名字中加入PNG名字编号
        string path = PathURL + pngName + "/";

        // A missing folder marks the model's first save: the counter starts at 1 and there is no
        // earlier painting to rename.
        if (!Directory.Exists(path))
        {
            //文件夹创建成功
            try
            {
                Directory.CreateDirectory(path);
                PlayerPrefs.SetInt(pngName, 1);
                PlayerPrefs.Save();

            }
            catch (Exception ex)
            {

                Debug.LogError(ex);
            }
          
        }
        else
        {
            // E.g. a stored counter of 3 gives cat_4.png as the new name for the previous
            // painting.
            int tmpInt = PlayerPrefs.GetInt(pngName) + 1;
            // Passes over numbers already taken, e.g. by favourites kept when all artworks were
            // cleared, so the rename never meets an existing file.
            while (File.Exists(path + pngName + "_" + tmpInt + ".png") || File.Exists(path + pngName + "_" + tmpInt + "_favorite.png"))
                tmpInt++;
            // When the previous painting was made a favourite, its file is
            // "0new_<name>_favorite.png", and the suffix is kept in its new name.
            DirectoryInfo dir2 = new DirectoryInfo(path);
            string srcName = path + "0new_" + pngName + ".png";
            string dstName = path + pngName + "_" + tmpInt + ".png";
            foreach (var tmp in dir2.GetFiles())
            {
                if (tmp.Name == "0new_" + pngName + "_favorite.png")
                {
                    srcName = path + "0new_" + pngName + "_favorite.png";
                    dstName = path + pngName + "_" + tmpInt + "_favorite.png";
                    break;
                }
            }
            var file = new FileInfo(srcName);
            try
            {
                // If no previous 0new file exists, MoveTo throws and the error is logged, but the
                // counter below is still advanced.
                file.MoveTo(Path.Combine(dstName));
                Debug.LogWarning("rename sucess");
            }
            catch (Exception ex)
            {
                Debug.LogError("ex: " + ex);
            }
            // The counter holds the last number used; the next save starts from this value plus
            // one.
            PlayerPrefs.SetInt(pngName, tmpInt);
            PlayerPrefs.Save();
        }
        // FileMode.Create truncates any existing file, so the new painting becomes the folder's
        // "0new_" file that LocalPng reads as its preview.
        FileStream file2 = File.Open(path + "0new_" + pngName + ".png", FileMode.Create);
        BinaryWriter writer = new BinaryWriter(file2);
        writer.Write(bytes);
        file2.Close();
        bytes = null;

        Debug.LogError("save success___ :" + path);
        if (textureDir.ContainsKey(pngName))
        {
            textureDir[pngName] = curPng;

        }
        else
        {
            textureDir.Add(pngName, curPng);
        }
    }
    /// <summary>
    /// 动态创建选择图片用的UI
    /// </summary>
    private GameObject MakeChooseUI(string name)
    {
        GameObject play = new GameObject(name);
        return play;
    }

    /// <summary>
    /// 遍历指定文件夹（本地保存的图片），并更新UI
    /// </summary>
    public IEnumerator LocalPng(Action action = null)
    {
        // Makes sure the root folder exists, then loads "0new_<folder>.png" from every model
        // folder except "Unity". Each texture goes into textureDir under the key "0new_<folder>",
        // which differs from the plain folder-name key used by SavePngInLocal and the other
        // LocalPng.
        string path = PathURL;
        Debug.LogWarning("path1: " + path);
        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        DirectoryInfo dir = new DirectoryInfo(path);
        var dirs = dir.GetDirectories();
        foreach (var item in dirs)
        {
            Debug.LogWarning("Name: " + item.Name);
        }
        foreach (var item in dirs)
        {
            ///根据显示纹理动态创建组件
            if (item.Name == "Unity")
                continue;
            string name = "0new_" + item.Name;
            path = PathURL + item.Name + "/";
            Debug.LogWarning("path3: " + path);
            path = path + name + ".png";
            Debug.LogWarning("path: " + path);
            WWW www = new WWW("file://" + path);
            yield return www;
            // Once the yield on the WWW returns, the request has finished, so this branch runs for
            // each folder and stores whatever texture it produced.
            if (www.isDone)
            {
                Texture2D tmp = www.texture;
                Debug.LogWarning((tmp == null).ToString() + " name: " + name);

                //替换成同一张图
                if (textureDir.ContainsKey(name))
                {
                    textureDir[name] = tmp;

                }
                else
                {
                    textureDir.Add(name, tmp);
                }

            }
        }
        // The callback runs only after every folder has been loaded.
        if (action != null)
            action();
    }
    /// <summary>
    /// 遍历指定文件夹（本地保存的图片），并更新UI
    /// </summary>
    public IEnumerator LocalPng(List<string> names, Action action = null)
    {
        // For each folder whose name is in names (except "Unity"), loads the first PNG in ordinal
        // order, which is usually its "0new_" file. The texture is stored in textureDir under the
        // folder name, and action is called after the last folder.
        string path = PathURL;
        Debug.LogWarning("path1: " + path);
        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
        DirectoryInfo dir = new DirectoryInfo(path);
        foreach (var item in dir.GetDirectories())
        {
            Debug.LogWarning("item: " + item.Name);
            if (!names.Contains(item.Name))
                continue;
            string name = item.Name;

            ///根据显示纹理动态创建组件
            if (name == "Unity")
                continue;
            path = PathURL + name + "/";
            DirectoryInfo dir2 = new DirectoryInfo(path);
            var files = dir2.GetFiles();
            Array.Sort(files, (a, b) => string.CompareOrdinal(a.Name, b.Name));
            Debug.LogError("path_N: " + files.Length);
            // An empty folder adds no entry, so textureDir can end up with fewer keys than names.
            if (files.Length == 0)
                continue;
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].Name.Remove(0, files[i].Name.Length - 3) == "png")
                {
                    path += files[i].Name;
                    break;
                }
            }

            Debug.LogWarning("path: " + path);
            WWW www = new WWW("file://" + path);
            yield return www;
            if (www.isDone)
            {
                Debug.LogError((www == null).ToString() + "load image: " + name + " sucess");

                // An existing key is left as it is, so a folder already in textureDir keeps its
                // earlier texture instead of the one just loaded.
                if (textureDir.ContainsKey(name))
                {
                    Debug.LogError("-----------------------remove");

                }
                else
                {
                    Debug.LogError("-----------------------add");
                    textureDir.Add(name, www.texture);
                }

            }
        }
        if (action != null)
            action();
    }
}
