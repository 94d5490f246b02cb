/*
 * Backs the login form of the API documentation page. CheckUrl always reports 401, meaning not
 * logged in. SubmitUrl compares the posted user name and password with the
 * SpecificationDocumentSettings:LoginInfo entries in configuration and returns 200 on a match and
 * 401 otherwise.
 */
using Application.Contracts;
using Domain.IRepository;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.SpecificationDocument;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Application;

/// <summary>
/// Swagger验证服务
/// </summary>
public class SwaggerAuthServices : BaseServices<SpecificationAuth>, ISwaggerAuthServices, ITransient, IPrivateDependency, IDynamicApiController
{
    /// <summary>
    /// The repository is only passed on to the base class; neither method here uses it.
    /// </summary>
    public SwaggerAuthServices(IBaseRepository<SpecificationAuth> baseRepository) : base(baseRepository)
    {

    }

    /// <summary>
    /// 检查是否已登录
    /// </summary>
    /// <returns></returns>
    [HttpPost, AllowAnonymous, NonUnify]
    public int CheckUrl()
    {
        // 请求时已经验证,接口方法处于授权之后执行的,所以可以添加SwaggerFilter中,默认不授权状态
        // 条件：1.请求未认证时的模拟登录,反之不执行
        return 401;
    }

    /// <summary>
    /// 提交账号信息
    /// </summary>
    /// <param name="auth"></param>
    /// <returns></returns>
    [HttpPost, AllowAnonymous, NonUnify]
    public int SubmitUrl([FromForm] SpecificationAuth auth)
    {
        // 获取微服务模块的配置的账号
        var username = App.Configuration["SpecificationDocumentSettings:LoginInfo:UserName"];
        // The comparison is plain string equality, so both fields are case-sensitive and must
        // match exactly.
        var password = App.Configuration["SpecificationDocumentSettings:LoginInfo:Password"];

        // 拿页面登录的账号与微服务配置的账号进行对比
        if (auth.UserName == username && auth.Password == password)
        {
            // 返回接口定义的好的成功或失败状态码
            return 200;
        }

        // 账号不存在 ，返回接口定义好的失败状态码
        return 401;
    }
}
