using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// 单实例程序：命名互斥量判断是否已运行，命名管道在实例间传递消息
    /// </summary>
    public static class SingleAppHelper
    {
        /// <summary>
        /// 本进程持有的互斥量（按名称）
        /// </summary>
        private static readonly ConcurrentDictionary<string, Mutex> Mutexes = new();

        private static CancellationTokenSource _pipeCts;

        /// <summary>
        /// 管道连接超时（毫秒）
        /// </summary>
        private const int PipeConnectTimeout = 3000;

        /// <summary>
        /// 检查指定名称的程序是否已在运行；未运行时创建并持有该名称的互斥量
        /// </summary>
        /// <returns>已运行返回 true</returns>
        public static bool CheckAppIsRun(string appName)
        {
            var mutex = new Mutex(true, appName, out bool createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return true;
            }
            Mutexes[appName] = mutex;
            return false;
        }

        /// <summary>
        /// 启动命名管道服务，每收到一条消息调用一次 onMessage
        /// </summary>
        public static void StartNamedPipeServer(string pipeName, Action<string> onMessage)
        {
            _pipeCts ??= new CancellationTokenSource();
            var token = _pipeCts.Token;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        using var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                        await server.WaitForConnectionAsync(token);
                        using var reader = new StreamReader(server, Encoding.UTF8);
                        var message = await reader.ReadToEndAsync();
                        onMessage(message);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }
                    catch (Exception)
                    {
                        // 单条消息出错不影响后续消息
                        await Task.Delay(100);
                    }
                }
            }, token);
        }

        /// <summary>
        /// 向命名管道发送消息，成功返回 true
        /// </summary>
        public static async Task<bool> SendMessageToNamedPipe(string pipeName, string message)
        {
            try
            {
                using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.Asynchronous);
                await client.ConnectAsync(PipeConnectTimeout);
                var bytes = Encoding.UTF8.GetBytes(message ?? "");
                await client.WriteAsync(bytes, 0, bytes.Length);
                await client.FlushAsync();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <inheritdoc cref="SendMessageToNamedPipe"/>
        public static bool SendMessageToNamedPipeSync(string pipeName, string message)
        {
            try
            {
                using var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                client.Connect(PipeConnectTimeout);
                var bytes = Encoding.UTF8.GetBytes(message ?? "");
                client.Write(bytes, 0, bytes.Length);
                client.Flush();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 释放持有的互斥量并停止管道服务
        /// </summary>
        public static void Dispose()
        {
            _pipeCts?.Cancel();
            _pipeCts = null;
            foreach (var name in Mutexes.Keys)
            {
                if (Mutexes.TryRemove(name, out var mutex))
                {
                    mutex.Dispose();
                }
            }
        }
    }
}
