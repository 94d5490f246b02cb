using Furion.SpecificationDocument;

namespace Application.Contracts;

/// <summary>
/// Swagger验证服务
/// </summary>
public interface ISwaggerAuthServices
{
    int CheckUrl();

    int SubmitUrl(SpecificationAuth auth);
}
