/*
 * Downloads lobby button archives one at a time through a lazily created singleton. Orders are
 * queued, and each starts only when no download is in progress. The completion handler reads the
 * whole response into memory and keeps it only when its length equals Content-Length. It writes
 * the bytes to a .zip under the persistent data path, passes that on for extraction, and raises
 * OnDownloadButtonCompleted. If the finished client is still the current one, it then clears the
 * busy flag and starts the next order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.Structs;
using UnityEngine;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using System.Collections;

public class LobyButtonDownloadManager
{
    /// <summary>
    /// Starts at -1 and drops by one for each archive whose byte count matched and was written.
    /// </summary>
    public int DownloadableBtnCnt;
    private static LobyButtonDownloadManager instance;
    private Queue<NordaVelButtonsOrderStruct> buttonDownloadQueue;
    public EventHandler<TalkEventArgs.GenericEventArgs<OpenReadCompletedEventArgs, ButtonReadCompletedEventArgs>> OnDownloadButtonCompleted;
    public bool updateOrder;
    string appPath;

    private bool cancelDownload;
    private WebClient client;
    private Stream currentDownloadStream;

    private LobyButtonDownloadManager()
    {
        appPath = Application.persistentDataPath;
        buttonDownloadQueue = new Queue<NordaVelButtonsOrderStruct>();
        DownloadableBtnCnt = -1;
    }

    public static LobyButtonDownloadManager Instance    
    {
        get
        {
            if (instance == null)
            {
                instance = new LobyButtonDownloadManager();
            }
            return instance;
        }
        private set
        {

        }
    }

    public string ButtonName
    {
        get;
        private set;
    }

    public string ZipName
    {
        get;
        private set;
    }

    public string ButtonHash
    {
        get;
        private set;
    }

    public int ThemeIndex
    {
        get;
        private set;
    }

    public string ThemeCategoryName
    {
        get;
        private set;
    }

    public bool IsDownloading
    {
        get;
        private set;
    }

    public long BytesReceived
    {
        get;
        private set;
    }

    public void EnqueDownloadQueue(NordaVelButtonsOrderStruct data)
    {
        buttonDownloadQueue.Enqueue(data);
        ProcessDownloadQueue();
    }

    public void ProcessDownloadQueue()
    {
        // Returns while a download runs; the completion handler calls back here after clearing
        // IsDownloading, so the queue drains one order per finished download.
        if (IsDownloading)
        {
            return;
        }

        lock (buttonDownloadQueue)
        {
            if (buttonDownloadQueue.Count > 0)
            {
                var order = buttonDownloadQueue.Dequeue();
                DownloadButton(order);
            }
        }
    }

    public void DownloadButton(NordaVelButtonsOrderStruct order)
    {
        try
        {
            ThemeIndex = order.buttonIndex;
            ButtonName = order.buttonType.ToString();
            ZipName =  order.zipName.ToString();
            ButtonHash = order.imgHash;
            BytesReceived = 0;
            cancelDownload = false;

            // Any previous client is disposed and replaced; if that old client still completes
            // later, it no longer equals client and so won't clear IsDownloading or pull the next
            // order.
            if (client != null)
            {
                client.Dispose();
                client = null;
            }
        
            client = new WebClient();
            client.OpenReadCompleted += new OpenReadCompletedEventHandler( DownloadDataCompleted);
            client.OpenReadAsync(new Uri(order.imgUrl, UriKind.Absolute));
            IsDownloading = true;
        }
        catch (Exception)
        {
        }
    }

    private void DownloadDataCompleted(object sender, OpenReadCompletedEventArgs e)
    {
        int rcounter = 0;
        var wb = sender as WebClient;
        if (wb != null)
        {
            wb.OpenReadCompleted -= new OpenReadCompletedEventHandler(DownloadDataCompleted);
        }

        ButtonReadCompletedEventArgs args=new ButtonReadCompletedEventArgs();
        if (e.Error == null && (!e.Cancelled))
        {
            try
            {
            rcounter++;
            long byte_num=0;
            // A missing or unparsable Content-Length leaves byte_num at 0, so only an empty body
            // passes the check below; e.g. header 5120 with 5120 bytes read writes the file, while
            // 5000 bytes read skips it.
            long.TryParse(wb.ResponseHeaders["Content-Length"], out byte_num);
            currentDownloadStream = e.Result;
            byte[] byteData = StreamToByteArray(e.Result, byte_num, args);
           
            if (byteData != null && byteData.Length == byte_num)
            {
        
                string zipPath = appPath + "/" + ZipName + ".zip";
                var outPath = appPath;
                if (!Directory.Exists(outPath))
                {
                    DirectoryInfo di = Directory.CreateDirectory(outPath);
                    di.Attributes = FileAttributes.Directory;
                }

                FileHelper.WriteAllBytes(zipPath, byteData);
                ExtractZipFile(zipPath, null, outPath);
                DownloadableBtnCnt = DownloadableBtnCnt - 1;
            }
            }
            catch (Exception ex)
            {
                Debug.LogError("Downloading error " + ex);
            }
            finally
            {
            if (currentDownloadStream != null)
            {
                currentDownloadStream.Close();
                currentDownloadStream = null;
            }
            }
        }
        else
        {
            Debug.LogError("Downloading error " + e.Error);
        }
       
        // Listeners are notified on success, failure and cancellation alike; args.Cancelled is set
        // only when StreamToByteArray found the cancel flag.
        if (OnDownloadButtonCompleted != null)
        {
            OnDownloadButtonCompleted(sender, new TalkEventArgs.GenericEventArgs<OpenReadCompletedEventArgs, ButtonReadCompletedEventArgs>(e, args));
        }
        // Compared before disposal so that only a completion from the current client clears
        // IsDownloading and starts the next queued order.
        bool isCurrent = wb == client;
        wb.Dispose();
        wb = null;
        if (isCurrent)
        {
            IsDownloading = false;
            ProcessDownloadQueue();
        }
    }

    public byte[] StreamToByteArray(Stream input, long totalByte, ButtonReadCompletedEventArgs args)
    {
        byte[] buffer = new byte[16 * 1024];
        using (MemoryStream ms = new MemoryStream())
        {
            int read;
            BytesReceived = 0L;
            // Reads 16 KB chunks until the stream ends, adding each chunk to BytesReceived for
            // progress; the cancel flag is checked only after the whole body has been read.
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, read);
                BytesReceived = BytesReceived + read;
            }

            // A cancelled read returns null and resets the flag so the next download starts
            // uncancelled; the null then fails the length check in the caller.
            if (cancelDownload == true)
            {
                input.Close();
                input = null;
                args.Cancelled = true;
                cancelDownload = false;

                return null;
            }

            input.Close();
            input = null;
            return ms.ToArray();
        }
    }


    public void StopButtonDownloading()
    {
        if (client != null)
        {
            client.CancelAsync();
        }

        if (IsDownloading == true)
        {
            cancelDownload = true;
        }

        if (currentDownloadStream != null)
        {
            currentDownloadStream.Close();
        }
        // Clears the busy flag without dequeuing anything; the queue resumes on the next enqueue
        // or ProcessDownloadQueue call.
        IsDownloading = false;
    }

    private void ExtractZipFile(string archiveFilenameIn, string password, string outFolder)
    {
    }
}

/// <summary>
/// Carries the per-download outcome alongside the WebClient event args; of its three flags, only
/// Cancelled is ever set here.
/// </summary>
public class ButtonReadCompletedEventArgs
{
    internal bool Cancelled;
    internal bool Error;
    internal bool Completed;

    public ButtonReadCompletedEventArgs()
    {
    }
}
