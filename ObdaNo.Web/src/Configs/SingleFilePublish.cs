/*
 * Tells single-file publishing which assemblies to bundle. None are supplied as loaded Assembly
 * objects; the project's own assemblies are listed by name instead. The list covers the shared
 * Application, Domain and Infrastructure layers, the ObdaNo-specific counterpart of each, the two
 * LockSDK assemblies and eWeb.
 */
using Furion;
using Infrastructure.Shared.Configs;
using LockSDK.Service;
using System.Reflection;

namespace ObdaNo.Web.Configs
{
    ///<summary>
    ///配置SingleFilePublish打包包含项目
    ///</summary>
    public class SingleFilePublish : ISingleFilePublish
    {
        /// <summary>
        /// 安装时添加新程序集
        /// </summary>
        /// <returns></returns>
        public Assembly[] IncludeAssemblies()
        {
            // No assemblies are passed as loaded objects, so inclusion rests entirely on the name
            // list below.
            return  System.Array.Empty<Assembly>();
        }
        /// <summary>
        /// 打包包含项目
        /// </summary>
        /// <returns></returns>
        public string[] IncludeAssemblyNames()
        {
            // Entries are plain assembly names with no file extension or path.
            return new[] {
                "Application",
                "Application.Contracts",
                "Domain.IDomainService",
                "Domain.IRepository",
                "Domain.Model",
                "Domain.Shared",
                "Infrastructure.DomainService",
                "Infrastructure.Repository",
                "Infrastructure.Shared",
                "Infrastructure.SqlSugar",
                "LockSDK.Api",
                "LockSDK.Service",
                "ObdaNo.Application",
                "ObdaNo.Application.Contracts",
                "ObdaNo.Domain.IDomainService",
                "ObdaNo.Domain.IRepository",
                "ObdaNo.Domain.Model",
                "ObdaNo.Domain.Shared",
                "ObdaNo.Infrastructure.DomainService",
                "ObdaNo.Infrastructure.Repository",
                "ObdaNo.Infrastructure.Shared",
                "ObdaNo.Infrastructure.SqlSugar",
                "eWeb"
            };
        }
    }

}
