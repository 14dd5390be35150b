/*
 * Keeps a local data folder matched to a set of download URLs. ClearTemp must run first: it sets
 * tempPath and dataPath, creates both folders, records every file already under dataPath and
 * empties the temp folder. PrepareFilePath queues each distinct URL, and DoDownLoadFile works
 * through the queue one file at a time, skipping files already present and fetching the rest
 * through the temp folder. Once the queue is empty, each recorded file that no URL claimed is
 * deleted, except data.txt, and the callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System;
public class FileManager : MonoBehaviour
{
    private static FileManager instance;
    private Queue downloadQueue = new Queue();
    /// <summary>
    /// Mirrors every URL queued since the last ClearTemp, so a URL is queued at most once even
    /// after it has been dequeued.
    /// </summary>
    private List<string> downloadList = new List<string>();
    public List<FileInfo> fileList = new List<FileInfo>();
    /// <summary>
    /// Forward-slash full paths of files found by ClearTemp; any entry still here when the queue
    /// empties is deleted.
    /// </summary>
    public List<string> fileListString = new List<string>();
    #region InternalPath

    /// <summary> 获取本地MR Temp目录，用于临时存放下载的文件 </summary>
    public string tempPath;

    /// <summary> 获取本地MR Data目录，用于存放审核版文件 </summary>
    public string dataPath;
    #endregion

    ///<summary>单例对象</summary>
    public static FileManager Instance
    {
        get
        {
            // Found in the loaded scene on first access; stays null if no FileManager exists.
            if (instance == null)
                instance = FindObjectOfType<FileManager>();
            return instance;
        }
    }

    /// <summary>
    /// 初始化本地文件存放目录
    /// </summary>
    /// <param name="action">初始化完成后的回调</param>
    public void ClearTemp(Action action = null)
    {
        tempPath = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "Temp/";
        dataPath = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "UnityData/";
        if (!Directory.Exists(tempPath))
        {
            Directory.CreateDirectory(tempPath);
        }
        if (!Directory.Exists(dataPath))
        {

            Directory.CreateDirectory(dataPath);
        }

        fileList = new List<FileInfo>(new DirectoryInfo(dataPath).GetFiles("*", SearchOption.AllDirectories));
        fileListString.Clear();
        downloadList.Clear();
        for (int i = 0; i < fileList.Count; i++)
        {
            // Backslashes become forward slashes so the entries match the dataPath + fileName
            // strings built in DoDownLoadFile.
            fileListString.Add(fileList[i].FullName.Replace("\\", "/"));
        }
        fileListString.Remove(dataPath + "data.txt");
        if (Directory.Exists(tempPath))
        {
            DirectoryInfo root = new DirectoryInfo(tempPath);
            FileInfo[] files = root.GetFiles("*", SearchOption.AllDirectories);
            if (files.Length > 0)
            {
                for (int i = 0; i < files.Length; i++)
                {
                    File.Delete(files[i].FullName);
                }
            }
        }
        else { Directory.CreateDirectory(tempPath); }
        action?.Invoke();
    }

    public string GetFileNameByPath(string fileName)
    {
        // Returns the last '/'-separated segment, e.g. "a/b/c.png" gives "c.png"; a string with no
        // slash comes back whole.
        string[] arr = fileName.Split('/');
        return arr[arr.Length - 1];
    }


    /// <summary>
    /// 将下载地址加入下载队列
    /// </summary>
    /// <param name="url">文件下载地址</param>
    public void PrepareFilePath(string url)
    {
        if (!string.IsNullOrEmpty(url))
        {
            if (!downloadList.Contains(url))
            {
                downloadQueue.Enqueue(url);
                downloadList.Add(url);
            }
        }
    }

    public void DoDownLoadFile(Action callback)
    {
        print("剩余下载文件数：" + downloadQueue.Count);
        if (downloadQueue.Count > 0)
        {
            string vTempUrl = downloadQueue.Dequeue().ToString();
            string fileName = GetFileNameByPath(vTempUrl);
            // Files are stored flat by name, so two URLs ending in the same name share one local
            // file.
            string path = dataPath + fileName;
            // Taking the path off the list marks the file as wanted, so the final cleanup keeps
            // it.
            fileListString.Remove(path);
            print("下载文件到 ： " + path);
            if (File.Exists(path))
            {
                print(fileName + "下载文件已缓存到本地，无需下载");
                // A cached file recurses straight to the next entry within the same frame.
                DoDownLoadFile(callback);
                return;
            }
            // The next entry is started only from the completion callback, so downloads run
            // strictly one after another.
            StartCoroutine(DownLoadFileIEnumerator(vTempUrl, path, delegate
            {
                DoDownLoadFile(callback);
            }));
        }
        else
        {
            for (int i = 0; i < fileListString.Count; i++)
            {
                // 删除无用文件
                File.Delete(fileListString[i]);
            }
            callback();
        }
    }

    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="url">mr 路径</param>
    /// <param name="path">本地路径</param>
    /// <param name="action">若下载请求回调action函数，若文件已存在直接回调action</param>
    /// <returns></returns>
    IEnumerator DownLoadFileIEnumerator(string url, string path, System.Action action)
    {
        // If the trimmed path already exists, the action runs at once and nothing is fetched.
        path = path.Trim();
        if (File.Exists(path))
        {
            action();
            yield break;
        }

        UnityWebRequest uwr = new UnityWebRequest(url, "GET");//实例化Http GET请求
        string fileName = GetFileNameByPath(path).Trim();
        string TempPath = VCR_AVP.Instance.GetAndroidContextInternalFilesDir() + "Temp/";
        if (!Directory.Exists(TempPath)) Directory.CreateDirectory(TempPath);
        try
        {

            // Clears a leftover temp file so the new download writes from scratch; errors here are
            // only logged.
            if (File.Exists(TempPath + fileName)) File.Delete(TempPath + fileName);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        yield return new WaitForEndOfFrame();
        DownloadHandlerFile handler = new DownloadHandlerFile(TempPath + fileName);//在Temp目录中临时保存下载的文件
        uwr.downloadHandler = handler;

        yield return uwr.SendWebRequest();
       
        // On a failed request the error is logged and no file is moved, but the action still runs
        // so the queue keeps going.
        if (uwr.isNetworkError || uwr.isHttpError) Debug.LogError(uwr.error + uwr.url);
        else
        {
            try
            {
                // The file enters the data folder only after a successful request, so partial
                // downloads never appear there; errors from the move are logged.
                File.Move(TempPath + fileName, path);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
        uwr.Dispose();
        action();

    }

    /// <summary>
    /// 强制停止所有下载文件的协程
    /// </summary>
    public void StopAllDownLoad()
    {
        // Stops every coroutine on this component, so a running DoDownLoadFile chain halts and its
        // callback is not called; the remaining queue is left untouched.
        StopAllCoroutines();
    }
}
