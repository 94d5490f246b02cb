/*
 * Downloads an SDK archive to the path in FileName when the view loads. It streams the file in 1
 * KB chunks and publishes a text tip and a percentage for the view to bind to. FileName must be
 * set before Loaded runs, because it is the only target passed to DownloadFile. Close stays
 * disabled until the download ends or fails, since CloseIsEnabled is set only in the finally
 * block.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ObdaNo.Shared.ViewModels.Base;
using Furion.Localization;
using Serilog;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.ViewModels.Sdks;

public partial class DownloadSdkViewModel : ViewModelBase
{
    public string FileName { get; set; }

    [ObservableProperty]
    private string downloadTip = "Loading";

    [ObservableProperty]
    private double downloadProgress = 0;

    [ObservableProperty]
    private bool closeIsEnabled = false;

    public DownloadSdkViewModel()
    {
    }

    public override async Task Loaded(object sender, RoutedEventArgs e)
    {
        // The random query value makes each load request a distinct URL.
        var url = $"https://downloads.example/obdano_server/LockSDK.zip?v={Random.Shared.Next()}";

        await DownloadFile(url, FileName);
    }

    public async Task DownloadFile(string url, string filename)
    {
        try
        {
            var myrq = WebRequest.Create(url) as HttpWebRequest;
            myrq.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; .NET CLR 1.0.3705;)";

            //获取下载文件的大小
            var myrp = (HttpWebResponse)await myrq.GetResponseAsync();
            // ContentLength is the total used for the tip and the percentage. The file is created
            // only after the response arrives, so a failed request leaves no file behind.
            var totalBytes = myrp.ContentLength;
            var st = myrp.GetResponseStream();

            // 文件流，用于将下载的数据写入到文件
            var so = new FileStream(filename, FileMode.Create);

            //总共下载的大小
            long totalDownloadedByte = 0;
            // Each read returns up to 1024 bytes, and a read of 0 ends the loop.
            byte[] by = new byte[1024];
            //实际读到的大小
            var osize = await st.ReadAsync(by, 0, by.Length);
            while (osize > 0)
            {
                //总共下载的大小
                totalDownloadedByte = osize + totalDownloadedByte;
                //将下载的流大小写入文件流
                await so.WriteAsync(by, 0, osize);

                //得到下一个流大小
                osize = await st.ReadAsync(by, 0, by.Length);

                // 更新进度
                DownloadTip = $"{FormatBytes(totalDownloadedByte),10} / {FormatBytes(totalBytes)}";
                // Multiplying by 1.0 forces floating division: 512 of 2048 bytes gives 25.
                DownloadProgress = totalDownloadedByte * 1.0 / totalBytes * 100.0;

                // Once the count reaches the total, the tip switches to the localized completion
                // text and the bar is pinned at 100.
                if (totalDownloadedByte >= totalBytes)
                {
                    DownloadTip = L.Text["下载完成"];
                    DownloadProgress = 100.0;
                }
            }

            so.Close();
            st.Close();
            myrp.Close();

            //下载完成
        }
        catch (Exception ex)
        {
            // An exception from the request, a read or a write is shown as a message, and the
            // finally block still enables Close.
            await WinWpf.Shared.ViewModels.Base.ViewModelBaseExtend.ShowError(View, ex.Message, "Error");
        }
        finally
        {
            CloseIsEnabled = true;
        }
    }

    /// <summary>
    /// 格式化文件大小
    /// </summary>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public string FormatBytes(long bytes)
    {
        // Sizes up to 1024 stay in bytes, so 1000 gives "1000Byte". Larger sizes are divided by
        // 1024 on each pass, with the suffix advancing, while dblSByte keeps the fractional value:
        // 2,000,000 becomes 1953.125, then 1.907, giving "1.91MB".
        string[] Suffix = new string[] { "Byte", "KB", "MB", "GB", "TB" };
        int i = 0;
        double dblSByte = bytes;
        if (bytes > 1024)
        {
            for (i = 0; (bytes / 1024) > 0; bytes /= 1024, i++)
            {
                dblSByte = bytes / 1024.0;
            }
        }

        return String.Format("{0:0.##}{1}", dblSByte, Suffix[i]);
    }

    [RelayCommand]
    public void OpenFolder()
    {
        // Does nothing when the name is blank or the file is absent, for example after a failed
        // download.
        if (FileName.IsNullOrWhiteSpace() || !File.Exists(FileName))
        {
            return;
        }

        // The /select, argument opens the folder with the file highlighted.
        Process.Start("Explorer.exe", "/select," + FileName);
    }

    [RelayCommand]
    public void Close()
    {
        View.Close();
    }
}
