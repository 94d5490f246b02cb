using Application.Contracts.Dtos;
using Microsoft.AspNetCore.Http;

namespace Application.Contracts;

/// <summary>
/// 客户端日志上传
/// </summary>
public interface IUploadLogServices
{
    string GetClientId();

    string CreateClientFolder();

    Task<ResultDto> ClientUpload(IFormFile file);
}
