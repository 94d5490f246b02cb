/*
 * Stores log files uploaded by clients in a per-client folder under the application's logs
 * directory. ClientUpload calls CreateClientFolder, which names the folder from GetClientId, so
 * each machine-name and address pair gets its own subfolder. Failures come back as a ResultDto
 * with Succeeded false rather than as exceptions.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Http;
using Serilog;
using System.Text.RegularExpressions;

namespace Application
{
    public class UploadLogServices : IUploadLogServices, ITransient, IPrivateDependency, IDynamicApiController
    {
        ICommonService app;
        public UploadLogServices(ICommonService commonServices)
        {
            app = commonServices;
        }
        public string GetClientId()
        {
            // Removes <, >, /, |, colon, double quote, ? and * so the id can serve as a folder
            // name; for example, name PC01 with address ::1 gives PC01-1.
            return Regex.Replace(app.GetUserComputerName() + "-" + app.GetRemoteIpAddress(), "[<>/\\|:\"?*]", "");
        }
        public string CreateClientFolder()
        {
            var logsPath = AppContext.BaseDirectory + "logs";
            if (!Directory.Exists(logsPath))
            {
                Directory.CreateDirectory(logsPath);
            }
            var clientId = GetClientId();
            var filePath = Path.Combine(logsPath, clientId);
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            return filePath;
        }
        public async Task<ResultDto> ClientUpload(IFormFile file)
        {
            try
            {
                var filePath = CreateClientFolder();
                var fileName = Path.GetFileName(file.FileName);
                var savePath = Path.Combine(filePath, fileName);
                // GetFileName drops any directory part of the uploaded name, and the
                // case-insensitive full-path prefix check rejects names that would still resolve
                // outside the client folder.
                if (string.IsNullOrEmpty(fileName)
                    || !Path.GetFullPath(savePath).StartsWith(Path.GetFullPath(filePath + Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
                {
                    return new ResultDto() { Succeeded = false, Errors = "Invalid file name" };
                }
                FileStream fs = null;
                // FileMode.Create overwrites any file of the same name already in the client
                // folder.
                await using (fs = new FileStream(savePath, FileMode.Create))
                {
                    await file.CopyToAsync(fs);
                    fs.Flush();
                    return new ResultDto() { Succeeded = true };
                };
            }
            catch (Exception ex)
            {
                // The full exception goes to the log, while only its message is returned to the
                // caller.
                Log.Error("ClientUpload:" + ex.ToString());
                return new ResultDto() { Succeeded = false, Errors = ex.Message };
            }
        }
    }
}
